/*
 * Describes serializable sound entries for the Unity inspector and plays them on AudioSource
 * components. Audio holds one clip with its volume, loop flag and either a fixed pitch or a random
 * pitch range, and can play through an assigned source or as a one-shot on a given source.
 * AudioGroup holds an array of Audio entries and plays the one at currentAudioIndex on a single
 * source that it creates when first needed. After each play it moves the index in order, at
 * random, or not at all. Both classes convert implicitly to AudioClip, and the group conversion
 * also moves the index.
 */
using System;
using System.ComponentModel;
using System.Linq;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Util;

namespace AudioSystem
{
    [Serializable, Obsolete]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public class Audio
    {
        public string name;
        public AudioClip clip;
        public bool loop;
        
        [Range(0, 1)]
        public float volume = 1;


        [SerializeField]
        bool useContantPitch = true;
        [ShowIf("useContantPitch", true)][LabelText("Pitch"), SerializeField][Range(-3,3)]
        private float m_constantPitch = 1;

        [HideIf("useContantPitch", true)]
        [MinMaxSlider(-3,3, true)]
        [LabelText("Pitch"), SerializeField]
        private Vector2 m_randPitchRange = new Vector2(0.5f, 1);

        /// <summary>
        /// Not serialized, so it is empty until runtime code such as AudioManager.Awake assigns it;
        /// the parameterless Play depends on it.
        /// </summary>
        [NonSerialized]
        [ShowInInspector, HideInEditorMode]
        public AudioSource audioSource;
        
        
        
        /// <summary>
        /// Returns the fixed pitch, or a new random value on every read, so two reads can differ;
        /// with the default range (0.5, 1) any float from 0.5 to 1 can come back.
        /// </summary>
        public float pitch
        {
            get
            {
                if(useContantPitch)
                    return m_constantPitch;

                return UnityEngine.Random.Range(m_randPitchRange.x, m_randPitchRange.y);
            }
        }

        
        /// <summary>
        /// Inspector button that starts whatever the assigned source already holds; it returns
        /// without effect when this entry has no clip or no source is assigned.
        /// </summary>
        [Button()]
        void Play()
        {
            if(clip == null)
                return;

            if (audioSource != null)
                audioSource.Play();
        }

        /// <summary>
        /// PlayOneShot overlaps anything already playing on that source, and only clip and volume
        /// are applied here.
        /// </summary>
        public void Play(AudioSource audioSource)
        {
            audioSource.PlayOneShot(clip, volume);
        }


        /// <summary>
        /// Reads the clip field directly, so a null Audio throws NullReferenceException.
        /// </summary>
        public static implicit operator AudioClip(Audio audio)
        {
            return audio.clip;
        }
    }


    [Obsolete, EditorBrowsable(EditorBrowsableState.Never)]
    [Serializable]
    public class AudioGroup
    {
        public enum SequenceType
        {
            None,
            Sequencial,
            Random
        }

        public string name;
        [SerializeField] bool debugLog;

        [ListDrawerSettings(Expanded = false)]
        public Audio[] audios;

        public SequenceType sequenceType = SequenceType.Sequencial;
        public bool syncPitchWithTimeScale;

        /// <summary>
        /// Null for a null or empty array; otherwise it indexes with currentAudioIndex, which must
        /// stay within 0..Length-1.
        /// </summary>
        [JetBrains.Annotations.CanBeNull]
        public Audio current
        {
            get
            {
                if (audios == null || audios.Length == 0)
                    return null;

                return audios[currentAudioIndex];
            }
        }

        public bool isPlaying
        {
            // Goes through the audioSource property, so when no source exists yet it creates one
            // in any mode and then reports false.
            get { return audioSource != null && audioSource.isPlaying; }
        }

        [SerializeField]
        AudioSource m_audioSource;

        /// <summary>
        /// Creates the source on first read and, unlike Play, does not check Application.isPlaying
        /// first.
        /// </summary>
        public AudioSource audioSource
        {
            get
            {
                if(m_audioSource != null)
                    return m_audioSource;

                
                CreateAudioSource();
                return m_audioSource;
            }

            set
            {
                m_audioSource = value;
            }
        }


        /// <summary>
        /// Index of the next entry to play; Next moves it after each Play and after each implicit
        /// conversion.
        /// </summary>
        public int currentAudioIndex;

        /// <summary>
        /// Plays the stored index first and advances afterwards, so the first call plays the index
        /// set in the inspector; a null or empty array returns at once.
        /// </summary>
        [Button()]
        public void Play()
        {
            if(audios == null || audios.Length == 0)
                return;

            // Only play mode creates a source here; in edit mode the private Play uses the editor
            // preview and no GameObject is made.
            if(m_audioSource == null && Application.isPlaying)
                CreateAudioSource();

            var audioToPlay = audios[currentAudioIndex];
            Play(audioToPlay);
            Next();
        }

        public void Stop()
        {
            // Uses the backing field so that stopping never creates a source; exceptions are
            // logged and not rethrown.
            try
            {
                if (m_audioSource != null)
                    m_audioSource.Stop();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }


        /// <summary>
        /// Stops the previous sound and copies clip, volume, pitch and loop onto the one shared
        /// source, so only one entry of the group sounds at a time; pitch is read once here, giving
        /// one random value per play.
        /// </summary>
        void Play(Audio audio)
        {
            if (Application.isPlaying)
            {
                audioSource.Stop();
                audioSource.clip = audio.clip;
                audioSource.volume = audio.volume;
                audioSource.pitch = audio.pitch;
                audioSource.loop = audio.loop;
                audioSource.Play();
            }
            else
            {
                Util.AudioUtil.PlayOnEditor(audio.clip);
            }
            
            if(debugLog)
                Debug.LogFormat("AudioGroup {0} Played", audio.name);
        }

        /// <summary>
        /// Sequencial wraps around: with 3 audios the index goes 0, 1, 2, 0. Random uses the int
        /// overload of Random.Range, which excludes the maximum, so it yields 0..Length-1 and may
        /// repeat the same entry. None leaves the index as it is.
        /// </summary>
        void Next()
        {
            switch (sequenceType)
            {
                case SequenceType.None:
                    break;
                case SequenceType.Sequencial:

                    currentAudioIndex++;
                    if (currentAudioIndex >= audios.Length)
                        currentAudioIndex = 0;
                    break;
                case SequenceType.Random:

                    currentAudioIndex = UnityEngine.Random.Range(0, audios.Length);
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        

        bool audioSourceCreatedBySelf;

        void CreateAudioSource()
        {
            audioSourceCreatedBySelf = true;
            var label = "Audio Group";

            if (!string.IsNullOrEmpty(name))
                label += " | " + name;

            // The new GameObject is named "Audio Group", or "Audio Group | " followed by the group
            // name when one is set.
            m_audioSource = new GameObject(label).AddComponent<AudioSource>();

            // While syncPitchWithTimeScale is true, every frame overwrites the pitch with
            // Time.timeScale, replacing the pitch that Play set; AddTo ends the subscription when
            // the source's GameObject is destroyed.
            m_audioSource.UpdateAsObservable().Where(_ => syncPitchWithTimeScale).Subscribe(_ =>
            {
                    m_audioSource.pitch = Time.timeScale;
                }).AddTo(m_audioSource);
        }

        /// <summary>
        /// Returns the current entry's clip and then advances the index, so successive conversions
        /// yield successive clips; an empty array throws.
        /// </summary>
        public static implicit operator AudioClip(AudioGroup audioGroup)
        {
            var audio = audioGroup.audios[audioGroup.currentAudioIndex];
            audioGroup.Next();
            return audio.clip;
        }
    }
}
