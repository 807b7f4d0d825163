using UnityEngine;
using System.Collections.Generic;

public class CAT_BoostSpawner : MonoBehaviour
{
	public CAT_GameController game;
	public CAT_Frog frog;

	public ObjectsPool magnetBoostPool;
	public ObjectsPool earthquakeBoostPool;

	public List<GameObject> currentBoosts;

	public bool canSpawn = true;

	public float previousBoostX = -10000;

	// Update is called once per frame
	void Update ()
	{
		if (IslandsManager.Instance.currentGameObject.isRunning)
		{
			HandleBoosts();
		}
	}

	public void SpawnBoost(Vector3 pos)
	{
		// boost types:
		// 0 - magnet boost
		// 1 - earthquake boost
		int boosttype = UnityEngine.Random.Range (0, 2);
		GameObject currentboost;
		if (boosttype == 0)
		{
			currentboost = magnetBoostPool.Spawn ();
		} else
		{
			currentboost = earthquakeBoostPool.Spawn ();
		}
		currentboost.transform.parent = transform;
		currentboost.transform.position = pos;
		currentBoosts.Add (currentboost);
	}

	void HandleBoosts()
	{
		// to enable boost spawning a bit after the previous one has spawned
		if (previousBoostX < frog.transform.position.x - 2000)
		{
			canSpawn = true;
		}

		// Only the oldest boost is checked, and at most one is removed per frame; this relies on
		// boosts being added in x order.
		if (currentBoosts.Count > 0)
		{
			// kill the boost outside of the screen
			if (currentBoosts[0].transform.position.x < frog.transform.position.x - 1000&&!frog.dead)
			{
				currentBoosts[0].SetActive(false);
				currentBoosts.RemoveAt(0);
			}
		}
	}

	public void Reset()
	{
		magnetBoostPool.KillAll(null);
		earthquakeBoostPool.KillAll(null);
		currentBoosts.Clear();
		previousBoostX = -10000;

	}

}
