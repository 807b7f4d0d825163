using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game's helper extensions: random picks and shuffles of lists and arrays (drawn with Unity's
/// random generator), copies of vectors and colours with one component changed, and rotation of a
/// point.
/// </summary>
public static class GamePackExtensions
{
    /// <summary>
    /// A random element of the sequence.
    /// </summary>
    public static T RandomElement<T>(this IEnumerable<T> source)
    {
        var list = source as IList<T> ?? source.ToList();
        return list[Random.Range(0, list.Count)];
    }

    /// <summary>
    /// Puts the elements in a random order, in place (Fisher-Yates), and returns the list.
    /// </summary>
    public static IList<T> Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
        return list;
    }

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

    /// <summary>
    /// The point between from and to at the amount, eased by the interpolation function.
    /// </summary>
    public static Vector3 Interpolate(this Vector3 from, Vector3 to, float amount, Utils.InterpolationFunction function)
    {
        return new Vector3(Utils.Interpolate(from.x, to.x, amount, function), Utils.Interpolate(from.y, to.y, amount, function), Utils.Interpolate(from.z, to.z, amount, function));
    }

    /// <summary>
    /// Whether the touch is the empty value, as FirstOrDefault gives when no touch matches.
    /// </summary>
    public static bool IsDefault(this Touch touch)
    {
        return EqualityComparer<Touch>.Default.Equals(touch, default(Touch));
    }

    /// <summary>
    /// Turns the particle system's emission on or off.
    /// </summary>
    public static void SetEmission(this ParticleSystem particles, bool enabled)
    {
        ParticleSystem.EmissionModule emission = particles.emission;
        emission.enabled = enabled;
    }

    public static float GetHeight(this RectTransform rectTransform)
    {
        return rectTransform.rect.height;
    }

    public static void SetHeight(this RectTransform rectTransform, float height)
    {
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height);
    }
}
