// The HUD's panels, small windows and screens as the scene and prefab files would hold them.
using UnityEngine;
using static Host.Scenes;

namespace Host
{
    public static class HudPanels
    {
        /// <summary>Adds the panels, small windows, screens and their prefabs to the play scene's HUD.</summary>
        public static void Build(GUICanvasSoul soul, GameObject hud, GameObject gameInterface, WindowIconsController icons)
        {
        }
    }
}
