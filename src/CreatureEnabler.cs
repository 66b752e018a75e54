/*
 * Switches a creature's scripts, visible model and colliders on or off together.
 */
using UnityEngine;

public class CreatureEnabler : ScriptsEnabler {
	
	public void EnableCreature()
	{
		ScriptOn ();
		DrawModel ();
		SwitchCollider (true);
	}

	public void DisableCreature()
	{
		ScriptOff();
		EraseModel();
		SwitchCollider(false);
	}
}
