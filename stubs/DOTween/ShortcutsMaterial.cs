// Stand-in for DOTween (DG.Tweening): the Material shortcut (ShortcutExtensions); needs UnityEngine.Material.
using UnityEngine;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        /// <summary>Tweens the main texture offset.</summary>
        public static Tweener DOOffset(this Material target, Vector2 endValue, float duration)
        {
            return Tweens.Vector2Tween(target, () => target.mainTextureOffset, v => target.mainTextureOffset = v, endValue, duration);
        }
    }
}
