/*
 * Spawns ravens from a pool at twelve edge points, each flying straight across, and deactivates
 * them once they leave. While the game runs and the viking lives, HandleRavens ticks a spawn
 * timer. The timer's length shrinks as the star count grows, and that count is reloaded every
 * frame. Reset clears all ravens.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

public class RUN_RavenSpawner : MonoBehaviour 
{
	public RUN_Viking viking;
	public RUN_GameController game;
	public ObjectsPool ravensPool;
	public List<GameObject> currentRavens;
	List<Vector3> spawnPoints;
	float stars;
	float spawnTimer = 2.0f;
	// Use this for initialization
	void Start () 
	{
		spawnPoints = new List<Vector3>();
		// Three points each below, right of, above and left of the play area, in the order that
		// the index bands in SpawnRaven expect.
		spawnPoints.Add(new Vector3(-130.0f, -1050.0f, 0.0f));
		spawnPoints.Add(new Vector3(0.0f, -1050.0f, 0.0f));
		spawnPoints.Add(new Vector3(130.0f, -1050.0f, 0.0f));
		spawnPoints.Add(new Vector3(600.0f, -220.0f, 0.0f));
		spawnPoints.Add(new Vector3(600.0f, -90.0f, 0));
		spawnPoints.Add(new Vector3(600.0f, 40.0f, 0.0f));
		spawnPoints.Add(new Vector3(130.0f, 1050.0f, 0.0f));
		spawnPoints.Add(new Vector3(0.0f, 1050.0f, 0.0f));
		spawnPoints.Add(new Vector3(-130.0f, 1050.0f, 0.0f));
		spawnPoints.Add(new Vector3(-600.0f, 40.0f, 0.0f));
		spawnPoints.Add(new Vector3(-600.0f, -90.0f, 0.0f));
		spawnPoints.Add(new Vector3(-600.0f, -220.0f, 0.0f));
	}

	void Update()
	{
		stars = IslandsManager.Instance.currentGameObject.GetStars();
		if(IslandsManager.Instance.currentGameObject.isRunning && !viking.dead)
		{
			HandleRavens();
		}
	}

	void SpawnRaven()
	{
		game.ravensSound.Play();
		GameObject raven = ravensPool.Spawn();
		// Indexes run 0–11. 0–2 start below with rotation 0 and fly up at speed 10; 3–5 start
		// right with 90 and fly left at 7.5; 6–8 start above with 180 and fly down at 10; 9–11
		// start left with 270 and fly right at 7.5.
		int spawnIndex = Random.Range(0,12);

		if(spawnIndex < 3)
		{
			raven.transform.localEulerAngles = Vector3.zero;
			raven.GetComponent<RUN_Raven>().speed = 10.0f;
		}
		else if(spawnIndex >= 3 && spawnIndex < 6)
		{
			raven.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 90.0f);
			raven.GetComponent<RUN_Raven>().speed = 7.5f;
		}
		else if(spawnIndex >= 6 && spawnIndex < 9)
		{
			raven.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 180.0f);
			raven.GetComponent<RUN_Raven>().speed = 10.0f;
		}
		else
		{
			raven.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 270.0f);
			raven.GetComponent<RUN_Raven>().speed = 7.5f;
		}
		raven.transform.position = spawnPoints[spawnIndex];
		raven.GetComponent<Animator>().speed = 1;

		currentRavens.Add(raven);
	}

	void HandleRavens()
	{
		if(spawnTimer > 0.0f)
		{
			spawnTimer -= Time.deltaTime;
		}
		else
		{
			SpawnRaven();
			ResetSpawnTimer();
		}

		// Each raven leaves once it passes the edge opposite its start, chosen by its z rotation.
		// Removals are gathered first because the list cannot change inside a foreach.
		List<GameObject> ravensToDelete = new List<GameObject>();
		foreach (var currentRaven in currentRavens)
		{
			if(currentRaven.transform.eulerAngles.z == 0.0f)
			{
				if(currentRaven.transform.position.y > 1050.0f)
				{
					ravensToDelete.Add(currentRaven);
				}
			}
			else if(currentRaven.transform.eulerAngles.z == 90.0f)
			{
				if(currentRaven.transform.position.x < -600.0f)
				{
					ravensToDelete.Add(currentRaven);
				}				
			}
			else if(currentRaven.transform.eulerAngles.z == 180.0f)
			{
				if(currentRaven.transform.position.y < -1050.0f)
				{
					ravensToDelete.Add(currentRaven);
				}				
			}
			else if(currentRaven.transform.eulerAngles.z == 270.0f)
			{
				if(currentRaven.transform.position.x > 600.0f)
				{
					ravensToDelete.Add(currentRaven);
				}				
			}
		}
		if(ravensToDelete.Count > 0)
		{
			foreach (var item in ravensToDelete)
			{
				item.SetActive(false);
				currentRavens.Remove(item);
			}
		}
	}

	void ResetSpawnTimer()
	{
		// Each half star cuts 0.25 s, from 2 s below 0.5 stars down to 0.5 s at 3 or more; for
		// example, 1.2 stars gives 1.5 s.
		if(stars < 0.5f)
		{
			spawnTimer = 2.0f;
		}
		else if(stars >= 0.5f && stars < 1.0f)
		{
			spawnTimer = 1.75f;
		}
		else if(stars >= 1.0f && stars < 1.5f)
		{
			spawnTimer = 1.5f;
		}
		else if(stars >= 1.5f && stars < 2.0f)
		{
			spawnTimer = 1.25f;
		}
		else if(stars >= 2.0f && stars < 2.5f)
		{
			spawnTimer = 1.0f;
		}
		else if(stars >= 2.5f && stars < 3.0f)
		{
			spawnTimer = 0.75f;
		}
		else
		{
			spawnTimer = 0.5f;
		}
	}

	public void Reset(bool continued)
	{
		// A fresh run zeroes stars so the next interval is 2 s. A continued run keeps the current
		// stars.
		if(!continued)
		{
			stars = 0.0f;
		}
		ravensPool.KillAll();
		currentRavens.Clear();
		ResetSpawnTimer();
	}
}
