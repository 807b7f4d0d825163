/*
 * Spawns canyons at a given height with a bridge each, scrolls them down together at the shared
 * speed, and recycles them through pools once they fall below -1500. currentCanyons and
 * currentBridges are parallel lists: each spawn adds one to both and each removal drops the front
 * of both, so index i of one pairs with index i of the other.
 */
using UnityEngine;
using System.Collections.Generic;

public class SAV_CanyonController : MonoBehaviour {

	public ObjectsPool canyonPool;
	public ObjectsPool bridgePool;
	public ObjectsPool dots1Pool;
	public ObjectsPool dots2Pool;
	public float speed;

	public List<GameObject> currentCanyons;
	public List<GameObject> currentBridges;

	/// <summary>
	/// Speeds are given per 1/60 s; multiplying by deltaTime and 60 makes speed 1 move 60 units a
	/// second.
	/// </summary>
	private float speedFactor = 60f;

		
	void Update () {
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			HandleCanyons ();
			MoveCanyons ();
		}
	}

	private void HandleCanyons(){
		if (currentCanyons.Count > 0) {
			// Only the oldest canyon is checked, so at most one is removed per frame.
			if (currentCanyons [0].transform.position.y < -1500) {
			
				// Resetting it first hides its water dots before the canyon goes back to the pool.
				currentCanyons[0].GetComponent<SAV_Canyon>().Reset();
				currentCanyons[0].SetActive(false);
				currentCanyons.RemoveAt(0);
				currentBridges[0].SetActive(false);
				currentBridges.RemoveAt(0);

			}
		}
	}
	
	public void SpawnCanyon(float y){
		GameObject canyon = canyonPool.Spawn ();
		canyon.transform.position = new Vector3 (0, y, 0);
		canyon.transform.parent = this.transform;

		// id 0 is a water canyon, with the woda child shown and the dot pools set. The same id
		// also seeks the animation to normalized time 0, 0.4 or 0.8.
		int id = Random.Range (0, 3);
		canyon.GetComponent<Animator> ().Play ("canyon", 0, id*0.4f);
		canyon.GetComponent<SAV_Canyon> ().id = id;
		if (id == 0) {
			canyon.transform.FindChild("woda").gameObject.SetActive(true);
			canyon.GetComponent<SAV_Canyon> ().dots1Pool = dots1Pool;
			canyon.GetComponent<SAV_Canyon> ().dots2Pool = dots2Pool;
			canyon.transform.FindChild("mask").localPosition = new Vector3(0, -117, 0);
		} else if (id == 1) {
			canyon.transform.FindChild("woda").gameObject.SetActive(false);
			canyon.transform.FindChild("mask").localPosition = new Vector3(0, -90, 0);
		} else {
			canyon.transform.FindChild("woda").gameObject.SetActive(false);
			canyon.transform.FindChild("mask").localPosition = new Vector3(0, -86, 0);
		}
		
		GameObject bridge = bridgePool.Spawn ();

		// Integer Random.Range excludes the max, so the bridge x is -400..399, inside the range
		// SAV_Bridge lets the player drag it.
		id = Random.Range (-400, 400);
		bridge.transform.position = new Vector3 (id, canyon.transform.position.y-30, 0);
		bridge.transform.localScale = Vector3.one;
		bridge.transform.parent = this.transform;
		
		id = Random.Range(0, 3);
		
		bridge.GetComponent<Animator> ().Play ("kladka", 0, id*0.4f);
		
		canyon.GetComponent<SAV_Canyon> ().currentBridge = bridge;

		currentCanyons.Add (canyon);
		currentBridges.Add (bridge);

	}

	private void MoveCanyons() {
		foreach (GameObject obj in currentCanyons) {
			obj.transform.position = new Vector3(0, obj.transform.position.y - speed * Time.deltaTime * speedFactor, 0);
		}
		foreach (GameObject obj in currentBridges) {
			obj.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y - speed * Time.deltaTime * speedFactor, 0);
		}
	}

	public void Reset(){
		canyonPool.KillAll ();
		currentCanyons.Clear ();
		bridgePool.KillAll ();
		currentBridges.Clear ();
		speed = 0;
	}

}
