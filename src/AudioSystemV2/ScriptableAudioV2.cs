/*
 * Asset base for audio, which lets fields such as a chapter's music accept any audio asset
 * subclass.
 */
using UnityEngine;

namespace AudioSystemV2
{
	public abstract class ScriptableAudioV2 : ScriptableObject, IAudioClipV2
	{
		public abstract float volume { get; }

		public abstract AudioClip clip { get; }

		public abstract void Play();
	}
}
