/*
 * Wraps a single audio object in an asset, forwarding volume, clip and Play unchanged to the
 * serialized audio field. This lets it be assigned wherever a scriptable audio is expected.
 */
using System;
using UnityEngine;

namespace AudioSystemV2
{
	[CreateAssetMenu(menuName = "Audio/Scriptable Single Audio")]
	public class AudioV2ScriptableObject : ScriptableAudioV2, IAudioClipV2
	{
		public AudioSingleV2 audio;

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
