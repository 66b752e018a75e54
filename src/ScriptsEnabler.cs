/*
 * Base component that switches a model's renderers, the scripts on it and its parents, and the
 * colliders under its parent on and off. Subclasses call these from visibility callbacks or
 * explicit enable and disable methods. Renderers are cached in Awake, scripts are fetched again on
 * every call, and colliders are gathered on first use and then cached.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScriptsEnabler : MonoBehaviour 
{
    [SerializeField]
    protected ScriptsEnabler target;
	
	protected SkinnedMeshRenderer skinnedMeshRenderer;
	protected MeshRenderer meshRenderer;
	private MonoBehaviour[] scripts;
	private Collider[] colliders;
	
	private List<Collider> collectedColliders = new List<Collider> ();

	protected virtual void Awake()
	{
		skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
		meshRenderer = GetComponent<MeshRenderer>();
	}

    public virtual void DrawModel()
    {
        if (skinnedMeshRenderer != null) skinnedMeshRenderer.enabled = true;
		if (meshRenderer != null) meshRenderer.enabled = true;
    }
	
	public virtual void EraseModel()
	{
		if (skinnedMeshRenderer != null ) skinnedMeshRenderer.enabled = false;
		if (meshRenderer != null ) meshRenderer.enabled = false;
    }
	
	public virtual void ScriptOff()
	{
		// GetComponentsInParent includes this object, so this component and every MonoBehaviour
		// above it are switched.
		scripts = GetComponentsInParent<MonoBehaviour>();
		foreach (MonoBehaviour script in scripts) {
			script.enabled = false;
		}
    }
	
	public virtual void ScriptOn()
	{
		scripts = GetComponentsInParent<MonoBehaviour>();
		foreach (MonoBehaviour script in scripts) {
			script.enabled = true;
		}
    }
	
	public virtual void SwitchCollider(bool state)
	{
		// Colliders are gathered once, from the parent down, so colliders added later are not
		// picked up. The object must have a parent.
		if(colliders == null){
			GetColliders(transform.parent);
			colliders = collectedColliders.ToArray();
		}
		foreach(var coll in colliders){
			coll.enabled = state;
		}
	}
	
	private void GetColliders(Transform root)
	{
		// Depth-first recursion collects the root's colliders and those of every descendant, this
		// object's own included.
		collectedColliders.AddRange(root.GetComponents<Collider>());
		foreach(Transform leaf in root){
			GetColliders(leaf);
		}
	}
}
