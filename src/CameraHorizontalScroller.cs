using DG.Tweening;
using UnityEngine;

/// <summary>
/// Should be used with an orthographic camera only. Scrolls the camera along the X axis so that a
/// point comes to rest at a set place of the view (viewportX, 0 the left edge, 1 the right), in
/// scrollTime seconds; Y and Z keep their values.
/// </summary>
[DisallowMultipleComponent]
[RequireComponent(typeof(Camera))]
public class CameraHorizontalScroller : MonoBehaviour
{
    public float viewportX = 0.25f;
    public float scrollTime = 1f;

    public void AlignTo(Vector3 position)
    {
        Camera c = GetComponent<Camera>();
        float offset = c.ViewportToWorldPoint(new Vector3(viewportX, 0, 0)).x - transform.position.x;
        transform.DOKill();
        transform.DOMoveX(position.x - offset, scrollTime);
    }
}
