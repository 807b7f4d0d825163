// Stand-in for Unity's UnityEngine.Collider2D: its settings, its world shape for the geometric
// queries, and IsTouching/IsTouchingLayers judged from that shape (no contacts are simulated).
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        /// <summary>Shapes this close count as touching: Unity's default contact offset.</summary>
        const float ContactOffset = 0.01f;

        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }

        /// <summary>The body the collider belongs to: on its object or the nearest parent's.</summary>
        internal Rigidbody2D attachedRigidbody { get { return owner == null ? null : owner.GetComponentInParent<Rigidbody2D>(); } }

        /// <summary>The collider's shape in world space; null when it has none (a polygon whose points the stand-in does not hold).</summary>
        internal virtual Shape2D WorldShape() { return null; }

        /// <summary>The world position of a point given in the collider's own space (offset included).</summary>
        internal Vector2 WorldPoint(Vector2 local) { return transform.TransformPoint((Vector3)(local + offset)); }

        public Bounds bounds
        {
            get
            {
                var shape = WorldShape();
                var z = transform.position.z;
                if (shape == null) return new Bounds(new Vector3(transform.position.x, transform.position.y, z), Vector3.zero);
                var b = shape.bounds;
                return new Bounds(new Vector3(b.center.x, b.center.y, z), b.size);
            }
        }

        /// <summary>Whether the collider takes part in physics now: enabled on an active object.</summary>
        internal bool InWorld { get { return !destroyed && owner != null && enabled && owner.activeInHierarchy; } }

        public bool OverlapPoint(Vector2 point)
        {
            if (!InWorld) return false;
            var shape = WorldShape();
            return shape != null && shape.Contains(point);
        }

        public bool IsTouching(Collider2D collider)
        {
            if (collider == null || collider == this || !InWorld || !collider.InWorld || Physics2D.Ignored(this, collider)) return false;
            var a = WorldShape();
            var b = collider.WorldShape();
            return a != null && b != null && Shape2D.Separation(a, b) <= ContactOffset;
        }

        public bool IsTouchingLayers(int layerMask = Physics2D.AllLayers)
        {
            if (!InWorld) return false;
            var body = attachedRigidbody;
            foreach (var other in Object.FindObjectsOfType<Collider2D>())
            {
                if (other == this || (layerMask & (1 << other.gameObject.layer)) == 0) continue;
                if (body != null && other.attachedRigidbody == body) continue;
                if (IsTouching(other)) return true;
            }
            return false;
        }
    }
}
