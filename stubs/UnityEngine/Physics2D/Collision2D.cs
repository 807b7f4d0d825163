// Stand-in for Unity's UnityEngine.Collision2D and ContactPoint2D: what OnCollisionEnter2D/Stay2D/Exit2D
// receive. Nothing collides by itself: the test or example that plays the host builds one and sends it.
namespace UnityEngine
{
    public class Collision2D
    {
        /// <summary>Not Unity's (there only the engine makes one): the host's way to make a collision.
        /// collider is the other object's collider, the one that was hit; otherCollider is the
        /// receiver's own. Without contacts, one is put at the point of collider nearest to
        /// otherCollider's centre (or at collider's centre).</summary>
        public Collision2D(Collider2D collider, Collider2D otherCollider = null, Vector2 relativeVelocity = default(Vector2), params ContactPoint2D[] contacts)
        {
            this.collider = collider;
            this.relativeVelocity = relativeVelocity;
            if (contacts == null || contacts.Length == 0) contacts = new[] { new ContactPoint2D(DefaultContact(collider, otherCollider)) };
            this.contacts = contacts;
        }

        static Vector2 DefaultContact(Collider2D collider, Collider2D other)
        {
            var shape = collider != null ? collider.WorldShape() : null;
            if (shape == null) return collider != null ? (Vector2)collider.transform.position : Vector2.zero;
            var toward = other != null ? (Vector2)other.bounds.center : (Vector2)collider.bounds.center;
            return shape.ClosestPoint(toward);
        }

        internal Collider2D collider { get; }
        public ContactPoint2D[] contacts { get; }
        public Vector2 relativeVelocity { get; }

        internal Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }

        /// <summary>The other body's transform when it has a body, else its collider's.</summary>
        public Transform transform
        {
            get
            {
                var body = rigidbody;
                if (body != null) return body.transform;
                return collider != null ? collider.transform : null;
            }
        }

        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
    }

    public struct ContactPoint2D
    {
        /// <summary>Not Unity's: the host's way to make a contact at a world point.</summary>
        public ContactPoint2D(Vector2 point) { this.point = point; }

        public Vector2 point { get; }
    }
}
