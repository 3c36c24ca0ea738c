// Stand-in for UnityEngine.AudioClip, AudioSource and AudioListener: clips with lengths and sources that keep their
// play state by the clock; no sound is made.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Clips keep their samples in memory. Sources take their play state and time from Time.time
    /// and pitch, not from any sound that is playing.
    /// </summary>
    public sealed class AudioClip : Object
    {
        private float[] m_Data = new float[0];

        private AudioClip()
        {
        }

        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;

        public float length
        {
            get { return frequency > 0 ? (float)samples / frequency : 0f; }
        }

        /// <summary>
        /// The stream argument is ignored: every clip keeps all its samples in one array.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.samples = lengthSamples;
            clip.channels = Math.Max(channels, 1);
            clip.frequency = frequency;
            clip.m_Data = new float[lengthSamples * clip.channels];
            return clip;
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            int from = offsetSamples * channels;
            int n = Math.Max(0, Math.Min(data.Length, m_Data.Length - from));
            Array.Copy(m_Data, from, data, 0, n);
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            int from = offsetSamples * channels;
            int n = Math.Max(0, Math.Min(data.Length, m_Data.Length - from));
            Array.Copy(data, 0, m_Data, from, n);
            return true;
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    /// <summary>Plays a clip by the clock: playing until the clip's length has passed (or forever when it loops).</summary>
    public sealed class AudioSource : Behaviour
    {
        private float m_StartedAt = -1f;
        private float m_PausedAt = -1f;
        private float m_StartOffset;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        private float Elapsed
        {
            get
            {
                if (m_StartedAt < 0f)
                {
                    return 0f;
                }
                float end = m_PausedAt >= 0f ? m_PausedAt : Time.time;
                return m_StartOffset + (end - m_StartedAt) * Mathf.Abs(pitch);
            }
        }

        public bool isPlaying
        {
            get
            {
                if (m_StartedAt < 0f || m_PausedAt >= 0f || clip == null)
                {
                    return false;
                }
                return loop || Elapsed < clip.length;
            }
        }

        public float time
        {
            get
            {
                if (clip == null || clip.length <= 0f)
                {
                    return 0f;
                }
                float t = Elapsed;
                return loop ? t % clip.length : Mathf.Min(t, clip.length);
            }
            set
            {
                m_StartOffset = value;
                m_StartedAt = m_StartedAt >= 0f ? Time.time : m_StartedAt;
            }
        }

        public int timeSamples
        {
            get { return clip != null ? (int)(time * clip.frequency) : 0; }
            set { time = clip != null && clip.frequency > 0 ? (float)value / clip.frequency : 0f; }
        }

        public void Play()
        {
            m_StartOffset = 0f;
            m_StartedAt = Time.time;
            m_PausedAt = -1f;
        }

        public void PlayDelayed(float delay)
        {
            m_StartOffset = -delay;
            m_StartedAt = Time.time;
            m_PausedAt = -1f;
        }

        /// <summary>
        /// Does nothing and leaves isPlaying unchanged, where Unity plays the clip once over
        /// whatever the source is already playing; the overload below does the same.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }

        public void Stop()
        {
            m_StartedAt = -1f;
            m_PausedAt = -1f;
            m_StartOffset = 0f;
        }

        public void Pause()
        {
            if (isPlaying)
            {
                m_PausedAt = Time.time;
            }
        }

        public void UnPause()
        {
            if (m_PausedAt >= 0f)
            {
                m_StartOffset = Elapsed;
                m_StartedAt = Time.time;
                m_PausedAt = -1f;
            }
        }
    }
}
