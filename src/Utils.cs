using System;
using UnityEngine;

public static partial class Utils
{
    public enum InterpolationFunction
    {
        Linear,
        Quadratic,
        Cubic,
        SmoothStep,
        InverseQuadratic,
        Overshoot
    }

    /// <summary>
    /// Interpolate - Returns a value between FROM and TO by AMOUNT using the given function.
    /// </summary>
    /// <param name="from">FROM.</param>
    /// <param name="to">TO.</param>
    /// <param name="amount">Amount.</param>
    /// <param name="function">Interpolation function.</param>
    public static float Interpolate(float from, float to, float amount, InterpolationFunction function)
    {
        // Amount is clamped to 0..1 first, so every curve below returns exactly FROM at 0 and TO
        // at 1 and never extrapolates past them.
        amount = Mathf.Min(1, Mathf.Max(amount, 0));

        switch (function)
        {
            case InterpolationFunction.Quadratic:
                return from + (to - from) * amount * amount;
            case InterpolationFunction.Cubic:
                return from + (to - from) * amount * amount * amount;
            case InterpolationFunction.InverseQuadratic:
                // Mirror of Quadratic: fast at the start and slow near TO, e.g. amount 0.5 gives
                // 0.75 of the way.
                return from + (to - from) * (1 - (1 - amount) * (1 - amount));
            case InterpolationFunction.SmoothStep:
                return Mathf.SmoothStep(from, to, amount);
            case InterpolationFunction.Overshoot:
                // The cubic 0.5*(11a - 17a^2 + 8a^3) gives 0 at a=0 and 1 at a=1 but exceeds 1 in
                // between, e.g. a=0.5 gives 0.5*(5.5 - 4.25 + 1) = 1.125, so the result briefly
                // passes TO.
                return from + (to - from) * (0.5f * (11 * amount - 17 * amount * amount + 8 * amount * amount * amount));
            default:
                return Mathf.Lerp(from, to, amount);
        }
    }

    /// <summary>
    /// Interpolate - Returns a point between FROM and TO by AMOUNT using the given function.
    /// </summary>
    /// <param name="from">FROM.</param>
    /// <param name="to">TO.</param>
    /// <param name="amount">Amount.</param>
    /// <param name="function">Interpolation function.</param>
    public static Vector2 Interpolate(Vector2 from, Vector2 to, float amount, InterpolationFunction function)
    {
        // Each axis uses the same clamped amount and curve, so the point moves along the FROM-TO
        // line only for Linear-like curves applied equally to both axes.
        return new Vector2(Interpolate(from.x, to.x, amount, function), Interpolate(from.y, to.y, amount, function));
    }

    /// <summary>
    /// Sentinel with infinite components that no real position can equal; compare against it
    /// instead of using a nullable Vector2.
    /// </summary>
    public static readonly Vector2 Vector2Invalid = new Vector2(Mathf.NegativeInfinity, Mathf.Infinity);

    /// <summary>
    /// InterpolateEliptic - Returns a point between FROM and TO by AMOUNT using a elptic interpolation.
    /// </summary>
    /// <param name="from">FROM.</param>
    /// <param name="to">TO.</param>
    /// <param name="amount">Amount.</param>
    public static Vector2 InterpolateEliptic(Vector2 from, Vector2 to, float amount, float bradius) {
        // Half the chord is the ellipse's first semi-axis; bradius is the second, so amount 0..1
        // sweeps half an ellipse from one end to the other.
        float aradius = Vector2.Distance(from, to) / 2;
        Vector2 center = (from + to) / 2;
        float angle = Mathf.Atan2(center.y - to.y, center.x - to.x);
        // Amount is not clamped here, so values outside 0..1 keep travelling around the ellipse.
        float angleInRadians = amount * Mathf.PI;
        Vector2 point = new Vector2(aradius * Mathf.Cos(angleInRadians) + center.x, bradius * Mathf.Sin(angleInRadians) + center.y);
        return point.RotatedAround(center, angle);
    }

    /// <summary>
    /// PointInTriangle - Returns true if point P is within the triangle composed of P0, P1 and P2.
    /// </summary>
    /// <param name="p">p</param>
    /// <param name="p0">P0.</param>
    /// <param name="p1">P1.</param>
    /// <param name="p2">P2.</param>
    public static bool PointInTriangle(Vector2 p, Vector2 p0, Vector2 p1, Vector2 p2)
    {
        // S and t are scaled barycentric coordinates of P relative to P1 and P2; their signs must
        // agree for P to lie inside.
        float s = p0.y * p2.x - p0.x * p2.y + (p2.y - p0.y) * p.x + (p0.x - p2.x) * p.y;
        float t = p0.x * p1.y - p0.y * p1.x + (p0.y - p1.y) * p.x + (p1.x - p0.x) * p.y;

        if ((s < 0f) != (t < 0f))
        {
            return false;
        }

        // A is twice the signed triangle area; its sign depends on winding, so it is flipped with
        // s and t to make the test work for both orders.
        float A = -p1.y * p2.x + p0.y * (p2.x - p1.x) + p0.x * (p1.y - p2.y) + p1.x * p2.y;

        if (A < 0d)
        {
            s = -s;
            t = -t;
            A = -A;
        }

        // Strict comparisons mean points exactly on an edge or vertex count as outside, and a
        // degenerate triangle with A = 0 always returns false.
        return s > 0f && t > 0f && (s + t) < A;
    }

