// Stand-in for DOTween (DG.Tweening) audio module shortcut: AudioSource.DOFade on volume (type from stubs/UnityEngine/Modules).
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenModuleAudio
    {
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
            => Tweener.Of(target, duration, () => target.volume, v => target.volume = v, endValue, (x, y, f) => x + (y - x) * f);
    }
}
