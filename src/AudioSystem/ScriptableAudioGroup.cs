/*
 * Asset wrapper around an AudioGroup, implicitly convertible wherever an AudioGroup is expected.
 */
using UnityEngine;

namespace AudioSystem
{
    public class ScriptableAudioGroup : ScriptableObject
    {
        public AudioGroup audioGroup;

        public static implicit operator AudioGroup(ScriptableAudioGroup audioGroup)
        {
            return audioGroup.audioGroup;
        }
    }
}
