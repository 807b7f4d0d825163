// Stand-in for Unity's UnityEngine.Physics2D: the casts and overlap queries, run for real as geometry
// on the enabled colliders of active objects; gravity and ignored pairs are only held.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics2D
    {
        internal const int AllLayers = ~0;
        /// <summary>Every layer but "Ignore Raycast" (2): Unity's default for the queries.</summary>
        const int DefaultRaycastLayers = ~(1 << 2);

        static readonly HashSet<KeyValuePair<int, int>> ignoredPairs = new HashSet<KeyValuePair<int, int>>();

        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);

        /// <summary>Recorded: IsTouching never finds the pair touching.</summary>
        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2)
        {
            if (collider1 == null || collider2 == null) throw new ArgumentNullException(collider1 == null ? "collider1" : "collider2");
            ignoredPairs.Add(Pair(collider1, collider2));
        }

        static KeyValuePair<int, int> Pair(Collider2D a, Collider2D b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? new KeyValuePair<int, int>(x, y) : new KeyValuePair<int, int>(y, x);
        }

        internal static bool Ignored(Collider2D a, Collider2D b) { return ignoredPairs.Contains(Pair(a, b)); }

        /// <summary>The colliders that queries see: enabled, on active objects, on the layers of the mask, with a shape.</summary>
        static IEnumerable<KeyValuePair<Collider2D, Shape2D>> Candidates(int layerMask)
        {
            foreach (var collider in Object.FindObjectsOfType<Collider2D>())
            {
                if (!collider.InWorld || (layerMask & (1 << collider.gameObject.layer)) == 0) continue;
                var shape = collider.WorldShape();
                if (shape != null) yield return new KeyValuePair<Collider2D, Shape2D>(collider, shape);
            }
        }

        /// <summary>Every collider met by a circle (radius 0: a ray) cast from origin, nearest first. A zero direction tests the origin alone.</summary>
        static List<RaycastHit2D> Cast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            if (distance < 0) distance = 0;
            direction = direction.normalized;
            foreach (var candidate in Candidates(layerMask))
            {
                Shape2D.Hit hit;
                if (candidate.Value.Cast(origin, radius, direction, distance, out hit))
                    hits.Add(new RaycastHit2D(candidate.Key, hit.point, hit.normal, hit.distance));
            }
            // A stable sort: colliders at the same distance keep the order they were found in.
            return hits.Select((h, i) => new { h, i }).OrderBy(x => x.h.distance).ThenBy(x => x.i).Select(x => x.h).ToList();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, 0, direction, distance, layerMask).FirstOrDefault();
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, 0, direction, distance, layerMask).ToArray();
        }

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, Math.Abs(radius), direction, distance, layerMask).FirstOrDefault();
        }

        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, Math.Abs(radius), direction, distance, layerMask).ToArray();
        }

        /// <summary>A collider that holds the point; of several, the one with the lowest z, as in Unity.</summary>
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            Collider2D best = null;
            foreach (var candidate in Candidates(layerMask))
                if (candidate.Value.Contains(point) && (best == null || candidate.Key.transform.position.z < best.transform.position.z))
                    best = candidate.Key;
            return best;
        }

        /// <summary>The colliders that the circle overlaps or touches.</summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            var circle = Shape2D.Circle(point, radius);
            return Candidates(layerMask).Where(c => Shape2D.Separation(circle, c.Value) <= 0).Select(c => c.Key).ToArray();
        }

        /// <summary>The colliders that a 3D ray passes through, each lying in the plane z = its transform's z, nearest first along the ray.</summary>
        public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<KeyValuePair<float, RaycastHit2D>>();
            Vector3 origin = ray.origin, direction = ray.direction;
            foreach (var candidate in Candidates(layerMask))
            {
                float z = candidate.Key.transform.position.z;
                if (Math.Abs(direction.z) < 1e-6f)
                {
                    // A ray lying in the collider's plane: a plain 2D cast there.
                    Shape2D.Hit flat;
                    if (Math.Abs(origin.z - z) < 1e-4f && candidate.Value.Cast(origin, 0, ((Vector2)direction).normalized, distance, out flat))
                        hits.Add(new KeyValuePair<float, RaycastHit2D>(flat.distance, new RaycastHit2D(candidate.Key, flat.point, flat.normal, flat.distance)));
                    continue;
                }
                float t = (z - origin.z) / direction.z;
                if (t < 0 || t > distance) continue;
                var p = origin + direction * t;
                if (candidate.Value.Contains(p))
                    hits.Add(new KeyValuePair<float, RaycastHit2D>(t, new RaycastHit2D(candidate.Key, p, -(Vector2)direction, t)));
            }
            return hits.Select((h, i) => new { h, i }).OrderBy(x => x.h.Key).ThenBy(x => x.i).Select(x => x.h.Value).ToArray();
        }
    }
}
