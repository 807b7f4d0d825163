// Stand-in for Unity's UnityEngine.Rigidbody2D (with ForceMode2D, RigidbodyConstraints2D): holds its state; nothing moves it.
namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public RigidbodyConstraints2D constraints { get; set; }

        public bool isKinematic { get; set; }

        /// <summary>True between Sleep and WakeUp (or a force that wakes it).</summary>
        internal bool sleeping;

        // A force changes the velocity as the next physics step would: an impulse by force/mass, a
        // force by force/mass over one fixed step. Only a dynamic body takes forces. Nothing moves it.
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (isKinematic || mass <= 0) return;
            sleeping = false;
            velocity += force / mass * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);
        }

        // A torque changes the angular velocity (degrees a second) as the next step would, by
        // torque over the body's moment of inertia, taken from the shape of its first collider.
        public void AddTorque(float torque, ForceMode2D mode)
        {
            if (isKinematic || mass <= 0) return;
            sleeping = false;
            angularVelocity += torque / Inertia() * Mathf.Rad2Deg * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);
        }

        float Inertia()
        {
            var shape = GetComponent<Collider2D>()?.WorldShape();
            float inertia = shape == null ? 0 : shape.isCircle ? mass * shape.radius * shape.radius / 2 : mass * BoxInertiaFactor(shape);
            return inertia > 0 ? inertia : 1f;
        }

        // (w² + h²) / 12 of the shape's bounding box.
        static float BoxInertiaFactor(Shape2D shape)
        {
            var size = shape.bounds.size;
            return (size.x * size.x + size.y * size.y) / 12f;
        }

        // The force is given in the body's own axes.
        public void AddRelativeForce(Vector2 relativeForce) { AddForce((Vector2)(transform.rotation * (Vector3)relativeForce), ForceMode2D.Force); }

        // Unity moves the body there in the next physics step; the stand-in moves it at once.
        public void MovePosition(Vector2 position)
        {
            var z = transform.position.z;
            transform.position = new Vector3(position.x, position.y, z);
        }

        public void Sleep() { sleeping = true; }
        public void WakeUp() { sleeping = false; }
    }

    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public enum RigidbodyConstraints2D { FreezeRotation = 4 }
}
