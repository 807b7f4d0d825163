using UnityEngine;

/// <summary>
/// A path through its points (world positions), curved as a Catmull-Rom spline that passes
/// through each of them. A place on the path is t: its whole part is the index of the point that
/// a section starts at and its fraction the way along that section, so t runs from 0 at the first
/// point to points.Length - 1 at the last; places beyond the ends are the ends.
/// </summary>
public class CurvedPath : MonoBehaviour {
    public Vector3[] points;

    public Vector3 GetPoint(float t) {
        Vector3 p0, p1, p2, p3;
        float u = Section(t, out p0, out p1, out p2, out p3);
        return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u * u + (3f * p1 - p0 - 3f * p2 + p3) * u * u * u);
    }

    /// <summary>
    /// The unit direction in which the path goes on at t.
    /// </summary>
    public Vector3 GetDirection(float t) {
        return Derivative(t).normalized;
    }

    /// <summary>
    /// How the point changes with t: its length is the world distance that one unit of t covers.
    /// </summary>
    internal Vector3 Derivative(float t) {
        Vector3 p0, p1, p2, p3;
        float u = Section(t, out p0, out p1, out p2, out p3);
        return 0.5f * ((p2 - p0) + 2f * (2f * p0 - 5f * p1 + 4f * p2 - p3) * u + 3f * (3f * p1 - p0 - 3f * p2 + p3) * u * u);
    }

    // The four points around t's section (the ends repeated past the ends), and the way along it.
    private float Section(float t, out Vector3 p0, out Vector3 p1, out Vector3 p2, out Vector3 p3) {
        int last = points.Length - 1;
        t = Mathf.Clamp(t, 0, last);
        int i = Mathf.Min(Mathf.FloorToInt(t), last - 1);
        p0 = points[Mathf.Max(i - 1, 0)];
        p1 = points[i];
        p2 = points[i + 1];
        p3 = points[Mathf.Min(i + 2, last)];
        return t - i;
    }
}
