// Stand-in for the Unity engine (UnityEngine.AudioSource, AudioListener): no sound device; a source counts as playing for
// its clip's length on the unscaled game clock (or forever when looping), and keeps volume/mute/loop as state.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        bool m_Started;        // Play was called and no Stop since
        bool m_Paused;
        float m_PlayTime;      // clip seconds played before m_ResumeTime
        float m_ResumeTime;
        float m_OneShotsEnd;   // unscaled time when the last PlayOneShot ends

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }

        public bool isPlaying
        {
            get
            {
                if (Time.unscaledTime < m_OneShotsEnd) return true;
                return m_Started && !m_Paused && clip != null && (loop || Elapsed() < clip.length);
            }
        }

        public float time
        {
            get
            {
                if (!m_Started || clip == null) return 0f;
                float t = Elapsed();
                return loop && clip.length > 0f ? Mathf.Repeat(t, clip.length) : Mathf.Min(t, clip.length);
            }
            set
            {
                m_PlayTime = value;
                m_ResumeTime = Time.unscaledTime;
            }
        }

        public void Play()
        {
            if (clip == null) return;
            m_Started = true;
            m_Paused = false;
            m_PlayTime = 0f;
            m_ResumeTime = Time.unscaledTime;
        }

        public void Stop()
        {
            m_Started = false;
            m_Paused = false;
            m_PlayTime = 0f;
            m_OneShotsEnd = 0f;
        }

        public void Pause()
        {
            if (!m_Started || m_Paused) return;
            m_PlayTime = Elapsed();
            m_Paused = true;
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            float end = Time.unscaledTime + clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f);
            if (end > m_OneShotsEnd) m_OneShotsEnd = end;
        }

        float Elapsed()
        {
            return m_Paused ? m_PlayTime : m_PlayTime + (Time.unscaledTime - m_ResumeTime) * pitch;
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