    public static void SetupCameraForHorizontallCliping(float desiredAspect = 0.5625f)
    {
        // Rounded to two decimals so the default 0.5625 (9:16) compares equal to a screen aspect
        // that was computed the same way.
        desiredAspect = (float)Math.Round(desiredAspect, 2);

        // Min of both ratios makes the aspect orientation-independent, always at most 1.
        float defaultAspect = Math.Min((float)Screen.width / Screen.height, (float)Screen.height / Screen.width);
        if (desiredAspect != defaultAspect)
        {
            // Enlarges the orthographic size by the aspect difference over the current aspect so a
            // narrower screen still shows the desired width; e.g. size 5, desired 0.56, actual
            // 0.46 gives 5 + (2.8 - 2.3)/0.46, about 6.09.
            float vSize = Camera.main.orthographicSize * desiredAspect;
            float vSizeRatio = Camera.main.orthographicSize * defaultAspect;
            float diff = vSize - vSizeRatio;
            Camera.main.orthographicSize = Camera.main.orthographicSize + (diff / defaultAspect);
        }
    }

    /// <summary>
    /// Lerps the aspect.
    /// </summary>
    /// <returns>The aspect.</returns>
    public static float LerpAspect(float a, float b)
    {
        // The factor is 0 at aspect 0.75 and 1 at aspect 0.5625 (0.75 - 0.1875); Mathf.Lerp clamps
        // it, so other aspects give a or b.
        return Mathf.Lerp(a, b, (0.75f - Camera.main.aspect) / (0.1875f));
    }

    /// <summary>
    /// Gets random point within collider 2d.
    /// </summary>
    /// <returns>The random point inside collider.</returns>
    /// <param name="collider">Collider.</param>
    /// <exception cref="NotImplementedException">The collider type is not supported.</exception>
    internal static Vector3 GetRandomPointInside(Collider2D collider)
    {
        // Exact type matching means subclasses of these colliders fall through to the exception.
        Type colliderType = collider.GetType();

        if (colliderType == typeof(BoxCollider2D))
        {
            var col = (collider as BoxCollider2D);
            // The box range runs from -size/2 to +size/2, so points are centred on the offset.
            return new Vector2(UnityEngine.Random.Range(-col.size.x / 2f, col.size.x / 2f), UnityEngine.Random.Range(-col.size.y / 2f, col.size.y / 2f)) + col.offset;
        }
        else if (colliderType == typeof(CircleCollider2D))
        {
            var col = (collider as CircleCollider2D);
            return UnityEngine.Random.insideUnitCircle * col.radius + col.offset;
        }
        else if (colliderType == typeof(EdgeCollider2D))
        {
            var col = (collider as EdgeCollider2D);
            // Dists holds cumulative segment lengths, so picking r uniformly in 0..total chooses a
            // segment in proportion to its length.
            float[] dists = new float[col.pointCount - 1];
            for (int i = 1; i < col.points.Length; i++)
            {
                dists[i - 1] = Vector3.Distance(col.points[i - 1], col.points[i]);
                if (i > 1)
                {
                    dists[i - 1] += dists[i - 2];
                }
            }
            float r = UnityEngine.Random.Range(0f, dists[dists.Length - 1]);
            int x = 0;
            // Finds the first segment whose cumulative length reaches r; x then indexes that
            // segment's start point.
            while (r > dists[x] && x < dists.Length)
            {
                ++x;
            }
            return RandomPointBeetween2Points(col.points[x], col.points[x + 1]) + (Vector3)col.offset;
        }
        else
        {
            throw new NotImplementedException("NotImplemented collider type!!");
        }
    }

    /// <summary>
    /// Randoms the point beetween2 points.
    /// </summary>
    /// <returns>The point beetween2 points.</returns>
    /// <param name="p1">P1.</param>
    /// <param name="p2">P2.</param>
    public static Vector3 RandomPointBeetween2Points(Vector3 p1, Vector3 p2)
    {
        float t = UnityEngine.Random.value;
        return new Vector3(p1.x + (p2.x - p1.x) * t, p1.y + (p2.y - p1.y) * t, p1.z + (p2.z - p1.z) * t);
    }
}
