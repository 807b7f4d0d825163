// Stand-in for DOTween (DG.Tweening): the LineRenderer shortcut (ShortcutExtensions); needs UnityEngine.LineRenderer.
using UnityEngine;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        /// <summary>Tweens the line's start and end colours from startValue (not from the current colours) to endValue.</summary>
        public static Tweener DOColor(this LineRenderer target, Color2 startValue, Color2 endValue, float duration)
        {
            return new ValueTweener<Color2>(target, () => startValue,
                c => { target.startColor = c.ca; target.endColor = c.cb; }, endValue, duration, Tweens.Lerp,
                (a, b) => new Color2(Tweens.Add(a.ca, b.ca), Tweens.Add(a.cb, b.cb)));
        }
    }
}
