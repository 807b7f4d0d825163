/*
 * Scrolls pooled scenery objects and clouds to the left while the minigame runs, recycling them in
 * list order. Each frame moves every piece, spawns a new one when the newest piece passes a
 * local-x threshold, and deactivates the oldest once it passes a threshold further left. The start
 * flag only chooses where new pieces appear: x 500 when seeding at Start or Reset, off to the
 * right otherwise. Reset kills every pool and seeds one object and one cloud again.
 */
using UnityEngine;
using System.Collections.Generic;

public class SRU_Background : MonoBehaviour {

    public ObjectsPool object1Pool;
    public ObjectsPool object2Pool;
    public ObjectsPool object3Pool;
    public ObjectsPool object4Pool;

    public ObjectsPool clouds1Pool;
    public ObjectsPool clouds2Pool;
    
    /// <summary>
    /// Both lists run oldest to newest. Index 0 is the next to despawn and the last entry decides
    /// when to spawn. This order holds because all entries in a list move at the same rate.
    /// </summary>
    public List<GameObject> currentObjects;
    public List<GameObject> currentClouds;

    public float speed;
    /// <summary>
    /// For example, with speed 15 and a frame of 1/60 s, objects move 15/3 × 1/60 × 60 = 5 units
    /// and clouds move 1.5 units.
    /// </summary>
    float speedFactor = 60;
    bool start = true;

	// Use this for initialization
	void Start () {
        SpawnObject();
        SpawnCloud();

        start = false;
    }
	
	// Update is called once per frame
	void Update () {
	    if(IslandsManager.Instance.currentGameObject.isRunning)
        {
            Move();
            HandleObjects();
        }
    }

    void Move()
    {
        foreach (GameObject gObject in currentObjects)
        {
            gObject.transform.position = new Vector3(gObject.transform.position.x - ((speed / 3) * Time.deltaTime * speedFactor), gObject.transform.position.y, gObject.transform.position.z);
        }
        foreach (GameObject gObject in currentClouds)
        {
            gObject.transform.position = new Vector3(gObject.transform.position.x - ((speed / 10) * Time.deltaTime * speedFactor), gObject.transform.position.y, gObject.transform.position.z);
        }
    }

    void SpawnObject()
    {
        // The int overload excludes its upper bound, so this returns 0 to 3 and picks each of the
        // four pools with equal chance.
        int random = UnityEngine.Random.Range(0, 4);
        
        GameObject newGObject;
        if (random == 0)
        {
            newGObject = object1Pool.Spawn();
        }else if(random == 1)
        {
            newGObject = object2Pool.Spawn();
        }else if(random == 2)
        {
            newGObject = object3Pool.Spawn();
        }else
        {
            newGObject = object4Pool.Spawn();
        }

        // Parenting makes localPosition relative to the background, which is the frame that
        // HandleObjects checks.
        newGObject.transform.parent = transform;
        
        if(!start)
        {
            newGObject.transform.localPosition = new Vector3(1500, -540, 0);
        }
        else
        {
            newGObject.transform.localPosition = new Vector3(500, -540, 0);
        }
       
        currentObjects.Add(newGObject);
    }

    void SpawnCloud()
    {
        // Returns 0 or 1. Clouds from the first pool sit at a fixed height, and clouds from the
        // second get a random integer y from 200 to 499.
        int random = UnityEngine.Random.Range(0, 2);

        GameObject newGObject;
        if (random == 0)
        {
            newGObject = clouds1Pool.Spawn();
            newGObject.transform.parent = transform;
            if(!start)
            {
                newGObject.transform.localPosition = new Vector3(2000, 491, 0);
            }
            else
            {
                newGObject.transform.localPosition = new Vector3(500, 491, 0);
            }
        }
        else
        {
            newGObject = clouds2Pool.Spawn();
            newGObject.transform.parent = transform;
            if (!start)
            {
                newGObject.transform.localPosition = new Vector3(2000, UnityEngine.Random.Range(200, 500), 0);
            }
            else
            {
                newGObject.transform.localPosition = new Vector3(500, UnityEngine.Random.Range(200, 500), 0);
            }
        }

        currentClouds.Add(newGObject);
    }

    void HandleObjects()
    {
        if (currentObjects.Count > 0)
        {
            // A new object appears once the newest one moves past local x 0, so at most one spawn
            // and one removal happen per list per frame.
            if (currentObjects[currentObjects.Count - 1].transform.localPosition.x < 0)
                SpawnObject();
            if (currentObjects[0].transform.localPosition.x < -1500)
            {
                currentObjects[0].SetActive(false);
                currentObjects.RemoveAt(0);
            }
        }

        if (currentClouds.Count > 0)
        {
            // Clouds use wider thresholds: a new cloud appears when the newest is below -1000, and
            // the oldest is dropped below -2000.
            if (currentClouds[currentClouds.Count - 1].transform.localPosition.x < -1000)
            {
                SpawnCloud();
            }

            if (currentClouds[0].transform.localPosition.x < -2000)
            {
                currentClouds[0].SetActive(false);
                currentClouds.RemoveAt(0);
            }
        }
    }

    public void Reset()
    {
        // Returns every pooled piece before the lists are emptied, so nothing keeps scrolling
        // untracked.
        object1Pool.KillAll();
        object2Pool.KillAll();
        object3Pool.KillAll();
        object4Pool.KillAll();
        clouds1Pool.KillAll();
        clouds2Pool.KillAll();

        currentObjects.Clear();
        currentClouds.Clear();

        // Seeds the new pieces at x 500 instead of off-screen, then restores normal spawning.
        start = true;

        SpawnObject();
        SpawnCloud();

        start = false;
    }
}
