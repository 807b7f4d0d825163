/*
 * Keeps an orthographic camera inside the box reported by a HierarchyBounds component. Start can
 * first resize the camera to fit the box's width or height. It then turns the view's half-extents
 * into x and y clamp ranges, and LateUpdate clamps the position to them each frame. The bounds
 * field must be set before Start runs, and the ranges are computed only once.
 */
using UnityEngine;

[RequireComponent( typeof( Camera ) )]
[DisallowMultipleComponent]
public class LimitedCamera : MonoBehaviour
{
    public enum EnforceCameraRatio
    {
        None,
        Vertical,
        Horizontal
    }

    public HierarchyBounds bounds = null;

    public EnforceCameraRatio enforceCamera = EnforceCameraRatio.None;
	
    protected float minX;
    protected float minY;
    protected float maxX;
    protected float maxY;

    protected virtual void CalculateVerticalBounds( float vertExtent )
    {
        Bounds boundary = bounds.GetTotalBounds();
        // The camera centre may move only as far as keeps the view's half-height inside the box,
        // with the whole range shifted down by one unit.
        minY = vertExtent - boundary.extents.y + boundary.center.y - 1.0f ;
        maxY = boundary.extents.y - vertExtent + boundary.center.y - 1.0f;
        if ( maxY < minY )
        {
            float temp = minY;
            minY = maxY;
            maxY = temp;
        }
    }

    protected virtual void CalculateHorizontalBounds( float horzExtent )
    {
        Bounds boundary = bounds.GetTotalBounds();
        // With center.x 0, extents.x 10 and horzExtent 4 the range is -6 to 6; with horzExtent 12
        // it comes out 2 to -2, which the swap below turns into -2 to 2.
        minX = horzExtent - boundary.extents.x + boundary.center.x;
        maxX = boundary.extents.x - horzExtent + boundary.center.x;
        if( maxX < minX )
        {
            float temp = minX;
            minX = maxX;
            maxX = temp;
        }
    }

    public void Start()
    {
        Bounds boundary = bounds.GetTotalBounds();
        Camera componentCamera = GetComponent<Camera>();

        if ( enforceCamera == EnforceCameraRatio.Horizontal )
        {
            float cameraWidth = boundary.extents.x;
            // This size makes the half-width equal extents.x: extents.x 10 on a 1920x1080 screen
            // gives size 5.625, and 5.625 * 1920 / 1080 = 10.
            float camerSize = cameraWidth*Screen.height/Screen.width;
            componentCamera.orthographicSize = camerSize;
        }
        else if ( enforceCamera == EnforceCameraRatio.Vertical )
        {
            componentCamera.orthographicSize = boundary.extents.y;
        }       

        float vertExtent = componentCamera.orthographicSize;     
        float horzExtent = vertExtent *Screen.width / Screen.height;
        
        CalculateHorizontalBounds( horzExtent );
        CalculateVerticalBounds( vertExtent );
    }
	
    public virtual void LateUpdate()
    {
        Vector3 v3 = transform.position;
        v3.x = Mathf.Clamp(v3.x, minX, maxX );
        v3.y = Mathf.Clamp( v3.y, minY, maxY );
        transform.position = v3;  
    }
}
