/*
 * Floats the plusPoints child upward for 0.8 s, then restores its start position and deactivates
 * the object so the next activation starts fresh.
 */
using UnityEngine;

public class BUB_PlusPoints : MonoBehaviour
{

	private GameObject plusPoints;
	private Vector3 startLocalPosition;
	public float timer = 0.8f;

	// Use this for initialization
	void Start () 
	{
		plusPoints = transform.FindChild ("plusPoints").gameObject;
		startLocalPosition = plusPoints.transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (gameObject.activeSelf) 
		{
			if (timer > 0) 
			{
				timer -= Time.deltaTime;
				// Rises 7.5 units per frame, so the total height depends on frame rate.
				plusPoints.transform.position = new Vector3(plusPoints.transform.position.x, plusPoints.transform.position.y + 7.5f, plusPoints.transform.position.z);
			} 
			else 
			{
				timer = 0.8f;
				plusPoints.transform.localPosition = startLocalPosition;
				this.gameObject.SetActive (false);
			}
		}
	}
}
