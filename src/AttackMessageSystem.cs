/*
 * Builds the "Attack" message an actor sends to a target, holding rolled damage, weapon effects,
 * weapon type and a crit flag. GetGeneratedMessage stores the target and then calls
 * GetDamageValue, GetEffects and GetWeaponType in that order. GetDamageValue reads the stored
 * target for the backstab test and leaves the crit flag in a field, which the message copies
 * before the flag is cleared. It also wears down the equipped weapon, and a weapon that breaks is
 * popped from the equipment before the later lookups run.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackMessageSystem : BaseMessageSystem
{
    public const string MessageName = "Attack";
    private bool isCrit;
    /// <summary>
    /// Holds the same object as SenderLogic, cast to ActorLogic so that equipment, sound and
    /// transform can be reached.
    /// </summary>
    private ActorLogic senderActorLogic;
    /// <summary>
    /// Set by each GetGeneratedMessage call so GetDamageValue can reach the target for the backstab
    /// angle.
    /// </summary>
    private MainLogic _target;
    public AttackMessageSystem(MainLogic senderLogic) : base(MessageName, senderLogic)
    {
        // An explicit cast, so the sender must be an ActorLogic or null, or the cast throws.
        senderActorLogic = (ActorLogic)senderLogic;
    }

    public override Message GetGeneratedMessage(MainLogic target)
    {
        // Must be stored before GetDamageValue runs, because the backstab check reads _target.
        this._target = target;
        AttackMessage attackMessage = new AttackMessage(GetDamageValue().ToString(), SenderLogic, target);
        // Runs after the damage roll, so a weapon broken during that roll is no longer in the
        // equipment when effects are collected.
        List<Effect> effectList = GetEffects();
        foreach (Effect effect in effectList)
        {
            attackMessage.AddEffect(effect);
        }
        attackMessage.WeaponType = GetWeaponType();   
        attackMessage.IsCrit = isCrit;
        // Cleared after copying so the next message starts as a non-crit unless a new roll sets it
        // again.
        isCrit = false;
        return attackMessage;
    }

    /// <summary>
    /// Get DamageValue from enemy and weapon
    /// </summary>
    /// <returns></returns>
    private float GetDamageValue()
    {
        // Stays 0 when the sender has no stats or no AttackForce stat.
        float damage = 0;
        float globalModifier = 1;
        if (senderActorLogic != null && SenderLogic.Stat!=null) {
            MainStats stats = SenderLogic.Stat;
            Stat attackForce = stats.GetStat("AttackForce");
            Stat critChance = stats.GetStat("CritChance");
            if (critChance != null)
            {
                float critChanceValue = critChance.Value;
                if (isBackstab(SenderLogic.transform, _target.transform))
                    critChanceValue *= 2;
                // The int overload of Random.Range gives 0 to 99, so CritChance works as a
                // percent: 25 crits on rolls 0 to 24, and a backstab doubles it to 50.
                if (Random.Range(0, 100) < critChanceValue)
                {
                    isCrit = true;
                    globalModifier = stats.GetStat("CritModifier").Value;
                }
            }
            if (attackForce != null)
            {
                // The AttackForce range is widened by the weapon's balance range. For example
                // 5..10 plus a weapon's 3..6 gives 8..16.
                float damageMin = attackForce.MinValue;
                float damageMax = attackForce.MaxValue;
                if(senderActorLogic.GetEquipment!=null)
                {
                    ItemObject weapon = senderActorLogic.GetEquipment.GetItemObject(ItemSystem.ItemType.Weapon);
                    if (weapon != null)
                    {
                        damageMin += WeaponSystem.GetInstance().GetBalance(weapon.Id).minValue;
                        damageMax += WeaponSystem.GetInstance().GetBalance(weapon.Id).maxValue;
                        //  Decrease item Durability
                        if (weapon.Durability > 1)
                        {
                            weapon.Durability -= 1;
                        } else
                        {
                            PopUpWorldTextController.CreatePopUpText(weapon.Id.Replace("Item:", string.Empty).ToUpper() + " " + LocalizationSystem.GetInstance().GetText("Item:Broken"), senderActorLogic.myTransform.position+Vector3.up);
                            senderActorLogic.GetMainSound.PlaySound("ItemBroken", true);
                            senderActorLogic.GetEquipment.PopItemObject(ItemSystem.ItemType.Weapon);
                            ((PlayerLogic)GUICanvasSoul.Instance.GUICanvasPlayerLogic).NotifyObservers();
                        }
                    }
                }
                // For example a roll of 12 with a CritModifier of 1.5 gives 18, and an AttackForce
                // Bonus of 20 then adds 20 percent for 21.6.
                damage = Random.Range(damageMin, damageMax) * globalModifier;
                //percent
                damage += damage *attackForce.Bonus/100;
            }
        }
        else
        {
            Debug.LogError("Failed to generate message. " + GetType().Name + " dont have logic or stat");
        }
        return damage;
    }

    /// <summary>
    /// Get effects from equiped weapon
    /// </summary>
    /// <returns></returns>
    private List<Effect> GetEffects()
    {
        // Each weapon effect is added on its own roll, and then one effect for each unlocked drop
        // item is always added.
        List<Effect> effects = new List<Effect>();
        if (senderActorLogic != null && senderActorLogic.GetEquipment!=null) {
            ItemObject weapon = senderActorLogic.GetEquipment.GetItemObject(ItemSystem.ItemType.Weapon);
            if (weapon != null)
            {
                foreach (Effect effect in weapon.EffectList)
                {
                        // The chance is a percent from the item balance. At 100 the roll is
                        // skipped; at 30 the effect is added when Random.Range(0f, 1f) gives 0.3
                        // or less.
                        int chance = (int)ItemSystem.GetInstance().GetBalance(weapon.Id).effects[effect.EffectName].chance;
                        if (chance == 100 || Random.Range(0f, 1f) <= chance / 100f)
                        {
                            effects.Add(effect);
                        }
                }
            }
            if (SenderLogic.Stat.UnlockedDropItems.Count > 0)
            {
                foreach (string str in SenderLogic.Stat.UnlockedDropItems.Keys)
                {
                   // The effect ID is "Eff_" followed by the unlocked item key.
                   effects.Add(EffectsSystem.GetInstance().CreateEffect("Eff_" + str));
                }
            }
        }
        return effects;
    }

    /// <summary>
    /// Get WeaponType
    /// </summary>
    /// <returns></returns>
    private ItemSystem.WeaponType GetWeaponType()
    {
        // Falls back to Fist when the sender has no equipment or no weapon equipped.
        ItemObject weapon = null;
        if (senderActorLogic != null && senderActorLogic.GetEquipment!=null)
        {
            weapon = senderActorLogic.GetEquipment.GetItemObject(ItemSystem.ItemType.Weapon);
        }
        if (weapon != null)
        {
            return senderActorLogic.GetEquipment.GetItemObject(ItemSystem.ItemType.Weapon).WeaponType;
        }
        else
        {
            return ItemSystem.WeaponType.Fist;
        }
    }
    /// <summary>
    /// Returns true when the attacker stands within 40 degrees of straight behind the target.
    /// </summary>
    private bool isBackstab(Transform attacker, Transform target)
    {
        // The vector from the target to the attacker is compared with the target's back direction
        // (-forward), using acos of the normalized dot product.
        Vector3 targetDir = attacker.position - target.position;
        float angle = Mathf.Acos(Vector3.Dot(targetDir, -target.forward) / (targetDir.magnitude * target.forward.magnitude));
        // Converts radians to degrees. An attacker straight behind gives 0 and counts; one at the
        // target's side gives 90 and does not.
        float acosAngle = angle * 180 / Mathf.PI;
        if (acosAngle > 40.0f)
            return false;
        return true;
    }
}
