using UnityEngine;

/// <summary>
/// A far background: it climbs by factor of the camera's climb from where InitData found both, so
/// it seems to move slower than the walls.
/// </summary>
public class BC_BackgroundParallax : MonoBehaviour
{
	public float factor = 0.5f;

	private Vector3 startPosition;
	private float cameraStartY;

	internal void InitData()
	{
		startPosition = transform.position;
		cameraStartY = Camera.main.transform.position.y;
	}

	void LateUpdate()
	{
		transform.position = new Vector3(startPosition.x, startPosition.y + (Camera.main.transform.position.y - cameraStartY) * factor, startPosition.z);
	}
}
