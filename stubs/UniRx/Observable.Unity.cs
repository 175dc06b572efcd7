// Stand-in for UniRx's Unity operators: frame streams, coroutine interop (FromCoroutine, StartAsCoroutine, ToYieldInstruction), ObserveEveryValueChanged, application pause.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Runtime.ExceptionServices;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        // Runs step now and then once per frame of the given kind until it returns false or the subscription is disposed.
        internal static IObservable<T> FrameStream<T>(FrameCountType type, Func<IObserver<T>, Func<bool>> makeStep) => Create<T>(o =>
        {
            var cancel = new BooleanDisposable();
            var step = makeStep(o);
            Func<bool> guarded = () => !cancel.IsDisposed && step();
            if (guarded()) FrameLoop.Add(type, guarded);
            return cancel;
        });

        // Emits 0, 1, 2... once per Update, from the next frame on.
        public static IObservable<long> EveryUpdate()
        {
            return FrameStream<long>(FrameCountType.Update, o =>
            {
                long count = -1;
                return () => { if (count >= 0) o.OnNext(count); count++; return true; };
            });
        }

        public static IObservable<long> TimerFrame(int dueTimeFrameCount)
        {
            return FrameStream<long>(FrameCountType.Update, o =>
            {
                var frame = 0;
                return () =>
                {
                    if (frame++ < dueTimeFrameCount) return true;
                    o.OnNext(0);
                    o.OnCompleted();
                    return false;
                };
            });
        }

        // Every frameCount frames, emits the latest value if a new one came.
        public static IObservable<T> SampleFrame<T>(this IObservable<T> source, int frameCount) => Create<T>(o =>
        {
            var cancel = new BooleanDisposable();
            var latest = default(T);
            var updated = false;
            var frames = 0;
            var subscription = source.Subscribe(x => { latest = x; updated = true; },
                e => { cancel.Dispose(); o.OnError(e); }, () => { cancel.Dispose(); o.OnCompleted(); });
            FrameLoop.Add(FrameCountType.Update, () =>
            {
                if (cancel.IsDisposed) return false;
                if (++frames < frameCount) return true;
                frames = 0;
                if (updated) { updated = false; o.OnNext(latest); }
                return true;
            });
            return new CompositeDisposable(cancel, subscription);
        });

        public static IObservable<bool> EveryApplicationPause() => Rx.Defer(MainThreadDispatcher.OnApplicationPauseAsObservable);

        // Coroutines run on the hidden MainThreadDispatcher; disposing the subscription stops them at their next step.
        public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine) =>
            FromCoroutine<Unit>((o, cancel) => Wrap(coroutine(), o, cancel, () => { o.OnNext(Unit.Default); o.OnCompleted(); }));
        public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine) =>
            FromCoroutine<T>((o, cancel) => Wrap(coroutine(o), o, cancel, null));
        public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, CancellationToken, IEnumerator> coroutine) => Create<T>(o =>
        {
            var cancel = new BooleanDisposable();
            MainThreadDispatcher.Run(coroutine(o, new CancellationToken(cancel)));
            return cancel;
        });

        static IEnumerator Wrap<T>(IEnumerator routine, IObserver<T> observer, CancellationToken cancel, Action onEnd)
        {
            try
            {
                while (!cancel.IsCancellationRequested)
                {
                    bool hasNext;
                    try { hasNext = routine.MoveNext(); }
                    catch (Exception e) { observer.OnError(e); yield break; }
                    if (!hasNext) { if (!cancel.IsCancellationRequested) onEnd?.Invoke(); yield break; }
                    yield return routine.Current;
                }
            }
            finally { (routine as IDisposable)?.Dispose(); }
        }

        // Starts a coroutine that waits for the source to complete, then passes on its last value (or throws its error).
        public static UnityEngine.Coroutine StartAsCoroutine<T>(this IObservable<T> source) => MainThreadDispatcher.Run(Await(source, null));
        public static UnityEngine.Coroutine StartAsCoroutine<T>(this IObservable<T> source, Action<T> onResult) => MainThreadDispatcher.Run(Await(source, onResult));
        public static IEnumerator ToAwaitableEnumerator<T>(this IObservable<T> source) => Await(source, null);

        static IEnumerator Await<T>(IObservable<T> source, Action<T> onResult)
        {
            var hasValue = false;
            var completed = false;
            var value = default(T);
            Exception error = null;
            var subscription = source.Subscribe(x => { hasValue = true; value = x; }, e => { error = e; completed = true; }, () => completed = true);
            try { while (!completed) yield return null; }
            finally { subscription.Dispose(); }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
            if (hasValue) onResult?.Invoke(value);
        }

        public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this IObservable<T> source, bool throwOnError = true) =>
            new ObservableYieldInstruction<T>(source, throwOnError);
    }

    // A coroutine step source (yield return it) that waits until the observable completes or fails.
    public class ObservableYieldInstruction<T> : IEnumerator<T>
    {
        readonly IDisposable subscription;
        readonly bool reThrowOnError;
        T current;
        bool running = true;

        public ObservableYieldInstruction(IObservable<T> source, bool reThrowOnError)
        {
            this.reThrowOnError = reThrowOnError;
            subscription = source.Subscribe(x => current = x, e => { running = false; Error = e; }, () => { running = false; HasResult = true; Result = current; });
        }

        public bool HasError => Error != null;
        public bool HasResult { get; private set; }
        /// <summary>
        /// Always false: there is no cancellation token here, unlike UniRx's ToYieldInstruction,
        /// whose token can cancel the wait.
        /// </summary>
        public bool IsCanceled => false;
        public bool IsDone => HasResult || HasError;
        public T Result { get; private set; }
        public Exception Error { get; private set; }
        T IEnumerator<T>.Current => current;
        object IEnumerator.Current => null;

        public bool MoveNext()
        {
            if (running) return true;
            if (reThrowOnError && HasError) ExceptionDispatchInfo.Capture(Error).Throw();
            return false;
        }

        public void Reset() => throw new NotSupportedException();
        public void Dispose() => subscription.Dispose();
    }

    public static class ObserveExtensions
    {
        // Emits the selected value now and then whenever it changes, checked once per frame; completes when the source is destroyed or collected.
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector,
            FrameCountType frameCountType = FrameCountType.Update, bool fastDestroy = false) where TSource : class
        {
            // fastDestroy is ignored: a destroyed Unity object is only noticed at the next frame
            // check, whereas UniRx with fastDestroy completes the stream from the object's
            // OnDestroy.
            if (source == null) return Observable.Empty<TProperty>();
            var isUnityObject = source is UnityEngine.Object;
            var weak = isUnityObject ? null : new WeakReference(source);
            if (weak != null) source = null;
            return Observable.FrameStream<TProperty>(frameCountType, o =>
            {
                var first = true;
                var previous = default(TProperty);
                var comparer = EqualityComparer<TProperty>.Default;
                return () =>
                {
                    var target = weak != null ? (TSource)weak.Target : (UnityEngine.Object)(object)source != null ? source : null;
                    if (target == null) { o.OnCompleted(); return false; }
                    var value = propertySelector(target);
                    if (first || !comparer.Equals(value, previous)) { first = false; previous = value; o.OnNext(value); }
                    return true;
                };
            });
        }
    }
}
