/*
 * Holds one clip with fixed or randomized volume and pitch, and applies these settings to a given
 * audio source before starting it.
 */
using Sirenix.OdinInspector;
using System;
using UnityEngine;

namespace AudioSystemV2
{
	[Serializable]
	public class AudioGroupV2Clip
	{
		[Required]
		public AudioClip clip;

		[Header("Volume")]
		public bool useRandomVolume;

		[Range(0f, 1f), HideIf("useRandomVolume", true)]
		public float volume = 1f;

		[MinMaxSlider(0f, 1f, false), ShowIf("useRandomVolume", true)]
		public Vector2 randomVolumeRange = new Vector2(0.8f, 1f);

		[Header("Pitch")]
		public bool useRandomPitch;

		[Range(0f, 1f), HideIf("useRandomPitch", true)]
		public float pitch = 1f;

		[MinMaxSlider(0f, 1f, false), ShowIf("useRandomPitch", true)]
		public Vector2 randomPitchRange = new Vector2(0.8f, 1f);

		public void Play(AudioSource source)
		{
			source.clip = this.clip;
			// When randomized, volume is picked between the range's x and y on every play, so the
			// default range gives values from 0.8 to 1. Otherwise the fixed volume is used.
			source.volume = this.useRandomVolume ? UnityEngine.Random.Range(this.randomVolumeRange.x, this.randomVolumeRange.y) : this.volume;
			// Pitch follows the same rule. The inspector limits both the fixed pitch and the pitch
			// range to 0 through 1.
			source.pitch = this.useRandomPitch ? UnityEngine.Random.Range(this.randomPitchRange.x, this.randomPitchRange.y) : this.pitch;
			source.Play();
		}
	}
}
