// Stand-in for ModestTree (Zenject's utility library): the LinqExtensions members the game calls.
using System;
using System.Collections.Generic;

namespace ModestTree
{
    public static class LinqExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source) action(item);
        }
    }
}
