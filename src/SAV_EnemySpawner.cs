/*
 * Emits creatures from one side of its row at an interval. A countdown spawns one from a random
 * pool, resets it for reuse and parents it to the spawner, so it follows the spawner's scroll.
 * Creatures past x ±700 on the far side are returned to their pools.
 */
using UnityEngine;
using System.Collections.Generic;

public class SAV_EnemySpawner : MonoBehaviour {

	public float timeToSpawn;
	public float spawnTimer;
		
	public ObjectsPool enemys1Pool;
	public ObjectsPool enemys2Pool;
	public ObjectsPool enemys3Pool;
		
	public List<GameObject> currentEnemies;
		
	public bool right;
	
		
	void Update () {
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			HandleSpawning ();
			HandleEnemies ();
		}
	}

	void SpawnEnemy(){
		GameObject enemy;
		int type = Random.Range (0, 3);
			if (type == 0) {
				enemy = enemys1Pool.Spawn ();
			} else if (type == 1) {
				enemy = enemys2Pool.Spawn ();
			} else {
				enemy = enemys3Pool.Spawn ();
			}
		enemy.transform.parent = this.transform;
		// Right-side creatures are flipped to face left.
		if (right) {
			enemy.transform.position = new Vector3 (600, this.transform.position.y, 0);
			enemy.transform.localScale = new Vector3 (-1, 1, 1);
		} else {
			enemy.transform.position = new Vector3 (-600, this.transform.position.y, 0);
			enemy.transform.localScale = Vector3.one;
		}
		
		// Pooled creatures may come back held or tinted, so their state is reset here.
		enemy.transform.FindChild("creature").FindChild("body").GetComponent<SpriteRenderer> ().color = Color.white;
		enemy.GetComponent<Animator> ().SetBool ("hold", false);
		
		enemy.GetComponent<SAV_Enemy> ().right = right;
		enemy.GetComponent<SAV_Enemy> ().moving = true;
		enemy.GetComponent<SAV_Enemy> ().hold = false;
		
		currentEnemies.Add (enemy);
	}
	
	private void HandleSpawning(){
		// A timer of 0 spawns on the next running frame; the controller sets 0, so each new
		// spawner emits at once.
		if (spawnTimer > 0) {
			spawnTimer -= Time.deltaTime;
		}else{
			SpawnEnemy();
			spawnTimer = timeToSpawn;
		}
	}

	// A spawner leaving the screen or the pool takes its creatures with it, so they do not come
	// back mid-path when the pool hands the spawner out again.
	void OnDisable () {
		foreach (GameObject obj in currentEnemies) {
			obj.SetActive(false);
		}
		currentEnemies.Clear ();
	}

	private void HandleEnemies(){
		foreach (GameObject obj in currentEnemies) {
			if (right) {
				if(obj.transform.position.x < -700){
					obj.SetActive(false);
					currentEnemies.Remove(obj);
					
					// The break is needed because removing from a list during foreach throws on
					// the next step. It also means at most one creature is removed per frame.
					break;
				}
			}
			
			if (!right) {
				if(obj.transform.position.x > 700){
					obj.SetActive(false);
					currentEnemies.Remove(obj);
					
					break;
				}
			}
			
			
		}
	}
	
}
