using UnityEngine;

/// <summary>
/// Follows the octopus up, never down. Once the camera passes beamPoint the lower wall beams are
/// put on top (the manager then names the next point), and once it leaves the lower background
/// gradient that one goes on top of the other.
/// </summary>
public class BC_CameraFollow : MonoBehaviour
{
	public Transform target;
	public BC_GameManager gameManager;
	public Transform beamPoint;
	public float damping = 0.2f;

	private Vector3 velocity;

	void LateUpdate()
	{
		if (!IslandsManager.Instance.currentGameObject.isRunning)
			return;

		if (target.position.y > transform.position.y)
		{
			transform.position = Vector3.SmoothDamp(transform.position, new Vector3(transform.position.x, target.position.y, transform.position.z), ref velocity, damping);
		}

		if (transform.position.y > beamPoint.position.y)
		{
			gameManager.MoveBeams();
		}

		int lower = gameManager.idGradient;
		if (transform.position.y - Camera.main.orthographicSize > gameManager.gradients[lower].position.y + gameManager.gradientsSize[lower] / 2f)
		{
			gameManager.SetBackGrounds();
		}
	}
}
