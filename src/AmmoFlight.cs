/*
 * Makes a projectile stick to the first thing it touches. Start caches the transform and rigidbody
 * and starts a coroutine that yields every frame. SetTarget records the target point and the
 * shooter's MainLogic. The first contact that passes the filters in touch freezes the body,
 * parents it to what was hit, turns its collider into a trigger and removes this component.
 */
using UnityEngine;
using System.Collections;

public class AmmoFlight : MonoBehaviour 
{
	[SerializeField]
	Vector3 target;

	IEnumerator Flight;
	Transform selfTransform;
	Rigidbody rigidBody;
	MainLogic sender;
	Collider thisColl;
	bool touched;

	public AmmoFlight()
	{
		
	}

	void Start () 
	{
		selfTransform = transform;
		rigidBody = GetComponent<Rigidbody>();
		Flight = FlightJob();
		StartCoroutine(Flight);
	}

	public void SetTarget(Vector3 _target, MainLogic sender)
	{
		target = _target;
		this.sender = sender;
	}

	IEnumerator FlightJob()
	{
		while (true) 
		{
			yield return new WaitForEndOfFrame();
		}
	}

	public void OnCollisionEnter(Collision collision)
	{
		touch(collision.transform);
	}
	
	public void OnTriggerEnter(Collider other)
	{
		touch(other.transform);
	}

	void touch(Transform tr)
	{
		if (tr.CompareTag("Vision"))
			return;

		MainLogic hitLogic = (MainLogic)ComponentSeeker.FindComponentInGameObject(tr.gameObject, typeof(MainLogic), ComponentSeeker.SeekPriority.Child);

		// If SetTarget was never called, sender is null, so hits on objects with no MainLogic are
		// also skipped.
		if (hitLogic == sender)
			return;

		// This check comes after the Vision and sender checks, so ignored contacts do not use up
		// the single hit.
		if (touched)
			return;

		touched = true;

		StopCoroutine(Flight);

		rigidBody.isKinematic = true;
		selfTransform.parent = tr;
		thisColl = (Collider)ComponentSeeker.FindComponentInGameObject(gameObject, typeof(Collider), ComponentSeeker.SeekPriority.Child);
		thisColl.isTrigger = true;
		
		// Removes only this component; the projectile object stays attached to the hit transform.
		Destroy(this);
	}
}
