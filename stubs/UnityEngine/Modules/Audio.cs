// Stand-in for UnityEngine.AudioSource, AudioClip and AudioListener (Unity engine): a source is playing for its clip's length on simulated time (Host.Updated, unscaled, times the pitch); nothing is heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class AudioClip : Object
    {
        [SerializeField] int m_Samples;
        [SerializeField] int m_Channels = 1;
        [SerializeField] int m_Frequency = 44100;
        public float length => m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, m_Samples = lengthSamples, m_Channels = channels, m_Frequency = frequency };
        // Stand-in shortcut for placeholder clips written as code.
        public static AudioClip Create(string name, float length) => Create(name, Mathf.RoundToInt(length * 44100), 1, 44100, false);
    }

    public sealed partial class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public sealed partial class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_PlayOnAwake = true;
        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_Time;
        [NonSerialized] List<float> m_Shots;

        public AudioSource() { ModuleRegistry.Add(this); }

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }

        List<float> Shots => m_Shots ??= new List<float>();

        public bool isPlaying => isActiveAndEnabled && (m_Playing || Shots.Count > 0);

        public void Play()
        {
            if (!isActiveAndEnabled || m_Clip == null) return;
            m_Playing = true; m_Time = 0f;
        }
        public void Stop() { m_Playing = false; m_Time = 0f; Shots.Clear(); }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        /// <summary>
        /// volumeScale is ignored and only the clip's length is recorded, whereas Unity scales the
        /// one-shot's volume by it.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !isActiveAndEnabled) return;
            Shots.Add(clip.length);
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            if (clip == null) return;
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.Play();
            Destroy(go, clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
        }

        // Like Unity, an enabled source with playOnAwake plays its clip when it becomes active.
        void OnEnable() { if (m_PlayOnAwake && m_Clip != null) Play(); }
        void OnDisable() { m_Playing = false; m_Time = 0f; Shots.Clear(); }

        internal void Step(float unscaledDeltaTime)
        {
            var dt = unscaledDeltaTime * Mathf.Abs(m_Pitch);
            if (m_Playing)
            {
                m_Time += dt;
                var len = m_Clip != null ? m_Clip.length : 0f;
                if (m_Clip == null) m_Playing = false;
                else if (m_Time >= len)
                {
                    if (m_Loop && len > 0f) m_Time %= len;
                    else { m_Playing = false; m_Time = 0f; }
                }
            }
            var shots = Shots;
            for (int i = shots.Count - 1; i >= 0; i--)
                if ((shots[i] -= dt) <= 0f) shots.RemoveAt(i);
        }
    }
}
