/*
 * Abstraction over a playable audio clip paired with its playback volume.
 */
using UnityEngine;

namespace AudioSystemV2
{
    public interface IAudioClipV2
    {
        float volume { get; }
        AudioClip clip { get; }
        void Play();
    }
}
