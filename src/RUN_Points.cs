/*
 * Floats a UI points label upward while the minigame runs, fading it over the second half of its
 * rise.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class RUN_Points : MonoBehaviour 
{	
	public Vector3 startPos = Vector3.zero;
	Color currentColor;
	float speed = 5.0f;
	float speedFactor = 60.0f;
	bool fading = false;
	// Use this for initialization
	void Start () 
	{
		currentColor = gameObject.GetComponent<Text>().color;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(IslandsManager.Instance.currentGameObject.isRunning)
		{
			currentColor = gameObject.GetComponent<Text>().color;
			Move();
			Fade ();
		}
	}

	void Move()
	{
		// At 5 times 60, the label rises 300 units per second. Over the first 100 units above
		// startPos it keeps its color. Over the next 100, Fade lowers alpha by 0.1 each frame. At
		// 200 units the label is switched off and fading is cleared.
		if(gameObject.activeSelf && transform.position.y < (startPos.y+100.0f))
		{
			transform.position = new Vector3(transform.position.x, transform.position.y+ speed * speedFactor * Time.deltaTime, 0);
		}
		else if(gameObject.activeSelf && transform.position.y < (startPos.y+200.0f))
		{
			if(!fading)
			{
				fading = true;
			}
			transform.position = new Vector3(transform.position.x, transform.position.y+ speed * speedFactor * Time.deltaTime, 0);
		}
		else if(gameObject.activeSelf && transform.position.y >= (startPos.y+200.0f))
		{
			fading = false;
			gameObject.SetActive(false);
		}
	}
	
	void Fade()
	{
		if(fading)
		{
			gameObject.GetComponent<Text>().color = new Color(currentColor.r, currentColor.g, currentColor.b, (currentColor.a - 0.1f));
		}
	}
}
