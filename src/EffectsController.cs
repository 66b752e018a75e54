/*
 * Keeps a GameObject's active effects grouped by effect name, in the order they were added.
 * AddEffect applies the overlay rule for the effect's type, and for Stackable effects it asks
 * EffectStackController for a combined effect, which is added in place of the triggering one.
 * Effects are applied through UseEffect, which subscribes EffectOver so an effect that ends on its
 * own is removed from the list. When an effect leaves a list, the next one is made effective, and
 * the list is dropped once it is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EffectsController : MonoBehaviour
{
    public delegate void EffectChange(Effect effect);
    public event EffectChange effectAdded;
    public event EffectChange effectRemoved;
    /// <summary>
    /// These events are raised only for effects that are visible in the panel.
    /// </summary>
    public event EffectChange effectIsOver;

    /// <summary>
    /// Each list is in order of addition, so index 0 is the oldest active instance.
    /// </summary>
    private Dictionary<string, List<Effect>> activeEffects = new Dictionary<string, List<Effect>>();

    public Dictionary<string, List<Effect>> ActiveEffects
    {
        get
        {
            return activeEffects;
        }
    }

    public EffectStackController EffectStackController
    {
        get
        {
            if(effectStackController == null)
            {
                effectStackController = new EffectStackController(this);
            }
            return effectStackController;
        }
    }

    private EffectStackController effectStackController;

    public void AddEffectFromItem(GameObject sender, Effect effect, string itemID)
    {
        // The chance is a percent from the item's balance entry; 100 always applies, and 40
        // applies when the roll is 0.4 or less.
        int chance = (int)ItemSystem.GetInstance().GetBalance(itemID).effects[effect.EffectName].chance;
        if (chance == 100 || UnityEngine.Random.Range(0f, 1f) <= chance / 100f)
        {
            AddEffect(sender, effect);
        }
    }

    public void AddEffect(GameObject sender, Effect effect)
    {
        if (effect.usePopupInfo == true)
        {
            // The popup appears at the player's position, whichever object this controller is on.
            PopUpWorldTextController.CreatePopUpText(LocalizationSystem.GetInstance().GetText(effect.EffectName), GUICanvasSoul.Instance.PlayerObject.transform.position);
        }

        Debug.Log("Effect " + effect.EffectName + " added");
        if (!activeEffects.ContainsKey(effect.EffectName))
        {
            activeEffects.Add(effect.EffectName, new List<Effect>());
        }
        List<Effect> effects = activeEffects[effect.EffectName];
        // The effect is in the list before the overlay rules run, so the stack check counts it
        // too.
        effects.Add(effect);

        bool useEffect = true;
        switch (effect.EffectOverlayType)
        {
            case EffectOverlayType.OneExistOneEffective:
                if(effects.Count > 1)
                {
                    // Breaks every earlier instance so only the newest one acts.
                    for(int i =0;i<effects.Count-1;i++)
                    {
                        effects[i].BreakEffect();
                    }
                }
                break;
            case EffectOverlayType.ManyExistOneEffective:
                if (effects.Count > 1)
                {
                    // The newest instance is added but marked not effective, so the oldest stays
                    // the one that acts.
                    effects[effects.Count - 1].SetEffective(false);
                }
                break;
            case EffectOverlayType.Stackable:
                string stackEffectID = EffectStackController.GetStackEffect(effect.EffectName);
                if(stackEffectID != string.Empty)
                {
                    // The triggering effect stays in the list without being applied, and the
                    // combined effect is added through a recursive call.
                    useEffect = false;
                    effect = EffectsSystem.GetInstance().CreateEffect(stackEffectID);
                    AddEffect(sender, effect);
                }
                break;
        }
        if (useEffect)
        {
            UseEffect(sender, effect);
        }

        if (sender.name == "PlayerPrefab")
        {
            if (effect.EffectName == "Eff_Poison")
            {
                Singleton<MindClasses.MindSystem>.GetInstance().ShowMind("FirstPoison", true, 100, 4f);
            }
        }        
    }

    private void UseEffect(GameObject sender, Effect effect)
    {
        effect.EffectOverEvent += EffectOver;
        // The effect is applied to the object found by searching for MainStats, with priority
        // given to parents.
        effect.UseEffect(sender, ComponentSeeker.FindComponentInGameObject(gameObject, typeof(MainStats), ComponentSeeker.SeekPriority.Parent).gameObject);

        if (effectAdded != null)
            if (effect.EffectIsVisibleInPanel)
            {
                effectAdded(effect);
            }

    }

    public void RemoveEffect(GameObject sender, Effect effect)
    {
        // Listeners are told before the effect is broken and removed.
        if (effectRemoved != null)
            if (effect.EffectIsVisibleInPanel)
            {
                effectRemoved(effect);
            }

        Debug.Log("Effect " + effect.EffectName + " RemoveEffect called");
        List<Effect> activeEffects = GetActiveEffects(effect.EffectName);
        if (activeEffects != null)
        {
            // The effect is broken only if it is still in the active list.
            if (activeEffects.Contains(effect))
            {
                effect.BreakEffect();
            }
            DeleteEffectFromActiveList(activeEffects, effect);
        }
    }
    public void RemoveEffect(string effectId)
    {
        List<Effect> activeEffects = GetActiveEffects(effectId);
        if (activeEffects != null && activeEffects.Count > 0)
        {
            // Only the oldest instance of this name is removed.
            Effect effect = activeEffects[0];
            effect.BreakEffect();
            if (effectRemoved != null)
                if (effect.EffectIsVisibleInPanel)
                {
                    effectRemoved(effect);
                }

            DeleteEffectFromActiveList(activeEffects, effect);
            Debug.Log("Effect " + effectId + " RemoveEffect called");
        }
    }

    public void EffectOver(Effect effect)
    {
        if (effectIsOver != null)
            if (effect.EffectIsVisibleInPanel)
            {
                effectIsOver(effect);
            }

        List<Effect> activeEffects = GetActiveEffects(effect.EffectName);
        if (activeEffects != null)
        {
            if (activeEffects.Contains(effect))
            {
                DeleteEffectFromActiveList(activeEffects, effect);
            }
        }
        Debug.Log("Effect " + effect.EffectName + " EffectOver called");
        // Unsubscribing before Restart keeps the handler from being added again when the effect is
        // reused.
        effect.EffectOverEvent -= EffectOver;
        effect.Restart();
    }

    private void DeleteEffectFromActiveList(List<Effect> effects, Effect effect)
    {
        effects.Remove(effect);
        if (effects.Count > 0)
        {
            // A Stackable effect that was stored but never applied has no target, so it is applied
            // when it becomes first in line.
            if(effects[0].EffectOverlayType == EffectOverlayType.Stackable && effects[0].EffectTarget == null)
            {
                UseEffect(gameObject, effects[0]);
            }
            effects[0].SetEffective(true);
        }
        else
        {
            // Drops the name's list once it is empty, so GetActiveEffects returns null for it.
            activeEffects.Remove(effect.EffectName);
        }
    }

    public void SetEffective(string effectName, bool effective)
    {
        List<Effect> activeEffects = GetActiveEffects(effectName);
        if (activeEffects != null)
        {
            // Only the first instance is toggled, and only for these three overlay types.
            switch (activeEffects[0].EffectOverlayType)
            {
                case EffectOverlayType.OneExistOneEffective:
                case EffectOverlayType.ManyExistOneEffective:
                case EffectOverlayType.Stackable:
                    activeEffects[0].SetEffective(effective);
                    break;
            }
        }
    }
    public List<Effect> GetActiveEffects(string name)
    {
        if (activeEffects.ContainsKey(name))
        {
            return activeEffects[name];
        }
        return null;
    }

}
