// Stand-in for DOTween (DG.Tweening): the SpriteRenderer shortcuts (ShortcutExtensions43); needs UnityEngine.SpriteRenderer.
using UnityEngine;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions43
    {
        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return Tweens.ColorTween(target, () => target.color, c => target.color = c, endValue, duration);
        }

        /// <summary>Tweens the alpha only; red, green and blue stay as they are.</summary>
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Tweens.FadeTween(target, () => target.color, c => target.color = c, endValue, duration);
        }
    }
}
