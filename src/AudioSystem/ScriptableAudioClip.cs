/*
 * Asset wrapper around an AudioClip; the implicit conversion lets it be passed where an AudioClip
 * is expected.
 */
using UnityEngine;

namespace AudioSystem
{
    public class ScriptableAudioClip : ScriptableObject
    {
        public AudioClip audioClip;

        public static implicit operator AudioClip(ScriptableAudioClip scriptableAudioClip)
        {
            return scriptableAudioClip.audioClip;
        }
    }
}
