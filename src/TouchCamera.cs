/*
 * Pans the attached camera by dragging one finger: the first touch to begin claims the drag, and
 * each later move of that finger shifts the camera.
 */
using UnityEngine;

/// Scrolls the camera based on touch drag

[DisallowMultipleComponent]
[RequireComponent(typeof(Camera))]
public class TouchCamera : MonoBehaviour
{		
	/// <summary>
	/// The value -1 means no finger owns the drag, so a new Began touch may claim it.
	/// </summary>
	int scrollTouchID = -1;
	
    void Update()
    {
        foreach (Touch touch in Input.touches)
		{
            HandleTouch(touch);
		}
    }

    void HandleTouch(Touch t)
    {
		if(scrollTouchID == t.fingerId)
		{
			if(t.phase == TouchPhase.Moved)
			{
				Vector3 p = transform.position;
            
				// The camera moves opposite to the finger's screen-pixel delta, so the view
				// follows the drag.
				transform.position = new Vector3(
	            	p.x - t.deltaPosition.x,
	            	p.y - t.deltaPosition.y,
	            	p.z);
			}
			else if(t.phase == TouchPhase.Canceled || t.phase == TouchPhase.Ended)
			{
				scrollTouchID = -1;
			}
		}
		else
		{
			if(t.phase == TouchPhase.Began && scrollTouchID == -1)
				scrollTouchID = t.fingerId;
		}
    }
}
