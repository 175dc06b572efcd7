/*
 * Plays one clip at a time from a set, working through every clip once before any clip repeats.
 * Clips are drawn from a queue that is rebuilt from the clips array whenever it is empty, in
 * random order when shuffle is on. Play, clip and volume all draw through GetNextClip, which also
 * remembers the last clip drawn so that volume can report it.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AudioSystemV2
{
	[Serializable]
	public class AudioGroupV2 : AudioV2, IAudioClipV2
	{
		[ListDrawerSettings(ListElementLabelName = "clip")]
		public AudioGroupV2Clip[] clips;

        private Queue<AudioGroupV2Clip> clipQueue;

		private AudioGroupV2Clip previousClip;

		public AudioSource audioSource
		{
			get;
            private set;
        }

        public bool shuffle = true;

		public override float volume
		{
			get
			{
				// Reports the last drawn clip's volume, and only draws a new clip when none has
				// been drawn yet.
				AudioGroupV2Clip audioClip = this.previousClip ?? this.GetNextClip();
				return audioClip.volume;
			}
		}

		public override AudioClip clip
		{
			get
			{
				// Each read consumes a clip from the queue, so reading clip twice returns two
				// different entries.
				return this.GetNextClip().clip;
			}
		}

		[Button(ButtonSizes.Medium)]
        public override void Play()
		{
			if ( audioSource == null )
                CreateAudioSource();
            AudioGroupV2Clip audioClip = this.GetNextClip();
			audioClip.Play(this.audioSource);
		}

		private void CreateQueue()
		{
			this.clipQueue = new Queue<AudioGroupV2Clip>();
			List<AudioGroupV2Clip> remainingClips = this.clips.ToList<AudioGroupV2Clip>();
			// Picks entries without replacement. With clips A, B and C and shuffle off, the order
			// is A, B, C. With shuffle on, Random.Range's exclusive upper bound keeps the index
			// inside the remaining list.
			while (remainingClips.Count > 0)
			{
				int index = this.shuffle ? UnityEngine.Random.Range(0, remainingClips.Count) : 0;
				this.clipQueue.Enqueue(remainingClips[index]);
				remainingClips.RemoveAt(index);
			}
		}

		private void CreateAudioSource()
		{
			this.audioSource = new GameObject("AudioGroup").AddComponent<AudioSource>();
			// In edit mode the created object is flagged DontSave, so it is not written into the
			// scene.
			if ( !Application.isPlaying )
				audioSource.gameObject.hideFlags = HideFlags.DontSave;
		}

		private AudioGroupV2Clip GetNextClip()
		{
			// An empty clips array leaves the rebuilt queue empty, and Dequeue then throws
			// InvalidOperationException.
			if (this.clipQueue == null || this.clipQueue.Count == 0)
			{
				this.CreateQueue();
			}
			return this.previousClip = this.clipQueue.Dequeue();
		}
	}
}
