using UnityEngine;

/// <summary>
/// The sounds of one owner (an actor, or a door): plays clips that AudioSystem finds by id through the owner's own AudioSource.
/// A global sound is heard everywhere, so it goes through the scene's BackgroundSound instead.
/// </summary>
public class MainSound : MonoBehaviour
{
	public enum SoundType
	{
		Idle,
		Damage,
		Death,
		Drop,
		Eat,
		Fall,
		Bounce,
		Stun,
		HeightDeath
	}

	private AudioSource audioSource;

	void Awake()
	{
		audioSource = gameObject.AddComponent<AudioSource>();
		audioSource.playOnAwake = false;
	}

	public void Init(string ownerId)
	{
	}

	public void PlaySound(SoundType type, bool overlap = false, bool global = false, bool loop = false)
	{
		PlaySound(type.ToString(), overlap, global, loop);
	}

	/// <param name="overlap">play over the sound already playing instead of replacing it</param>
	/// <param name="global">heard everywhere (played by BackgroundSound)</param>
	/// <param name="loop">repeat until another sound replaces it</param>
	public void PlaySound(string id, bool overlap = false, bool global = false, bool loop = false)
	{
		if (global)
		{
			BackgroundSound.instance.PlaySound(id);
			return;
		}
		AudioClip clip = Singleton<AudioSystem>.GetInstance().GetAudioClip(id);
		if (overlap)
		{
			audioSource.PlayOneShot(clip);
			return;
		}
		audioSource.clip = clip;
		audioSource.loop = loop;
		audioSource.Play();
	}
}
