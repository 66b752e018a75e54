/*
 * Finds a stacking combination for a Stackable effect that was just added and removes the effects
 * it uses up. Conditions come from the stack balance, which maps an effect ID to a list of
 * required effect counts and a result effect ID.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectStackController
{

    private EffectsController effectController;
    private Dictionary<string, List<EffectStackSystem.StackCondition>> balance;
    
    public EffectStackController(EffectsController effectController)
    {
        this.effectController = effectController;
        this.balance = EffectStackSystem.GetInstance().Balance;
    }

    /// <summary>
    /// Checks the conditions for the effect in list order and uses the first one that is met. An
    /// effect with no balance entry makes the dictionary lookup throw.
    /// </summary>
    public string GetStackEffect(string currEffect)
    {
        string res = string.Empty;
        for (int i = 0; i < balance[currEffect].Count; i++)
        {
            res = CheckCondition(balance[currEffect][i]);
            if (res != string.Empty)
            {
                CreateEffect(currEffect, balance[currEffect][i]);
                return res;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Returns the result ID only when every required effect has at least its count active, and an
    /// empty string otherwise.
    /// </summary>
    private string CheckCondition(EffectStackSystem.StackCondition condition)
    {
        foreach (KeyValuePair<string, int> effect in condition.quaredEffectIDS)
        {
            if (!FindEffects(effect))
            {
                return string.Empty;
            }
        }
        return condition.resultEffectID;
    }

    private bool FindEffects(KeyValuePair<string,int> effect)
    {
        return effectController.GetActiveEffects(effect.Key) != null && effectController.GetActiveEffects(effect.Key).Count >= effect.Value;
    }

    private void CreateEffect(string currEffectID, EffectStackSystem.StackCondition condition)
    {
        // NewEffect conditions give the result effect without removing any of the active effects
        // they require.
        if(condition.type == EffectStackSystem.StackEffectCreateType.NewEffect)
        {
            return;
        }
        int currEffQuanty = condition.quaredEffectIDS[currEffectID];
        switch(condition.type)
        {
            case EffectStackSystem.StackEffectCreateType.DellAll_NewEffect:
                // For DellAll_NewEffect one fewer of the triggering effect is removed. With 3
                // Poison and 1 Burn required and Poison triggering, 2 Poison and 1 Burn are
                // removed.
                currEffQuanty--;
                break;
        }
        foreach (KeyValuePair<string, int> effect in condition.quaredEffectIDS)
        {
            int quanty = effect.Key == currEffectID ? currEffQuanty : effect.Value;
            for (int i = 0; i < quanty; i++) {
                // RemoveEffect by ID removes the oldest active effect of that name each time.
                effectController.RemoveEffect(effect.Key);
            }
        }
    }
}
