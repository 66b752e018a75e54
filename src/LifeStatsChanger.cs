using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Changes a Stat by a set amount every delay seconds while enabled, adding for moreBetter and
/// subtracting otherwise, and clamping to the stat's range. The amount comes from Init plus the
/// contributions of senders through AddValue and RemoveValue. With multiEffect all contributions
/// add up; without it only the largest one counts.
/// </summary>
public class LifeStatsChanger : MonoBehaviour
{
	public float delay = 1f;
	public BetterOrientation orientation;
	public bool multiEffect = true;
	/// <summary>
	/// One contribution per sender, so a sender cannot add twice without first being removed.
	/// </summary>
	Dictionary<object, float> valueChangedObjects = new Dictionary<object, float>();
	/// <summary>
	/// The sender whose value counts when multiEffect is off.
	/// </summary>
	object currentEffectObject;
	[SerializeField]
	Stat pAffectedParameter;
	[SerializeField]
	bool enable = false;
	[SerializeField]
	float pValue;
	public Stat affectedParameter
	{
		get
		{
			return pAffectedParameter;
		}
	}

	public bool Enable
	{
		set
		{ 
			enable = value;
			// Uses the string forms of StartCoroutine and StopCoroutine, so a running loop can be
			// stopped by name before a new one starts.
			StopCoroutine("Change");
			if (value)
			{
				StartCoroutine("Change");	
			} 
		}
		get
		{
			return enable;
		}
	}
	public float value
	{
		get
		{
			return pValue;
		}
	}

	public void SetAffectedParameter(Stat affectedParameter)
	{
		pAffectedParameter = affectedParameter;
	}

	void Start()
	{
		Enable = true;
	}

	public void Init(float value)
	{
		this.pValue = value;
	}

	IEnumerator Change()
	{
		while (enable)
		{
			if (affectedParameter != null)
			{
				// For example a stat at 10 with a value of 3 and moreBetter becomes 13, cut down
				// to MaxValue if that is lower.
				affectedParameter.Value = Mathf.Clamp(affectedParameter.Value + (value * (orientation == BetterOrientation.moreBetter ? 1 : -1)), affectedParameter.MinValue, affectedParameter.MaxValue);
			}
			yield return new WaitForSeconds(delay);
		}
	}

	public void AddValue(object sender, float value)
	{
		if (!valueChangedObjects.ContainsKey(sender))
		{
			valueChangedObjects.Add(sender, value);

			if (!multiEffect)
			{
				// When a second sender arrives, the current sender's value is taken out and
				// ResetValue adds the largest. With A at 2 and then B at 5, the value goes from 2
				// to 5.
				if (valueChangedObjects.Count > 1)
				{
					if (currentEffectObject != null)
						pValue -= valueChangedObjects[currentEffectObject];
					ResetValue();
				}
				else
				{
					currentEffectObject = sender;
					pValue += value;
				}
			}
			else
			{
				pValue += value;
			}
		}
	}

	public void RemoveValue(object sender)
	{
		if (valueChangedObjects.ContainsKey(sender))
		{
			// Removing the counted sender takes its value out and switches to the largest one
			// left, if any.
			if (sender.Equals(currentEffectObject))
			{
				pValue -= valueChangedObjects[sender];
				valueChangedObjects.Remove(sender);
				ResetValue();
			}
			else
			{
				if (multiEffect)
					pValue -= valueChangedObjects[sender];
				valueChangedObjects.Remove(sender);
			}
		}
	}

	void ResetValue()
	{
		if (valueChangedObjects.Count > 0)
		{
			object obj = null;
			// Starting at float.MinValue lets any stored value win the first comparison, negative
			// ones included.
			float resultValue = float.MinValue;
			foreach (object key in valueChangedObjects.Keys)
			{
				if (valueChangedObjects[key] > resultValue)
				{
					obj = key;
					resultValue = valueChangedObjects[key];
				}
			}
			if (obj != null)
			{
				currentEffectObject = obj;
				pValue += valueChangedObjects[currentEffectObject];
			}
		}
	}
}
