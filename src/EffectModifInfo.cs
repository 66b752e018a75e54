/*
 * Plain record of four strings naming an id, a behavior, a command and a value. Clear resets each
 * to empty, and ToString prints them one per line.
 */
using UnityEngine;

public class EffectModifInfo
{
	public string id = string.Empty;
	public string behaviorName = string.Empty;
	public string commandName = string.Empty;
	public string value = string.Empty;

	public void Clear()
	{
		id = behaviorName = commandName = value = string.Empty;
	}

	public override string ToString()
	{
		string result = "id:" + id + "\nbehaviorName:" + behaviorName + "\ncommandName:" + commandName + "\nvalue:" + value + "\n";
		return result;
	}
}
