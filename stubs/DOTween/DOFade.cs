// Stands in for Demigiant's DOTween (DG.Tweening): the CanvasGroup shortcut, kept apart from the engine-free tween code.
using UnityEngine;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float start = 0f;
            return new Tweener(target, duration, () => start = target.alpha, f => target.alpha = start + (endValue - start) * f);
        }
    }
}
