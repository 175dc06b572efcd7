// Stand-in for UniRx.Observable factories and operators: hands on to System.Reactive, with UniRx's own meanings (WhenAll, ContinueWith, DoOnTerminate, DoOnCancel, CatchIgnore) and main-thread timing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using Rx = System.Reactive.Linq.Observable;
using RxDisposable = System.Reactive.Disposables.Disposable;

namespace UniRx
{
    public static partial class Observable
    {
        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => Rx.Create(subscribe);
        public static IObservable<T> Empty<T>() => Rx.Empty<T>();
        public static IObservable<T> Return<T>(T value) => Rx.Return(value);
        public static IObservable<Unit> ReturnUnit() => Rx.Return(Unit.Default);
        public static IObservable<int> Range(int start, int count) => Rx.Range(start, count);
        /// <summary>
        /// Timer, Interval, Delay and Timeout here always run on Scheduler.MainThread, whereas
        /// UniRx takes Scheduler.DefaultSchedulers.TimeBasedOperations (MainThread by default in
        /// Unity), so a changed default scheduler does not reach them in this stub.
        /// </summary>
        public static IObservable<long> Timer(TimeSpan dueTime) => Rx.Timer(dueTime, Scheduler.MainThread);
        public static IObservable<long> Timer(TimeSpan dueTime, IScheduler scheduler) => Rx.Timer(dueTime, scheduler);
        public static IObservable<long> Interval(TimeSpan period) => Rx.Interval(period, Scheduler.MainThread);

        // Each subscription adds its own handler and removes it on dispose.
        public static IObservable<Unit> FromEvent(Action<Action> addHandler, Action<Action> removeHandler) =>
            Create<Unit>(o => { Action h = () => o.OnNext(Unit.Default); addHandler(h); return RxDisposable.Create(() => removeHandler(h)); });
        public static IObservable<T> FromEvent<T>(Action<Action<T>> addHandler, Action<Action<T>> removeHandler) =>
            Create<T>(o => { Action<T> h = o.OnNext; addHandler(h); return RxDisposable.Create(() => removeHandler(h)); });
        public static IObservable<TEventArgs> FromEvent<TDelegate, TEventArgs>(Func<Action<TEventArgs>, TDelegate> conversion, Action<TDelegate> addHandler, Action<TDelegate> removeHandler) =>
            Create<TEventArgs>(o => { var h = conversion(o.OnNext); addHandler(h); return RxDisposable.Create(() => removeHandler(h)); });

        public static IObservable<T> Merge<T>(params IObservable<T>[] sources) => Rx.Merge(sources);
        public static IObservable<T> Merge<T>(this IEnumerable<IObservable<T>> sources) => Rx.Merge(sources);
        public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] seconds) => Rx.Merge(new[] { first }.Concat(seconds));

        // UniRx WhenAll: once every source completes, emits one array of each source's last value (an empty array at once for no sources).
        public static IObservable<T[]> WhenAll<T>(params IObservable<T>[] sources) => WhenAll((IEnumerable<IObservable<T>>)sources);
        public static IObservable<T[]> WhenAll<T>(this IEnumerable<IObservable<T>> sources) => Rx.Defer(() =>
        {
            var list = sources.ToArray();
            return list.Length == 0 ? Rx.Return(new T[0]) : Rx.Select(Rx.Zip(list.Select(s => Rx.LastOrDefaultAsync(s))), xs => xs.ToArray());
        });
        public static IObservable<Unit> WhenAll(params IObservable<Unit>[] sources) => WhenAll((IEnumerable<IObservable<Unit>>)sources);
        public static IObservable<Unit> WhenAll(this IEnumerable<IObservable<Unit>> sources) => WhenAll<Unit>(sources).AsUnitObservable();

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => Rx.Select(source, selector);
        public static IObservable<TR> SelectMany<T, TC, TR>(this IObservable<T> source, Func<T, IObservable<TC>> collectionSelector, Func<T, TC, TR> resultSelector) =>
            Rx.SelectMany(source, collectionSelector, resultSelector);
        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source) => Rx.Select(source, _ => Unit.Default);
        public static IObservable<T> First<T>(this IObservable<T> source) => Rx.FirstAsync(source);
        public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.FirstAsync(source, predicate);
        public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.FirstOrDefaultAsync(source, predicate);
        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);
        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) => Rx.TakeUntil(source, other);
        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, int count) => Rx.Buffer(source, count);
        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) => Rx.DistinctUntilChanged(source);
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) => Rx.Do(source, onNext);
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Delay(source, dueTime, Scheduler.MainThread);
        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Timeout(source, dueTime, Scheduler.MainThread);

        // UniRx ContinueWith: after the source completes, continues with the selector's stream for its last value (completes if there was none).
        public static IObservable<TR> ContinueWith<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector) =>
            Rx.SelectMany(Rx.TakeLast(source, 1, ImmediateScheduler.Instance), selector);

        // Runs on OnCompleted or OnError (before passing it on), not when the subscription is disposed.
        public static IObservable<T> DoOnTerminate<T>(this IObservable<T> source, Action onTerminate) =>
            Create<T>(o => source.Subscribe(o.OnNext, e => { onTerminate(); o.OnError(e); }, () => { onTerminate(); o.OnCompleted(); }));

        // Runs when the subscription is disposed before the source ended.
        public static IObservable<T> DoOnCancel<T>(this IObservable<T> source, Action onCancel) => Create<T>(o =>
        {
            var ended = false;
            var subscription = source.Subscribe(o.OnNext, e => { ended = true; o.OnError(e); }, () => { ended = true; o.OnCompleted(); });
            return RxDisposable.Create(() =>
            {
                if (!ended) { ended = true; onCancel(); }
                subscription.Dispose();
            });
        });

        public static IObservable<T> CatchIgnore<T, TException>(this IObservable<T> source, Action<TException> errorAction) where TException : Exception =>
            Rx.Catch<T, TException>(source, e => { errorAction(e); return Rx.Empty<T>(); });
    }
}
