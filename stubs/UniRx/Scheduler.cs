// Stand-in for UniRx's main-thread schedulers and MainThreadDispatcher: timed work and per-frame steps driven by the host's simulated frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using UnityEngine;

namespace UniRx
{
    public static class Scheduler
    {
        public static readonly IScheduler MainThread = new MainThreadScheduler(() => Time.timeAsDouble);
        public static readonly IScheduler MainThreadIgnoreTimeScale = new MainThreadScheduler(() => Time.realtimeSinceStartupAsDouble);
    }

    // Runs scheduled work on Host.Updated once the clock (scaled or unscaled game time) reaches its due time.
    sealed class MainThreadScheduler : IScheduler
    {
        static readonly DateTimeOffset epoch = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
        readonly Func<double> clock;
        readonly List<Work> queue = new List<Work>();
        long sequence;

        public MainThreadScheduler(Func<double> clock) { this.clock = clock; }
        long NowTicks => (long)Math.Round(clock() * TimeSpan.TicksPerSecond);
        public DateTimeOffset Now => epoch.AddTicks(NowTicks);

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action) => Schedule(state, TimeSpan.Zero, action);
        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action) => Schedule(state, dueTime - Now, action);
        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            FrameLoop.Hook();
            var work = new Work { due = NowTicks + Math.Max(0, dueTime.Ticks), order = sequence++, run = () => action(this, state) };
            queue.Add(work);
            return work;
        }

        internal void Tick()
        {
            // now is read once, so work scheduled with no delay while this loop runs is due at the
            // current clock and runs in this same tick unless the clock moved; UniRx's dispatcher
            // holds work posted during its run until the next frame.
            var now = NowTicks;
            while (true)
            {
                queue.RemoveAll(w => w.cancelled);
                Work next = null;
                foreach (var w in queue)
                    if (w.due <= now && (next == null || w.due < next.due || (w.due == next.due && w.order < next.order))) next = w;
                if (next == null) return;
                queue.Remove(next);
                try { next.Run(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal void Clear() => queue.Clear();

        sealed class Work : IDisposable
        {
            public long due, order;
            public Func<IDisposable> run;
            public bool cancelled;
            IDisposable inner;
            public void Run()
            {
                inner = run();
                if (cancelled) inner?.Dispose();
            }
            public void Dispose()
            {
                cancelled = true;
                inner?.Dispose();
            }
        }
    }

    // Per-frame steps (UniRx's micro coroutines): a step returns false to stop.
    static class FrameLoop
    {
        static readonly List<Func<bool>>[] steps = { new List<Func<bool>>(), new List<Func<bool>>(), new List<Func<bool>>() };
        static bool hooked;

        internal static void Hook()
        {
            if (hooked) return;
            hooked = true;
            Host.Updated += () =>
            {
                ((MainThreadScheduler)Scheduler.MainThread).Tick();
                ((MainThreadScheduler)Scheduler.MainThreadIgnoreTimeScale).Tick();
                Run(steps[(int)FrameCountType.Update]);
            };
            Host.FixedStepped += () => Run(steps[(int)FrameCountType.FixedUpdate]);
            Host.FrameEnded += () => Run(steps[(int)FrameCountType.EndOfFrame]);
            // A world reset is this stub's own hook, not UniRx's: it drops queued work, per-frame
            // steps and the dispatcher, and swaps in a new pause subject, so earlier pause
            // subscribers hear nothing more.
            Host.WorldReset += () =>
            {
                foreach (var list in steps) list.Clear();
                ((MainThreadScheduler)Scheduler.MainThread).Clear();
                ((MainThreadScheduler)Scheduler.MainThreadIgnoreTimeScale).Clear();
                MainThreadDispatcher.ResetState();
            };
        }

        internal static void Add(FrameCountType type, Func<bool> step)
        {
            Hook();
            steps[(int)type].Add(step);
        }

        static void Run(List<Func<bool>> list)
        {
            if (list.Count == 0) return;
            foreach (var step in list.ToArray())
            {
                bool keep;
                try { keep = step(); } catch (Exception e) { keep = false; Debug.LogException(e); }
                if (!keep) list.Remove(step);
            }
        }
    }

    // Hidden object that runs UniRx's coroutines and hears application pause messages.
    public sealed class MainThreadDispatcher : MonoBehaviour
    {
        static MainThreadDispatcher instance;
        static Subject<bool> onApplicationPause = new Subject<bool>();

        static MainThreadDispatcher Instance
        {
            get
            {
                if (instance == null)
                {
                    FrameLoop.Hook();
                    var go = new GameObject("MainThreadDispatcher");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<MainThreadDispatcher>();
                }
                return instance;
            }
        }

        internal static Coroutine Run(IEnumerator routine) => ((MonoBehaviour)Instance).StartCoroutine(routine);

        internal static IObservable<bool> OnApplicationPauseAsObservable()
        {
            var _ = Instance;
            return onApplicationPause;
        }

        internal static void ResetState()
        {
            instance = null;
            onApplicationPause = new Subject<bool>();
        }

        void OnApplicationPause(bool pause) => onApplicationPause.OnNext(pause);
    }
}
