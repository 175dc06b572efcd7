// Stand-in for Sirenix Odin (Sirenix.Utilities) collection extensions: ForEach, FilterCast.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Sirenix.Utilities
{
    public static class LinqExtensions
    {
        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source) action(item);
            return source;
        }

        public static IEnumerable<T> FilterCast<T>(this IEnumerable source)
        {
            foreach (var item in source)
                if (item is T t) yield return t;
        }
    }
}
