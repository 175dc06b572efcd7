// Stand-in for DOTween (DG.Tweening) settings, callbacks and control: SetEase, SetDelay, SetLoops, OnComplete, Kill, WaitForCompletion.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// Takes no complete argument here; DOTween's Kill(bool complete = false) can first send
        /// the tween to its end state.
        /// </summary>
        public static void Kill(this Tween t)
        {
            if (t != null && t.active) TweenManager.Kill(t);
        }

        // Waits until the tween completes or is killed.
        public static CustomYieldInstruction WaitForCompletion(this Tween t) => new TweenWait(t);

        sealed class TweenWait : CustomYieldInstruction
        {
            readonly Tween tween;
            public TweenWait(Tween tween) { this.tween = tween; }
            public override bool keepWaiting => tween.active && !tween.complete;
        }
    }
}
