/*
 * Floats a score Text upward and fades it out, then deactivates it. Each running frame it rises by
 * `speed * speedFactor` (450 units per second); in the first 100 units above `startPos` it keeps
 * full alpha, between 100 and 200 it also loses 0.1 alpha per frame, and at 200 it switches itself
 * off.
 */
using UnityEngine;
using UnityEngine.UI;

public class FIST_Points : MonoBehaviour 
{	
	public Vector3 startPos = Vector3.zero;
	bool fading = false;
	float currentAlpha = 1;
	float speed = 7.5f;
	float speedFactor = 60;

	void Update () 
	{ 		
		if(IslandsManager.Instance.currentGameObject.isRunning)
		{
			currentAlpha = GetComponent<Text>().color.a;
			Move();
			Fade();
		}
	}

	void Move()
	{
		if(gameObject.activeSelf)
		{		
			if (transform.position.y < startPos.y + 100)
			{					
				transform.position = new Vector3(transform.position.x, transform.position.y + speed * speedFactor * Time.deltaTime, 0);
				return;
			}
		}
		if(gameObject.activeSelf)
		{
			if (transform.position.y < startPos.y + 200)
			{
				if (!fading)
				{				
					fading = true;
				}
				transform.position = new Vector3(transform.position.x, transform.position.y + speed * speedFactor * Time.deltaTime, 0);
				return;
			}
		}
		if(gameObject.activeSelf)
		{
			if (transform.position.y >= startPos.y + 200)
			{				
				fading = false;
				gameObject.SetActive(false);
			}
		}
	}

	void Fade()
	{
		if (fading)
		{
			// The colour is forced to white; only the alpha carries over.
			GetComponent<Text>().color = new Color(1,1,1,currentAlpha - 0.1f);
		}
	}
}
