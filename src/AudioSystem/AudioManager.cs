/*
 * Scene component that keeps a static reference to itself and looks up Audio and AudioGroup
 * entries by name. On Awake it gives each Audio entry its own child GameObject with an AudioSource
 * set up from that entry, so a later Play by name only starts that source. Each lookup scans its
 * array in order and returns the first match. A name with no match logs an error and returns null,
 * except in GetAudioGroupOrEmpty.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;

namespace AudioSystem
{
    [Obsolete]
    public class AudioManager : MonoBehaviour
    {
        [Obsolete,ListDrawerSettings(Expanded = false)]
        public Audio[] audios;
        [Obsolete]
        public AudioGroup[] audioGroups;


        /// <summary>
        /// Each Awake overwrites this field, so with several managers the last one to wake is the
        /// one referenced.
        /// </summary>
        public static AudioManager instance;


        void Awake()
        {
            instance = this;
            // Only clip, loop and volume are copied onto each new source, so its pitch stays at
            // the AudioSource default.
            foreach (var item in audios)
            {
                var aSourceReference = new GameObject(item.name + " / Audio Source").AddComponent<AudioSource>();
                aSourceReference.transform.SetParent(transform);

                item.audioSource = aSourceReference;

                //configura o a source de acordo com as config do audio
                aSourceReference.clip = item.clip;
                aSourceReference.loop = item.loop;
                aSourceReference.volume = item.volume;
            }
        }

        public void Play(string audioName)
        {
            var result = GetAudio(audioName);
            if (result == null) return;

            // The per-entry source exists only after Awake has run.
            result.audioSource.Play();
        }

        public void PlayGroup(string groupName)
        {
            var result = GetAudioGroup(groupName);
            if(result == null)
                return;

            result.Play();
        }
        
        /// <summary>
        /// Single entries are searched before groups. For a matching group it returns the first
        /// entry that has a clip, not the group's current entry, and the index stays unchanged. A
        /// matching group with no clips logs an error and the search goes on, ending with a
        /// not-found error as well.
        /// </summary>
        [CanBeNull]
        public AudioClip GetAudioClip(string clipName)
        {
            for (int i = 0; i < audios.Length; i++)
                if (string.Equals(audios[i].name, clipName))
                    return audios[i].clip;


            for (int i = 0; i < audioGroups.Length; i++)
                if (audioGroups[i].name == clipName)
                {
                    var audio = audioGroups[i].audios.FirstOrDefault(c => c.clip != null);
                    if (audio != null)
                        return audio.clip;

                    Debug.LogErrorFormat("AudioGroup com nome \"{0}\" encontado, mas não há clips na lista ou todos estão vazios", clipName);
                }

            Debug.LogErrorFormat("Audio \"{0}\" não foi encontrado", clipName);
            return null;
        }

        //Busca o Audio
        [CanBeNull]
        public Audio GetAudio(string audioName)
        {
            for (int i = 0; i < audios.Length; i++)
                if (string.Equals(audios[i].name, audioName))
                    return audios[i];


            Debug.LogErrorFormat("Audio {0} não existe na lista", audioName);
            return null;
        }

        //Busca o AudioGroup
        [CanBeNull]
        public AudioGroup GetAudioGroup(string groupName)
        {
            for (var i = 0; i < audioGroups.Length; i++)
                if (string.Equals(audioGroups[i].name, groupName))
                    return audioGroups[i];

            Debug.LogErrorFormat("AudioGroup {0} não existe na lista", groupName);
            return null;
        }


        /// <summary>
        /// Never returns null and logs nothing: an unknown name yields a new AudioGroup whose
        /// audios array is null, so calling Play on it returns at once.
        /// </summary>
        public AudioGroup GetAudioGroupOrEmpty(string groupName)
        {
            for (int i = 0; i < audioGroups.Length; i++)
                if (string.Equals(audioGroups[i].name, groupName))
                    return audioGroups[i];

            return new AudioGroup();
        }


        [CanBeNull]
        public AudioSource GetAudioSource(string audioName)
        {
            var audio = GetAudio(audioName);
            // Null both for an unknown name, after GetAudio logs, and for an entry whose source
            // has not been set yet.
            return audio?.audioSource;
        }
    }
}
