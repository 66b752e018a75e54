/*
 * On becoming visible, hides its own model, shows the target's model and re-enables scripts.
 */
using UnityEngine;

public class CubeRenderer : ScriptsEnabler {

	// Use this for initialization
	protected override void Awake ()
    {
        base.Awake();
	}
	
	public void OnBecameVisible()
	{
		EraseModel ();
		if (target != null) {
			target.DrawModel ();
		}
		ScriptOn ();
	}
}
