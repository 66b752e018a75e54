/*
 * Loads every item definition once, when the singleton is constructed, from the Data/ItemList text
 * resource into a dictionary keyed by id, and builds ItemObject instances from it. Parse reads
 * each Item element's attributes, then hands effectlist and targetlist children to ParseEffectList
 * and ParseTargetTags. CreateObject copies a cached ItemBalance into a new ItemObject, creates its
 * effects and applies their modifiers in data order. All lookups read the same cache, so an
 * unknown id throws from GetBalance, IsEquipment and CreateObject unless IsThereItemToList is
 * checked first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

public class ItemSystem : Singleton<ItemSystem>
{
  /// <summary>
  /// Parsed from the weapontype attribute as an integer; Fist (0) is the default for items without
  /// it.
  /// </summary>
  public enum WeaponType
  {
    NONE = -1,
    Fist,
    Stunning,
    Pricking,
    Chopping,
    Fang
  }

  /// <summary>
  /// The XML type attribute stores these numeric values, so reordering members changes what the
  /// data means. StartEquipmentItems and EndEquipmentItems are aliases equal to Head (4) and Ammo
  /// (8), marking the range IsEquipment tests.
  /// </summary>
  public enum ItemType
  {
    NONE = -1,
    Food,
    Material,
    Goods,
    Traps,
    Head,
    StartEquipmentItems = Head,
    Body,
    Weapon,
    Boots,
    Ammo,
    EndEquipmentItems = Ammo,
    Resources,
    Build,
    Max,
  }

  private const string pathFile = "Data/ItemList";

  // Cache
  private Dictionary<string, ItemBalance> items;

  public ItemSystem()
  {
    this.Parse();
  }

  private void Parse()
  {
    var itemFile = (TextAsset)Resources.Load(pathFile);
    var itemXML = new XmlDocument();
    itemXML.InnerXml = itemFile.text;

    // GetElementsByTagName matches Item elements at any depth of the document.
    var itemListXML = itemXML.GetElementsByTagName("Item");

    items = new Dictionary<string, ItemBalance>();

    foreach (XmlNode itemNode in itemListXML)
    {
      string id = string.Empty;
      string parentId = string.Empty;
      var type = ItemType.NONE;
      var stackCount = 0;
      var texturePath = string.Empty;
      float durability = 0;
      float defaultDurability = 0;
      string meshPath = string.Empty;
      string prefabPath = string.Empty;

      bool useful = false;
      bool fireUsable = false;

      var weaponType = WeaponType.Fist;
      int damageResist = 0;

      foreach (XmlAttribute attrib in itemNode.Attributes)
      {
        // Attribute names are lowered before matching and unknown names are ignored; a malformed
        // number or boolean makes XmlConvert or Int32.Parse throw out of the constructor.
        switch (attrib.Name.ToLower())
        {
          case "id":
            id = attrib.Value;
            break;
          case "type":
            // The number maps straight to ItemType, e.g. type="6" gives Weapon.
            type = (ItemType)XmlConvert.ToInt32(attrib.Value);
            break;
          case "texture":
            texturePath = attrib.Value;
            break;
      
          case "prefab":
            prefabPath = attrib.Value;
            break;
          case "maxcount":
            stackCount = XmlConvert.ToInt32(attrib.Value);
            break;
          case "durability":
            durability = XmlConvert.ToSingle(attrib.Value);
            // A single attribute sets both the current and the default durability.
            defaultDurability = durability;
            break;
          case "useful":
            useful = XmlConvert.ToBoolean(attrib.Value);
            break;
          case "weapontype":
            weaponType = (WeaponType)System.Convert.ToInt32(attrib.Value);
            break;
          case "meshpath":
            meshPath = attrib.Value;
            break;
          case "fireusable":
            fireUsable = XmlConvert.ToBoolean(attrib.Value);
            break;
          case "parent":
            parentId = attrib.Value;
            break;
          case "damage_resist":
            damageResist = Int32.Parse(attrib.Value);
            break;
        }
      }

      ItemBalance balance = new ItemBalance();
      balance.id = id;
      balance.type = type;
      balance.texturePath = texturePath;
      balance.stackCount = stackCount;
      balance.effects = new Dictionary<string, ItemEffect>();
      balance.durability = durability;
      balance.defaultDurability = defaultDurability;
      balance.prefabPath = prefabPath;
      balance.targetTagList = new List<string>();
      balance.useful = useful;
      balance.weaponType = weaponType;
      balance.meshPath = meshPath;
      // Kept only on the balance; CreateObject does not copy it, so it is read through GetBalance.
      balance.fireusable = fireUsable;
      balance.parentId = parentId;
      balance.damageResist = damageResist;

      foreach (XmlNode node in itemNode.ChildNodes)
      {
        if (node.Name.ToLower() == "effectlist")
        {
          balance.effects = this.ParseEffectList(node.ChildNodes);

        }
        else if (node.Name.ToLower() == "targetlist")
        {
          balance.targetTagList = this.ParseTargetTags(node.ChildNodes);
        }
      }

      // Dictionary.Add throws on a repeated id, so ids must be unique across the file.
      items.Add(balance.id, balance);
    }
  }

  /// <summary>
  /// Builds one ItemEffect per child of an effectlist element, keyed by its id, so a repeated
  /// effect id throws. chance defaults to 100 and the usable flags to false when absent.
  /// </summary>
  private Dictionary<string, ItemEffect> ParseEffectList(XmlNodeList effectListNode)
  {
    Dictionary<string, ItemEffect> effectList = new Dictionary<string, ItemEffect>();

    foreach (XmlNode node in effectListNode)
    {
      string id = string.Empty;
      bool usableOnHit = false;
      bool usableOnEquipment = false;
      bool usableOnInventory = false;
      int chance = 100;

      foreach (XmlAttribute attrib in node.Attributes)
      {
        switch (attrib.Name.ToLower())
        {
          case "id":
            id = attrib.Value;
            break;
          case "usableonhit":
            usableOnHit = XmlConvert.ToBoolean(attrib.Value);
            break;
          case "usableonequipment":
            usableOnEquipment = XmlConvert.ToBoolean(attrib.Value);
            break;
          case "usableoninventory":
            usableOnInventory = XmlConvert.ToBoolean(attrib.Value);
            break;
          case "chance":
            chance = XmlConvert.ToInt32(attrib.Value);
            break;
        }
      }

      List<EffectModifBalance> modifs = new List<EffectModifBalance>();

      // Each child of an effect element is one modifier call: which behavior, which method, and
      // the string value passed to it.
      foreach (XmlNode childNode in node.ChildNodes)
      {
        var behaviorName = string.Empty;
        var commandName = string.Empty;
        var value = string.Empty;
        foreach (XmlAttribute attrib in childNode.Attributes)
        {
          switch (attrib.Name.ToLower())
          {
            case "behaviorname":
              behaviorName = attrib.Value;
              break;
            case "commandname":
              commandName = attrib.Value;
              break;
            case "value":
              value = attrib.Value;
              break;
          }
        }

        EffectModifBalance balanceObj;
        balanceObj.id = id;
        balanceObj.behaviorName = behaviorName;
        balanceObj.commandName = commandName;
        balanceObj.value = value;
        modifs.Add(balanceObj);
      }

      ItemEffect effect;
      effect.effectId = id;
      effect.usableOnInventory = usableOnInventory;
      effect.usableOnEquipment = usableOnEquipment;
      effect.usableOnHit = usableOnHit;
      effect.chance = chance;
      effect.modifs = modifs;
      effectList.Add(id, effect);
    }

    return effectList;
  }

  /// <summary>
  /// Collects the tag attribute values found on the children of a targetlist element.
  /// </summary>
  private List<string> ParseTargetTags(XmlNodeList targetsListNode)
  {
    var targetTagList = new List<string>();

    foreach (XmlNode node in targetsListNode)
    {
      foreach (XmlAttribute attrib in node.Attributes)
      {
        switch (attrib.Name.ToLower())
        {
          case "tag":
            targetTagList.Add(attrib.Value);
            break;
        }
      }
    }

    return targetTagList;
  }

  /// <summary>
  /// Effects are created in dictionary order and each effect's modifiers are applied right after
  /// it, because SetModify searches the instance's existing effect list.
  /// </summary>
  public ItemObject CreateObject(string id)
  {
    var balance = this.items[id];

    var instance = new ItemObject();
    instance.Id = balance.id;
    instance.MaxCount = balance.stackCount;
    instance.TexturePath = balance.texturePath;
    instance.Type = balance.type;
    instance.PrefabPath = balance.prefabPath;
    instance.MeshPath = balance.meshPath;
    instance.Durability = balance.durability;
    instance.DefaultDurability = balance.defaultDurability;
    instance.ParentId = balance.parentId;

    foreach (var effect in balance.effects)
    {
      instance.AddEffectBehavior(effect.Key);
      foreach (var modif in effect.Value.modifs)
      {
        EffectModifInfo info = new EffectModifInfo();
        info.id = effect.Key;
        info.behaviorName = modif.behaviorName;
        info.commandName = modif.commandName;
        info.value = modif.value;

        instance.SetModify(info);
      }
    }

    // The list object is shared with the cached balance, not copied.
    instance.TargetList = balance.targetTagList;
    instance.Useful = balance.useful;

    instance.WeaponType = balance.weaponType;
    instance.DamageResist = balance.damageResist;
    


    return instance;
  }

  public ItemBalance GetBalance(string id)
  {
    return items[id];
  }

  /// <summary>
  /// Returns the offset into the equipment range, or -1: Head (4), Body (5), Weapon (6) and Boots (7)
  /// give 0 to 3, while Ammo (8) gives -1.
  /// </summary>
  public int IsEquipment(string id)
  {
    var type = (int)Singleton<ItemSystem>.GetInstance().GetBalance(id).type;

    if (type >= (int)ItemType.StartEquipmentItems && type < (int)ItemType.EndEquipmentItems)
    {
      return type - (int)ItemType.StartEquipmentItems;
    }

    return -1;
  }

  /// <summary>
  /// The only lookup here that does not throw on an unknown id.
  /// </summary>
  public bool IsThereItemToList(string theId)
  {
    if (this.items.ContainsKey(theId))
    {
      return true;
    }
    else
      return false;
  }

  /// <summary>
  /// Parsed definition as cached in the items dictionary; GetBalance returns it by value, but its
  /// effects dictionary and target list are references into the cache.
  /// </summary>
  public struct ItemBalance
  {
    public string id;
    public string parentId;
    public ItemType type;
    public int stackCount;
    public float durability;
    public float defaultDurability;
    public string texturePath;
    public string prefabPath;
    public bool useful;
    public string meshPath;
    public bool fireusable;
    public WeaponType weaponType;
    public int damageResist;

    // effect ID
    public Dictionary<string, ItemEffect> effects;
    public List<string> targetTagList;
  }

  /// <summary>
  /// Per-effect data from effectlist; CreateObject reads only the key and the modifiers.
  /// </summary>
  public struct ItemEffect
  {
    public string effectId;
    public bool usableOnInventory;
    public bool usableOnHit;
    public bool usableOnEquipment;
    public int chance;
    public List<EffectModifBalance> modifs;
  }

  public struct EffectModifBalance
  {
    public string id;
    public string behaviorName;
    public string commandName;
    public string value;
  }
}
