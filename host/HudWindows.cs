// The HUD's inventory, craft, equipment, build and shelter windows as the scene and prefab files would hold them.
using UnityEngine;
using static Host.Scenes;

namespace Host
{
    public static class HudWindows
    {
        /// <summary>Adds the inventory, craft, equipment, build and shelter windows and their prefabs to the play scene's HUD.</summary>
        public static void Build(GUICanvasSoul soul, GameObject hud, GameObject gameInterface, WindowIconsController icons)
        {
        }
    }
}
