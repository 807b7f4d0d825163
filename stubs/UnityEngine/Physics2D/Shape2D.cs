// Not Unity's: the world-space shape of a 2D collider (a circle, a closed polygon or an open chain of
// segments) and the geometry that Physics2D's queries and Collider2D's tests run on it.
using System;

namespace UnityEngine
{
    internal sealed class Shape2D
    {
        /// <summary>Points on a border count as inside; a ray that grazes a corner counts as a hit.</summary>
        const float Epsilon = 1e-4f;

        internal readonly bool isCircle;
        internal readonly Vector2 center;
        internal readonly float radius;
        internal readonly Vector2[] points;
        internal readonly bool closed;

        Shape2D(bool isCircle, Vector2 center, float radius, Vector2[] points, bool closed)
        {
            this.isCircle = isCircle; this.center = center; this.radius = radius; this.points = points; this.closed = closed;
        }

        internal static Shape2D Circle(Vector2 center, float radius) { return new Shape2D(true, center, Math.Abs(radius), null, false); }
        internal static Shape2D Polygon(Vector2[] points) { return new Shape2D(false, Vector2.zero, 0, points, true); }
        internal static Shape2D Chain(Vector2[] points) { return new Shape2D(false, Vector2.zero, 0, points, false); }

        /// <summary>The result of a cast: how far along the direction, where it touches the shape, and the shape's normal there.</summary>
        internal struct Hit
        {
            public float distance;
            public Vector2 point;
            public Vector2 normal;
        }

