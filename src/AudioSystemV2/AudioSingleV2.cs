using Sirenix.OdinInspector;
using System;
using UnityEngine;

namespace AudioSystemV2
{
	/// <summary>
	/// The single-clip counterpart of AudioGroupV2: one clip with its volume and pitch, played on an
	/// AudioSource of its own made on the first Play.
	/// </summary>
	[Serializable]
	public class AudioSingleV2 : AudioV2, IAudioClipV2
	{
		[Required]
		public AudioGroupV2Clip audio = new AudioGroupV2Clip();

		public AudioSource audioSource
		{
			get;
			private set;
		}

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

		[Button(ButtonSizes.Medium)]
		public override void Play()
		{
			if ( audioSource == null )
				audioSource = new GameObject("AudioSingle").AddComponent<AudioSource>();
			this.audio.Play(this.audioSource);
		}
	}
}
