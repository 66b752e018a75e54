// What the screen shows, as text: the active UI tree with texts, sprites, bars and sliders, and where the player is.
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Render makes a text snapshot of what is on screen. It walks the UI from each parentless
    /// canvas through Tree, and Tree asks Describe for one short tag per component. It then appends
    /// the player's position, tile and stats, and the camera.
    /// </summary>
    public static class TextScreen
    {
        public static string Render()
        {
            var sb = new StringBuilder();
            // The time is shown with one decimal, and "(paused)" appears only when timeScale is
            // exactly zero.
            sb.AppendLine("scene " + Engine.activeScene + ", time " + Time.time.ToString("0.0") + (Time.timeScale == 0f ? " (paused)" : ""));
            // Only canvases without a parent start a walk; a canvas under any parent is printed
            // only if Tree reaches it from an active ancestor.
            foreach (Canvas canvas in Object.FindObjectsOfType<Canvas>().Where(c => c.transform.parent == null))
                Tree(sb, canvas.transform, 0);
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            if (player != null)
            {
                sb.Append("player at " + player.transform.position);
                // The tile name is looked up only when both the world manager and the generated
                // world exist; the world is indexed by the tile's x and y.
                if (AdapterWorldManager.GetInstance().worldManager != null && AdapterWorldManager.GetInstance().gameWorld != null)
                {
                    WorldGeneration.Vector2i tile = AdapterWorldManager.GetInstance().playerCurrPos;
                    sb.Append(" on tile " + tile + " " + AdapterWorldManager.GetInstance().gameWorld[tile.x, tile.y].Id);
                }
                var stats = player.GetComponent<PlayerStats>();
                // The four stats are read by name, and each value is rounded to a whole number, so
                // 57.6 health prints as 58.
                foreach (string stat in new[] { "Health", "Stamina", "Hunger", "Cold" })
                    sb.Append(", " + stat + " " + stats.GetStat(stat).Value.ToString("0"));
                if (Cursor.current != null) sb.Append(", cursor " + Cursor.current.name);
                sb.AppendLine();
            }
            if (Camera.main != null) sb.AppendLine("camera at " + Camera.main.transform.position + " facing " + Camera.main.transform.eulerAngles);
            return sb.ToString();
        }

        static void Tree(StringBuilder sb, Transform t, int depth)
        {
            // An inactive object reports activeInHierarchy false for every descendant too, so
            // returning here skips the whole subtree.
            if (!t.gameObject.activeInHierarchy) return;
            // Each depth level indents by two spaces, so a grandchild of a canvas (depth 2) starts
            // after four spaces.
            sb.Append(new string(' ', depth * 2)).Append(t.name);
            // Every component's description goes on the object's own line, in component order;
            // components that Describe does not know add nothing.
            foreach (Component c in t.GetComponents<Component>())
                sb.Append(Describe(c));
            sb.AppendLine();
            foreach (Transform child in t) Tree(sb, child, depth + 1);
        }

        static string Describe(Component c)
        {
            // Newlines are written as a literal \n so a multi-line text stays on one output line;
            // a disabled Text adds nothing.
            if (c is Text text) return text.enabled ? " \"" + text.text.Replace("\n", "\\n") + "\"" : "";
            if (c is Image image)
                return !image.enabled || image.sprite == null ? "" : " [" + image.sprite.name + (image.fillAmount < 1f ? " " + image.fillAmount.ToString("0.00") : "") + "]";
            if (c is StatListener listener) return listener.ListeningStat == null ? "" : " [" + listener.StatName + " " + listener.ListeningStat.Value.ToString("0") + "]";
            if (c is Slider slider) return " [slider " + slider.value.ToString("0.00") + "]";
            if (c is InputField input) return " [input \"" + input.text + "\"]";
            if (c is Toggle toggle) return toggle.isOn ? " [x]" : " [ ]";
            if (c is Button button) return button.interactable ? " [button]" : " [button off]";
            // A canvas group is mentioned only when it is partly transparent, such as alpha 0.50.
            if (c is CanvasGroup group) return group.alpha < 1f ? " (alpha " + group.alpha.ToString("0.00") + ")" : "";
            return "";
        }
    }
}
