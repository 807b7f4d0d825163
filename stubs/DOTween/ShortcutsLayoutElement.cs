// Stand-in for DOTween (DG.Tweening): the UI LayoutElement shortcut (ShortcutExtensions46); needs UnityEngine.UI.LayoutElement.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions46
    {
        /// <summary>Tweens minWidth (x) and minHeight (y) together.</summary>
        public static Tweener DOMinSize(this LayoutElement target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Tweens.Vector2Tween(target, () => new Vector2(target.minWidth, target.minHeight),
                v => { v = Tweens.Snap(v, snapping); target.minWidth = v.x; target.minHeight = v.y; }, endValue, duration);
        }
    }
}
