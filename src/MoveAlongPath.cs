using UnityEngine;

/// <summary>
/// Keeps its object on a CurvedPath at currentT (a place on the path, see CurvedPath) and moves it
/// along by distances in world units; a speed (units a second) moves it on each frame.
/// </summary>
public class MoveAlongPath : MonoBehaviour {
    public CurvedPath path;
    public float currentT;
    public float speed;

    // The longest piece of a move that is turned into t at one place of the curve.
    private const float StepLength = 5f;

    void Update() {
        if (path != null && speed != 0) {
            MoveByDist(speed * Time.deltaTime);
            ForceUpdatePosition();
        }
    }

    public Vector3 GetMoveDirection() {
        return path.GetDirection(currentT);
    }

    /// <summary>
    /// Moves currentT on by a world distance along the curve (back for a negative one); the
    /// object follows on ForceUpdatePosition.
    /// </summary>
    public void MoveByDist(float dist) {
        while (dist != 0) {
            float step = Mathf.Clamp(dist, -StepLength, StepLength);
            currentT += step / Mathf.Max(path.Derivative(currentT).magnitude, 0.001f);
            dist -= step;
        }
    }

    public void ForceUpdatePosition() {
        transform.position = path.GetPoint(currentT);
    }

    public bool IsLastButOneReached() {
        return currentT >= path.points.Length - 2;
    }

    public bool IsFinished() {
        return currentT >= path.points.Length - 1;
    }
}
