/*
 * Circles the object around where Target stood at Start, about the world up axis, at Speed degrees
 * per second.
 */
using UnityEngine;

public class RotateAround : MonoBehaviour {
	public Transform Target;
	protected Vector3 m_TargetPosition;
	public float Speed = 1.0f;
	
	private void Start () 
	{
		m_TargetPosition = Target.position;
	}
	
	// Update is called once per frame
	void Update () 
	{
		transform.RotateAround (m_TargetPosition, Vector3.up, Time.deltaTime * Speed);
	}
}
