// Stand-in for DOTween (DG.Tweening) Ease enum and easing curves (normalized time in, eased fraction out).
using System;

namespace DG.Tweening
{
    /// <summary>
    /// Unlike DOTween's Ease enum, this one has no INTERNAL_Zero or INTERNAL_Custom members.
    /// </summary>
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce, Flash, InFlash, OutFlash, InOutFlash
    }

    static class Easing
    {
        /// <summary>
        /// The Back overshoot is fixed here, as are the elastic amplitude and period inside
        /// Elastic. DOTween lets each tween set these through SetEase.
        /// </summary>
        const double Back = 1.70158, Pi = Math.PI;

        internal static float Evaluate(Ease ease, float t)
        {
            double x = t < 0 ? 0 : t > 1 ? 1 : t;
            return (float)Eval(ease == Ease.Unset ? DOTween.defaultEaseType : ease, x);
        }

        static double InOut(Func<double, double> easeIn, double x) => x < 0.5 ? easeIn(2 * x) / 2 : 1 - easeIn(2 - 2 * x) / 2;
        static double Out(Func<double, double> easeIn, double x) => 1 - easeIn(1 - x);
        static double Pow(double x, int n) => Math.Pow(x, n);
        static double Expo(double x) => x <= 0 ? 0 : Math.Pow(2, 10 * (x - 1));
        static double Circ(double x) => 1 - Math.Sqrt(1 - x * x);
        static double BackIn(double x) => x * x * ((Back + 1) * x - Back);
        static double Elastic(double x) => x <= 0 || x >= 1 ? x : -Math.Pow(2, 10 * (x - 1)) * Math.Sin((x - 1.075) * 2 * Pi / 0.3);
        static double BounceOut(double x)
        {
            const double n = 7.5625, d = 2.75;
            if (x < 1 / d) return n * x * x;
            if (x < 2 / d) { x -= 1.5 / d; return n * x * x + 0.75; }
            if (x < 2.5 / d) { x -= 2.25 / d; return n * x * x + 0.9375; }
            x -= 2.625 / d; return n * x * x + 0.984375;
        }
        static double BounceIn(double x) => 1 - BounceOut(1 - x);

        // Flash: the value runs to the end and back in whole steps; with the default overshoot (1.70158) there is one step,
        // so it goes straight to the end. An odd number of steps ends on the end value.
        static double Flash(double x, Func<double, double> shape)
        {
            int steps = Math.Max(1, (int)Back);
            double s = x * steps;
            int i = Math.Min((int)s, steps - 1);
            double local = shape(s - i);
            return i % 2 == 0 ? local : 1 - local;
        }

        static double Eval(Ease e, double x)
        {
            switch (e)
            {
                case Ease.InSine: return 1 - Math.Cos(x * Pi / 2);
                case Ease.OutSine: return Math.Sin(x * Pi / 2);
                case Ease.InOutSine: return (1 - Math.Cos(x * Pi)) / 2;
                case Ease.InQuad: return Pow(x, 2);
                case Ease.OutQuad: return Out(v => Pow(v, 2), x);
                case Ease.InOutQuad: return InOut(v => Pow(v, 2), x);
                case Ease.InCubic: return Pow(x, 3);
                case Ease.OutCubic: return Out(v => Pow(v, 3), x);
                case Ease.InOutCubic: return InOut(v => Pow(v, 3), x);
                case Ease.InQuart: return Pow(x, 4);
                case Ease.OutQuart: return Out(v => Pow(v, 4), x);
                case Ease.InOutQuart: return InOut(v => Pow(v, 4), x);
                case Ease.InQuint: return Pow(x, 5);
                case Ease.OutQuint: return Out(v => Pow(v, 5), x);
                case Ease.InOutQuint: return InOut(v => Pow(v, 5), x);
                case Ease.InExpo: return Expo(x);
                case Ease.OutExpo: return x >= 1 ? 1 : Out(Expo, x);
                case Ease.InOutExpo: return x >= 1 ? 1 : InOut(Expo, x);
                case Ease.InCirc: return Circ(x);
                case Ease.OutCirc: return Out(Circ, x);
                case Ease.InOutCirc: return InOut(Circ, x);
                case Ease.InElastic: return Elastic(x);
                case Ease.OutElastic: return Out(Elastic, x);
                case Ease.InOutElastic: return InOut(Elastic, x);
                case Ease.InBack: return BackIn(x);
                case Ease.OutBack: return Out(BackIn, x);
                case Ease.InOutBack: return InOut(BackIn, x);
                case Ease.InBounce: return BounceIn(x);
                case Ease.OutBounce: return BounceOut(x);
                case Ease.InOutBounce: return InOut(BounceIn, x);
                case Ease.Flash: return Flash(x, v => v);
                case Ease.InFlash: return Flash(x, v => v * v);
                case Ease.OutFlash: return Flash(x, v => 1 - (1 - v) * (1 - v));
                case Ease.InOutFlash: return Flash(x, v => InOut(w => w * w, v));
                default: return x;
            }
        }
    }
}
