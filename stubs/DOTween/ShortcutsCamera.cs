// Stand-in for DOTween (DG.Tweening): the Camera shortcut (ShortcutExtensions); needs UnityEngine.Camera.
using UnityEngine;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return Tweens.FloatTween(target, () => target.orthographicSize, v => target.orthographicSize = v, endValue, duration);
        }
    }
}
