// Stand-in for the Unity engine's AudioSource: nothing sounds; it keeps what it was told.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        bool m_Playing;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;

        public void Play() { m_Playing = clip != null; }
        public void Stop() { m_Playing = false; }
        public void PlayOneShot(AudioClip clip) { }

        void OnEnable() { if (playOnAwake && !m_Playing) Play(); }
        void OnDisable() { m_Playing = false; }
    }
}
