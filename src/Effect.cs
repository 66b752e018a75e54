/*
 * Groups behaviors into one effect and tracks when they have all finished. Each behavior maps to
 * an active flag. AddBehavior adds it as true, and UseEffect records sender and target and runs
 * the behaviors that start at the beginning. Behaviors report back through BehaviorOver, which
 * clears their flag, and once no flag is true EffectOverEvent fires with this effect.
 * SetEffective, Restart and BreakEffect pass through to every behavior.
 */
using UnityEngine;
using System.Collections.Generic;

public class Effect : IRestart, IStackableEffect
{
	public delegate void SimpleVoidDelegate(Effect effect);
	public event SimpleVoidDelegate EffectOverEvent;

	public bool usePopupInfo{get;set;}

	#region Fields

	string name;
	public string EffectName{get{return this.name;}}
	EffectOverlayType overlayType;
	public EffectOverlayType EffectOverlayType{get{return overlayType;}}

	/// <summary>
	/// A value of true means the behavior still counts as running. AddBehavior sets it to true, so
	/// a behavior that never starts keeps the effect from ending.
	/// </summary>
	Dictionary<BehaviorBase, bool> behaviors;
	public Dictionary<BehaviorBase, bool> EffectBehaviors
	{
		set{behaviors = value;}
		get{return behaviors;}
	}

	GameObject sender;
	public GameObject EffectTarget{get{return target;}}
	GameObject target;
	public GameObject EffectSender{get{return sender;}}
	
	string stackableEffectID;
	public string EffectStackableID
	{
		set{stackableEffectID = value;}
		get{return stackableEffectID;}
	}

	int stackableCount;
	public int EffectStackableCount
	{
		set{stackableCount = value;}
		get{return stackableCount;}
	}

	int cooldown;
	public int EffectCooldown{get{return cooldown;}}

    bool isVisibleInPanel;
    public bool EffectIsVisibleInPanel {
        get { return isVisibleInPanel; }
        set { isVisibleInPanel = value; }
    }
    
    string auraPath;
    public string EffectAuraPath {
        get { return auraPath; }
        set { auraPath = value; }
    }

    string texturePath;
    public string EffectTexturePath {
        get { return texturePath; }
        set { texturePath = value; }
    }
	
	bool isEffective = true;
	public bool IsEffective{get{return isEffective;}}
	#endregion

	#region Public methods

	public Effect(string aname, EffectOverlayType aoverlayType)
	{
		name = aname;
		overlayType = aoverlayType;
		behaviors = new Dictionary<BehaviorBase, bool>();
		cooldown = 0;
	}

	public void UseEffect(GameObject sender, GameObject target)
	{
		this.sender = sender;
		this.target = target;

		// Iterates a copy of the keys because setting behaviors[bhv] would invalidate an
		// enumerator over the dictionary. That happens here, and also in BehaviorOver when
		// PerformBehavior calls it back synchronously.
		List<BehaviorBase> bhvs = new List<BehaviorBase>(behaviors.Keys);

		foreach (BehaviorBase bhv in bhvs) 
		{
			if (bhv.EffectBehaviorStartTime == BehaviorBase.BehaviorStartTimes.Beginning) 
			{
				behaviors[bhv] = true;
				bhv.PerformBehavior(sender, target);
			}
		}
	}

	public void BreakEffect()
	{
		foreach (var item in behaviors.Keys) 
		{
			item.Stop();
		}
	}

	/// <summary>
	/// Sets the effective state of the effect and passes it to all its behaviors.
	/// Also useful to set false, for example, when game paused.
	/// </summary>
	/// <param name="value">If set to <c>true</c> value.</param>
	public void SetEffective(bool value)
	{
		isEffective = value;

		foreach (var item in behaviors.Keys) 
		{
			item.SetEffective(value);
		}
	}

	public void BehaviorOver(BehaviorBase behavior)
	{
		behaviors[behavior] = false;

		// Example: with two behaviors, one reporting over leaves the other true, so nothing fires.
		// When the second reports, ContainsValue(true) is false and the event fires. An effect
		// whose only behavior finishes inside PerformBehavior fires during UseEffect.
		if (behaviors.ContainsValue(true) == false && EffectOverEvent != null)
			EffectOverEvent(this);
	}

	public int GetStackCount()
	{
		return stackableCount;
	}
	
	public Effect GetStackedEffect()
	{
		// Builds a fresh effect from the stackable id. EffectsSystem throws if that id is not in
		// its list.
		return EffectsSystem.GetInstance().CreateEffect(stackableEffectID);
	}

	public void AddBehavior(BehaviorBase newBehavior)
	{
		behaviors.Add(newBehavior, true);
	}

	public void Restart()
	{
		isEffective = false;

		foreach (var item in behaviors.Keys) 
		{
			item.Restart();
		}
	}
	#endregion
}
