/*
 * Keeps one equipped item per equipment type, applies and removes the item's equip-time effects on
 * the owner, and spawns the matching visuals: a weapon prefab attached to a hand object, or armour
 * meshes built through SwitchEquipment. The equipments property lazily creates two parallel
 * per-type tables: the items, and the scene objects spawned for them. EquiptItem and PopItemObject
 * are the paired entry points, with EquiptWeapon/EquiptArmor as overridable visual steps. Effects
 * reach the owner through the sibling MainInventory's mainLogic. SetBsonData and GetBsonData
 * persist the equipped set as item id to durability.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class MainEquipment : MonoBehaviour
{
    /// <summary>
    /// Signature of the listeners for ItemEquippedEvent; they receive the id of the item just
    /// equipped.
    /// </summary>
    public delegate void ItemEquiped(string id);

    public event ItemEquiped ItemEquippedEvent;

    /// <summary>
    /// Raises ItemEquippedEvent only when at least one listener is attached, so firing with no
    /// subscribers is harmless.
    /// </summary>
    private void itemEquiped(string id)
    {
        if (ItemEquippedEvent != null)
        {
            ItemEquippedEvent(id);
        }
    }

	protected Dictionary<ItemSystem.ItemType, ItemObject> m_Equipments;
	protected Dictionary<ItemSystem.ItemType, GameObject> EquipObjects;
    /// <summary>
    /// On first read, fills both tables with a null entry for every type from Head up to but
    /// excluding Max. This lets indexing by any such type work without a missing-key exception.
    /// EquipObjects is only created here, so SetEquippedObject and PopItemObject depend on this
    /// getter having run first.
    /// </summary>
    public Dictionary<ItemSystem.ItemType, ItemObject> equipments
    {
        get
        {
			if (m_Equipments == null)
			{
				EquipObjects = new Dictionary<ItemSystem.ItemType, GameObject>();
                m_Equipments = new Dictionary<ItemSystem.ItemType, ItemObject>();
                for (ItemSystem.ItemType type = ItemSystem.ItemType.Head; type < ItemSystem.ItemType.Max; type++)
				{
                    EquipObjects.Add(type, null);
                    m_Equipments.Add(type, null);
                }
            }
            return m_Equipments;
        }
    }

    private MainInventory inventory;
    public MainInventory Inventory
    {
        get
        {
            if (inventory == null)
            {
                inventory = GetComponent<MainInventory>();
            }
            return inventory;
        }
    }

    [SerializeField]
    protected GameObject arm1;
    [SerializeField]
    protected GameObject arm2;
    [SerializeField]
    protected GameObject palm1;
    [SerializeField]
    protected GameObject palm2;
    [SerializeField]
    protected GameObject palm12;
    public GameObject Palm1
    {
        get
        {
            return palm1;
        }
    }
    public GameObject Palm2
    {
        get
        {
            return palm2;
        }
    }

    private GameObject currentWeapon;
    void Awake()
    {
    }

    /// <summary>
    /// With no weapon equipped, falls back to the balance looked up by a fixed literal id;
    /// otherwise uses the equipped weapon's id.
    /// </summary>
    public WeaponSystem.WeaponBalance GetWeaponBalance()
    {
        if (equipments[ItemSystem.ItemType.Weapon] == null)
        {
            return Singleton<WeaponSystem>.GetInstance().GetBalance("lol");
        }
        return Singleton<WeaponSystem>.GetInstance().GetBalance(equipments[ItemSystem.ItemType.Weapon].Id);
    }
    public ItemObject GetItemObject(ItemSystem.ItemType type)
    {
        return equipments[type];
    }
    /// <summary>
    /// Stores the item and builds its visuals like EquiptItem, but raises no equip event and adds
    /// no effects.
    /// </summary>
    public void EquipItemWithoutEffects(string itemId)
    {
        var item = Singleton<ItemSystem>.GetInstance().CreateObject(itemId);
        equipments[Singleton<ItemSystem>.GetInstance().GetBalance(item.Id).type] = item;
        if (item.Type == ItemSystem.ItemType.Weapon)
        {
            EquiptWeapon(item);
        }
        else
        {
            EquiptArmor(item);
        }
    }
    /// <summary>
    /// The slot is chosen from the item's balance type, not from item.Type, while the weapon/armour
    /// branch below uses item.Type.
    /// </summary>
    public void EquiptItem(ItemObject item)
    {
        itemEquiped(item.Id);

        equipments[Singleton<ItemSystem>.GetInstance().GetBalance(item.Id).type] = item;
        // Only effects whose balance entry is flagged usableOnEquipment are applied while
        // equipped. PopItemObject removes exactly the same filtered set.
        foreach (var effect in item.EffectList)
        {
            if (Singleton<ItemSystem>.GetInstance().GetBalance(item.Id).effects[effect.EffectName].usableOnEquipment)
                Inventory.mainLogic.Stat.effectsController.AddEffect(Inventory.mainLogic.gameObject, effect);
        }
        if (item.Type == ItemSystem.ItemType.Weapon)
        {
            EquiptWeapon(item);
        }
        else
        {
            EquiptArmor(item);
        }
    }
    /// <summary>
    /// The weapon balance's position value is turned into text and looked up as a non-public
    /// instance field of MainEquipment. It therefore has to match one of the serialized hand
    /// fields, such as palm1 or palm2, or nothing is spawned.
    /// </summary>
    protected virtual void EquiptWeapon(ItemObject item)
    {
        var positionText = Singleton<WeaponSystem>.GetInstance().GetBalance(item.Id).position.ToString();
        var fieldInfo = typeof(MainEquipment).GetField(positionText, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        if (fieldInfo != null)
        {
            if (item.PrefabPath != string.Empty)
            {
                // The weapon's first child's collider is made a trigger, so an attached weapon
                // does not physically push against other colliders.
                currentWeapon = Instantiate(Resources.Load(Singleton<ItemSystem>.GetInstance().GetBalance(item.Id).prefabPath)) as GameObject;
                currentWeapon.transform.GetChild(0).GetComponent<Collider>().isTrigger = true;
                GameObject palm = (GameObject)fieldInfo.GetValue(this);

                // The prefab's local transform is read before parenting and written back
                // afterwards, so the offsets authored in the prefab become offsets relative to the
                // hand.
                Vector3 localPos = currentWeapon.transform.localPosition;
                Quaternion localRot = currentWeapon.transform.localRotation;
                Vector3 localScale = currentWeapon.transform.localScale;

                currentWeapon.transform.SetParent(palm.transform);
                currentWeapon.transform.localPosition = localPos;
                currentWeapon.transform.localRotation = localRot;
                currentWeapon.transform.localScale = localScale;

                // Moves the weapon hierarchy onto the layer named after the owner's ActorID.
                currentWeapon.transform.ChangeLayer(LayerMask.NameToLayer(Inventory.mainLogic.ActorID));
            }
        }
    }
    /// <summary>
    /// The mesh prefab is spawned far below the scene at y -100. SwitchEquipment builds from it the
    /// equipped objects, which are reported back through SetEquippedObject. The temporary instance
    /// is then destroyed.
    /// </summary>
    protected virtual void EquiptArmor(ItemObject item)
    {
        if (item.MeshPath != string.Empty)
        {
            GameObject itemGo = Resources.Load(item.MeshPath) as GameObject;
            GameObject newGo = Instantiate(itemGo, new Vector3(0f,-100f,0f), Quaternion.identity);
            SwitchEquipment swEquip = new SwitchEquipment(newGo, transform, Singleton<ItemSystem>.GetInstance().GetBalance(item.Id).type);
            swEquip.AddEquipment(SetEquippedObject);
            Destroy(newGo);
        }
        else
        {
            Debug.LogError("Cannot find mesh for item " + item.Id);
        }
    }
    void SetEquippedObject(ItemSystem.ItemType type, GameObject obj)
    {
        EquipObjects[type] = obj;
    }

    /// <summary>
    /// Clears the slot before returning, so a second call for the same type returns null. Effects
    /// are removed by name, and the spawned weapon or armour object is destroyed.
    /// </summary>
    public ItemObject PopItemObject(ItemSystem.ItemType type)
    {
        var removed = equipments[type];
        equipments[type] = null;
        if (removed == null)
        {
            return null;
        }
        foreach (var effect in removed.EffectList)
        {
            if (Singleton<ItemSystem>.GetInstance().GetBalance(removed.Id).effects[effect.EffectName].usableOnEquipment)
                Inventory.mainLogic.Stat.effectsController.RemoveEffect(effect.EffectName);
        }

        // Only one weapon object is tracked, in currentWeapon, so the weapon type destroys that
        // object rather than an entry of EquipObjects.
        if (type == ItemSystem.ItemType.Weapon)
        {
            Destroy(currentWeapon);
        }
		else
		{
			if(EquipObjects[type])
			{
				Destroy(EquipObjects[type]);
				EquipObjects[type] = null;
			}
		}

        return removed;
    }

    /// <summary>
    /// Each key is an item id and its value a durability. Every item goes through the full
    /// EquiptItem path, so the event fires and effects apply. Durability is written afterwards on
    /// the entry now stored in the item's balance-type slot.
    /// </summary>
    public void SetBsonData(Bson.BSONObject p_BsonData)
    {
        foreach (var key in p_BsonData.Keys)
        {
            EquiptItem(Singleton<ItemSystem>.GetInstance().CreateObject(key));
            equipments[Singleton<ItemSystem>.GetInstance().GetBalance(key).type].Durability = (float)p_BsonData[key].doubleValue;
        }
    }
    /// <summary>
    /// Writes one entry per equipped item, keyed by item id with its durability; empty slots are
    /// skipped.
    /// </summary>
    public Bson.BSONObject GetBsonData()
    {
        Bson.BSONObject returnObj = new Bson.BSONObject();
        foreach (var pair in equipments)
        {
            if (pair.Value != null)
            {
                returnObj[pair.Value.Id] = pair.Value.Durability;
            }
        }
        return returnObj;
    }
}
