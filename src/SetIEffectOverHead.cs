/*
 * Places an effect half a unit above its parent, or above the enemy's EnemyDetection object found
 * among its children, and can remove itself after a set time. SetLifeTime starts the timer; when
 * it expires the optional callback runs and then the effect object is destroyed.
 */
using UnityEngine;
using System.Collections;

public class SetIEffectOverHead : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Transform parentToMove;
		if (transform.parent.tag == "Enemy"){
			parentToMove = ComponentSeeker.FindComponentInGameObject
				(transform.parent.gameObject
				, typeof(EnemyDetection)
				, ComponentSeeker.SeekPriority.Child).transform;
		}
		else{
			parentToMove = transform.parent;
		}
		Vector3 posToSet = parentToMove.position;
		posToSet.y += 0.5f;
		transform.position = posToSet;
	}
	
	public delegate void StunOverDelegate();
	StunOverDelegate stunOver;
	public void SetLifeTime(float duration, StunOverDelegate _stunOver){
		stunOver = _stunOver;
		StartCoroutine(LifeTime(duration));
	}

	IEnumerator LifeTime(float duration){
		yield return new WaitForSeconds(duration);
		if(stunOver != null)
		{
			stunOver();
		}
		Destroy(gameObject);
	}
}
