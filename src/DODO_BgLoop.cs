/*
 * Keeps a scrolling scenery layer stocked with pooled light, palm, bush and liana sprites while
 * the current game object is running. Init places one static element of each kind, and then every
 * frame HandleElements deactivates and forgets elements that have stopped moving while
 * HandleSpawning counts down four independent timers and spawns a new moving element when one runs
 * out. Each Spawn method picks a pool by index, parents and positions the object under this
 * transform, and sets its sorting and flags from the shared up value. It also re-arms its own
 * timer, and that is the only place any timer is reset.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DODO_BgLoop : MonoBehaviour {
	public float speed;
	/// <summary>
	/// Chooses the variant for every spawn: when true, moving elements start at x=1500 and use the
	/// Default sorting layer with higher orders; when false, they start at x=-1500 and use
	/// Background (lights change only the order).
	/// </summary>
	public bool up;

	public SpriteScroller front;
	public SpriteScroller back;

	public ObjectsPool light1Pool;
	public ObjectsPool light2Pool;
	public ObjectsPool light3Pool;

	public ObjectsPool palm1Pool;
	public ObjectsPool palm2Pool;
	public ObjectsPool palm3Pool;
	public ObjectsPool palm4Pool;
	public ObjectsPool palm5Pool;

	public ObjectsPool bush1Pool;
	public ObjectsPool bush2Pool;
	public ObjectsPool bush3Pool;
	public ObjectsPool bush4Pool;

	public ObjectsPool liana1Pool;
	public ObjectsPool liana2Pool;
	public ObjectsPool liana3Pool;

	/// <summary>
	/// Every element this loop has spawned and not yet retired; HandleElements scans it each frame
	/// and Reset clears it.
	/// </summary>
	public List<DODO_BgElement> elements;
	/// <summary>
	/// Scratch list reused each frame so that removal happens after the scan, not during it.
	/// </summary>
	List<DODO_BgElement> elementsToDestroy = new List<DODO_BgElement>();

    /// <summary>
    /// Seconds left before the next spawn of each kind; these starting values are overwritten as
    /// soon as Init calls the Spawn methods, which re-randomize them.
    /// </summary>
    float spawnNextPalmTimer = 1.0f;
    float spawnNextLightTimer = 1.0f;
    float spawnNextBushTimer = 0.75f;
    float spawnNextLianaTimer = 0.85f;
	
	void Start () {
		Init();
	}

	/// <summary>
	/// Both scenery cleanup and spawning freeze while the current game object is not running;
	/// timers do not count down in that time.
	/// </summary>
	void Update () {
		if(IslandsManager.Instance.currentGameObject.isRunning) {
			HandleElements();
			HandleSpawning();
		}
	}

	/// <summary>
	/// Places one element of each kind in its start position; Random.Range with int bounds excludes
	/// the upper bound, so Range(0, 5) yields 0 to 4 and the default switch cases are not reached
	/// from here.
	/// </summary>
	void Init()
    {
		SpawnLight(UnityEngine.Random.Range(0, 3), true);
		SpawnPalm(UnityEngine.Random.Range(0, 5), true);
		SpawnBush(UnityEngine.Random.Range(0, 4), true);
		SpawnLiana(UnityEngine.Random.Range(0, 3), true);
	}

	/// <summary>
	/// Retires every element whose moving flag is false and whose name is one of the four kinds set
	/// by the Spawn methods; elements with any other name stay in the list.
	/// </summary>
	void HandleElements() 
    {
		// Removing from elements inside this foreach would make the enumerator throw, hence the
		// two-pass collect-then-remove.
		foreach(DODO_BgElement e in elements) {
			if(!e.moving) {
				if(e.elementName == "light") {
					elementsToDestroy.Add(e);
				} else if(e.elementName == "palm") {
					elementsToDestroy.Add(e);
				} else if(e.elementName == "bush") {
					elementsToDestroy.Add(e);
				} else if(e.elementName == "liana") {
					elementsToDestroy.Add(e);
				}
			}
		}

		if(elementsToDestroy.Count > 0) {
			foreach(DODO_BgElement e in elementsToDestroy) {
				elements.Remove(e);
				// The object is only deactivated, not destroyed, so the pool it came from still
				// holds it.
				e.gameObject.SetActive(false);
			}
			elementsToDestroy.Clear();
		}
	}

	/// <summary>
	/// Spawns a light from pool 0, 1 or 2; any other id falls back to the third pool. All lights
	/// get a fixed z rotation of 60 degrees, and their y is -170 when up and -200 otherwise.
	/// </summary>
	void SpawnLight(int id, bool start) 
    {
		GameObject l = null;

		switch(id) 
        {
			case 0: l = light1Pool.Spawn(); break;
			case 1: l = light2Pool.Spawn(); break;
			case 2: l = light3Pool.Spawn(); break;
			default: l = light3Pool.Spawn(); break;
		}
		l.transform.parent = transform;
		l.transform.localEulerAngles = new Vector3(0,0,60);
		l.GetComponent<DODO_BgElement>().elementName = "light";

		// A start element stands still at x=100 with zero speed; a non-start one begins off to the
		// side with moving set and keeps whatever speed it already had.
		if(start) 
        {
			l.GetComponent<DODO_BgElement>().moving = false;
			l.GetComponent<DODO_BgElement>().speed = 0;

			if(up) 
            {
				l.transform.localPosition = new Vector3(100, -170, 0);
				l.GetComponent<DODO_BgElement>().up = true;
				l.GetComponent<SpriteRenderer>().sortingOrder = 13;
				elements.Add(l.GetComponent<DODO_BgElement>());
			}
			else
            {
				l.transform.localPosition = new Vector3(100, -200, 0);
				l.GetComponent<DODO_BgElement>().up = false;
				l.GetComponent<SpriteRenderer>().sortingOrder = 4;
				elements.Add(l.GetComponent<DODO_BgElement>());
			}
		} 
		else 
        {
			l.GetComponent<DODO_BgElement>().moving = true;
			if(up)
            {
				l.transform.localPosition = new Vector3(1500, -170, 0);
				l.GetComponent<DODO_BgElement>().up = true;
				l.GetComponent<SpriteRenderer>().sortingOrder = 13;
				elements.Add(l.GetComponent<DODO_BgElement>());
			}
			else
            {
				l.transform.localPosition = new Vector3(-1500, -200, 0);
				l.GetComponent<DODO_BgElement>().up = false;
				l.GetComponent<SpriteRenderer>().sortingOrder = 4;
				elements.Add(l.GetComponent<DODO_BgElement>());
			}
		}

		// Next light in 2 to 3 seconds, the longest interval of the four kinds.
		spawnNextLightTimer = UnityEngine.Random.Range(2.0f, 3.0f);
	}

	/// <summary>
	/// Spawns a palm; each of the five pools has its own ground y (for example, id 1 sits at -377).
	/// A start palm sits at x=-200, and a moving one starts at x=±1500 depending on up.
	/// </summary>
	void SpawnPalm(int id, bool start) 
    {
		GameObject l = null;
		int pos = 0;

		if(start) 
        {
			pos = -200;
		}
		else 
        {
			if(up) {
				pos = 1500;
			} 
            else
            {
				pos = -1500;
			}
		}

		switch(id) 
        {
			case 0: 
                l = palm1Pool.Spawn(); 
                l.transform.parent = transform;
                l.transform.localPosition = new Vector3(pos, -281, 0);
                break;
			case 1: 
                l = palm2Pool.Spawn(); 
                l.transform.parent = transform;
                l.transform.localPosition = new Vector3(pos, -377, 0);
                break;
			case 2: 
                l = palm3Pool.Spawn(); 
                l.transform.parent = transform;
                l.transform.localPosition = new Vector3(pos, -298, 0);
                break;
			case 3: 
                l = palm4Pool.Spawn(); 
                l.transform.parent = transform;
                l.transform.localPosition = new Vector3(pos, -328, 0);
                break;
			case 4: 
                l = palm5Pool.Spawn(); 
                l.transform.parent = transform;
                l.transform.localPosition = new Vector3(pos, -388, 0);
                break;
			default: 
                l = palm5Pool.Spawn(); 
                l.transform.parent = transform;
                l.transform.localPosition = new Vector3(pos, -388, 0);
                break;
		}

		if(start) 
        {
			l.GetComponent<DODO_BgElement>().moving = false;
			l.GetComponent<DODO_BgElement>().speed = 0;
		} 
        else 
        {
			l.GetComponent<DODO_BgElement>().moving = true;
		}
		l.GetComponent<DODO_BgElement>().elementName = "palm";
		
		// Up palms draw at order 6 on Default; others at order 1 on Background, below bushes and
		// lianas at 3 and lights at 4.
		if(up) 
        {
			l.GetComponent<DODO_BgElement>().up = true;
			l.GetComponent<SpriteRenderer>().sortingLayerName = "Default";
			l.GetComponent<SpriteRenderer>().sortingOrder = 6;
			elements.Add(l.GetComponent<DODO_BgElement>());
		}
		else 
        {
			l.GetComponent<DODO_BgElement>().up = false;
			l.GetComponent<SpriteRenderer>().sortingLayerName = "Background";
			l.GetComponent<SpriteRenderer>().sortingOrder = 1;
			elements.Add(l.GetComponent<DODO_BgElement>());
		}

		// Next palm in 1 to 2 seconds.
		spawnNextPalmTimer = UnityEngine.Random.Range(1.0f, 2.0f);
	}

	/// <summary>
	/// Same pattern as SpawnPalm with four bush pools, a start x of -500 and y values between -527
	/// and -509.
	/// </summary>
	void SpawnBush(int id, bool start) 
    {
		GameObject l = null;
		int pos = 0;

		if(start) 
        {
			pos = -500;
		} 
        else 
        {
			if(up)
            {
				pos = 1500;
			}
			else
            {
				pos = -1500;
			}
		}

		switch(id) 
        {
			case 0: 
                l = bush1Pool.Spawn(); 
                l.transform.parent = transform;
                l.transform.localPosition = new Vector3(pos, -527, 0);
                break;
			case 1: 
                l = bush2Pool.Spawn(); 
                l.transform.parent = transform;
                l.transform.localPosition = new Vector3(pos, -511, 0);
                break;
			case 2: 
                l = bush3Pool.Spawn(); 
                l.transform.parent = transform;
                l.transform.localPosition = new Vector3(pos, -509, 0);
                break;
			case 3: 
                l = bush4Pool.Spawn(); 
                l.transform.parent = transform;
                l.transform.localPosition = new Vector3(pos, -520, 0);
                break;
			default: 
                l = bush4Pool.Spawn(); 
                l.transform.parent = transform;
                l.transform.localPosition = new Vector3(pos, -520, 0);
                break;
		}
		l.GetComponent<DODO_BgElement>().elementName = "bush";

		if(start) 
        {
			l.GetComponent<DODO_BgElement>().moving = false;
			l.GetComponent<DODO_BgElement>().speed = 0;
		} 
        else 
        {
			l.GetComponent<DODO_BgElement>().moving = true;
		}
		
		if(up) 
        {
			l.GetComponent<DODO_BgElement>().up = true;
			l.GetComponent<SpriteRenderer>().sortingLayerName = "Default";
			l.GetComponent<SpriteRenderer>().sortingOrder = 8;
			elements.Add(l.GetComponent<DODO_BgElement>());
		}
		else 
        {
			l.GetComponent<DODO_BgElement>().up = false;
			l.GetComponent<SpriteRenderer>().sortingLayerName = "Background";
			l.GetComponent<SpriteRenderer>().sortingOrder = 3;
			elements.Add(l.GetComponent<DODO_BgElement>());
		}

		// Next bush in 1 to 2.5 seconds.
		spawnNextBushTimer = UnityEngine.Random.Range(1.0f, 2.5f);
	}

	/// <summary>
	/// Lianas start at x=500 and are the only kind whose y depends on both the pool and up, hanging
	/// lower when not up (for example, id 0 is at -19 up and -67 otherwise).
	/// </summary>
	void SpawnLiana(int id, bool start) 
    {
		GameObject l = null;
		int pos = 0;

		if(start) 
        {
			pos = 500;
		} 
        else 
        {
			if(up) 
            {
				pos = 1500;
			} 
            else 
            {
				pos = -1500;
			}
		}

		switch(id) 
        {
			case 0:
                l = liana1Pool.Spawn();
                l.transform.parent = transform;
                if(up) {
                    l.transform.localPosition = new Vector3(pos, -19, 0);
                } 
                else {
                    l.transform.localPosition = new Vector3(pos, -67, 0);
                }
                break;
			case 1:
                l = liana2Pool.Spawn();
                l.transform.parent = transform;
                if(up) {
                    l.transform.localPosition = new Vector3(pos, -45, 0);
                } 
                else {
                    l.transform.localPosition = new Vector3(pos, -95, 0);
                }
                break;
			case 2: 
                l = liana3Pool.Spawn();
                l.transform.parent = transform;
                if(up) {
                    l.transform.localPosition = new Vector3(pos, -40, 0);
                } 
                else {
                    l.transform.localPosition = new Vector3(pos, -86, 0);
                }
                break;
			default: 
                l = liana3Pool.Spawn();
                l.transform.parent = transform;
                if(up) {
                    l.transform.localPosition = new Vector3(pos, -40, 0);
                } else {
                    l.transform.localPosition = new Vector3(pos, -86, 0);
                }
                break;
		}
		l.GetComponent<DODO_BgElement>().elementName = "liana";

		if(start) 
        {
			l.GetComponent<DODO_BgElement>().moving = false;
			l.GetComponent<DODO_BgElement>().speed = 0;
		} 
        else 
        {
			l.GetComponent<DODO_BgElement>().moving = true;
		}
		
		if(up) 
        {
			l.GetComponent<DODO_BgElement>().up = true;
			l.GetComponent<SpriteRenderer>().sortingLayerName = "Default";
			// Lianas share the bush sorting: order 8 on Default when up, order 3 on Background
			// otherwise.
			l.GetComponent<SpriteRenderer>().sortingOrder = 8;
			elements.Add(l.GetComponent<DODO_BgElement>());
		}
		else 
        {
			l.GetComponent<DODO_BgElement>().up = false;
			l.GetComponent<SpriteRenderer>().sortingLayerName = "Background";
			l.GetComponent<SpriteRenderer>().sortingOrder = 3;
			elements.Add(l.GetComponent<DODO_BgElement>());
		}

		// Next liana in 1 to 2.5 seconds.
		spawnNextLianaTimer = UnityEngine.Random.Range(1.0f, 2.5f);
	}

	/// <summary>
	/// Each timer counts down only while positive, and the spawn fires on the first frame it is
	/// found at or below zero. For example, 0.02 minus 0.016 leaves 0.004, the next frame leaves
	/// -0.012, and the frame after that spawns and re-arms the timer. As a result, the spawn lands
	/// one frame after the timer crosses zero, and at most one element of each kind appears per
	/// frame.
	/// </summary>
	void HandleSpawning() {
		if(spawnNextPalmTimer > 0) 
        {
			spawnNextPalmTimer -= Time.deltaTime;
		} 
        else 
        {
			SpawnPalm(UnityEngine.Random.Range(0, 5), false);
		}

		if(spawnNextLightTimer > 0) 
        {
			spawnNextLightTimer -= Time.deltaTime;
		} else 
        {
			SpawnLight(UnityEngine.Random.Range(0, 3), false);
		}

		if(spawnNextBushTimer > 0) 
        {
			spawnNextBushTimer -= Time.deltaTime;
		} 
        else 
        {
			SpawnBush(UnityEngine.Random.Range(0, 4), false);
		}

		if(spawnNextLianaTimer > 0) 
        {
			spawnNextLianaTimer -= Time.deltaTime;
		} 
        else 
        {
			SpawnLiana(UnityEngine.Random.Range(0, 3), false);
		}
	}

	/// <summary>
	/// Kills every object in all fifteen pools, empties both lists and then reseeds through Init.
	/// Init's Spawn calls also re-randomize all four timers, so no countdown carries over from
	/// before the reset.
	/// </summary>
	public void Reset() {
		bush1Pool.KillAll(null);
		bush2Pool.KillAll(null);
		bush3Pool.KillAll(null);
		bush4Pool.KillAll(null);

		liana1Pool.KillAll(null);
		liana2Pool.KillAll(null);
		liana3Pool.KillAll(null);

		light1Pool.KillAll(null);
		light2Pool.KillAll(null);
		light3Pool.KillAll(null);

		palm1Pool.KillAll(null);
		palm2Pool.KillAll(null);
		palm3Pool.KillAll(null);
		palm4Pool.KillAll(null);
		palm5Pool.KillAll(null);

		// Clearing after the KillAll calls drops references to the objects those calls just
		// handled, so HandleElements does not deactivate them a second time.
		elements.Clear();
		elementsToDestroy.Clear();

		Init();
	}
}
