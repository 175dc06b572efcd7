/*
 * Wraps an audio group in an asset so it can be referenced from other assets, forwarding volume,
 * clip and Play to it. Each clip read therefore advances the group's queue.
 */
using UnityEngine;

namespace AudioSystemV2
{
	[CreateAssetMenu(menuName = "Audio/Scriptable AudioGroupV2")]
	public class AudioGroupV2ScriptableObject : ScriptableAudioV2, IAudioClipV2
	{
		public AudioGroupV2 audio;

		public override float volume
		{
			get
			{
				return this.audio.volume;
			}
		}

		public override AudioClip clip
		{
			get
			{
				return this.audio.clip;
			}
		}

		public override void Play()
		{
			this.audio.Play();
		}
	}
}
