// Stand-in for Unity's UnityEngine.RaycastHit2D: what a Physics2D cast found; reads as false when it found nothing.
namespace UnityEngine
{
    public struct RaycastHit2D
    {
        internal RaycastHit2D(Collider2D collider, Vector2 point, Vector2 normal, float distance)
        {
            this.collider = collider; this.point = point; this.normal = normal; this.distance = distance;
        }

        public Collider2D collider { get; }
        public Vector2 point { get; }
        internal Vector2 normal { get; }
        public float distance { get; }

        internal Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }

        /// <summary>The body's transform when the collider has a body, else the collider's own.</summary>
        public Transform transform
        {
            get
            {
                var body = rigidbody;
                if (body != null) return body.transform;
                return collider != null ? collider.transform : null;
            }
        }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }
}
