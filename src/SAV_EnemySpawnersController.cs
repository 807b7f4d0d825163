/*
 * Places enemy spawners at given heights on a random side, scrolls them down with the canyons and
 * keeps them apart from the newest canyon. Each running frame it reads the star count, which sets
 * how often new spawners emit creatures. It then moves the spawners by the shared speed, drops
 * those below -1100, and pushes the newest canyon and its bridge up while a spawner sits too close
 * to it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SAV_EnemySpawnersController : MonoBehaviour {

	public ObjectsPool enemySpawnersPool;
		
	public ObjectsPool enemys1Pool;
	public ObjectsPool enemys2Pool;
	public ObjectsPool enemys3Pool;
		
	public SAV_CanyonController canyons;
		
	public float speed;
	
	public List<GameObject> currentSpawners = new List<GameObject>();

	private float speedFactor = 60f;
	/// <summary>
	/// Read from the minigame every running frame and used only when a spawner is placed.
	/// </summary>
	private float stars;
		
	void Update () {
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			stars = IslandsManager.Instance.currentGameObject.GetStars();
			Move ();
			HandleSpawners ();
		}
	}

	private void Move(){
		if (currentSpawners.Count > 0) {
			foreach (GameObject obj in currentSpawners) {
				obj.transform.position = new Vector3 (obj.transform.position.x, obj.transform.position.y - speed * Time.deltaTime * speedFactor, 0);
			}
		}
	}

	private void HandleSpawners(){
		if (currentSpawners.Count > 0) {
			// Only the oldest spawner is checked, one removal per frame.
			if (currentSpawners [0].transform.position.y < -1100) {
				currentSpawners [0].SetActive (false);
				currentSpawners.RemoveAt (0);
			
			}
		}

		foreach (GameObject obj in currentSpawners) {

			if(canyons.currentCanyons.Count > 0){
				// The newest canyon is too close when it lies between 300 below and 450 above the
				// spawner.
				if(canyons.currentCanyons[canyons.currentCanyons.Count-1].transform.position.y - obj.transform.position.y < 450){
					if(canyons.currentCanyons[canyons.currentCanyons.Count-1].transform.position.y - obj.transform.position.y > -300){
						// Above y 1000 the spawner is removed instead of moving the canyon; the
						// break avoids changing the list during foreach.
						if(obj.transform.position.y > 1000){
							obj.SetActive(false);
						
							currentSpawners.Remove(obj);
							break;
						}
					}
				}
			}
		
			if(canyons.currentCanyons.Count > 0){
				if(canyons.currentCanyons[canyons.currentCanyons.Count-1].transform.position.y - obj.transform.position.y < 450){
					if(canyons.currentCanyons[canyons.currentCanyons.Count-1].transform.position.y - obj.transform.position.y > -300){
						if(obj.transform.position.y < 1000){
							// The canyon and its bridge rise 300 together, so the bridge stays on
							// its canyon. For example, a canyon at 800 and a spawner at 600 differ
							// by 200; the canyon moves to 1100, and the gap of 500 no longer
							// overlaps.
							canyons.currentCanyons[canyons.currentCanyons.Count-1].transform.position = new Vector3(canyons.currentCanyons[canyons.currentCanyons.Count-1].transform.position.x, canyons.currentCanyons[canyons.currentCanyons.Count-1].transform.position.y + 300, 0);
							canyons.currentCanyons[canyons.currentCanyons.Count-1].GetComponent<SAV_Canyon>().currentBridge.transform.position = new Vector3(canyons.currentCanyons[canyons.currentCanyons.Count-1].GetComponent<SAV_Canyon>().currentBridge.transform.position.x, canyons.currentCanyons[canyons.currentCanyons.Count-1].GetComponent<SAV_Canyon>().currentBridge.transform.position.y + 300, 0);

						}
					}
				}
			}

		}
	}
	
	public void SpawnEnemySpawner(float y){
		GameObject spawner = enemySpawnersPool.Spawn ();
		spawner.transform.parent = this.transform;
		
		int spawnPositionX = 0;
		// Each side has an even chance.
		int id = Random.Range (0, 2);
		bool right;
		if (id == 0) {
			right = true;
		} else {
			right = false;
		}
		
		if (right) {
			spawnPositionX = 600;
		} else {
			spawnPositionX = -600;
		}
		
		spawner.transform.position = new Vector3 (spawnPositionX, y, 0);
		
		spawner.GetComponent<SAV_Element> ().attachedObject = null;
		
		// The emit interval drops 0.5 s per half star, from 5 s below 0.5 stars to 2 s at 3 or
		// more; 1.2 stars gives 4 s.
		if (stars < 0.5f) {
			spawner.GetComponent<SAV_EnemySpawner> ().timeToSpawn = 5.0f;
		} else if (stars < 1.0f) {
			spawner.GetComponent<SAV_EnemySpawner> ().timeToSpawn = 4.5f;
		} else if (stars < 1.5f) {
			spawner.GetComponent<SAV_EnemySpawner> ().timeToSpawn = 4.0f;
		} else if (stars < 2.0f) {
			spawner.GetComponent<SAV_EnemySpawner> ().timeToSpawn = 3.5f;
		} else if (stars < 2.5f) {
			spawner.GetComponent<SAV_EnemySpawner> ().timeToSpawn = 3.0f;
		} else if (stars < 3.0f) {
			spawner.GetComponent<SAV_EnemySpawner> ().timeToSpawn = 2.5f;
		} else {
			spawner.GetComponent<SAV_EnemySpawner> ().timeToSpawn = 2.0f;
		}
		
		spawner.GetComponent<SAV_EnemySpawner> ().spawnTimer = 0;
		spawner.GetComponent<SAV_EnemySpawner> ().right = right;
		spawner.GetComponent<SAV_EnemySpawner> ().enemys1Pool = enemys1Pool;
		spawner.GetComponent<SAV_EnemySpawner> ().enemys2Pool = enemys2Pool;
		spawner.GetComponent<SAV_EnemySpawner> ().enemys3Pool = enemys3Pool;
		
		currentSpawners.Add (spawner);
	}
	
	public void Reset(){
		enemySpawnersPool.KillAll ();
		enemys1Pool.KillAll ();
		enemys2Pool.KillAll ();
		enemys3Pool.KillAll ();
		
		currentSpawners.Clear ();
		
		stars = 0;
	}

}
