using UnityEngine;

/// <summary>
/// The creature's sight: a trigger collider on a child at head height that reports players entering and
/// leaving it to the creature's AI (aiBase is set by AIBase.Start).
/// </summary>
public class EnemyDetection : MonoBehaviour
{
	public AIBase aiBase;

	private void OnTriggerEnter(Collider other)
	{
		if (aiBase != null && other.CompareTag("Player"))
			aiBase.AttackableTargetDetected(other.transform);
	}

	private void OnTriggerExit(Collider other)
	{
		if (aiBase != null && other.CompareTag("Player"))
			aiBase.AttackableTargetLost(other.transform);
	}
}
