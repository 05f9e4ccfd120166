// Stand-in for the Unity engine's AudioClip, AudioSource and AudioMixer (UnityEngine, UnityEngine.Audio): hold what they are told, play no sound.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? samples / (float)frequency : 0f;

        // E.g. Create("hit", 44100, 1, 44100, false) is one second long.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    // Play position runs on unscaled loop time (Time.unscaledTime) times |pitch|; a clip that is not looped
    // stops playing once its length has passed. PlayOneShot only records the clip (PlayedOneShots).
    public sealed class AudioSource : Behaviour
    {
        float m_Volume = 1f;
        bool m_Playing;
        float m_Offset;
        float m_Start;
        [NonSerialized] List<AudioClip> m_OneShots;

        public AudioClip clip { get; set; }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }

        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }

        // Stand-in only: every clip given to PlayOneShot, in order.
        public List<AudioClip> PlayedOneShots => m_OneShots ??= new List<AudioClip>();

        float Elapsed => m_Offset + (m_Playing ? (Time.unscaledTime - m_Start) * Math.Abs(pitch) : 0f);

        public bool isPlaying => m_Playing && clip != null && (loop || Elapsed < clip.length);

        public float time
        {
            get
            {
                if (clip == null || clip.length <= 0f)
                {
                    return 0f;
                }
                float e = Elapsed;
                return loop ? e % clip.length : e < clip.length ? e : 0f;
            }
            set
            {
                m_Offset = value;
                m_Start = Time.unscaledTime;
            }
        }

        public void Play()
        {
            m_Playing = true;
            m_Offset = 0f;
            m_Start = Time.unscaledTime;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Offset = 0f;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null)
            {
                Debug.LogError("PlayOneShot was called with a null AudioClip.");
                return;
            }
            PlayedOneShots.Add(clip);
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        Dictionary<string, float> m_Values;

        // Stand-in only: public so a host can make one.
        public AudioMixer() { }

        Dictionary<string, float> Values => m_Values ??= new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            Values[name] = value;
            return true;
        }
    }
}
