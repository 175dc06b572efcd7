/*
 * Holds the ordered chapter list as an asset and exposes it as a non-generic collection, so
 * chapters can be indexed, counted, copied into arrays and walked with foreach. The indexer, Count
 * and CopyTo all read the same chapters array directly. Enumeration hands that array to a nested
 * enumerator, which keeps its own cursor.
 */
using System;
using System.Collections;
using UnityEngine;

namespace ApplicationSetup.Stages
{
	[CreateAssetMenu(menuName = "Stages/All Stages")]
	public class AllStages : ScriptableObject, ICollection, IEnumerable
	{
		public Chapter[] chapters;

		public Chapter this[int i]
		{
			get
			{
				return this.chapters[i];
			}
			set
			{
				this.chapters[i] = value;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return new AllStages.AllStagesEnum(this.chapters);
		}

		public void CopyTo(Array array, int index)
		{
			Array.Copy(this.chapters, 0, array, index, this.chapters.Length);
		}

		public int Count
		{
			get
			{
				return this.chapters.Length;
			}
		}

		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

		public object SyncRoot
		{
			get
			{
				return null;
			}
		}

		public class AllStagesEnum : IEnumerator
		{
			internal AllStagesEnum(Chapter[] chapters)
			{
				this.chapters = chapters;
			}

			object IEnumerator.Current
			{
				get
				{
					return this.Current;
				}
			}

			public Chapter Current
			{
				get
				{
					return this.chapters[this.index];
				}
			}

			public bool MoveNext()
			{
				// Pre-increments from a starting cursor of -1, so the first call lands on 0. With
				// three chapters it returns true for 0, 1 and 2, and false at 3.
				return ++this.index < this.chapters.Length;
			}

			public void Reset()
			{
				this.index = -1;
			}

			private readonly Chapter[] chapters;

			private int index = -1;
		}
	}
}
