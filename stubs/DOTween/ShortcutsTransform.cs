// Stand-in for DOTween (DG.Tweening) Transform shortcuts: DOMove, DOMoveX, DOLocalMove, DORotate, DOLookAt, DOScale, DOPunchScale, DOKill.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        static Vector3 Lerp(Vector3 a, Vector3 b, float f) => a + (b - a) * f;
        static float Lerp(float a, float b, float f) => a + (b - a) * f;

        // Kills the running tweens of this target, where they stand.
        public static void DOKill(this Component target) => TweenManager.KillTarget(target);

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
            => Tweener.Of(t, duration, () => t.position, v => t.position = v, endValue, Lerp);

        public static Tweener DOMoveX(this Transform t, float endValue, float duration)
            => Tweener.Of(t, duration, () => t.position.x, x => { var p = t.position; p.x = x; t.position = p; }, endValue, Lerp);

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration)
            => Tweener.Of(t, duration, () => t.localPosition, v => t.localPosition = v, endValue, Lerp);

        // Fast takes the shortest turn to the end rotation; FastBeyond360 turns through the full euler difference.
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.FastBeyond360)
                return Tweener.Of(t, duration, () => t.eulerAngles, e => t.rotation = Quaternion.Euler(e), endValue, Lerp);
            return Tweener.Of(t, duration, () => t.rotation, q => t.rotation = q, Quaternion.Euler(endValue), Quaternion.SlerpUnclamped);
        }

        // The end rotation is taken when the tween starts; with a constraint only that axis turns.
        public static Tweener DOLookAt(this Transform t, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None)
        {
            Quaternion start = default, end = default;
            return new Tweener(t, duration, () =>
            {
                start = t.rotation;
                var dir = towards - t.position;
                if (dir == Vector3.zero) { end = start; return; }
                var e = Quaternion.LookRotation(dir, Vector3.up).eulerAngles;
                var s = start.eulerAngles;
                if (axisConstraint == AxisConstraint.X) e = new Vector3(e.x, s.y, s.z);
                else if (axisConstraint == AxisConstraint.Y) e = new Vector3(s.x, e.y, s.z);
                else if (axisConstraint == AxisConstraint.Z) e = new Vector3(s.x, s.y, e.z);
                end = Quaternion.Euler(e);
            }, f => t.rotation = Quaternion.SlerpUnclamped(start, end, f));
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
            => Tweener.Of(t, duration, () => t.localScale, v => t.localScale = v, endValue, Lerp);

        public static Tweener DOScale(this Transform t, float endValue, float duration)
            => t.DOScale(new Vector3(endValue, endValue, endValue), duration);

        // The scale swings by punch and settles back: vibrato swings with linearly shrinking size,
        // the swings opposite to punch scaled by elasticity (0..1).
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            Vector3 start = default;
            int swings = Math.Max(1, vibrato);
            elasticity = Mathf.Clamp01(elasticity);
            return new Tweener(t, duration, () => start = t.localScale, f => t.localScale = start + punch * Punch(f, swings, elasticity));
        }

        static float Punch(float f, int swings, float elasticity)
        {
            float s = Mathf.Clamp01(f) * (swings + 1);
            int k = Math.Min((int)s, swings);
            float Peak(int i) => i <= 0 || i > swings ? 0 : (1f - (i - 1f) / swings) * (i % 2 == 1 ? 1 : -elasticity);
            return Lerp(Peak(k), Peak(k + 1), s - k);
        }
    }
}
