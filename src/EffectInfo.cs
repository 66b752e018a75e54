/*
 * Holds an ability's name and a positional parameter list, and reads those parameters as numbers.
 * Both getters cast the entry to string and parse it. An out-of-range index or an unparsable
 * string logs an error and returns 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectInfo
{
	public string name = string.Empty;
	public List<object> parameters = new List<object>();

	public void Clear()
	{
		name = string.Empty;
		parameters.Clear();
	}

	public float GetFloatParam(int index)
	{
		float result = 0;

		if (index >= 0 && index < parameters.Count) 
		{
			// The cast requires string entries; any other object type throws InvalidCastException.
			// A failed TryParse leaves result at 0, so "abc" returns 0 after the log.
			if (float.TryParse((string)parameters[index], out result))
				return result;

			Debug.LogError("Ability " + name + ": can't convert string(" + parameters[index] + ") to float");
		} 
		else 
			Debug.LogError("Ability " + name + ": GetFloatParam(index(" + index.ToString() + ")) out of range(parameters.count:" + parameters.Count.ToString() + ")");

		return result;
	}

	public int GetIntParam(int index)
	{
		int result = 0;

		if (index >= 0 && index < parameters.Count) 
		{
			if (int.TryParse((string)parameters[index], out result))
				return result;

			Debug.LogError("Ability " + name + ": can't convert string(" + parameters[index] + ") to int");
		} 
		else 
			Debug.LogError("Ability " + name + ": GetFloatParam(index(" + index.ToString() + ")) out of range(parameters.count:" + parameters.Count.ToString() + ")");

		return result;
	}
}
