/*
 * Holds the inventory as a list of slots. Each slot is a list of ItemObject instances of one id,
 * treated as a stack whose first element is the top. Adding fills a non-full stack of the same id
 * first and then the first empty slot. MoveItem pushes onto the top, while PopItem removes from
 * the top. Every change that alters a slot's count is reported through renderItemDelegate with the
 * item id, slot index and new count, so a view can redraw that slot. GetBsonData and SetBsonData
 * save and restore each slot's id, count and extra info.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainInventory : MonoBehaviour
{
    /// <summary>
    /// Called with the affected item id, slot index and the slot's count after the change; a count
    /// of 0 means the slot became empty.
    /// </summary>
    public delegate void RenderDelegate(string itemID, int slotId, int count);

    public RenderDelegate renderItemDelegate;
    [SerializeField]
    protected List<List<ItemObject>> m_Items;
    public List<List<ItemObject>> items
    {
        get
        {
            return m_Items;
        }
    }

    protected int m_SlotCount;
    /// <summary>
    /// Setting the value only appends empty slots until the list reaches that size; it never
    /// removes slots. Any value is stored as the count, even one smaller than the list.
    /// </summary>
    public int slotCount
    {
        get
        {
            return m_SlotCount;
        }
        set
        {
            if (m_Items == null)
            {
                m_Items = new List<List<ItemObject>>();
            }
            for (int i = m_Items.Count; i < value; i++)
            {
                m_Items.Add(new List<ItemObject>());
            }
            m_SlotCount = value;
        }
    }

    MainLogic m_MainLogic;
    public MainLogic mainLogic
    {
        get
        {
            if (m_MainLogic == null)
            {
                m_MainLogic = GetComponent<MainLogic>();
            }
            return m_MainLogic;
        }
    }

    void Start()
    {
        m_MainLogic = mainLogic;
    }

    /// <summary>
    /// Drops the slot list entirely, so slotCount has to be set again before any method that walks
    /// m_Items is used.
    /// </summary>
    public void Clear()
    {
        if (m_Items != null)
        {
            m_Items.Clear();
            m_Items = null;
        }
        m_SlotCount = 0;
    }

    //----------------LOGIC---------------------
    protected int FindNotFullStack(string p_ItemID)
    {
        try
        {

            for (int i = 0; i < m_Items.Count; i++)
            {
                if (m_Items[i].Count > 0 && m_Items[i][0].Id == p_ItemID && !IsFull(i))
                {
                    return i;
                }
            }
            return -1;
        }catch
        {
            Debug.LogError("Cannot find full stack from inventory");
            return -1;
        }
    }
    /// <summary>
    /// Capacity comes from the top item's MaxCount. For example, MaxCount 5 with 5 items in the
    /// slot gives true. An empty slot is never full.
    /// </summary>
    public bool IsFull(int p_SlotID)
    {
        if (m_Items[p_SlotID].Count > 0)
        {
            return m_Items[p_SlotID][0].MaxCount <= m_Items[p_SlotID].Count;
        }
        else
            return false;
    }
    /// <summary>
    /// Places the item into the lowest-index empty slot and returns that index, or -1 when every
    /// slot holds something.
    /// </summary>
    protected virtual int AddItemToEmptySlot(ItemObject p_ItemNew)
    {
        for (int i = 0; i < m_Items.Count; i++)
        {
            if (m_Items[i].Count == 0)
            {
                m_Items[i].Add(p_ItemNew);
                if (renderItemDelegate != null)
                {
                    renderItemDelegate(p_ItemNew.Id, i, m_Items[i].Count);
                }
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// Accepts an empty slot or one whose top has the same id, and inserts at the top. Unlike
    /// CanPaste, it does not compare against MaxCount.
    /// </summary>
    public bool MoveItem(ItemObject p_ItemObject, int p_DestSlot)
    {
        if (m_Items[p_DestSlot].Count == 0 || m_Items[p_DestSlot].Count > 0 && m_Items[p_DestSlot][0].Id == p_ItemObject.Id)
        {
            m_Items[p_DestSlot].Insert(0, p_ItemObject);
            if (renderItemDelegate != null)
            {
                renderItemDelegate(p_ItemObject.Id, p_DestSlot, m_Items[p_DestSlot].Count);
            }
            return true;
        }
        return false;
    }
    public virtual ItemObject PopItem(int p_SlotID)
    {
        if (m_Items[p_SlotID].Count > 0)
        {
            ItemObject returnValue = m_Items[p_SlotID][0];
            m_Items[p_SlotID].RemoveAt(0);
            if (renderItemDelegate != null)
            {
                renderItemDelegate(returnValue.Id, p_SlotID, m_Items[p_SlotID].Count);
            }
            return returnValue;
        }
        return null;
    }

    public ItemObject GetPeekItem(int p_SlotID)
    {
        if (m_Items[p_SlotID].Count > 0)
        {
            return m_Items[p_SlotID][0];
        }
        return null;
    }
    /// <summary>
    /// Removes one unit at a time. Each time it targets the matching stack with the fewest items,
    /// scanning from the last slot, so ties go to the higher index. With removeInCurrentSlot, the
    /// GUI's active slot is used instead. If nothing matches, the index stays 0 and a unit is taken
    /// only if slot 0 holds the item, so the return value can be below p_Count.
    /// </summary>
    public virtual int RemoveItem(string p_ItemID, int p_Count, bool removeInCurrentSlot = false)
    {
        int countRemoved = 0;
        for (int p = 0; p < p_Count; p++)
        {
            int minCount = 999;
            int minSlotIndex = 0;
            if (!removeInCurrentSlot)
            {
                for (int i = m_Items.Count - 1; i >= 0; i--)
                {
                    if (m_Items[i].Count > 0 && m_Items[i][0].Id == p_ItemID && minCount > m_Items[i].Count)
                    {
                        minCount = m_Items[i].Count;
                        minSlotIndex = i;
                    }
                }
            }
            else
            {
                minSlotIndex = GUICanvasSoul.Instance.GUICanvasPlayerInventory.ActiveSlot;
            }
            for (int i = m_Items.Count - 1; i >= 0; i--)
            {
                if (m_Items[minSlotIndex].Count > 0 && m_Items[minSlotIndex][0].Id == p_ItemID)
                {
                    PopItem(minSlotIndex);
                    countRemoved++;
                    break;
                }
            }
        }
        return countRemoved;
    }
    /// <summary>
    /// The count is read before popping, so each slot is emptied one item at a time, with one
    /// render call per removed item.
    /// </summary>
    public virtual void RemoveItemsAll()
    {
        for (int i = 0; i < m_Items.Count; i++)
        {
            int itemCount = m_Items[i].Count;
            for (int k = 0; k < itemCount; k++)
            {
                PopItem(i);
            }
        }
    }
    /// <summary>
    /// Creates a new object per unit and returns how many could not be placed. For example, asking
    /// for 3 with room for only 1 returns 2, shows a "FULL" popup above the owner and plays the
    /// full-inventory sound.
    /// </summary>
    public virtual int AddItem(string p_ItemId, int p_Count)
    {
        int countAdded = 0;
        for(int i = 0; i < p_Count;i++)
        {
            ItemObject newItem = Singleton<ItemSystem>.GetInstance().CreateObject(p_ItemId);

            int addToSlotId = FindNotFullStack(p_ItemId);
            if (addToSlotId != -1)
            {
                countAdded++;
                m_Items[addToSlotId].Add(newItem);
                if (renderItemDelegate != null)
                {
                    renderItemDelegate(newItem.Id, addToSlotId, m_Items[addToSlotId].Count);
                }
            }
            else if (AddItemToEmptySlot(newItem) != -1)
            {
                countAdded++;
            }
            else
            {
                Debug.Log("------INVENTORY IS FULL------");
                PopUpWorldTextController.CreatePopUpText("FULL", transform.position + Vector3.up);
                BackgroundSound.instance.PlaySound("FullInventory");
                return p_Count - countAdded;
            }
        }
        return p_Count - countAdded;
    }
    /// <summary>
    /// Same placement rules as the id overload, but the same ItemObject instance is stored for
    /// every unit added.
    /// </summary>
    public virtual int AddItem(ItemObject p_NewItemObject, int p_Count = 1)
    {
        int countAdded = 0;
        for (int i = 0; i < p_Count; i++)
        {
            int addToSlotId = FindNotFullStack(p_NewItemObject.Id);
            if (addToSlotId != -1)
            {
                countAdded++;
                m_Items[addToSlotId].Add(p_NewItemObject);
                if (renderItemDelegate != null)
                {
                    renderItemDelegate(p_NewItemObject.Id, addToSlotId, m_Items[addToSlotId].Count);
                }
            }
            else if (AddItemToEmptySlot(p_NewItemObject) != -1)
            {
                countAdded++;
            }
            else
            {
                Debug.Log("------INVENTORY IS FULL------");
                PopUpWorldTextController.CreatePopUpText("FULL", transform.position + Vector3.up);
                BackgroundSound.instance.PlaySound("FullInventory");
                return p_Count - countAdded;
            }
        }
        return p_Count - countAdded;
    }
    /// <summary>
    /// True for an empty slot, or for a slot whose top item shares the id and whose count is still
    /// below that item's MaxCount.
    /// </summary>
    public bool CanPaste(ItemObject p_ItemObject, int p_SlotID)
    {
        if (m_Items[p_SlotID].Count == 0 || ((p_ItemObject.Id == m_Items[p_SlotID][0].Id) && (p_ItemObject.MaxCount > m_Items[p_SlotID].Count)))
        {
            return true;
        }
        return false;
    }

    //----------------OTHER---------------------
    public int GetItemCount(string itemID)
    {
        int itemCount = 0;
        for (int i = 0; i < m_Items.Count; i++)
        {
            if ((m_Items[i].Count > 0) && (m_Items[i][0].Id == itemID))
            {
                itemCount += m_Items[i].Count;
            }
        }
        return itemCount;
    }
    /// <summary>
    /// Emits one entry per slot named "Slot" plus its index. An empty slot becomes an empty object,
    /// and extra info is read from the top item only.
    /// </summary>
    public Bson.BSONObject GetBsonData()
    {
        var inv = new Bson.BSONObject();
        if (m_Items == null)
        {
            return inv;
        }
        for (int i = 0; i < m_Items.Count; i++)
        {
            var slot = new Bson.BSONObject();
            if (m_Items[i].Count > 0)
            {
                slot["Item"] = m_Items[i][0].Id;
                slot["Count"] = m_Items[i].Count;
                slot["Additional"] = m_Items[i][0].additionInfo;
            }
            inv.Add("Slot" + i, slot);
        }
        return inv;
    }
    /// <summary>
    /// Grows the slot list to the number of entries and fills slots in the order the keys are
    /// enumerated, the i-th key going into slot i. Each filled slot gets count freshly created
    /// items. Only the top one receives the stored extra info. Slots beyond the number of entries
    /// keep their contents.
    /// </summary>
    public void SetBsonData(Bson.BSONObject p_BsonValue)
    {
        int i = 0;
        slotCount = p_BsonValue.Count;
        foreach (var key in p_BsonValue.Keys)
        {
            m_Items[i].Clear();
            if (((Bson.BSONObject)p_BsonValue[key]).Count > 0)
            {
                string itemId = (string)p_BsonValue[key]["Item"];
                int count = (int)p_BsonValue[key]["Count"];
                Bson.BSONObject additionInfo = null;
                if (p_BsonValue[key]["Additional"] != null)
                {
                    additionInfo = (Bson.BSONObject)p_BsonValue[key]["Additional"];
                }
                for (int k = 0; k < count; k++)
                {
                    m_Items[i].Add(Singleton<ItemSystem>.GetInstance().CreateObject(itemId));
                }
                m_Items[i][0].additionInfo = additionInfo;
                if (renderItemDelegate != null)
                {
                    renderItemDelegate(itemId, i, count);
                }
            }
            i++;
        }
    }
}
