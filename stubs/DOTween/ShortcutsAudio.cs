// Stand-in for DOTween (DG.Tweening): the AudioSource shortcut (ShortcutExtensions); needs UnityEngine.AudioSource.
using UnityEngine;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        /// <summary>Tweens the volume; the end value is kept within 0..1.</summary>
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return Tweens.FloatTween(target, () => target.volume, v => target.volume = v, Mathf.Clamp01(endValue), duration);
        }
    }
}
