/*
 * Runs the moving water dots of a canyon whose id is 0. While the game runs, it starts the dots
 * for a water canyon and hides them once its id is no longer 0. Every frame, even while the game
 * is not running, the dots flow right and are recycled at the far edge.
 */
using UnityEngine;
using System.Collections.Generic;

public class SAV_Canyon : MonoBehaviour {

	public int id;

	public ObjectsPool dots1Pool;
	public ObjectsPool dots2Pool;

	public GameObject currentBridge;

	private bool isWater;
	private List<GameObject> currentDots;


	void Start () {
		currentDots = new List<GameObject> ();
	}
	
	void Update () {
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			if (!isWater) {
				
				if (id == 0) {
				
					isWater = true;
					SpawnDots ();
				
				}

			} else {

				if (id != 0) {
					
					isWater = false;
					foreach(GameObject obj in currentDots){
						obj.SetActive(false);
					}
					currentDots.Clear();

				}

			}
		}

		MoveWater ();

	}

	private void MoveWater(){
		if (isWater) {
		
			if (currentDots.Count > 0) {
			
				foreach(GameObject obj in currentDots){
					// Moves 3 units per frame, not scaled by time.
					obj.transform.position = new Vector3(obj.transform.position.x + 3 , obj.transform.position.y, 0);
				}
			
				// Once the newest dot passes world x 0, a new one spawns at local x -700, keeping
				// the stream continuous. The oldest dot is removed past 700, one per frame.
				if(currentDots[currentDots.Count - 1].transform.position.x > 0){
					SpawnDots ();
				}
			
				if(currentDots[0].transform.position.x > 700){
					currentDots[0].SetActive(false);
					currentDots.RemoveAt(0);
				}
			
			} else {
			
				SpawnDots();
			
			}
		
		}
	}

	private void SpawnDots(){

		// This local id shadows the canyon's id field; it only picks which dot pool and height to
		// use.
		int id = Random.Range (0, 2);

		GameObject dot;
		if (id == 0) {
			dot = dots1Pool.Spawn ();
		} else {
			dot = dots2Pool.Spawn ();
		}
		dot.transform.parent = this.transform;
		 
		// The first dot starts at local x 100; later ones enter from -700.
		if (currentDots.Count == 0) {
			if(id == 0){
				dot.transform.localPosition = new Vector3(100, -90, 0);
			}else{
				dot.transform.localPosition = new Vector3(100, -70, 0);
			}
		} else {
			if(id == 0){
				dot.transform.localPosition = new Vector3(-700, -90, 0);
			}else{
				dot.transform.localPosition = new Vector3(-700, -70, 0);
			}
		}
		currentDots.Add (dot);

	}

	public void Reset(){
		if (isWater) {
			isWater = false;
			foreach(GameObject obj in currentDots){
				obj.SetActive(false);
			}
			currentDots.Clear();
		}
	}

}
