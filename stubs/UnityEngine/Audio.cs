// Stand-in for the Unity engine's AudioSource: nothing sounds; it keeps what it was told, and plays a clip for the clip's length.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        bool m_Playing;
        float m_StartTime;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;

        public void Play()
        {
            m_Playing = clip != null;
            m_StartTime = Time.unscaledTime;
        }
        public void Stop() { m_Playing = false; }
        public void PlayOneShot(AudioClip clip) { }

        void OnEnable() { if (playOnAwake && !m_Playing) Play(); }
        void OnDisable() { m_Playing = false; }
    }
}
