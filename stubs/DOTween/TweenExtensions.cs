// Stand-in for DOTween (DG.Tweening): TweenExtensions, the controls of a tween (play, pause, restart, complete, kill, queries).
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Controls on a null or killed tween, or on a tween held by a sequence, do nothing, as DOTween does.</summary>
    public static class TweenExtensions
    {
        static bool Usable(Tween t) { return t != null && t.active && t.parent == null; }

        /// <summary>Jumps to the end and fires OnComplete (no effect with infinite loops); withCallbacks fires a
        /// sequence's inner callbacks on the way.</summary>
        public static void Complete(this Tween t, bool withCallbacks = false)
        {
            if (Usable(t)) t.DoComplete(withCallbacks);
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (!Usable(t)) return;
            if (complete) t.DoComplete(false);
            t.DoKill();
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (Usable(t)) t.isPlaying = false;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (Usable(t)) t.DoPlay();
            return t;
        }

        public static void PlayBackwards(this Tween t)
        {
            if (Usable(t)) t.DoPlayBackwards();
        }

        /// <summary>Back to the start (firing OnRewind if it had moved) and playing forward.</summary>
        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1)
        {
            if (Usable(t)) t.DoRestart(includeDelay, changeDelayTo);
        }

        /// <summary>Sends the tween to a time (delay excluded, loops included), playing or paused there.</summary>
        public static void Goto(this Tween t, float to, bool andPlay = false)
        {
            if (Usable(t)) t.DoGoto(to, andPlay);
        }

        public static bool IsActive(this Tween t) { return t != null && t.active; }

        public static bool IsPlaying(this Tween t) { return t != null && t.active && t.isPlaying; }

        /// <summary>The length without delay; with loops included, Infinity for infinite loops.</summary>
        public static float Duration(this Tween t, bool includeLoops = true)
        {
            if (t == null || !t.active) return 0;
            if (!includeLoops) return t.duration;
            return t.loops < 0 ? float.PositiveInfinity : t.duration * t.loops;
        }

        /// <summary>For a coroutine: waits until the tween is complete or killed.</summary>
        public static CustomYieldInstruction WaitForCompletion(this Tween t) { return new WaitForTween(t); }

        sealed class WaitForTween : CustomYieldInstruction
        {
            readonly Tween tween;

            public WaitForTween(Tween tween) { this.tween = tween; }

            public override bool keepWaiting { get { return tween != null && tween.active && !tween.isComplete; } }
        }
    }
}
