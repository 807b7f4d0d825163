// Stand-in for DOTween (DG.Tweening): Sequence, a tween that plays other tweens and callbacks at set times.
using System.Collections.Generic;

namespace DG.Tweening
{
    /// <summary>
    /// Holds tweens at start times and callbacks at times; moving the sequence moves each held tween
    /// to its own time (a held tween starts, reading its start values, when first reached). The
    /// sequence plays at an even speed; callbacks fire when passed while playing forward.
    /// </summary>
    public sealed class Sequence : Tween
    {
        sealed class Entry
        {
            public Tween tween;
            public float start;
        }

        readonly List<Entry> entries = new List<Entry>();
        readonly List<KeyValuePair<float, TweenCallback>> callbacks = new List<KeyValuePair<float, TweenCallback>>();
        float lastStart;

        internal Sequence() { TweenManager.Add(this); }

        internal void Add(Tween t, float at)
        {
            lastStart = at;
            if (t == null || !t.active || t.parent != null || t == this || startupDone) return;
            t.parent = this;
            TweenManager.Remove(t);
            if (t.loops < 0) t.loops = 1;
            t.delayComplete = true;
            t.isPlaying = true;
            var entry = new Entry { tween = t, start = at + t.delay };
            int i = entries.Count;
            while (i > 0 && entries[i - 1].start > entry.start) i--;
            entries.Insert(i, entry);
            duration = System.Math.Max(duration, entry.start + (float)t.FullDuration);
        }

        internal void AddCallback(float at, TweenCallback callback)
        {
            lastStart = at;
            if (startupDone) return;
            int i = callbacks.Count;
            while (i > 0 && callbacks[i - 1].Key > at) i--;
            callbacks.Insert(i, new KeyValuePair<float, TweenCallback>(at, callback));
            duration = System.Math.Max(duration, at);
        }

        internal float LastStart { get { return lastStart; } }

        internal override void Startup() { }

        internal override void Apply(int loop, float time, float prevTime, bool forward, bool fire)
        {
            if (forward) { for (int i = 0; i < entries.Count && active; i++) Move(entries[i], time, fire); }
            else { for (int i = entries.Count - 1; i >= 0 && active; i--) Move(entries[i], time, fire); }
            if (!fire || !forward) return;
            foreach (var c in callbacks.ToArray())
                if (active && c.Key > prevTime && c.Key <= time) Call(c.Value);
        }

        void Move(Entry e, float time, bool fire)
        {
            var t = e.tween;
            if (!t.active) return;
            // A held tween that was never reached is left alone (also when the sequence is rewound to 0).
            if (!t.startupDone && (time < e.start || (time <= 0 && duration > 0))) return;
            double end = t.FullDuration;
            double local = time - e.start;
            if (local < 0) local = 0;
            if (local > end) local = end;
            if (t.startupDone && local == t.fullPosition) return;
            double from = t.fullPosition;
            t.MoveTo(local, fire);
            if (!t.active) return;
            if (local >= end)
            {
                if (!t.isComplete) { t.isComplete = true; if (fire) t.Call(t.onComplete); }
            }
            else
            {
                t.isComplete = false;
                if (local <= 0 && from > 0 && fire) t.Call(t.onRewind);
            }
        }

        internal override void KillChildren()
        {
            foreach (var e in entries) e.tween.DoKill();
        }
    }
}
