// Stand-in for DOTween (DG.Tweening): the Rigidbody2D shortcut (ShortcutExtensions43); needs UnityEngine.Rigidbody2D.
using UnityEngine;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions43
    {
        /// <summary>Reads the body's place from its transform and moves it with MovePosition.</summary>
        public static Tweener DOMoveX(this Rigidbody2D target, float endValue, float duration, bool snapping = false)
        {
            return Tweens.FloatTween(target, () => target.transform.position.x,
                x => target.MovePosition(new Vector2(Tweens.Snap(x, snapping), target.transform.position.y)), endValue, duration);
        }
    }
}
