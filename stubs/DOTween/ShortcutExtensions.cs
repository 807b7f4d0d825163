// Stand-in for DOTween (DG.Tweening): ShortcutExtensions on Transform, and the DOKill/DOPause/DOPlay... controls on any Component.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Each shortcut tweens from the value the target has when the tween starts; its target is the component.</summary>
    public static partial class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Tweens.Vector3Tween(target, () => target.position, v => target.position = Tweens.Snap(v, snapping), endValue, duration);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Tweens.FloatTween(target, () => target.position.x,
                x => { var p = target.position; p.x = Tweens.Snap(x, snapping); target.position = p; }, endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Tweens.FloatTween(target, () => target.position.y,
                y => { var p = target.position; p.y = Tweens.Snap(y, snapping); target.position = p; }, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Tweens.Vector3Tween(target, () => target.localPosition, v => target.localPosition = Tweens.Snap(v, snapping), endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Tweens.FloatTween(target, () => target.localPosition.x,
                x => { var p = target.localPosition; p.x = Tweens.Snap(x, snapping); target.localPosition = p; }, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Tweens.FloatTween(target, () => target.localPosition.y,
                y => { var p = target.localPosition; p.y = Tweens.Snap(y, snapping); target.localPosition = p; }, endValue, duration);
        }

        /// <summary>Tweens the world rotation to the given Euler angles (Fast: the short way round each axis;
        /// FastBeyond360: the whole difference, turning past 360).</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return new RotationTweener(target, () => target.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, duration, mode);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return new RotationTweener(target, () => target.localEulerAngles, v => target.localRotation = Quaternion.Euler(v), endValue, duration, mode);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Tweens.Vector3Tween(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Tweens.FloatTween(target, () => target.localScale.x,
                x => { var s = target.localScale; s.x = x; target.localScale = s; }, endValue, duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Tweens.FloatTween(target, () => target.localScale.y,
                y => { var s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration);
        }

        /// <summary>Punches the local scale toward start + punch and lets it swing back; vibrato is swings per second,
        /// elasticity (0..1) how far it swings past the start.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return new PunchTweener(target, () => target.localScale, v => target.localScale = v, punch, duration, vibrato, elasticity);
        }

        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false)
        {
            return new PunchTweener(target, () => target.localPosition, v => target.localPosition = Tweens.Snap(v, snapping), punch, duration, vibrato, elasticity);
        }

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return new PunchTweener(target, () => target.localEulerAngles, v => target.localRotation = Quaternion.Euler(v), punch, duration, vibrato, elasticity);
        }

        /// <summary>Moves the position from where it is through the waypoints; resolution is the points per
        /// Catmull-Rom segment.</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            // pathMode is accepted but never passed on, here and in DOLocalPath, so it changes
            // nothing in this stub. In DOTween it sets how the path is read for orientation.
            return new PathTweener(target, () => target.position, v => target.position = v, path, duration, pathType, resolution);
        }

        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            return new PathTweener(target, () => target.localPosition, v => target.localPosition = v, path, duration, pathType, resolution);
        }

        /// <summary>Kills the tweens whose target is this component (completing them first if asked).</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static int DOPause(this Component target)
        {
            // The count includes every live tween on this target, even one that was already
            // paused. DOTween counts only the tweens that this call paused.
            return TweenManager.ForTarget(target, t => t.isPlaying = false);
        }

        public static int DOPlay(this Component target)
        {
            // Every live tween on the target is counted, whatever DoPlay does with it. DOTween
            // counts only the tweens that this call started playing.
            return TweenManager.ForTarget(target, t => t.DoPlay());
        }

        public static int DORestart(this Component target, bool includeDelay = true)
        {
            return TweenManager.ForTarget(target, t => t.DoRestart(includeDelay, -1));
        }

        /// <summary>Plays this component's tweens back to their start from the matching point of their first loop.</summary>
        public static int DOSmoothRewind(this Component target)
        {
            return TweenManager.ForTarget(target, t => t.DoSmoothRewind());
        }
    }
}
