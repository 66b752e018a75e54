using UnityEngine;

/// <summary>
/// The scene's music: tracks by AudioSystem id, track 0 being the ending's. Its own AudioSource is switched
/// back on when the ending mutes every other source.
/// </summary>
public class BackgroundMusic : MonoBehaviour
{
	public static BackgroundMusic Instance;

	[SerializeField]
	private string[] trackIds = { "Music0", "Music1", "Music2", "Music3" };

	private AudioSource audioSource;
	private int currentTrack = -1;

	void Awake()
	{
		Instance = this;
		audioSource = GetComponent<AudioSource>();
		if (audioSource == null)
			audioSource = gameObject.AddComponent<AudioSource>();
		audioSource.playOnAwake = false;
	}

	/// <summary>Plays a track other than the ending and other than the current one.</summary>
	public void SetRandomMusic()
	{
		int track = Random.Range(1, trackIds.Length);
		if (track == currentTrack && trackIds.Length > 2)
			track = track % (trackIds.Length - 1) + 1;
		PlayMusic(track);
	}

	public void SetSourceEnable(bool enable)
	{
		audioSource.enabled = enable;
	}

	public void PlayMusic(int index)
	{
		currentTrack = index;
		audioSource.clip = Singleton<AudioSystem>.GetInstance().GetAudioClip(trackIds[index]);
		audioSource.Play();
	}

	public void StopMusic()
	{
		audioSource.Stop();
	}
}
