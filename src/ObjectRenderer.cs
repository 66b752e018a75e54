/*
 * When no camera sees the object any longer, hides its own model, shows the target's model and
 * disables scripts.
 */
using UnityEngine;

public class ObjectRenderer : ScriptsEnabler {

	// Use this for initialization
	protected override void Awake ()
    {
        base.Awake();
	}
	
	public void OnBecameInvisible() 
	{
		EraseModel ();
		if (target != null) {
			target.DrawModel ();
		}
		ScriptOff ();
	}
}
