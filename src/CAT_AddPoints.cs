/*
 * Raises the "points" child 6 units per fixed step for 0.6 s, shifting its x against camera
 * movement since startCameraX, then resets the timer and deactivates itself for reuse.
 */
using UnityEngine;

public class CAT_AddPoints : MonoBehaviour
{
	public float startX=0f;
	public float startCameraX=0f;
	private GameObject points;
	public float timer = 0.6f;
	float speed = 6f;

	// Use this for initialization
	void Start ()
	{
		points = transform.FindChild("points").gameObject;
	}
	
	// Update is called once per frame
	void FixedUpdate ()
	{
		if (IslandsManager.Instance.currentGameObject.isRunning && gameObject.activeSelf)
		{
			float cameraoffset=Camera.main.transform.position.x-startCameraX;
			if (timer > 0)
			{
				// Inside FixedUpdate, Time.deltaTime returns the fixed timestep.
				timer -= Time.deltaTime;
				points.transform.position=new Vector3(startX-cameraoffset,points.transform.position.y+speed);
			}
			else
			{
				timer=0.6f;
				gameObject.SetActive(false);
			}

		}		
	}
}
