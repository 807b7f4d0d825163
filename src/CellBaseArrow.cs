/*
 * Points an arrow sprite from its parent toward a target and tints it by distance. UpdateTarget
 * places and rotates it on a circle of radius times radiusScale; GetDistance feeds GetProgress,
 * whose result drives UpdateColor.
 */
using UnityEngine;

public class CellBaseArrow : MonoBehaviour {

    protected SpriteRenderer renderer;

    public float radiusScale = 1;
    public float maxDistance = 1200;
    public float minDistance = 200;
    public float radius = 200;


    public virtual void Awake()
    {
        renderer = GetComponent<SpriteRenderer>();
    }

    public void UpdateTarget(Vector3 position)
    {
        // Converting to Vector2 drops z, so the rotation stays in the XY plane.
        Vector2 direction = position - transform.parent.position;

        Quaternion rotation = Quaternion.FromToRotation(Vector3.right, direction);
        transform.localPosition = rotation * new Vector3(radius * radiusScale, 0, 0);
        transform.localRotation = rotation;
    }

    public float GetDistance(Vector3 position)
    {
        float distance = (position - transform.parent.position).magnitude;

        return distance;
    }

    public float GetProgress(float distance)
    {
        // The bounds are reversed: 1200 gives 0, 700 gives 0.5, and 200 or nearer gives 1,
        // clamped.
        float progress = Mathf.InverseLerp(maxDistance, minDistance, distance);

        return progress;
    }

    public void UpdateColor(float progress)
    {
        float g = Mathf.Lerp(1, 0, progress);

        // Progress 0 leaves white and 1 gives pure green; alpha is kept.
        renderer.color = new Color(g, 1, g, renderer.color.a);
    }

}
