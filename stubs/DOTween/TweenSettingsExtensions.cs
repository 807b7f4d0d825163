// Stand-in for DOTween (DG.Tweening): TweenSettingsExtensions, the chained settings, callbacks and Sequence building.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Settings on a killed (or null) tween are ignored, as DOTween does.</summary>
    public static class TweenSettingsExtensions
    {
        static bool Usable(Tween t) { return t != null && t.active; }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            if (Usable(t)) t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (Usable(t) && t.parent == null && !t.startupDone) t.loops = loops < 0 ? -1 : (loops == 0 ? 1 : loops);
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (Usable(t) && t.parent == null && !t.startupDone) t.loopType = loopType;
            return t.SetLoops(loops);
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (Usable(t)) t.ease = ease;
            return t;
        }

        /// <summary>overshoot: how far Back eases go past the end; the amplitude of Elastic eases.</summary>
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            if (Usable(t)) { t.ease = ease; t.overshoot = overshoot; }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (Usable(t) && t.parent == null && !t.startupDone)
            {
                t.delay = delay;
                t.elapsedDelay = 0;
                t.delayComplete = false;
            }
            return t;
        }

        /// <summary>Fired once, when the tween first starts playing (after its delay).</summary>
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (Usable(t)) t.onStart = action;
            return t;
        }

        /// <summary>Fired when the tween first starts playing, and each time it resumes from a pause.</summary>
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
        {
            if (Usable(t)) t.onPlay = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (Usable(t)) t.onUpdate = action;
            return t;
        }

        /// <summary>Fired each time a loop cycle ends.</summary>
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (Usable(t)) t.onStepComplete = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (Usable(t)) t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (Usable(t)) t.onKill = action;
            return t;
        }

        /// <summary>Fired when the tween goes back to its start: by Restart, or by reaching it playing backwards.</summary>
        public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween
        {
            if (Usable(t)) t.onRewind = action;
            return t;
        }

        /// <summary>For path tweens: hears the index of each waypoint reached (0 is the start).</summary>
        public static T OnWaypointChange<T>(this T t, TweenCallback<int> action) where T : Tween
        {
            if (Usable(t)) t.onWaypointChange = action;
            return t;
        }

        /// <summary>Makes this a FROM tween: the target jumps now to the end value (or to current + end value when
        /// isRelative) and tweens back to where it was.</summary>
        public static T From<T>(this T t, bool isRelative) where T : Tweener
        {
            if (Usable(t) && t.parent == null) t.MakeFrom(isRelative);
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (Usable(s)) s.Add(t, s.duration);
            return s;
        }

        /// <summary>Inserts the tween at the time of the last tween or callback added.</summary>
        public static Sequence Join(this Sequence s, Tween t)
        {
            if (Usable(s)) s.Add(t, s.LastStart);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (Usable(s)) s.Add(t, atPosition);
            return s;
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            if (Usable(s)) s.AddCallback(atPosition, callback);
            return s;
        }
    }
}
