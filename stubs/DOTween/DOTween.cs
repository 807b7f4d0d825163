// Stand-in for DOTween (DG.Tweening): the DOTween entry points, and the hidden object whose Update advances every tween.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence() { return new Sequence(); }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Tweens.FloatTween(null, () => getter(), v => setter(v), endValue, duration);
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Tweens.Vector2Tween(null, () => getter(), v => setter(v), endValue, duration);
        }

        /// <summary>Kills the tweens whose target is the given object (completing them first if asked); returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            return TweenManager.ForTarget(targetOrId, t => { if (complete) t.DoComplete(false); t.DoKill(); });
        }

        public static bool IsTweening(object targetOrId) { return TweenManager.ForTarget(targetOrId, t => { }) > 0; }
    }

    /// <summary>The live tweens that no sequence holds, advanced each frame by the hidden "[DOTween]" object.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenUpdater updater;
        static int lastFrame;

        internal static void Add(Tween t)
        {
            // A new updater after the old one was destroyed (Host.Reset), or when the clock was
            // started anew (a Reset that left it behind outside the scene).
            if (updater == null || Time.frameCount < lastFrame)
            {
                Clear();
                var go = new GameObject("[DOTween]");
                updater = go.AddComponent<DOTweenUpdater>();
                UnityEngine.Object.DontDestroyOnLoad(go);
            }
            lastFrame = Time.frameCount;
            tweens.Add(t);
        }

        internal static void Remove(Tween t) { tweens.Remove(t); }

        /// <summary>Forgets every tween without callbacks: the objects they animated are gone.</summary>
        internal static void Clear()
        {
            foreach (var t in tweens) { t.active = false; t.isPlaying = false; }
            tweens.Clear();
        }

        internal static void Update(DOTweenUpdater from, float dt)
        {
            if (from != updater) return;
            lastFrame = Time.frameCount;
            foreach (var t in tweens.ToArray())
                if (t.active && t.createdFrame != Time.frameCount) t.Advance(dt);
        }

        internal static void Destroyed(DOTweenUpdater from)
        {
            if (from == updater) Clear();
        }

        internal static int ForTarget(object target, Action<Tween> action)
        {
            if (target == null) return 0;
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (t.active && ReferenceEquals(t.target, target)) { action(t); n++; }
            return n;
        }
    }

    internal sealed class DOTweenUpdater : MonoBehaviour
    {
        void Update() { TweenManager.Update(this, Time.deltaTime); }

        void OnDestroy() { TweenManager.Destroyed(this); }
    }
}
