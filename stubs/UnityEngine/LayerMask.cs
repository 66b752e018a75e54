// Stands in for UnityEngine.LayerMask, with the project's fixed layer table.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        // Layer numbers: 9 Player, 10 Usable, 11 Untouchable and 18 Trap are also used as raw numbers in src.
        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>
        {
            { 0, "Default" }, { 1, "TransparentFX" }, { 2, "Ignore Raycast" }, { 4, "Water" }, { 5, "UI" },
            { 8, "Ground" }, { 9, "Player" }, { 10, "Usable" }, { 11, "Untouchable" }, { 12, "Enemy" },
            { 13, "Mining" }, { 14, "Build" }, { 15, "Door" }, { 16, "QuestUsable" }, { 17, "Floor" }, { 18, "Trap" },
        };

        int m_Mask;

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        public static int NameToLayer(string layerName)
        {
            foreach (KeyValuePair<int, string> pair in s_Names)
                if (pair.Value == layerName) return pair.Key;
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            // A null array fails at the foreach with a NullReferenceException, where Unity's
            // GetMask checks for null first and throws ArgumentNullException.
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
