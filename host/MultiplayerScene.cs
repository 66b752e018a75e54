// The multiplayer parts of the scenes and prefabs: the main menu's multiplayer window, the play scene's network objects
// and the player's network components.
using UnityEngine;
using static Host.Scenes;

namespace Host
{
    public static class MultiplayerScene
    {
        /// <summary>The main menu's multiplayer line and window.</summary>
        public static void MainMenu(GameObject canvas, MainMenuCanvasSoul soul)
        {
        }

        /// <summary>The play scene's network objects (stripped in single player by DestroyNetworkBehaviour).</summary>
        public static void PlayScene(GameObject player)
        {
        }

        /// <summary>The player prefab's network components.</summary>
        public static void Player(GameObject player)
        {
        }
    }
}
