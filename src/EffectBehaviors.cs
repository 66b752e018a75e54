/*
 * Defines timed behaviors that an effect applies to a target object. BehaviorBase holds numeric
 * settings parsed from strings with the invariant culture, plus two flags: IsEnable ends a
 * behavior's main loop, and IsEffective pauses its impact without stopping time. Subclasses look
 * up a component on the target in PerformBehavior and run their work as coroutines on
 * JobMaker.jobMaker, because they are not MonoBehaviours. A positive Duration schedules Stop, and
 * completion is reported through the callback given to the constructor. Restart sets both flags
 * back to true so that an instance can run again.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Globalization;
using System.Linq;

public class BehaviorBase : IRestart
{

    /// <summary>
    /// Receives the finished behavior; every subclass here takes it in its constructor and invokes
    /// it from BehaviorOver.
    /// </summary>
    public delegate void BehaviorOverDelegate(BehaviorBase behavior);
    public BehaviorOverDelegate behaviorOverCallback;
    public enum BehaviorStartTimes
    {
        Beginning,
        Middle,
        End
    }

    string name;
    float value;
    float duration;
    float durationAfterStop;
    BehaviorStartTimes startTime;
    /// <summary>
    /// Seconds between ticks; it stays 1 when never set or when the string does not parse.
    /// </summary>
    float frequency = 1;
    bool isEnable = true;

    bool isEffective = true;

    public BehaviorBase(string aname, BehaviorStartTimes sTime)
    {
        name = aname;
        startTime = sTime;

    }
    public float Value
    {
        get { return value; }
    }
    public float Duration
    {
        get { return duration; }
    }
    public float Frequency
    {
        get { return frequency; }
    }
    public bool IsEnable
    {
        get { return isEnable; }
    }
    public bool IsEffective
    {
        get { return isEffective; }
    }

    public float DurationAfterStop
    {
        get { return durationAfterStop; }
    }
    /// <summary>
    /// Only clears the flag; running coroutines see it at their next check.
    /// </summary>
    public virtual void Stop() { isEnable = false; }
    public virtual void SetEffective(bool effective)
    {
        isEffective = effective;
    }
    /// <summary>
    /// These base versions only log; the subclasses here override them.
    /// </summary>
    public virtual void PerformBehavior(GameObject sender, GameObject target) { Debug.LogWarning("need to add PerformBehavior"); }
    public virtual void BehaviorOver() { Debug.LogWarning("need to add BehaviorOver"); }
    public virtual void SetValue(string value)
    {
        float v;
        // The invariant culture parses "0.5" the same under any locale. On failure the previous
        // value stays, which is 0 for value, duration and durationAfterStop.
        if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
            this.value = v;
        else
            Debug.LogError("Can't convert value(" + value + ") to float");
    }
    public virtual void SetDuration(string duration)
    {
        float v;
        if (float.TryParse(duration, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
            this.duration = v;
        else
            Debug.LogError("Can't convert duration(" + duration + ") to float");
    }
    public virtual void SetFrequency(string frequency)
    {
        float v;
        if (float.TryParse(frequency, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
            this.frequency = v;
        else
            Debug.LogError("Can't convert frequency(" + frequency + ") to float");
    }
    public virtual void SetName(string name)
    {
        this.name = name;
    }
    public virtual void SetDurationAfterStop(string durAfSt)
    {
        float v;
        if (float.TryParse(durAfSt, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
            this.durationAfterStop = v;
        else
            Debug.LogError("Can't convert durationAfterStop(" + durAfSt + ") to float");
    }
    public string EffectBehaviorName
    { get { return name; } }
    public BehaviorStartTimes EffectBehaviorStartTime
    { get { return startTime; } }

    /// <summary>
    /// Reduces value by a whole-number percent, e.g. value 10 with "20" gives 8; a negative percent
    /// raises it. A failed parse sets percentValue to 0, so value is unchanged after the error log.
    /// </summary>
    public virtual void ChangeDeltaValuePercent(string percent)
    {
        int percentValue = 1;
        if (!int.TryParse(percent, out percentValue))
        {
            Debug.LogError("Cannot convert");
        }
        // Round-trips through an invariant string so that the result passes through SetValue.
        SetValue((value - ((value * percentValue) / 100)).ToString(CultureInfo.InvariantCulture));
    }
    /// <summary>
    /// Resets only the flags; parsed settings are kept.
    /// </summary>
    public void Restart()
    {
        isEnable = true;
        isEffective = true;
    }

}
/// <summary>
/// Adds an item to a creature's possible drops for a time; the item id also serves as the behavior
/// name.
/// </summary>
public class DropChanger : BehaviorBase
{
    const BehaviorStartTimes startTime = BehaviorStartTimes.Beginning;
    string ItemID;
    CreatureInventory creatureInventory;
    float chance = 0;
    public DropChanger(string itemId, string _chance, string duration, BehaviorOverDelegate behaviorOverCallback) : base(itemId, BehaviorStartTimes.Beginning)
    {
        ItemID = itemId;
        this.behaviorOverCallback = behaviorOverCallback;
        SetDuration(duration);
        float res;
        // chance stays 0 when the string does not parse.
        if (float.TryParse(_chance, NumberStyles.Float, CultureInfo.InvariantCulture, out res))
            chance = res;
    }
    public override void PerformBehavior(GameObject sender, GameObject target)
    {
        Debug.Log("Dop drop");
        creatureInventory = (CreatureInventory)ComponentSeeker.FindComponentInGameObject(target, typeof(CreatureInventory), ComponentSeeker.SeekPriority.Child);
        if (creatureInventory != null)
        {
            // An existing entry for the item keeps its chance.
            if (!creatureInventory.MayDropable.ContainsKey(ItemID))
                creatureInventory.MayDropable.Add(ItemID, chance);
            // With Duration 0 or less the entry stays and the callback never fires.
            if (Duration > 0)
                JobMaker.jobMaker.StartCoroutine(ItemMayDrop(Duration));
        }
    }
    
    IEnumerator ItemMayDrop(float dur)
    {
            yield return new WaitForSeconds(dur);
            if (creatureInventory != null)
            {
                // Removes the key whether or not this behavior was the one that added it.
                if (creatureInventory.MayDropable.ContainsKey(ItemID))
                    creatureInventory.MayDropable.Remove(ItemID);
            }
            BehaviorOver();
            Stop();
        
    }

    public override void BehaviorOver()
    {
        if (behaviorOverCallback != null)
        {
            behaviorOverCallback(this);
        }
        else
        {
            Debug.LogWarning("behaviorOverCallback didn't set in " + this.GetType().Name);
        }
    }
}
/// <summary>
/// Keeps a named effect on the target ineffective while enabled and for a tail after Stop, then
/// makes it effective again.
/// </summary>
public class EffectBlocker : BehaviorBase
{
    /// <summary>
    /// This constant shadows the base field, so every blocker passes "EffectBlocker" as its
    /// behavior name.
    /// </summary>
    const string name = "EffectBlocker";
    const string description = "EffectBlocker";
    public string targetEffectName = string.Empty;
    const BehaviorStartTimes startTime = BehaviorStartTimes.Beginning;

    public EffectBlocker(string effectName, string aduration, string adurationafterstop, BehaviorOverDelegate behaviorOverCallback) : base(name, BehaviorStartTimes.Beginning)
    {
        targetEffectName = effectName;
        SetDuration(aduration);
        SetDurationAfterStop(adurationafterstop);
        this.behaviorOverCallback = behaviorOverCallback;
    }
    public override void PerformBehavior(GameObject sender, GameObject target)
    {
        MainStats stats = target.GetComponentInChildren<MainStats>();
        // When MainStats is missing or no effect name was given, nothing runs and the callback
        // never fires.
        if (stats != null && targetEffectName != string.Empty)
        {
            JobMaker.jobMaker.StartCoroutine(BlockTargetEffect(stats.effectsController));
            if (Duration > 0)
            {
                JobMaker.jobMaker.StartCoroutine(DisableAfter(Duration));
            }
        }
    }

    IEnumerator BlockTargetEffect(EffectsController effectsController)
    {
        while (IsEnable)
        {
            // Reapplied every Frequency seconds for as long as the behavior is enabled.
            effectsController.SetEffective(targetEffectName, false);
            yield return new WaitForSeconds(Frequency);
        }
        // The tail is counted in Frequency steps rounded up, e.g. durationAfterStop 2.5 at
        // frequency 1 waits 3 s.
        if (DurationAfterStop > 0)
        {
            float remainingTime = DurationAfterStop;
            do
            {
                remainingTime -= Frequency;
                yield return new WaitForSeconds(Frequency);
            } while (remainingTime > 0);
        }
        effectsController.SetEffective(targetEffectName, true);
        BehaviorOver();
    }
    IEnumerator DisableAfter(float duration)
    {
        yield return new WaitForSeconds(duration);
        if (IsEnable)
        {
            Stop();
        }
    }
    public override void BehaviorOver()
    {
        if (behaviorOverCallback != null)
        {
            behaviorOverCallback(this);
        }
        else
        {
            Debug.LogWarning("behaviorOverCallback didn't set in " + this.GetType().Name);
        }
    }
}
/// <summary>
/// Calls a method by name on the target's ControlController through reflection.
/// </summary>
public class RunAction : BehaviorBase
{
    const BehaviorStartTimes startTime = BehaviorStartTimes.Beginning;
    string actionName;
    string auraPath;
    string _duration;
    public RunAction(string name, string aura, string duration, BehaviorOverDelegate behaviorOverCallback) : base(name, BehaviorStartTimes.Beginning)
    {
        actionName = name;
        auraPath = aura;
        this.behaviorOverCallback = behaviorOverCallback;
        SetDuration(duration);
    }
    public override void PerformBehavior(GameObject sender, GameObject target)
    {
        Debug.Log("RunActionPerformactivated");
        ControlController controller = (ControlController)ComponentSeeker.FindComponentInGameObject(target, typeof(ControlController), ComponentSeeker.SeekPriority.Child);
        Type controllerType = controller.GetType();
        // Looks up a public method on the runtime type. The named method must be unique and take a
        // float duration and a string aura path in that order, or the lookup or Invoke throws.
        System.Reflection.MethodInfo method = controllerType.GetMethod(actionName);
        object[] parameters = new object[] { Duration, auraPath };
        // The finish timer starts before the call, so it still runs if the invoked method throws.
        if (Duration > 0)
            JobMaker.jobMaker.StartCoroutine(FinishAfter(Duration));
        method.Invoke(controller, parameters);
    }

    IEnumerator FinishAfter(float dur)
    {
        yield return new WaitForSeconds(dur);
        BehaviorOver();
        Stop();
    }

    public override void BehaviorOver()
    {
        if (behaviorOverCallback != null)
            behaviorOverCallback(this);
        else
            Debug.LogWarning("behaviorOverCallback didn't set in " + this.GetType().Name);
    }
}
/// <summary>
/// Changes a stat by Value every Frequency seconds until stopped, then keeps going for
/// DurationAfterStop.
/// </summary>
public class StatChange : StatChange_Base
{
    public StatChange(string name, string value, string aduration, string adurationafterstop, BehaviorOverDelegate behaviorOverCallback) : base(name, BehaviorStartTimes.Beginning)
    {
        statName = name;
        SetName(name + "Change");
        // A "%" makes Value a percent of the stat's MaxValue. Only the last character is removed,
        // so the sign must come last, e.g. "5%" becomes 5.
        if (value.Contains("%"))
        {
            isPercent = true;
            value = value.Remove(value.Length - 1, 1);
        }
        
        SetValue(value);
        SetDuration(aduration);
        this.behaviorOverCallback = behaviorOverCallback;
        SetDurationAfterStop(adurationafterstop);
    }
    /// <summary>
    /// Same as the first constructor, but also forwards a color to the base and stores it.
    /// </summary>
    public StatChange(string name , string color , string value, string aduration, string adurationafterstop, BehaviorOverDelegate behaviorOverCallback) : base(name, BehaviorStartTimes.Beginning,color)
    {
        statName = name;
        SetName(name + "Change");
        if (value.Contains("%"))
        {
            isPercent = true;
            value = value.Remove(value.Length - 1, 1);
        }
        SetValue(value);
        SetDuration(aduration);
        this.behaviorOverCallback = behaviorOverCallback;
        SetDurationAfterStop(adurationafterstop);
        this.color = color;
    }
    
    const BehaviorStartTimes startTime = BehaviorStartTimes.Beginning;
    string statName;
    bool isPercent = false;
    public override void PerformBehavior(GameObject sender, GameObject target)
    {
        MainStats stats = (MainStats)ComponentSeeker.FindComponentInGameObject(target, typeof(MainStats), ComponentSeeker.SeekPriority.Child);
        // Cleared first, so a missing stat does not leave a target from an earlier run.
        targetStat = null;
        if (stats != null)
        {
            targetStat = stats.GetStat(statName);
            if (targetStat != null)
            {
                // Without a positive Duration, ticks continue until Stop is called elsewhere.
                if (Duration > 0)
                {
                    JobMaker.jobMaker.StartCoroutine(StopAfter(Duration));
                }
                // The stat is passed in, so the coroutine keeps its target even if targetStat
                // changes later.
                JobMaker.jobMaker.StartCoroutine(ChangeStat(targetStat));
            }
            else
            {
                Debug.LogWarning(target.name + " don't have " + statName + " stat");
            }
        }
        else
        {
            Debug.LogWarning(target.name + " don't have Stats component");
        }

        base.PerformBehavior(sender, target);


    }
    IEnumerator ChangeStat(Stat stat)
    {

        // The do-while applies the first tick at once, before any wait. In percent mode, MaxValue
        // 200 and Value 5 add 10 per tick; a negative Value drains the stat.
        do
        {
            // While ineffective, ticks are skipped but their time still passes.
            if (IsEffective)
            {
                if (isPercent)
                {
                    stat.Value += (stat.MaxValue / 100f) * Value;
                }
                else
                {
                    stat.Value += Value;
                }
            }
            yield return new WaitForSeconds(Frequency);
        }
        while (IsEnable);

        // remainingTime is reduced before each tick, so 2 s at frequency 1 gives two more ticks.
        if (DurationAfterStop > 0)
        {
            float remainingTime = DurationAfterStop;
            do
            {
                remainingTime -= Frequency;
                if (IsEffective)
                {
                    if (isPercent)
                    {
                        stat.Value += (stat.MaxValue / 100f) * Value;
                    }
                    else
                    {
                        stat.Value += Value;
                    }
                }
                yield return new WaitForSeconds(Frequency);
            } while (remainingTime > 0);
        }
        BehaviorOver();
    }

    IEnumerator StopAfter(float duration)
    {
        yield return new WaitForSeconds(duration);
        Stop();
    }

    public override void BehaviorOver()
    {
        if (behaviorOverCallback != null)
            behaviorOverCallback(this);
        else
            Debug.LogWarning("behaviorOverCallback didn't set in " + this.GetType().Name);
        base.BehaviorOver();
    }
}
/// <summary>
/// Applies a stat change once and reverts it when the behavior is stopped.
/// </summary>
public class StatChangeValue : StatChange_Base
{
    public StatChangeValue(string name, string value, BehaviorOverDelegate behaviorOverCallback) : base(name, BehaviorStartTimes.Beginning)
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
    /// <summary>
    /// Same as the first constructor, but also forwards a color to the base and stores it.
    /// </summary>
    public StatChangeValue(string name,string color, string value, BehaviorOverDelegate behaviorOverCallback) : base(name, BehaviorStartTimes.Beginning,color)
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
        this.color = color;
    }

    const BehaviorStartTimes startTime = BehaviorStartTimes.Beginning;
    string statName;
    bool isPercent = false;
    public override void PerformBehavior(GameObject sender, GameObject target)
    {
        MainStats stats = (MainStats)ComponentSeeker.FindComponentInGameObject(target, typeof(MainStats), ComponentSeeker.SeekPriority.Child);
        if (stats != null)
        {
            targetStat = stats.GetStat(statName);
            if (targetStat != null)
            {
                // The change is applied once, immediately.
                if (isPercent)
                {
                    targetStat.Value += (targetStat.MaxValue / 100f) * Value;
                }
                else
                {
                    targetStat.Value += Value;
                }
                        
                // There is no duration here, so the change lasts until Stop is called elsewhere.
                JobMaker.jobMaker.StartCoroutine(Wait());
            }
            else
            {
                Debug.LogWarning(target.name + " don't have " + statName + " stat");
            }
        }
        else
        {
            Debug.LogWarning(target.name + " don't have Stats component");
        }

        base.PerformBehavior(sender, target);

    }
    IEnumerator Wait()
    {
        // Checks once per frame whether Stop has been called.
        while(IsEnable)
        {
            yield return new WaitForEndOfFrame();
        }
        // The percent amount is recomputed from the current MaxValue, e.g. +10% of 100 adds 10,
        // but removes 15 if MaxValue has meanwhile become 150.
        if (isPercent)
        {
            targetStat.Value -= (targetStat.MaxValue / 100f) * Value;
        }
        else
        {
            targetStat.Value -= Value;
        }

        BehaviorOver();
    }
    

    public override void BehaviorOver()
    {
        if (behaviorOverCallback != null)
            behaviorOverCallback(this);
        else
            Debug.LogWarning("behaviorOverCallback didn't set in " + this.GetType().Name);
        base.BehaviorOver();
    }
}
