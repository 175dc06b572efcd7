// Stand-in for DOTween (DG.Tweening): tweens and sequences advanced by the host frame loop (Host.Updated) on scaled time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, FastBeyond360 }
    public enum AxisConstraint { None = 0, X = 2, Y = 4, Z = 8 }

    public abstract class Tween
    {
        internal float delay, delayElapsed, elapsed;
        internal int loops = 1, currentLoop;
        internal LoopType loopType;
        internal Ease ease;
        internal TweenCallback onComplete;
        internal object target;
        internal bool active = true, complete, started, nested;

        internal abstract float LoopDuration { get; }
        internal virtual void Startup() { }
        internal abstract void Evaluate(float position);
        internal virtual void OnLoopRestart() { }
        internal bool TargetDestroyed => target is UnityEngine.Object o && !o;
        float FullDuration => delay + (loops < 0 ? float.PositiveInfinity : LoopDuration * loops);

        // Moves the tween to time t after its delay (t spans all loops) and fires OnComplete once the end is reached.
        internal void Goto(float t)
        {
            if (!started) { started = true; Startup(); }
            float d = LoopDuration;
            bool end = loops >= 0 && t >= d * loops - 1e-5f;
            int loop = end ? Math.Max(loops - 1, 0) : d > 0 ? (int)(t / d) : 0;
            float pos = end ? d : t - loop * d;
            if (loop != currentLoop) { currentLoop = loop; OnLoopRestart(); }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) pos = d - pos;
            Evaluate(pos);
            if (end && !complete) { complete = true; onComplete?.Invoke(); }
        }

        // Time t is measured from the tween's insertion point, delay included.
        internal void GotoWithDelay(float t) { if (t >= delay) Goto(Math.Min(t - delay, FullDuration - delay)); }

        internal void Advance(float dt)
        {
            if (delayElapsed < delay) { delayElapsed += dt; if (delayElapsed < delay) return; dt = delayElapsed - delay; }
            elapsed += dt;
            Goto(elapsed);
        }

        internal float SequencedDuration => loops < 0 ? delay + LoopDuration : FullDuration;
    }

    public class Tweener : Tween
    {
        readonly float duration;
        readonly Action startup;
        readonly Action<float> apply;

        internal Tweener(object target, float duration, Action startup, Action<float> apply)
        {
            this.target = target; this.duration = duration; this.startup = startup; this.apply = apply;
            ease = DOTween.defaultEaseType;
            TweenManager.Add(this);
        }

        internal override float LoopDuration => duration;
        internal override void Startup() => startup?.Invoke();
        internal override void Evaluate(float position)
        {
            if (TargetDestroyed) return;
            apply(Easing.Evaluate(ease, duration > 0 ? position / duration : 1f));
        }

        // Builds a tween of one value from its value at startup to end; lerp takes the eased fraction.
        internal static Tweener Of<T>(object target, float duration, Func<T> get, Action<T> set, T end, Func<T, T, float, T> lerp)
        {
            T start = default;
            return new Tweener(target, duration, () => start = get(), f => set(lerp(start, end, f)));
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item { public float time; public Tween tween; public TweenCallback callback; public bool fired; }
        readonly List<Item> items = new List<Item>();
        float duration, lastInsert;

        internal Sequence() { ease = Ease.Linear; TweenManager.Add(this); }

        internal override float LoopDuration => duration;

        public Sequence Append(Tween t) { Insert(duration, t); return this; }
        public Sequence Join(Tween t) { Insert(lastInsert, t); return this; }
        public Sequence AppendInterval(float interval) { duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback callback)
        {
            items.Add(new Item { time = duration, callback = callback });
            return this;
        }

        void Insert(float time, Tween t)
        {
            if (t == null || !t.active) return;
            t.nested = true;
            TweenManager.Remove(t);
            items.Add(new Item { time = time, tween = t });
            lastInsert = time;
            duration = Math.Max(duration, time + t.SequencedDuration);
        }

        internal override void Evaluate(float position)
        {
            float p = duration > 0 ? Easing.Evaluate(ease, position / duration) * duration : position;
            foreach (var it in items)
            {
                if (p < it.time - 1e-5f) continue;
                if (it.callback != null) { if (!it.fired) { it.fired = true; it.callback(); } }
                else if (!it.tween.complete) it.tween.GotoWithDelay(p - it.time);
            }
        }

        internal override void OnLoopRestart()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                var it = items[i];
                it.fired = false;
                if (it.tween == null || !it.tween.started) continue;
                it.tween.complete = false; it.tween.currentLoop = 0;
                it.tween.Goto(0);
            }
        }
    }

    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;

        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DG.Tweening.Core.DOSetter<float> setter, float startValue, float endValue, float duration)
            => new Tweener(null, duration, null, f => setter(startValue + (endValue - startValue) * f));
    }

    // Keeps the running root tweens; nested ones are driven by their sequence.
    static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static bool hooked;

        internal static void Add(Tween t)
        {
            if (!hooked) { hooked = true; Host.Updated += Update; Host.WorldReset += () => { foreach (var x in tweens) x.active = false; tweens.Clear(); }; }
            tweens.Add(t);
        }

        internal static void Remove(Tween t) => tweens.Remove(t);

        static void Update()
        {
            float dt = Time.deltaTime;
            foreach (var t in tweens.ToArray())
            {
                if (!t.active) { tweens.Remove(t); continue; }
                if (t.TargetDestroyed) { Kill(t); continue; }
                try { t.Advance(dt); }
                catch (Exception e) { Debug.LogException(e); }
                if (t.complete) Kill(t);
            }
        }

        internal static void Kill(Tween t) { t.active = false; tweens.Remove(t); }

        internal static void KillTarget(object target) { foreach (var t in tweens.FindAll(t => t.target == target)) Kill(t); }
    }
}
