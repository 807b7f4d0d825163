/*
 * Keeps an orthographic camera's size tied to a fixed horizontal value, and recomputes it whenever
 * the screen width or height changes.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))] 
[DisallowMultipleComponent]
public class CameraHorizontalSize : MonoBehaviour {
	public int horizontalSize = 960;
	int oldWidth;
	int oldHeight;
	
	// Use this for initialization
	public void Start () {
		oldWidth = Screen.width;
		oldHeight = Screen.height;
		Camera c = GetComponent<Camera>();
		// This is integer math, so 960 * 1080 / 1920 gives 540 and any fraction is dropped.
		c.orthographicSize = horizontalSize * Screen.height / Screen.width;
	}
	
	public void Update () {
		if (oldWidth != Screen.width || oldHeight != Screen.height) {
			Start();
		}
	}
}
