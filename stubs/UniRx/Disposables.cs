// Stand-in for UniRx disposables (CompositeDisposable, Disposable, DisposableExtensions.AddTo).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive.Disposables;
using UniRx.Triggers;
using UnityEngine;

namespace UniRx
{
    public sealed class CompositeDisposable : ICollection<IDisposable>, ICancelable
    {
        readonly List<IDisposable> items = new List<IDisposable>();
        public CompositeDisposable() { }
        public CompositeDisposable(params IDisposable[] disposables) { items.AddRange(disposables); }
        public bool IsDisposed { get; private set; }
        public int Count => items.Count;
        public bool IsReadOnly => false;
        /// <summary>
        /// No lock is taken and a null item is not rejected, whereas UniRx's CompositeDisposable
        /// locks every change and throws ArgumentNullException for null.
        /// </summary>
        public void Add(IDisposable item)
        {
            if (IsDisposed) item.Dispose(); else items.Add(item);
        }
        public bool Remove(IDisposable item)
        {
            if (!items.Remove(item)) return false;
            item.Dispose();
            return true;
        }
        public void Clear()
        {
            var copy = items.ToArray();
            items.Clear();
            foreach (var d in copy) d.Dispose();
        }
        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            Clear();
        }
        public bool Contains(IDisposable item) => items.Contains(item);
        public void CopyTo(IDisposable[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
        public IEnumerator<IDisposable> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class Disposable
    {
        public static readonly IDisposable Empty = System.Reactive.Disposables.Disposable.Empty;
    }

    public static class DisposableExtensions
    {
        /// <summary>
        /// Null arguments are not checked here; UniRx throws ArgumentNullException for a null
        /// disposable or container.
        /// </summary>
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (gameObject == null) { disposable.Dispose(); return disposable; }
            var trigger = gameObject.GetComponent<ObservableDestroyTrigger>();
            if (trigger == null) trigger = gameObject.AddComponent<ObservableDestroyTrigger>();
            trigger.AddDisposableOnDestroy(disposable);
            // An object that never becomes active gets no OnDestroy: watch it until it is destroyed.
            if (!trigger.IsActivated && !trigger.IsMonitored)
            {
                trigger.IsMonitored = true;
                FrameLoop.Add(FrameCountType.EndOfFrame, () =>
                {
                    if (trigger.IsActivated) return false;
                    if (gameObject == null) { trigger.ForceRaiseOnDestroy(); return false; }
                    return true;
                });
            }
            return disposable;
        }

        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            if (component == null) { disposable.Dispose(); return disposable; }
            return AddTo(disposable, component.gameObject);
        }
    }
}
