// Stand-in for DOTween (DG.Tweening): the UI Text shortcuts (ShortcutExtensions46); needs UnityEngine.UI.Text.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions46
    {
        public static Tweener DOColor(this Text target, Color endValue, float duration)
        {
            return Tweens.ColorTween(target, () => target.color, c => target.color = c, endValue, duration);
        }

        /// <summary>Tweens the alpha only; red, green and blue stay as they are.</summary>
        public static Tweener DOFade(this Text target, float endValue, float duration)
        {
            return Tweens.FadeTween(target, () => target.color, c => target.color = c, endValue, duration);
        }
    }
}
