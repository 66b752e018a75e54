/*
 * Plays one-shot sounds through one shared AudioSource, optionally after a delay that runs as a
 * coroutine. Each looping ambient id gets its own child Ambient object, created on first play and
 * dropped from the table on stop. The battle ambient is counted by creature name: it starts when
 * the first creature joins the fight and stops when the last one leaves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene's interface sounds, ambients and battle ambient. Sounds play through the object's AudioSource;
/// each ambient is an Ambient object of its own, kept by id.
/// </summary>
public class BackgroundSound : MonoBehaviour
{
	public static BackgroundSound instance;

	private const string battleAmbientID = "battle";

	private AudioSource audioSource;
	private Dictionary<string, Ambient> ambients = new Dictionary<string, Ambient>();
	/// <summary>
	/// Names of the creatures now in battle; a repeated name counts once.
	/// </summary>
	private HashSet<string> fightingCreatures = new HashSet<string>();

	void Awake()
	{
		instance = this;
		audioSource = GetComponent<AudioSource>();
		if (audioSource == null)
			audioSource = gameObject.AddComponent<AudioSource>();
	}

	public void PlaySound(string id, float delay = 0f)
	{
		if (delay > 0f)
			StartCoroutine(PlayDelayed(id, delay));
		else
			audioSource.PlayOneShot(Singleton<AudioSystem>.GetInstance().GetAudioClip(id));
	}

	IEnumerator PlayDelayed(string id, float delay)
	{
		yield return new WaitForSeconds(delay);
		PlaySound(id);
	}

	public void PlayAmbient(string id, bool withAppearing, float time, bool withAccumulation)
	{
		Ambient ambient;
		// A missing entry, or one whose Ambient object was destroyed (compares equal to null),
		// gets a fresh child with its own AudioSource.
		if (!ambients.TryGetValue(id, out ambient) || ambient == null)
		{
			var ambientObject = new GameObject("Ambient_" + id);
			ambientObject.transform.SetParent(transform);
			ambientObject.AddComponent<AudioSource>();
			ambient = ambientObject.AddComponent<Ambient>();
			ambients[id] = ambient;
		}
		ambient.PlaySound(id, withAppearing, time, withAccumulation);
	}

	public void StopAmbient(string id, bool withDamping, float time)
	{
		Ambient ambient;
		if (ambients.TryGetValue(id, out ambient) && ambient != null)
			ambient.StopSound(withDamping, time);
		// The entry is removed even when no Ambient was found, so the next PlayAmbient for this id
		// builds a new object.
		ambients.Remove(id);
	}

	public void PlayBattleAmbient(string creatureName)
	{
		// Example: A starts fighting, so Count is 1 and the ambient starts; B joins, so Count is 2
		// and nothing happens; it stops only after both are removed.
		if (fightingCreatures.Add(creatureName) && fightingCreatures.Count == 1)
			PlayAmbient(battleAmbientID, true, 1.5f, false);
	}

	public void StopBattleAmbient(string creatureName)
	{
		if (fightingCreatures.Remove(creatureName) && fightingCreatures.Count == 0)
			StopAmbient(battleAmbientID, true, 1.5f);
	}
}
