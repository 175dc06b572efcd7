/*
 * Base for serializable, non-asset audio objects that expose a clip and a volume and can play
 * themselves.
 */
using UnityEngine;

namespace AudioSystemV2
{
	public abstract class AudioV2 : IAudioClipV2
	{
		public abstract float volume { get; }

		public abstract AudioClip clip { get; }

		public abstract void Play();
	}
}
