// Stand-in for DOTween (DG.Tweening): the kinds of Tweener (plain values, rotations, punches, paths) behind the shortcuts.
using System;
using System.Collections.Generic;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Tweens a value read and written through delegates, by linear interpolation of start and end.</summary>
    internal class ValueTweener<T> : Tweener
    {
        readonly Func<T> get;
        readonly Action<T> set;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> add;
        internal T startValue, endValue;

        internal ValueTweener(object target, Func<T> get, Action<T> set, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
            : base(target, duration)
        {
            this.get = get;
            this.set = set;
            this.endValue = endValue;
            this.lerp = lerp;
            this.add = add;
        }

        internal override void Startup() { startValue = get(); Prepare(); }

        internal virtual void Prepare() { }

        internal virtual T Evaluate(float x) { return lerp(startValue, endValue, x); }

        internal override void SetAt(float x) { set(Evaluate(x)); }

        internal override void MakeFrom(bool isRelative)
        {
            if (startupDone) return;
            T current = get();
            startValue = isRelative ? add(current, endValue) : endValue;
            endValue = current;
            startupDone = true;
            Prepare();
            SetAt(0);
        }
    }

    /// <summary>Tweens Euler angles and writes them as a rotation; Fast takes the short way round each axis.</summary>
    internal sealed class RotationTweener : ValueTweener<Vector3>
    {
        readonly RotateMode mode;
        Vector3 change;

        internal RotationTweener(object target, Func<Vector3> get, Action<Vector3> set, Vector3 endValue, float duration, RotateMode mode)
            : base(target, get, set, endValue, duration, Tweens.Lerp, (a, b) => a + b)
        {
            this.mode = mode;
        }

        static float Short(float delta)
        {
            delta %= 360f;
            if (delta > 180f) delta -= 360f;
            else if (delta < -180f) delta += 360f;
            return delta;
        }

        internal override void Prepare()
        {
            change = endValue - startValue;
            // This stub treats every mode other than Fast as FastBeyond360. In DOTween,
            // WorldAxisAdd and LocalAxisAdd instead add endValue to the current rotation about
            // world or local axes.
            if (mode == RotateMode.Fast) change = new Vector3(Short(change.x), Short(change.y), Short(change.z));
        }

        internal override Vector3 Evaluate(float x) { return startValue + change * x; }
    }

    /// <summary>A punch: a decaying back-and-forth offset from the start value that ends back at the start.</summary>
    internal sealed class PunchTweener : Tweener
    {
        readonly Func<Vector3> get;
        readonly Action<Vector3> set;
        readonly Vector3 punch;
        readonly int vibrato;
        readonly float elasticity;
        Vector3 start;
        Vector3[] offsets;

        internal PunchTweener(object target, Func<Vector3> get, Action<Vector3> set, Vector3 punch, float duration, int vibrato, float elasticity)
            : base(target, duration)
        {
            this.get = get;
            this.set = set;
            this.punch = punch;
            this.vibrato = vibrato;
            this.elasticity = Mathf.Clamp01(elasticity);
        }

        internal override void Startup()
        {
            start = get();
            // n swings: the full punch, then ever smaller swings (to the other side as far as
            // elasticity allows), then back to the start.
            int n = Math.Max(2, (int)(vibrato * duration));
            offsets = new Vector3[n + 1];
            for (int k = 1; k < n; k++)
            {
                float amount = (float)(n - k) / (n - 1);
                offsets[k] = k % 2 == 1 ? punch * amount : punch * (-amount * elasticity);
            }
        }

        internal override void SetAt(float x)
        {
            x = Mathf.Clamp01(x);
            int n = offsets.Length - 1;
            float s = x * n;
            int k = Math.Min((int)s, n - 1);
            set(start + Tweens.Lerp(offsets[k], offsets[k + 1], s - k));
        }
    }

    /// <summary>Moves along a path through waypoints (straight or Catmull-Rom) at an even speed.</summary>
    internal sealed class PathTweener : Tweener
    {
        readonly Func<Vector3> get;
        readonly Action<Vector3> set;
        readonly Vector3[] waypoints;
        PathOptions options;
        readonly List<Vector3> points = new List<Vector3>();
        readonly List<float> lengths = new List<float>();
        float[] waypointAt;
        float distance;
        int waypoint = -1;

        internal PathTweener(object target, Func<Vector3> get, Action<Vector3> set, Vector3[] path, float duration, PathType type, int resolution)
            : base(target, duration)
        {
            this.get = get;
            this.set = set;
            waypoints = path ?? new Vector3[0];
            options.type = type;
            options.resolution = Math.Max(1, resolution);
        }

        internal override void Startup()
        {
            var wps = new List<Vector3> { get() };
            wps.AddRange(waypoints);
            waypointAt = new float[wps.Count];
            points.Add(wps[0]);
            lengths.Add(0);
            for (int i = 0; i + 1 < wps.Count; i++)
            {
                int steps = options.type == PathType.CatmullRom ? options.resolution : 1;
                Vector3 p0 = wps[Math.Max(0, i - 1)], p1 = wps[i], p2 = wps[i + 1], p3 = wps[Math.Min(wps.Count - 1, i + 2)];
                for (int s = 1; s <= steps; s++)
                {
                    float t = (float)s / steps;
                    Vector3 p = options.type == PathType.CatmullRom ? CatmullRom(p0, p1, p2, p3, t) : p2;
                    lengths.Add(lengths[lengths.Count - 1] + (p - points[points.Count - 1]).magnitude);
                    points.Add(p);
                }
                waypointAt[i + 1] = lengths[lengths.Count - 1];
            }
        }

        static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            float t2 = t * t, t3 = t2 * t;
            return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
        }

        internal override void SetAt(float x)
        {
            float total = lengths[lengths.Count - 1];
            distance = Mathf.Clamp01(x) * total;
            int i = 1;
            while (i < lengths.Count - 1 && lengths[i] < distance) i++;
            if (points.Count == 1) { set(points[0]); return; }
            float segment = lengths[i] - lengths[i - 1];
            set(Tweens.Lerp(points[i - 1], points[i], segment > 0 ? (distance - lengths[i - 1]) / segment : 1f));
        }

        internal override void AfterApply(bool forward, bool fire)
        {
            // The waypoint last reached (0 is the start); OnWaypointChange hears each one passed.
            int reached = 0;
            for (int i = 1; i < waypointAt.Length; i++) if (distance >= waypointAt[i]) reached = i;
            if (reached == waypoint) return;
            int from = waypoint;
            waypoint = reached;
            if (!fire || onWaypointChange == null) return;
            if (reached > from)
                for (int i = from + 1; i <= reached && active; i++) CallWaypoint(i);
            else
                for (int i = from - 1; i >= reached && active; i--) CallWaypoint(i);
        }

        void CallWaypoint(int index)
        {
            try { onWaypointChange(index); }
            catch (Exception e) { Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e); }
        }
    }

    /// <summary>Makers of the plain value tweens, with the interpolations they use.</summary>
    internal static class Tweens
    {
        internal static float Lerp(float a, float b, float t) { return a + (b - a) * t; }
        internal static Vector2 Lerp(Vector2 a, Vector2 b, float t) { return a + (b - a) * t; }
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }

        internal static Color Lerp(Color a, Color b, float t)
        {
            return new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t));
        }

        internal static Color Add(Color a, Color b) { return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a); }

        internal static Color2 Lerp(Color2 a, Color2 b, float t) { return new Color2(Lerp(a.ca, b.ca, t), Lerp(a.cb, b.cb, t)); }

        internal static Tweener FloatTween(object target, Func<float> get, Action<float> set, float endValue, float duration)
        {
            return new ValueTweener<float>(target, get, set, endValue, duration, Lerp, (a, b) => a + b);
        }

        internal static Tweener Vector2Tween(object target, Func<Vector2> get, Action<Vector2> set, Vector2 endValue, float duration)
        {
            return new ValueTweener<Vector2>(target, get, set, endValue, duration, Lerp, (a, b) => a + b);
        }

        internal static Tweener Vector3Tween(object target, Func<Vector3> get, Action<Vector3> set, Vector3 endValue, float duration)
        {
            return new ValueTweener<Vector3>(target, get, set, endValue, duration, Lerp, (a, b) => a + b);
        }

        internal static Tweener ColorTween(object target, Func<Color> get, Action<Color> set, Color endValue, float duration)
        {
            return new ValueTweener<Color>(target, get, set, endValue, duration, Lerp, Add);
        }

        /// <summary>Sets the alpha of a colour, keeping whatever red, green and blue it has at the time.</summary>
        internal static Tweener FadeTween(object target, Func<Color> get, Action<Color> set, float endValue, float duration)
        {
            return FloatTween(target, () => get().a, a => { var c = get(); c.a = a; set(c); }, endValue, duration);
        }

        internal static float Snap(float v, bool snapping) { return snapping ? (float)Math.Round(v) : v; }

        internal static Vector2 Snap(Vector2 v, bool snapping)
        {
            return snapping ? new Vector2(Snap(v.x, true), Snap(v.y, true)) : v;
        }

        internal static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v;
        }
    }
}
