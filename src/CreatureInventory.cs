/*
 * Creature inventory that gives the loot dropped on death: every held item, plus a random roll for
 * each entry of MayDropable.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreatureInventory : MainInventory
{
    /// <summary>
    /// Maps item IDs to a drop probability between 0 and 1.
    /// </summary>
    public Dictionary<string, float> MayDropable = new Dictionary<string, float>();
    List<string> droppableList;

    public List<string> DroppableList
    {
        get
        {
            return droppableList;
        }
    }
    void Start()
    {
    }

    /// <summary>
    /// Items are copied into the result and not removed from the inventory.
    /// </summary>
    public List<ItemObject> Drop()
    {
        List<ItemObject> items = new List<ItemObject>();
        for (int i = 0; i < m_Items.Count; i++)
        {
            for (int j = 0; j < m_Items[i].Count; j++)
            {
                items.Add(m_Items[i][j]);
            }
        }
        if (MayDropable.Count > 0)
        {
            foreach (KeyValuePair<string, float> pair in MayDropable)
            {
                // Each entry rolls on its own; a value of 0.25 drops the item when the roll is
                // 0.25 or less.
                if (Random.Range(0f, 1f) <= pair.Value)
                    items.Add(ItemSystem.GetInstance().CreateObject(pair.Key));
            }
        }
        return items;
    }
}
