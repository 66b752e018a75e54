/*
 * Holds one item instance built from its parsed definition: identity, paths, stack counts,
 * durability, weapon fields, target tags and live Effect objects. ItemSystem.CreateObject fills
 * the properties, then calls AddEffectBehavior for each listed effect and SetModify for each of
 * that effect's modifiers, so an effect must be added before it can be modified. SetModify reaches
 * behaviors by reflection, invoking a method whose name comes from the data.
 */
using System;
using System.Collections.Generic;
using Bson;
using UnityEngine;

public class ItemObject
{
    private ItemSystem.ItemType type;
    private bool useful;
    private ItemSystem.WeaponType weaponType;
    private string id = string.Empty;
    private string parentId = string.Empty;
    private string texturePath = string.Empty;
    private BSONObject m_AdditionInfo = new BSONObject();
    /// <summary>
    /// CreateObject overwrites this with the parsed maxcount, which is 0 when the attribute is
    /// absent.
    /// </summary>
    private int maxcount = 1;
    private int m_CurrentCount = 1;
    private string meshPath = String.Empty;
    private string prefabPath = String.Empty;
    /// <summary>
    /// CreateObject assigns the list held by the cached definition, so every instance of one id
    /// shares it with the cache; changing it changes them all.
    /// </summary>
    private List<string> targetList = new List<string>();
    private List<Effect> effectList = new List<Effect>();

    public string Id
    {
        get
        {
            return id;
        }
        set
        {
            id = value;
        }
    }

    public string ParentId
    {
        get
        {
            return parentId;
        }
        set
        {
            parentId = value;
        }
    }

    public string TexturePath
    {
        get
        {
            return texturePath;
        }
        set
        {
            texturePath = value;
        }
    }

    public BSONObject additionInfo
    {
        get
        {
            return m_AdditionInfo;
        }
        set
        {
            m_AdditionInfo = value;
        }
    }

    public int MaxCount
    {
        get
        {
            return maxcount;
        }
        set
        {
            maxcount = value;
        }
    }

    public int currentCount
    {
        get
        {
            return m_CurrentCount;
        }
        set
        {
            m_CurrentCount = value;
        }
    }

    public ItemSystem.ItemType Type
    {
        get
        {
            return type;
        }
        set
        {
            type = value;
        }
    }

    public string MeshPath
    {
        get
        {
            return meshPath;
        }
        set
        {
            meshPath = value;
        }
    }

    public string PrefabPath
    {
        get
        {
            return prefabPath;
        }
        set
        {
            prefabPath = value;
        }
    }

    public bool Useful
    {
        get
        {
            return this.useful;
        }
        set
        {
            this.useful = value;
        }
    }

    /// <summary>
    /// Counted down by DurabilityDecrease; DefaultDurability holds the same parsed starting value,
    /// which the countdown leaves untouched.
    /// </summary>
    public float Durability { get; set; }

    public float DefaultDurability { get; set; }

    public ItemSystem.WeaponType WeaponType
    {
        get
        {
            return this.weaponType;
        }
        set
        {
            this.weaponType = value;
        }
    }

    public float DamageResist { get; set; }

    public List<string> TargetList
    {
        get
        {
            return this.targetList;
        }
        set
        {
            this.targetList = value;
        }
    }

    public List<Effect> EffectList
    {
        get
        {
            return this.effectList;
        }
    }

    public void AddEffectBehavior(string effectID)
    {
        Effect instance = null;
        // Any exception from EffectsSystem is logged and swallowed, so a bad effect id leaves the
        // list without that effect instead of aborting item creation.
        try
        {
            instance = EffectsSystem.GetInstance().CreateEffect(effectID);
        }
        catch
        {
            Debug.LogError("Item(" + this.id + "): Failed to CreateInstance Effect named \"" + effectID + "\"");
        }

        if (instance != null)
        {
            effectList.Add(instance);
        }
    }

    /// <summary>
    /// Changes the first effect whose EffectName equals info.id and, within it, the first behavior
    /// named info.behaviorName, by invoking its public method named info.commandName with
    /// info.value as the only argument.
    /// </summary>
    public void SetModify(EffectModifInfo info)
    {
        foreach (Effect effect in EffectList)
        {
            if (effect.EffectName == info.id)
            {
                foreach (BehaviorBase behavior in effect.EffectBehaviors.Keys)
                {
                    if (behavior.EffectBehaviorName == info.behaviorName)
                    {
                        // A missing method makes GetMethod return null and Invoke throw; that and
                        // any error from the method itself are caught and logged, and the search
                        // goes on to later matches.
                        try
                        {
                            var method = behavior.GetType().GetMethod(info.commandName);
                            method.Invoke(behavior, new object[] { info.value });
                            // Stops at the first successful call, so only one behavior is changed.
                            return;
                        }
                        catch
                        {
                            Debug.LogError("Failed to modify:\n" + info.ToString());
                        }
                    }
                }
            }
        }

        // Reached whenever no invocation succeeded, including when the effect was never created.
        Debug.LogError("Failed to modify behavior(" + info.behaviorName + ") in effect(" + info.id + ")");
    }
}
