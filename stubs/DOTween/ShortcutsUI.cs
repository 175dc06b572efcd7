// Stand-in for DOTween (DG.Tweening) UI module shortcuts: Image.DOFade, CanvasGroup.DOFade (types from stubs/UnityEngine/UI).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this Image target, float endValue, float duration)
            => Tweener.Of(target, duration, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, (x, y, f) => x + (y - x) * f);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => Tweener.Of(target, duration, () => target.alpha, a => target.alpha = a, endValue, (x, y, f) => x + (y - x) * f);
    }
}
