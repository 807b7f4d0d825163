/*
 * Fits this camera to a world-space canvas. In Horizontal mode it first sets the camera size so
 * the canvas width fills the screen. It then sizes the canvas height to the view, snaps the camera
 * to the canvas bottom or top, and notifies child objects. It reruns whenever the screen size
 * changes.
 */
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(Camera))]
public class MainMapCamera : MonoBehaviour {

	public Canvas target;
    public enum EnforceCameraRatio
    {
        None,
        Horizontal,
    }
    public EnforceCameraRatio enforceCamera;
    public enum PositionSnap
    {
        None,
        Bottom,
        Top,
    }
    public PositionSnap positionSnap;

    int oldWidth;
    int oldHeight;

    public void Awake()
    {
        Debug.developerConsoleVisible = true;
    }

    public void Start()
    {
        Adjust();        
    }

    public void Update()
    {
        // The screen size is cached in Adjust, which returns without caching it when no target is
        // set.
        if (oldWidth != Screen.width || oldHeight != Screen.height)
        {
            Adjust();    
        }
    }

    /// <summary>
    /// Adjust camera and target so target height equals screen height
    /// </summary>
    public void Adjust()
    {
        if (target == null)
        {
            return;
        }

        oldWidth = Screen.width;
        oldHeight = Screen.height;

        var targetRect = target.GetComponent<RectTransform>();
        var targetBounds = targetRect.rect;

        // setup camera
        var camera = GetComponent<Camera>();

        if (enforceCamera == EnforceCameraRatio.Horizontal)
        {
            // horizontal size stays constant
            float camHalfWidth = targetBounds.width/2;
            // Keeps the width fixed and derives the height from the screen ratio. A 1080-wide
            // canvas on a 1080×1920 screen gives a half width of 540 and a size of 540 × 1920 /
            // 1080 = 960.
            float camHalfHeight = camHalfWidth * Screen.height / Screen.width;
            camera.orthographicSize = camHalfHeight;
        }

        // resize target
        targetRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, camera.orthographicSize * 2.0f);

        // snap target
        var targetPosition = transform.position;
        // targetBounds is a Rect copy read before the resize, so snapping uses the earlier rect.
        // Bottom puts the view's lower edge at yMin, and Top puts its upper edge at yMax.
        switch(positionSnap)
        {
            case PositionSnap.None:
                break;
            case PositionSnap.Bottom:
                targetPosition.y = targetBounds.yMin + camera.orthographicSize;
                break;
            case PositionSnap.Top:
                targetPosition.y = targetBounds.yMax - camera.orthographicSize;
                break;
        }
        transform.position = targetPosition;

        // send message to childrens for resizing
        for (int i=0; i < transform.childCount; ++i)
        {
            // Each direct child receives CameraAdjusted, and children without that method are
            // skipped without error.
            transform.GetChild(i).SendMessage("CameraAdjusted", SendMessageOptions.DontRequireReceiver);
        }
    }

}
