// Stand-in for Unity's UnityEngine.GeometryUtility and Plane: the six planes of a camera's view
// (left, right, bottom, top, near, far, facing inwards, as Unity orders them) and the test of a box
// against them.
namespace UnityEngine
{
    public struct Plane
    {
        internal Vector3 normal;
        internal float distance;

        internal Plane(Vector3 inNormal, Vector3 inPoint)
        {
            normal = inNormal.normalized;
            distance = -Vector3.Dot(normal, inPoint);
        }

        internal float GetDistanceToPoint(Vector3 point) { return Vector3.Dot(normal, point) + distance; }
    }

    public static class GeometryUtility
    {
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            var t = camera.transform;
            Vector3 right = t.rotation * Vector3.right, up = t.rotation * Vector3.up, forward = t.rotation * Vector3.forward;
            var center = t.position;
            float halfH = camera.orthographicSize, halfW = halfH * camera.aspect;
            return new[]
            {
                new Plane(right, center - right * halfW),
                new Plane(-right, center + right * halfW),
                new Plane(up, center - up * halfH),
                new Plane(-up, center + up * halfH),
                new Plane(forward, center + forward * Camera.nearClipPlane),
                new Plane(-forward, center + forward * Camera.farClipPlane),
            };
        }

        /// <summary>True if the box is on the inner side of every plane, even in part.</summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center, e = bounds.extents;
            foreach (var p in planes)
            {
                float reach = Mathf.Abs(p.normal.x) * e.x + Mathf.Abs(p.normal.y) * e.y + Mathf.Abs(p.normal.z) * e.z;
                if (p.GetDistanceToPoint(c) + reach < 0) return false;
            }
            return true;
        }
    }
}
