// Stand-in for DOTween (DG.Tweening): the Tween base class (timing, delay, loops, direction, callbacks) and Tweener.
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// A tween or sequence. Its place in time is fullPosition, from 0 to duration * loops (delay apart);
    /// the frame loop advances it (TweenManager) unless a Sequence holds it.
    /// </summary>
    public abstract class Tween
    {
        /// <summary>What the tween animates (the component of a shortcut); DOKill and DOTween.Kill look at it.</summary>
        public object target;

        /// <summary>True while the tween is set to play backwards.</summary>
        public bool isBackwards;

        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal float overshoot = 1.70158f;
        internal float delay, elapsedDelay;
        internal bool delayComplete;
        internal bool autoKill = true;
        internal bool active = true, isPlaying = true, isComplete;
        internal bool startupDone, playedOnce;
        internal double fullPosition;
        internal Sequence parent;
        internal readonly int createdFrame = Time.frameCount;
        internal TweenCallback onStart, onPlay, onUpdate, onStepComplete, onComplete, onKill, onRewind;
        internal TweenCallback<int> onWaypointChange;

        internal double FullDuration { get { return loops < 0 ? double.PositiveInfinity : (double)duration * loops; } }

        /// <summary>Reads the start values the first time the tween is moved.</summary>
        internal abstract void Startup();

        /// <summary>Writes the values for a time inside a loop cycle (already mirrored for Yoyo).</summary>
        internal abstract void Apply(int loop, float time, float prevTime, bool forward, bool fire);

        internal bool TargetDestroyed()
        {
            var o = target as UnityEngine.Object;
            return !ReferenceEquals(o, null) && o == null;
        }

        internal void Call(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e); }
        }

        // The loop cycle and the time inside it; the exact end of a cycle counts as the end of that cycle.
        void Locate(double full, out int loop, out float time)
        {
            if (duration <= 0 || double.IsInfinity(duration)) { loop = loops > 0 ? loops - 1 : 0; time = duration <= 0 ? 0 : (float)full; return; }
            double cycles = Math.Floor(full / duration);
            if (cycles > 0 && full <= cycles * duration) cycles--;
            if (loops > 0 && cycles > loops - 1) cycles = loops - 1;
            loop = (int)Math.Min(cycles, int.MaxValue);
            time = (float)Math.Min(duration, full - cycles * duration);
        }

        int CompletedLoops(double full)
        {
            if (duration <= 0) return 0;
            double n = Math.Floor(full / duration);
            if (loops > 0 && n > loops) n = loops;
            return (int)Math.Min(n, int.MaxValue);
        }

        /// <summary>Sends the tween to a full position, writing its values; fire tells whether callbacks run.</summary>
        internal void MoveTo(double to, bool fire)
        {
            if (!startupDone)
            {
                startupDone = true;
                try { Startup(); }
                catch (Exception e) { Debug.LogWarning("DOTween: a tween's target could not be read, the tween is killed: " + e.Message); DoKill(); return; }
            }
            if (fire && !playedOnce)
            {
                playedOnce = true;
                Call(onStart);
                Call(onPlay);
                if (!active) return;
            }
            // Frame steps are floats: a time within a hair of a cycle end counts as that end.
            if (duration > 0 && !double.IsInfinity(duration))
            {
                double edge = Math.Round(to / duration) * duration;
                if (Math.Abs(to - edge) < 1e-5) to = edge;
            }
            double from = fullPosition;
            fullPosition = to;
            int loop, prevLoop;
            float time, prevTime;
            Locate(to, out loop, out time);
            Locate(from, out prevLoop, out prevTime);
            bool forward = to >= from;
            if (loopType == LoopType.Yoyo)
            {
                if (loop % 2 == 1) time = duration - time;
                if (prevLoop % 2 == 1) prevTime = duration - prevTime;
                if (loop == prevLoop && loop % 2 == 1) forward = !forward;
            }
            if (from <= 0 || loop != prevLoop) prevTime = forward ? -1 : duration + 1;
            Apply(loop, time, prevTime, forward, fire);
            if (!active || !fire) return;
            Call(onUpdate);
            int steps = Math.Min(Math.Abs(CompletedLoops(to) - CompletedLoops(from)), 100);
            for (int i = 0; i < steps && active; i++) Call(onStepComplete);
        }

        /// <summary>One frame of play for a tween that no sequence holds.</summary>
        internal void Advance(float dt)
        {
            if (!active || !isPlaying || parent != null) return;
            if (TargetDestroyed()) { DoKill(); return; }
            if (!isBackwards)
            {
                if (!delayComplete)
                {
                    elapsedDelay += dt;
                    if (elapsedDelay < delay) return;
                    delayComplete = true;
                    dt = elapsedDelay - delay;
                }
                double end = FullDuration;
                double to = fullPosition + dt;
                if (to >= end - 1e-5) to = end;
                isComplete = false;
                MoveTo(to, true);
                if (active && to >= end && fullPosition == to && !isBackwards) Finish();
            }
            else
            {
                double to = fullPosition - dt;
                if (to <= 1e-5) to = 0;
                bool moved = fullPosition > 0;
                isComplete = false;
                MoveTo(to, true);
                if (active && to <= 0 && fullPosition <= 0 && isBackwards)
                {
                    isPlaying = false;
                    if (moved) Call(onRewind);
                }
            }
        }

        /// <summary>The end is reached: complete, fire OnComplete, and kill when autoKill is on.</summary>
        internal void Finish()
        {
            bool was = isComplete;
            isComplete = true;
            isPlaying = false;
            if (!was) Call(onComplete);
            if (autoKill && active && isComplete) DoKill();
        }

        internal void DoKill()
        {
            if (!active) return;
            active = false;
            isPlaying = false;
            TweenManager.Remove(this);
            KillChildren();
            Call(onKill);
        }

        internal virtual void KillChildren() { }

        internal void DoComplete(bool withCallbacks)
        {
            if (loops < 0 || isComplete) return;
            delayComplete = true;
            isBackwards = false;
            MoveTo(FullDuration, withCallbacks);
            if (active) Finish();
        }

        internal void DoPlay()
        {
            if (isPlaying || (!isBackwards && isComplete) || (isBackwards && fullPosition <= 0)) return;
            isPlaying = true;
            if (playedOnce && delayComplete) Call(onPlay);
        }

        internal void DoPlayBackwards()
        {
            isBackwards = true;
            if (fullPosition <= 0) { isPlaying = false; return; }
            if (isPlaying) return;
            isPlaying = true;
            if (playedOnce) Call(onPlay);
        }

        internal void DoRestart(bool includeDelay, float changeDelayTo)
        {
            bool wasPaused = !isPlaying;
            isBackwards = false;
            isComplete = false;
            if (changeDelayTo >= 0) delay = changeDelayTo;
            elapsedDelay = 0;
            delayComplete = !includeDelay;
            bool moved = fullPosition > 0;
            MoveTo(0, false);
            if (!active) return;
            if (moved) Call(onRewind);
            isPlaying = true;
            if (wasPaused && playedOnce) Call(onPlay);
        }

        internal void DoGoto(float to, bool andPlay)
        {
            double end = FullDuration;
            double pos = double.IsNaN(to) || to < 0 ? 0 : to;
            if (pos > end) pos = end;
            if (double.IsInfinity(pos)) pos = 0;
            delayComplete = true;
            isComplete = false;
            MoveTo(pos, false);
            if (!active) return;
            isPlaying = andPlay;
            if (pos >= end) Finish();
        }

        /// <summary>Plays back to the start from the matching point of the first loop cycle.</summary>
        internal void DoSmoothRewind()
        {
            if (!delayComplete) { delay = 0; delayComplete = true; isPlaying = false; return; }
            if (duration > 0 && loops != 1 && loopType != LoopType.Incremental)
            {
                double cycles = Math.Floor(fullPosition / duration);
                double time = fullPosition - cycles * duration;
                if (cycles > 0 && time <= 0) { cycles--; time = duration; }
                if (loopType == LoopType.Yoyo && cycles % 2 == 1) time = duration - time;
                fullPosition = time;
            }
            isComplete = false;
            DoPlayBackwards();
        }
    }

    /// <summary>A tween that animates one value of a target from a start to an end value.</summary>
    public abstract class Tweener : Tween
    {
        internal Tweener(object target, float duration)
        {
            this.target = target;
            this.duration = duration > 0 ? duration : 0;
            TweenManager.Add(this);
        }

        /// <summary>Writes the value at eased fraction x (0 start, 1 end; beyond 1 for Incremental loops).</summary>
        internal abstract void SetAt(float x);

        /// <summary>Turns this into a FROM tween: the target jumps to the end value (or current + end) and goes back.</summary>
        internal virtual void MakeFrom(bool isRelative) { }

        internal virtual void AfterApply(bool forward, bool fire) { }

        internal override void Apply(int loop, float time, float prevTime, bool forward, bool fire)
        {
            if (TargetDestroyed()) { if (parent == null) DoKill(); return; }
            float f = duration > 0 ? time / duration : 1f;
            float eased = Eases.Evaluate(ease, f, overshoot);
            try { SetAt(loopType == LoopType.Incremental ? loop + eased : eased); }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: a tween's target could not be written, the tween is killed: " + e.Message);
                if (parent == null) DoKill();
                return;
            }
            AfterApply(forward, fire);
        }
    }
}
