/*
 * Scrolls three parallax cloud layers, each a pooled list kept in x order because every new cloud
 * is placed 1920 units right of the last. While the game runs, each layer drifts left at its own
 * per-frame speed, gains a cloud when its rightmost one has come within x 1920, and drops its
 * leftmost one past x -1400. Start and ResetClouds seed each layer with two clouds.
 */
using System.Collections.Generic;
using UnityEngine;

public class INV_BackgroundClouds : MonoBehaviour 
{
    public ObjectsPool clouds1;
    public ObjectsPool clouds2;
    public ObjectsPool clouds3;

    /// <summary>
    /// Oldest, leftmost cloud first; MoveClouds reads index 0 for removal and the last index for
    /// spawning.
    /// </summary>
    private List<GameObject> currentClouds1;
    private List<GameObject> currentClouds2;
    private List<GameObject> currentClouds3;

    private void Start()
    {
        currentClouds1 = new List<GameObject>();
        currentClouds2 = new List<GameObject>();
        currentClouds3 = new List<GameObject>();

        SpawnCloud1();
        SpawnCloud1();
        SpawnCloud2();
        SpawnCloud2();
        SpawnCloud3();
        SpawnCloud3();
    }

    private void Update()
    {
        if(IslandsManager.Instance.currentGame.isRunning)
        {
            MoveClouds();
        }
    }

    private void MoveClouds()
    {
        if(currentClouds1.Count > 0)
        {
            // Layer 1 starts with clouds at 309 and 2229, so the next spawn waits until the second
            // has moved 309 units, 412 frames at 0.75 per frame.
            if(currentClouds1[currentClouds1.Count-1].transform.position.x <= 1920)
            {
                SpawnCloud1();
            }

            foreach(GameObject cloud in currentClouds1)
            {
                // Speeds are per frame, not scaled by deltaTime: 0.75 here, 0.5 for layer 2 and 1
                // for layer 3.
                cloud.transform.position = new Vector3(cloud.transform.position.x - 0.75f,cloud.transform.position.y);
            }

            // Only the front cloud is checked, so at most one cloud per layer is deactivated and
            // dropped from the list each frame.
            if(currentClouds1[0].transform.position.x < -1400)
            {
                currentClouds1[0].SetActive(false);
                currentClouds1.RemoveAt(0);
            }
        }

        if(currentClouds2.Count > 0)
        {
            if(currentClouds2[currentClouds2.Count-1].transform.position.x <= 1920)
            {
                SpawnCloud2();
            }

            foreach(GameObject cloud in currentClouds2)
            {
                cloud.transform.position = new Vector3(cloud.transform.position.x - 0.5f,cloud.transform.position.y);
            }
            
            if(currentClouds2[0].transform.position.x < -1400)
            {
                currentClouds2[0].SetActive(false);
                currentClouds2.RemoveAt(0);
            }
        }

        if(currentClouds3.Count > 0)
        {
            if(currentClouds3[currentClouds3.Count-1].transform.position.x <= 1920)
            {
                SpawnCloud3();
            }

            foreach(GameObject cloud in currentClouds3)
            {
                cloud.transform.position = new Vector3(cloud.transform.position.x - 1f,cloud.transform.position.y);
            }

            if(currentClouds3[0].transform.position.x < -1400)
            {
                currentClouds3[0].SetActive(false);
                currentClouds3.RemoveAt(0);
            }
        }
    }

    private void SpawnCloud1()
    {
        GameObject cloud = clouds1.Spawn();
        // Random.Range with ints excludes the upper bound, so y is 387 to 471.
        int random = Random.Range(387,472);

        // An empty list means a fresh layer, which starts at a fixed x; otherwise the cloud goes
        // one 1920-unit spacing past the last.
        if(currentClouds1.Count == 0)
            cloud.transform.position = new Vector3(309,random);
        else
            cloud.transform.position = new Vector3(currentClouds1[currentClouds1.Count-1].transform.position.x+1920,random);
        
        cloud.transform.SetParent(transform);
        currentClouds1.Add(cloud);
    }

    private void SpawnCloud2()
    {
        GameObject cloud = clouds2.Spawn();
        int random = Random.Range(358,500);

        if(currentClouds2.Count == 0)
            cloud.transform.position = new Vector3(50,random);
        else
            cloud.transform.position = new Vector3(currentClouds2[currentClouds2.Count-1].transform.position.x+1920,random);
        
        cloud.transform.SetParent(transform);
        currentClouds2.Add(cloud);
    }

    private void SpawnCloud3()
    {
        GameObject cloud = clouds3.Spawn();
        int random = Random.Range(390,426);

        if(currentClouds3.Count == 0)
            cloud.transform.position = new Vector3(-568,random);
        else
            cloud.transform.position = new Vector3(currentClouds3[currentClouds3.Count-1].transform.position.x+1920,random);
        
        cloud.transform.SetParent(transform);
        currentClouds3.Add(cloud);
    }

    public void ResetClouds()
    {
        clouds1.KillAll();
        clouds2.KillAll();
        clouds3.KillAll();

        // The lists must be emptied before respawning, since the spawn methods use an empty list
        // to choose the fixed starting x.
        currentClouds1.Clear();
        currentClouds2.Clear();
        currentClouds3.Clear();

        SpawnCloud1();
        SpawnCloud1();
        SpawnCloud2();
        SpawnCloud2();
        SpawnCloud3();
        SpawnCloud3();
    }
}
