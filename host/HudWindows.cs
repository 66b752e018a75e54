// The HUD's windows and panels as the scene and prefab files would hold them.
using UnityEngine;
using static Host.Scenes;

namespace Host
{
    public static class HudWindows
    {
        /// <summary>Adds the windows, panels and their prefabs to the play scene's HUD.</summary>
        public static void Build(GUICanvasSoul soul, GameObject hud, GameObject gameInterface, WindowIconsController icons)
        {
        }
    }
}
