// Stand-in for UniRx subjects and reactive values (Subject, ReactiveProperty, IntReactiveProperty, ReactiveCollection, ScheduledNotifier).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UniRx
{
    public sealed class Subject<T> : IObserver<T>, IObservable<T>, IDisposable
    {
        readonly System.Reactive.Subjects.Subject<T> inner = new System.Reactive.Subjects.Subject<T>();
        public void OnNext(T value) => inner.OnNext(value);
        public void OnError(Exception error) => inner.OnError(error);
        public void OnCompleted() => inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
        public void Dispose() => inner.Dispose();
    }

    /// <summary>
    /// Unlike UniRx's ReactiveProperty, this one has no initial-value constructor,
    /// SetValueAndForceNotify or Dispose, so it starts at default(T) and its subscribers are never
    /// completed.
    /// </summary>
    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>
    {
        T value;
        [NonSerialized] System.Reactive.Subjects.Subject<T> changed;
        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                this.value = value;
                changed?.OnNext(value);
            }
        }
        public IDisposable Subscribe(IObserver<T> observer)
        {
            var subscription = (changed ?? (changed = new System.Reactive.Subjects.Subject<T>())).Subscribe(observer);
            observer.OnNext(value);
            return subscription;
        }
        public override string ToString() => value == null ? "(null)" : value.ToString();
    }

    [Serializable]
    public class IntReactiveProperty : ReactiveProperty<int> { }

    [Serializable]
    public class ReactiveCollection<T> : Collection<T>
    {
        [NonSerialized] System.Reactive.Subjects.Subject<int> countChanged;
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); countChanged?.OnNext(Count); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); countChanged?.OnNext(Count); }
        protected override void ClearItems()
        {
            var before = Count;
            base.ClearItems();
            if (before > 0) countChanged?.OnNext(Count);
        }
        /// <summary>
        /// Unlike UniRx, ObserveCountChanged takes no notifyCurrentCount flag, so a subscriber
        /// hears only later changes.
        /// </summary>
        public IObservable<int> ObserveCountChanged() => countChanged ?? (countChanged = new System.Reactive.Subjects.Subject<int>());
    }

    public class ScheduledNotifier<T> : IObservable<T>, IProgress<T>
    {
        readonly Subject<T> trigger = new Subject<T>();
        public void Report(T value) => trigger.OnNext(value);
        public IDisposable Subscribe(IObserver<T> observer) => trigger.Subscribe(observer);
    }
}
