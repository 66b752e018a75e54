/*
 * Crafting categories. NONE is -1, and BEGIN shares 0 with Weapon while END is one past Traps, so
 * loops can run from BEGIN up to END exclusive.
 */
using UnityEngine;

namespace Craft {
    public enum CraftType
    {
        NONE = -1,
        BEGIN = 0,
        Weapon = 0,
        Armor = 1,
        Goods = 2,
        Traps = 3,
        END = 4
    }
}
