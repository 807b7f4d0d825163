// Stand-in for DOTween (DG.Tweening): the UI Image shortcuts (ShortcutExtensions46); needs UnityEngine.UI.Image.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions46
    {
        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return Tweens.ColorTween(target, () => target.color, c => target.color = c, endValue, duration);
        }

        /// <summary>Tweens the alpha only; red, green and blue stay as they are.</summary>
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return Tweens.FadeTween(target, () => target.color, c => target.color = c, endValue, duration);
        }

        /// <summary>The end value is kept within 0..1.</summary>
        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return Tweens.FloatTween(target, () => target.fillAmount, v => target.fillAmount = v, Mathf.Clamp01(endValue), duration);
        }
    }
}
