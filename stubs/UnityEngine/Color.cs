// Stands in for UnityEngine.Color and UnityEngine.ColorUtility.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        /// <summary>
        /// This stub has only these four named colours. Unity's Color also has others, such as
        /// blue, yellow, gray and clear.
        /// </summary>
        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        /// <summary>
        /// Unity's Color also defines == and != with an approximate comparison. This stub has
        /// neither, only this exact Equals.
        /// </summary>
        public override bool Equals(object other)
        {
            if (!(other is Color)) return false;
            Color c = (Color)other;
            return r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a);
        }

        public override int GetHashCode() { return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }

    public static class ColorUtility
    {
        // "#RGB", "#RGBA", "#RRGGBB", "#RRGGBBAA" or a colour name (HTML values).
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 1f);
            if (string.IsNullOrEmpty(htmlString)) return false;
            string s = htmlString.Trim();
            if (s[0] != '#')
            {
                // Unity accepts more colour names than these, orange and purple among them.
                switch (s.ToLowerInvariant())
                {
                    case "red": s = "#FF0000"; break;
                    case "green": s = "#008000"; break;
                    case "blue": s = "#0000FF"; break;
                    case "white": s = "#FFFFFF"; break;
                    case "black": s = "#000000"; break;
                    case "yellow": s = "#FFFF00"; break;
                    case "cyan": s = "#00FFFF"; break;
                    case "magenta": s = "#FF00FF"; break;
                    case "gray":
                    case "grey": s = "#808080"; break;
                    case "clear": s = "#00000000"; break;
                    default: return false;
                }
            }
            string hex = s.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                string longHex = "";
                foreach (char c in hex) longHex += new string(c, 2);
                hex = longHex;
            }
            if (hex.Length == 6) hex += "FF";
            uint v;
            if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out v)) return false;
            color = new Color((v >> 24) / 255f, ((v >> 16) & 0xFF) / 255f, ((v >> 8) & 0xFF) / 255f, (v & 0xFF) / 255f);
            return true;
        }
    }
}
