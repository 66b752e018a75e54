/*
 * Behaviors that change a named Stat on the target's MainStats, built by EffectsSystem from string
 * parameters. StatChange_Base can add an effect colour to the stat while active. StatCoeffChange
 * adds to CoeffDelta and takes the amount back once IsEnable turns false. StatOnceChange adds to
 * Value and reports completion at once. StatTempChange adds to Value and subtracts the change
 * after Duration seconds. These three report completion through the callback passed as the last
 * constructor argument, and that callback tells the owning Effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StatChange_Base : BehaviorBase
{
	protected Stat targetStat;
	bool isColorize;
	Color currentColor;
	protected string color = "FFFFFFFF";

	public StatChange_Base(string name, BehaviorStartTimes sTime) : base(name, sTime)
	{
		isColorize = false;
	}

	public StatChange_Base(string name, BehaviorStartTimes sTime, string color) : base(name, sTime)
	{
		isColorize = true;
		// Parses an HTML colour string such as "#FF0000" into currentColor.
		ColorUtility.TryParseHtmlString(color, out currentColor);
	}

	public override void PerformBehavior(GameObject sender, GameObject target)
	{
		// The colour steps run only for instances built with the colour constructor.
		if (isColorize == false) return;
		targetStat.AddEffectColor(currentColor);
	}

	public override void BehaviorOver()
	{
		if (isColorize == false) return;
		targetStat.RemoveEffectColor(currentColor);
	}
}

/// <summary>
/// Меняет переменную до окончания эффекта, после чего возвращает её назад.
/// </summary>
public class StatCoeffChange : BehaviorBase
{
	const BehaviorStartTimes startTime = BehaviorStartTimes.Beginning;

	string statName;
	bool isPercent;

	Stat targetStat;

	public StatCoeffChange(string name, string value, BehaviorOverDelegate behaviorOverCallback) : base(name, BehaviorStartTimes.Beginning)
	{
		statName = name;
		SetName(name + "Change");

		// A % marks a percentage of MaxValue. The last character is dropped before parsing, so
		// "10%" becomes "10".
		if (value.Contains("%")) 
		{
			isPercent = true;
			value = value.Remove(value.Length - 1, 1);
		}

		SetValue(value);
		this.behaviorOverCallback = behaviorOverCallback;
	}

	public override void PerformBehavior(GameObject sender, GameObject target)
	{
		MainStats targetStats = (MainStats)ComponentSeeker.FindComponentInGameObject(target, typeof(MainStats), ComponentSeeker.SeekPriority.Child);

		if (targetStats != null) 
		{
			targetStat = targetStats.GetStat(statName);

			if (targetStat != null) {
				// Example: MaxValue 200 with "10%" adds 200/100*10 = 20 to CoeffDelta; a plain
				// "10" adds 10.
				targetStat.CoeffDelta += isPercent ? (targetStat.MaxValue / 100) * Value : Value;
				// Runs on the JobMaker.jobMaker host; Wait keeps the change in place until
				// IsEnable turns false.
				JobMaker.jobMaker.StartCoroutine(Wait());
			} 
			else 
				Debug.LogWarning(target.name + " don't have " + statName + " stat");
		} 
		else 
			Debug.LogWarning(target.name + " don't have Stats component");
	}

	IEnumerator Wait()
	{
		while (IsEnable) 
		{
			yield return new WaitForEndOfFrame();
		}

		// The amount is recomputed from the current MaxValue, so it equals what was added only
		// while MaxValue is unchanged.
		targetStat.CoeffDelta -= isPercent ? (targetStat.MaxValue / 100) * Value : Value;
		BehaviorOver();
	}

	public override void BehaviorOver()
	{
		if (behaviorOverCallback != null)
			behaviorOverCallback(this);
		else
			Debug.LogWarning("behaviorOverCallback didn't set in " + GetType().Name);
	}
}

/// <summary>
/// Единоразово меняет переменную
/// </summary>
public class StatOnceChange : StatChange_Base
{
	const BehaviorStartTimes startTime = BehaviorStartTimes.Beginning;

	string statName;
	bool isPercent;

	public StatOnceChange(string name, string value, BehaviorOverDelegate behaviorOverCallback) : base(name, BehaviorStartTimes.Beginning)
	{
		statName = name;
		SetName(name + "Change");

		if (value.Contains("%")) 
		{
			isPercent = true;
			value = value.Remove(value.Length - 1, 1);
		}

		SetValue(value);
		this.behaviorOverCallback = behaviorOverCallback;
	}

	public override void PerformBehavior(GameObject sender, GameObject target)
	{
		MainStats targetStats = (MainStats)ComponentSeeker.FindComponentInGameObject(target, typeof(MainStats), ComponentSeeker.SeekPriority.Child);

		if (targetStats != null) 
		{
			targetStat = targetStats.GetStat(statName);

			if (targetStat != null)
				targetStat.Value += isPercent ? (targetStat.MaxValue / 100) * Value : Value;
			else
				Debug.LogWarning(target.name + " don't have " + statName + " stat");
		} 
		else 
			Debug.LogWarning(target.name + " don't have Stats component");

		// Completion is reported right after the one-time change, so the owning Effect can end
		// inside its own UseEffect call.
		BehaviorOver();
		Stop();

		base.PerformBehavior(sender, target);
	}

	public override void BehaviorOver()
	{
		if (behaviorOverCallback != null)
			behaviorOverCallback(this);
		else
			Debug.LogWarning("behaviorOverCallback didn't set in " + GetType().Name);

		base.BehaviorOver();
	}
}

/// <summary>
/// Меняет переменную на определённоем количестве времени
/// </summary>
public class StatTempChange : StatChange_Base
{
	const BehaviorStartTimes startTime = BehaviorStartTimes.Beginning;

	string statName;
	bool isPercent;
	float addedValue;
	
	public StatTempChange(string name, string value, string aduration, BehaviorOverDelegate behaviorOverCallback) : base(name, BehaviorStartTimes.Beginning)
	{
		statName = name;
		SetName(name + "TempChange");

		if (value.Contains("%")) 
		{
			isPercent = true;
			value = value.Remove(value.Length - 1, 1);
		}
		
		SetValue(value);
		SetDuration(aduration);
		this.behaviorOverCallback = behaviorOverCallback;
	}
	
	public override void PerformBehavior(GameObject sender, GameObject target)
	{
		// Unlike the other classes, this uses GetComponentInChildren directly and logs nothing
		// when the stats or the stat are missing.
		MainStats targetStats = target.GetComponentInChildren<MainStats>();
		targetStat = null;

		if (targetStats != null) 
		{
			targetStat = targetStats.GetStat(statName);
			
			if (targetStat != null) 
				JobMaker.jobMaker.StartCoroutine(ChangeForDuration(targetStat));
		}

		base.PerformBehavior(sender, target);
	}

	IEnumerator ChangeForDuration(Stat stat)
	{
		float startValue = stat.Value;
		addedValue = 0;

		if (isPercent) 
			stat.Value += (stat.MaxValue / 100) * Value;
		else 
			stat.Value += Value;

		// Records the measured change in Value, and that is what gets undone. Example: Value 50,
		// MaxValue 100 and "20%" add 20, so 20 is later subtracted.
		addedValue = stat.Value - startValue;

		yield return new WaitForSeconds(Duration);

		// addedValue is zeroed before Stop runs, so Stop's own subtraction removes nothing more.
		stat.Value -= addedValue;
		addedValue = 0;

		BehaviorOver();
		Stop();
	}

	public override void Stop ()
	{
		// Undoes whatever change is still recorded and zeroes it. A Stop during the wait therefore
		// leaves the coroutine's later subtraction at 0.
		targetStat.Value -= addedValue;
		addedValue = 0;

		base.Stop ();
	}
	
	public override void BehaviorOver()
	{
		if (behaviorOverCallback != null)
			behaviorOverCallback(this);
		else
			Debug.LogWarning("behaviorOverCallback didn't set in " + GetType().Name);

		base.BehaviorOver();
	}
}