        // ---- small vector helpers (the core Vector2 keeps only what the game calls) ----
        static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }
        static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }
        static Vector2 Perp(Vector2 a) { return new Vector2(a.y, -a.x); }

        int SegmentCount { get { return points == null || points.Length < 2 ? 0 : (closed ? points.Length : points.Length - 1); } }
        Vector2 SegmentStart(int i) { return points[i]; }
        Vector2 SegmentEnd(int i) { return points[(i + 1) % points.Length]; }

        internal Bounds bounds
        {
            get
            {
                if (isCircle) return new Bounds(center, new Vector3(radius * 2, radius * 2, 0));
                if (points == null || points.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
                Vector2 lo = points[0], hi = points[0];
                foreach (var p in points)
                {
                    lo = new Vector2(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y));
                    hi = new Vector2(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y));
                }
                return new Bounds((Vector3)((lo + hi) * 0.5f), (Vector3)(hi - lo));
            }
        }

        /// <summary>Whether the point lies inside the shape or on its border. A chain of segments has no inside.</summary>
        internal bool Contains(Vector2 p)
        {
            if (isCircle) return (p - center).magnitude <= radius + Epsilon;
            if (!closed || points == null || points.Length < 3) return false;
            if (DistanceToBorder(p) <= Epsilon) return true;
            // Crossing count: any simple polygon, whichever way it winds.
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
            {
                Vector2 a = points[i], b = points[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
            }
            return inside;
        }

        static Vector2 ClosestOnSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            var ab = b - a;
            float len2 = Dot(ab, ab);
            float t = len2 == 0 ? 0 : Mathf.Clamp01(Dot(p - a, ab) / len2);
            return a + ab * t;
        }

        float DistanceToBorder(Vector2 p)
        {
            if (isCircle) return Math.Abs((p - center).magnitude - radius);
            if (points == null || points.Length == 0) return float.PositiveInfinity;
            if (points.Length == 1) return (p - points[0]).magnitude;
            float best = float.PositiveInfinity;
            for (int i = 0; i < SegmentCount; i++) best = Math.Min(best, (p - ClosestOnSegment(p, SegmentStart(i), SegmentEnd(i))).magnitude);
            return best;
        }

        /// <summary>The point of the shape (its inside included) nearest to p.</summary>
        internal Vector2 ClosestPoint(Vector2 p)
        {
            if (Contains(p)) return p;
            if (isCircle) { var d = p - center; return center + d.normalized * radius; }
            if (points == null || points.Length == 0) return p;
            Vector2 best = points[0];
            float bestDistance = float.PositiveInfinity;
            for (int i = 0; i < SegmentCount; i++)
            {
                var c = ClosestOnSegment(p, SegmentStart(i), SegmentEnd(i));
                float d = (p - c).magnitude;
                if (d < bestDistance) { bestDistance = d; best = c; }
            }
            return best;
        }

        /// <summary>How far the point is from the shape: 0 inside it.</summary>
        internal float Distance(Vector2 p) { return Contains(p) ? 0 : (p - ClosestPoint(p)).magnitude; }

        static bool SegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            float d1 = Cross(b - a, c - a), d2 = Cross(b - a, d - a), d3 = Cross(d - c, a - c), d4 = Cross(d - c, b - c);
            if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0))) return true;
            return (ClosestOnSegment(a, c, d) - a).magnitude <= Epsilon || (ClosestOnSegment(b, c, d) - b).magnitude <= Epsilon
                || (ClosestOnSegment(c, a, b) - c).magnitude <= Epsilon || (ClosestOnSegment(d, a, b) - d).magnitude <= Epsilon;
        }

        /// <summary>The gap between two shapes: 0 when they overlap or touch.</summary>
        internal static float Separation(Shape2D a, Shape2D b)
        {
            if (a.isCircle && b.isCircle) return Math.Max(0, (a.center - b.center).magnitude - a.radius - b.radius);
            if (a.isCircle) return Math.Max(0, b.Distance(a.center) - a.radius);
            if (b.isCircle) return Math.Max(0, a.Distance(b.center) - b.radius);
            if (a.points == null || b.points == null || a.points.Length == 0 || b.points.Length == 0) return float.PositiveInfinity;
            for (int i = 0; i < a.SegmentCount; i++)
                for (int j = 0; j < b.SegmentCount; j++)
                    if (SegmentsCross(a.SegmentStart(i), a.SegmentEnd(i), b.SegmentStart(j), b.SegmentEnd(j))) return 0;
            float best = float.PositiveInfinity;
            foreach (var p in a.points) best = Math.Min(best, b.Distance(p));
            foreach (var p in b.points) best = Math.Min(best, a.Distance(p));
            return best;
        }

        /// <summary>The first place where a circle of the given radius (0 for a ray), moved from origin
        /// along direction (of length 1, or zero for a test at the origin alone) for up to maxDistance,
        /// meets the shape. A cast that starts on the shape hits at distance 0 with the normal against
        /// the direction, as Unity reports it.</summary>
        internal bool Cast(Vector2 origin, float castRadius, Vector2 direction, float maxDistance, out Hit hit)
        {
            hit = new Hit();
            if (Distance(origin) <= castRadius + Epsilon)
            {
                hit.distance = 0;
                hit.point = castRadius > 0 ? ClosestPoint(origin) : origin;
                hit.normal = -direction;
                return true;
            }
            if (direction == Vector2.zero) return false;

            bool found = false;
            float best = maxDistance;
            if (isCircle) found = CastAtCircle(origin, direction, center, radius, castRadius, ref best, ref hit);
            else
                for (int i = 0; i < SegmentCount; i++)
                {
                    Vector2 a = SegmentStart(i), b = SegmentEnd(i);
                    var n = Perp(b - a).normalized;
                    if (n == Vector2.zero) continue;
                    // The sides of the capsule around the segment that face the moving circle.
                    if (Dot(direction, n) > 0) n = -n;
                    found |= CastAtSegment(origin, direction, a + n * castRadius, b + n * castRadius, n, castRadius, ref best, ref hit);
                    if (castRadius > 0)
                    {
                        found |= CastAtCircle(origin, direction, a, 0, castRadius, ref best, ref hit);
                        found |= CastAtCircle(origin, direction, b, 0, castRadius, ref best, ref hit);
                    }
                }
            return found;
        }

        static bool CastAtCircle(Vector2 origin, Vector2 direction, Vector2 c, float r, float castRadius, ref float best, ref Hit hit)
        {
            float reach = r + castRadius;
            var oc = origin - c;
            float b = Dot(oc, direction), cc = Dot(oc, oc) - reach * reach;
            float disc = b * b - cc;
            if (disc < 0) return false;
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0 || t > best) return false;
            best = t;
            var centerAtHit = origin + direction * t;
            var normal = reach > 0 ? (centerAtHit - c) / reach : -direction;
            hit.distance = t;
            hit.normal = normal;
            hit.point = c + normal * r;
            return true;
        }

        static bool CastAtSegment(Vector2 origin, Vector2 direction, Vector2 a, Vector2 b, Vector2 normal, float castRadius, ref float best, ref Hit hit)
        {
            var ab = b - a;
            float denom = Cross(direction, ab);
            if (Math.Abs(denom) < 1e-12f) return false;
            var ao = a - origin;
            float t = Cross(ao, ab) / denom;
            float u = Cross(ao, direction) / denom;
            if (u < -Epsilon || u > 1 + Epsilon || t < 0 || t > best) return false;
            best = t;
            hit.distance = t;
            hit.normal = normal;
            hit.point = origin + direction * t - normal * castRadius;
            return true;
        }
    }
}
