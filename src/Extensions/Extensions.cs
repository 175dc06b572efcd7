using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Extensions
{
    public static class VectorExtensions
    {
        public static Vector3 WithY(this Vector3 vector, float y) => new Vector3(vector.x, y, vector.z);

        public static Vector2 Abs(this Vector2 vector) => new Vector2(Mathf.Abs(vector.x), Mathf.Abs(vector.y));
    }

    public static class CollectionExtensions
    {
        /// <summary>
        /// One element picked at random; an empty source gives the default value.
        /// </summary>
        public static T Random<T>(this IEnumerable<T> source)
        {
            var array = source as T[] ?? source.ToArray();
            return array.Length == 0 ? default : array[UnityEngine.Random.Range(0, array.Length)];
        }

        /// <summary>
        /// Index of the first element that matches, or -1.
        /// </summary>
        public static int FindIndex<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            var index = 0;
            foreach (var item in source)
            {
                if (predicate(item)) return index;
                index++;
            }

            return -1;
        }
    }

    public static class TransformExtensions
    {
        public static Transform[] GetChildren(this Transform transform)
        {
            var children = new Transform[transform.childCount];
            for (var i = 0; i < children.Length; i++) children[i] = transform.GetChild(i);
            return children;
        }

        public static void RemoveChildren(this Transform transform)
        {
            foreach (var child in transform.GetChildren()) Object.Destroy(child.gameObject);
        }
    }

    public static class TimeExtensions
    {
        public static TimeSpan ToTimeSpan(this float seconds) => TimeSpan.FromSeconds(seconds);

        public static TimeSpan ToTimeSpan(this int seconds) => TimeSpan.FromSeconds(seconds);
    }

    public static class ObjectExtensions
    {
        /// <summary>
        /// True only when the reference itself is null; a destroyed object still counts as set.
        /// </summary>
        public static bool TrueNull(this Object obj) => ReferenceEquals(obj, null);

        public static string FileNameWithoutExtension(this FileInfo file) => Path.GetFileNameWithoutExtension(file.Name);
    }

    public static class AnimationExtensions
    {
        /// <summary>
        /// The clips of a legacy Animation, in the order of its states.
        /// </summary>
        public static AnimationClip[] GetClips(this Animation animation) =>
            animation.Cast<AnimationState>().Select(state => state.clip).ToArray();

        /// <summary>
        /// State exits reported by every ObservableStateMachineTrigger of the animator's controller.
        /// </summary>
        public static IObservable<ObservableStateMachineTrigger.OnStateInfo> OnStateExitAsObservable(this Animator animator) =>
            animator.GetBehaviours<ObservableStateMachineTrigger>().Select(trigger => trigger.OnStateExitAsObservable()).Merge();
    }
}
