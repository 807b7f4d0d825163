using UnityEngine;

/// <summary>
/// Copies of vectors and colours with one component changed, and rotation of a point.
/// </summary>
public static class VectorExtensions
{
    public static Vector2 SetX(this Vector2 v, float x) { v.x = x; return v; }

    public static Vector2 SetY(this Vector2 v, float y) { v.y = y; return v; }

    public static Vector3 SetX(this Vector3 v, float x) { v.x = x; return v; }

    public static Vector3 SetY(this Vector3 v, float y) { v.y = y; return v; }

    public static Vector3 SetZ(this Vector3 v, float z) { v.z = z; return v; }

    public static Color SetA(this Color c, float a) { c.a = a; return c; }

    /// <summary>
    /// The point turned around the center by the angle in radians, counter-clockwise.
    /// </summary>
    public static Vector2 RotatedAround(this Vector2 point, Vector2 center, float angle)
    {
        float cos = Mathf.Cos(angle), sin = Mathf.Sin(angle);
        Vector2 d = point - center;
        return new Vector2(center.x + d.x * cos - d.y * sin, center.y + d.x * sin + d.y * cos);
    }
}
