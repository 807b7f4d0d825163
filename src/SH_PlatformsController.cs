/*
 * Spawns platforms from three object pools and records the type (0, 1 or 2, one per pool) of the
 * current, next and far platform. SH_GameController calls SpawnPlatform three times to build the
 * opening row, then once per crossing, and removes the front platform itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class SH_PlatformsController : MonoBehaviour 
{
	public List<GameObject> currentPlatforms;

	public ObjectsPool  platform1;
	public ObjectsPool  platform2;
	public ObjectsPool  platform3;
	
	public int			nextPlatform;
	public int			currentPlatform;
	public int			lastPlatform;
	
	public float		platformY;

	private int			randX;
	private bool		start = true;

	void Start () 
	{
		platformY = -284f;
	}

	public void SpawnPlatform()
	{
		platformY = -284f;
		int rand = Random.Range(0, 3);
		GameObject platform;
		
		if(rand == 0)
			platform = platform1.Spawn();
		else if(rand == 1)
			platform = platform2.Spawn();
		else
			platform = platform3.Spawn();
		
		platform.transform.SetParent(transform);
		
		// The first platform sits at a fixed x chosen by type. The second gets a random x in a
		// type-dependent range.
		if(currentPlatforms.Count == 0)
		{
			if(rand == 0)
				platform.transform.position = new Vector2(-325, platformY);
			else if(rand == 1)
				platform.transform.position = new Vector2(-255, platformY);
			else if(rand == 2)
				platform.transform.position = new Vector2(-290, platformY);
			
			currentPlatform = rand;
		}
		else if(currentPlatforms.Count == 1)
		{
			if(rand == 0)
				platform.transform.position = new Vector2(Random.Range(0, 170), platformY);
			else if(rand == 1)
				platform.transform.position = new Vector2(Random.Range(0, 240), platformY);
			else if(rand == 2)
				platform.transform.position = new Vector2(Random.Range(0, 210), platformY);
			
			nextPlatform = rand;
		}
		else
		{
			// Later platforms are placed 300 to 429, 499 or 469 units past the last one, depending
			// on type, since integer Random.Range excludes its maximum.
			if(rand == 0)
				randX = Random.Range(300, 430);
			else if(rand == 1)
				randX = Random.Range(300, 500);
			else if(rand == 2)
				randX = Random.Range(300, 470);
			
			platform.transform.position = new Vector2(currentPlatforms[currentPlatforms.Count - 1].transform.position.x + randX, platformY);

			// After the third spawn, each spawn shifts the type history by one. On the third spawn
			// only lastPlatform is recorded.
			if(!start)
			{
				currentPlatform = nextPlatform;
				nextPlatform = lastPlatform;
				lastPlatform = rand;
			}
			else
			{
				lastPlatform = rand;
				start = false;
			}
			
			// Colliders on a newly spawned far platform stay disabled until Move enables them.
			BoxCollider2D[] col = platform.GetComponentsInChildren<BoxCollider2D>();
			
			foreach(BoxCollider2D c in col)
				c.enabled = false;
		}
		
		currentPlatforms.Add(platform);
	}

	public void ResetPlatforms()
	{
		start = true;
		platform1.KillAll(null);
		platform2.KillAll(null);
		platform3.KillAll(null);

		currentPlatforms.Clear();

		SpawnPlatform();
		SpawnPlatform();
		SpawnPlatform();

		// After a reset, only the platform the character walks to next has its colliders enabled.
		BoxCollider2D[] col = currentPlatforms[2].GetComponentsInChildren<BoxCollider2D>();
		
		foreach(BoxCollider2D c in col)
			c.enabled = false;

		col = currentPlatforms[1].GetComponentsInChildren<BoxCollider2D>();
		
		foreach(BoxCollider2D c in col)
			c.enabled = true;
	}
}
