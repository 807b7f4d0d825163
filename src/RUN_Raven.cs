/*
 * Flies a raven along its own up direction at speed times 60 units per second while the minigame
 * runs.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class RUN_Raven : MonoBehaviour 
{
	public float speed = 10.0f;
	float speedFactor = 60.0f;

	// Update is called once per frame
	void Update () 
	{
		if(IslandsManager.Instance.currentGameObject.isRunning)
		{
			Move();
		}
	}

	void Move()
	{
		transform.position += transform.up * speed * speedFactor * Time.deltaTime;
	}
}
