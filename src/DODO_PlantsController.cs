/*
 * Keeps one lane's obstacle plants moving in a chain. A pooled plant is spawned off to one side,
 * and every plant slides each frame by the lane speed. A new plant is spawned whenever the newest
 * one passes a random threshold, and the oldest one is dropped once it is far past the other side.
 * The up flag mirrors each x comparison and spawn position, and a higher star count raises the
 * threshold range so plants come closer together.
 */
using UnityEngine;
using System.Collections.Generic;

public class DODO_PlantsController : MonoBehaviour {

	public bool up;
	public float speed;
	public DODO_GameController game;
	public ObjectsPool plantPool;
	public List<GameObject> currentPlants;
	private float stars;


	private float speedFactor=60;
	private int plantX = -1000;

	// Use this for initialization
	void Start () {
		SpawnPlant();
	}
	
	// Update is called once per frame
	void Update () {
		if(IslandsManager.Instance.currentGameObject.isRunning){
			HandlePlants();
			MovePlants();
			// Stars are read after HandlePlants, so a new star count affects thresholds from the
			// next frame on.
			stars=IslandsManager.Instance.currentGameObject.GetStars();
		}
	}

	void MovePlants(){
		foreach(GameObject p in currentPlants){
			// At speed -10 and 60 frames per second, each plant moves -10 × 1.07 × (1/60) × 60 =
			// -10.7 units per frame.
			p.transform.position = new Vector3(p.transform.position.x+speed*1.07f*Time.deltaTime*speedFactor,p.transform.position.y,0);
		}
	}

	void HandlePlants(){
		if( (up && currentPlants[currentPlants.Count-1].transform.position.x<plantX) ||
		    (!up && currentPlants[currentPlants.Count-1].transform.position.x>-plantX)){
			SpawnPlant();


			// Integer Random.Range excludes its upper bound, so below 0.5 stars the next threshold
			// is -1400 to -401. Each half star raises the upper bound by 100, which lets the
			// newest plant trigger the next spawn sooner in either lane.
			if(stars < 0.5f)
				plantX = Random.Range (-1400,-400);
			else if(stars >= 0.5f && stars < 1f)
				plantX = Random.Range (-1400,-300);
			else if(stars >= 1f && stars < 1.5f)
				plantX = Random.Range (-1400,-200);
			else if(stars >= 1.5f && stars < 2f)
				plantX = Random.Range (-1400,-100);
			else if(stars >= 2f && stars < 2.5f)
				plantX = Random.Range (-1400,0);
			else if(stars >= 2.5f && stars < 3f)
				plantX = Random.Range (-1400,100);
			else 
				plantX = Random.Range (-1400,200);
		}

		// At most one plant, the oldest, is deactivated and removed per frame.
		if((up && currentPlants[0].transform.position.x<-1500) || (!up && currentPlants[0].transform.position.x>1500)){
			currentPlants[0].SetActive(false);
			currentPlants.RemoveAt(0);
		}

		foreach(GameObject p in currentPlants){
			// Animators frozen at speed 0 are restarted from the first frame of the plant state.
			if(p.GetComponent<Animator>().speed==0){
				p.GetComponent<Animator>().speed=1;
				p.GetComponent<Animator>().Play("plant",0,0);
			}
		}
	}

	void SpawnPlant(){
		GameObject p;
		int x = Random.Range(1100,1500);


		p = plantPool.Spawn();
		p.transform.parent = transform;
		p.GetComponent<Animator>().Play("plant",0,0);
		if(up) p.transform.localPosition = new Vector3(x,0,0);
		else p.transform.localPosition = new Vector3(-x,0,0);

		currentPlants.Add(p);
	}

	public void Reset(){
		plantPool.KillAll();
		currentPlants.Clear();
		// plantX keeps its last value across a reset.
		SpawnPlant();
	}
	
}
