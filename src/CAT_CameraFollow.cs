/*
 * Eases the camera toward a point 250 units ahead of the frog whenever moving is set elsewhere,
 * and stops once it is within one unit of that x. currentvelocity is also read by the background
 * for parallax.
 */
using UnityEngine;

public class CAT_CameraFollow : MonoBehaviour
{

	public bool moving;
	public bool canMove;
	
	public CAT_Frog frog;
	
	public Vector3 currentvelocity;

	public float damping = 1f;
	
	// Update is called once per frame
	void Update ()
	{
		if (IslandsManager.Instance.currentGameObject.isRunning)
		{
			Move();
		}
	}
	
	void Move()
	{
		if (moving && !frog.dead)
		{
			Vector3 pos = Vector3.SmoothDamp (transform.position, new Vector3(frog.transform.position.x + 250, 0, -10), ref currentvelocity, damping);
			transform.position = pos;
			if (transform.position.x <= frog.transform.position.x + 251)
			{
				if (transform.position.x >= frog.transform.position.x + 249)
				{
					moving = false;
					canMove = false;
				}
			}
		}
		else if (moving && frog.dead)
		{
			// A dead frog halts the follow at once, leaving canMove unchanged.
			moving=false;
		}
	}
}
