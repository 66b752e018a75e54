using UnityEngine;

public class FollowObject : MonoBehaviour
{
	public Transform target;
	public Vector3 deltaPos;
	Transform thisTransform;
	
	public bool isEnebled = true;
	
	// Use this for initialization
	void Start () 
	{
		thisTransform = transform;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (isEnebled) 
			thisTransform.position = target.position + deltaPos;
	}
}
