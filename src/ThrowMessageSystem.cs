/*
 * Builds the "Throw" message for a thrown item, with damage rolled from the item's weapon balance
 * and the item's on-hit effects. Callers use the two-argument method, which stores the item before
 * the damage roll and effect collection read it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ThrowMessageSystem : BaseMessageSystem
{
    public const string MessageName = "Throw";
    private ItemObject throwItemObject;
    public ThrowMessageSystem(MainLogic senderLogic) : base(MessageName, senderLogic)
    {
    }

    /// <summary>
    /// Does not override the base method because it takes an extra parameter; the inherited
    /// one-argument call returns null.
    /// </summary>
    public virtual Message GetGeneratedMessage(MainLogic target,ItemObject throwItemObject)
    {
        this.throwItemObject = throwItemObject; 
        ThrowMessage throwMessage = new ThrowMessage(GetDamageValue().ToString(), SenderLogic, target);
        foreach (Effect effect in GetEffects())
        {
            throwMessage.AddEffect(effect);
        }
        return throwMessage;
    }

    /// <summary>
    /// Get DamageValue from enemy and weapon
    /// </summary>
    /// <returns></returns>
    private float GetDamageValue()
    {
        string id = throwItemObject.Id;
        // An item with a ParentId takes its damage range from the parent's weapon balance.
        if (throwItemObject.ParentId != string.Empty)
        {
            id = throwItemObject.ParentId;
        }
        float damageMin = WeaponSystem.GetInstance().GetBalance(id).minValue;
        float damageMax = WeaponSystem.GetInstance().GetBalance(id).maxValue;
        // The float Random.Range can return any value from min to max, both included.
        return Random.Range(damageMin, damageMax);
    }

    /// <summary>
    /// Get effects from equiped weapon
    /// </summary>
    /// <returns></returns>
    private List<Effect> GetEffects()
    {
        List<Effect> effects = new List<Effect>();
        if (SenderLogic != null) {
            if (throwItemObject != null)
            {
                foreach (Effect effect in throwItemObject.EffectList)
                {
                    // Only effects whose balance entry is marked usableOnHit are added. This
                    // lookup uses the item's own Id, not its ParentId.
                    if (ItemSystem.GetInstance().GetBalance(throwItemObject.Id).effects[effect.EffectName].usableOnHit)
                        effects.Add(effect);
                }
            }
            if (SenderLogic.Stat.UnlockedDropItems.Count > 0)
            {
                foreach (string str in SenderLogic.Stat.UnlockedDropItems.Keys)
                {
                    // Effects from unlocked drop items are added to every throw, without any roll.
                    effects.Add(EffectsSystem.GetInstance().CreateEffect("Eff_" + str));
                }
            }
        }
        return effects;
    }
}
