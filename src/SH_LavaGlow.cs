/*
 * Pulses the sprite's alpha, which is fadeGlowTimer / 2, by sweeping the timer from 2 down to 0.5
 * and back up, so alpha runs between 1 and 0.25. lavaGlowFade holds the direction of the sweep.
 */
using UnityEngine;

public class SH_LavaGlow : MonoBehaviour 
{
	public 	float 	fadeGlowTimer = 2f;
	public 	bool 	lavaGlowFade  = true;


	void Start () 
	{
	
	}
	
	void Update () 
	{
		PulseLava();
	}

	void PulseLava()
	{
		if(fadeGlowTimer <= 2f && fadeGlowTimer >= 0.5f && lavaGlowFade)
		{
			transform.GetComponent<SpriteRenderer>().color = new Color(255,255,255,fadeGlowTimer / 2);
			fadeGlowTimer -= Time.deltaTime;

			if(fadeGlowTimer <= 0.5f)
				lavaGlowFade = false;
		}
		else if(fadeGlowTimer <= 2f && fadeGlowTimer >= 0.5f && !lavaGlowFade)
		{
			transform.GetComponent<SpriteRenderer>().color = new Color(255,255,255,fadeGlowTimer / 2);
			fadeGlowTimer += Time.deltaTime;

			if(fadeGlowTimer >= 2f)
				lavaGlowFade = true;
		}
		else if(fadeGlowTimer >= 2f)
			fadeGlowTimer = 2f;
		else if(fadeGlowTimer <= 0.5f)
			fadeGlowTimer = 0.5f;
	}
}
