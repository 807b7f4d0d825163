/*
 * Scrolls a layered parallax background built from pooled tiles. Each of six tiled layers keeps a
 * left-to-right list of tiles. Every MoveBackground call shifts a layer's tiles left by speed
 * divided by that layer's divisor, so a smaller divisor gives a faster layer. When a layer's
 * rightmost tile reaches x 1920 or less, a new tile is added 1920 to its right. When the leftmost
 * tile passes -1920, it is deactivated and dropped. Trees and elements are spawned alongside new
 * tiles of the two swamp layers and scroll at those layers' rates. A distance sign jumps ahead in
 * steps of 10000 as the disk passes it. Start must create the lists before ResetBackground or
 * MoveBackground can use them.
 */
using UnityEngine;
using System.Collections.Generic;

public class SS_BackgroundLoop : MonoBehaviour
{

    /// <summary>
    /// Scrolls at the second swamp layer's rate and is relocated ahead by MoveDistanceSign.
    /// </summary>
    public GameObject distanceSign;
    public SS_DiskController disk;

    /// <summary>
    /// Each list holds one layer's active tiles in spawn order, so index 0 is the leftmost and the
    /// last entry the rightmost; MoveBackground's spawn and removal checks rely on this order.
    /// </summary>
    private List<GameObject> currentSkies;
    private List<GameObject> currentClouds;
    private List<GameObject> currentHills;
    private List<GameObject> currentCities;
    private List<GameObject> currentSwamps1;
    public List<GameObject> currentSwamps2;
    private List<GameObject> currentElements;
    private List<GameObject> currentTrees;

    public ObjectsPool skiesPool;
    public ObjectsPool cloudsPool;
    public ObjectsPool hillsPool;
    public ObjectsPool cityPool;
    public ObjectsPool swamp1Pool;
    public ObjectsPool swamp2Pool;
    public ObjectsPool elementsPool;
    public ObjectsPool treesPool;

    /// <summary>
    /// Number of times the sign has been moved ahead since the last reset; zero makes the next move
    /// measure from disk.startDiskX.
    /// </summary>
    public int distanceCounter;

    /// <summary>
    /// World position of the sign's last placement; later moves step 10000 from here rather than
    /// from the sign's current, scrolled position.
    /// </summary>
    Vector2 previousSignPosition;

    void Start()
    {
        currentSkies = new List<GameObject>();
        currentClouds = new List<GameObject>();
        currentHills = new List<GameObject>();
        currentCities = new List<GameObject>();
        currentSwamps1 = new List<GameObject>();
        currentSwamps2 = new List<GameObject>();
        currentElements = new List<GameObject>();
        currentTrees = new List<GameObject>();

        // Runs after the lists exist, since ResetBackground clears and iterates them.
        ResetBackground();
        previousSignPosition = distanceSign.transform.position;
    }

	void Update ()
    {
    }

    /// <summary>
    /// Indexes [0] and [Count - 1] of each tiled list, so each must be non-empty, which
    /// ResetBackground ensures with two tiles per layer. Trees and elements get Count guards
    /// instead. Example: speed 400 moves sky tiles by 1, hills by 4 and the second swamp layer by
    /// 10 per call.
    /// </summary>
    public void MoveBackground(float speed)
    {

        //niebo
        if (currentSkies[currentSkies.Count - 1].transform.localPosition.x <= 1920f)
        {
            // The check runs before moving, so a tile sitting exactly at 1920, as the second tile
            // does right after a reset, triggers a spawn on the very first call.
            SpawnSky();
        }

        foreach (GameObject g in currentSkies)
        {
            g.transform.localPosition = new Vector3(g.transform.localPosition.x - (speed / 400f), g.transform.localPosition.y);

        }
        // At most one tile is dropped per call, even if several have passed -1920.
        if (currentSkies[0].transform.localPosition.x < -1920f)
        {
            currentSkies[0].SetActive(false);
            currentSkies.RemoveAt(0);
        }

        if (currentClouds[currentClouds.Count - 1].transform.localPosition.x <= 1920f)
        {
            SpawnClouds();
        }

        foreach (GameObject g in currentClouds)
        {
            g.transform.localPosition = new Vector3(g.transform.localPosition.x - (speed / 350f), g.transform.localPosition.y);
        }

        if (currentClouds[0].transform.localPosition.x < -1920f)
        {
            currentClouds[0].SetActive(false);
            currentClouds.RemoveAt(0);
        }

        //wzgorza
        if (currentHills[currentHills.Count - 1].transform.localPosition.x <= 1920f)
        {
            SpawnHills();
        }

        foreach (GameObject g in currentHills)
        {
            g.transform.localPosition = new Vector3(g.transform.localPosition.x - (speed / 100f), g.transform.localPosition.y);
        }

        if (currentHills[0].transform.localPosition.x < -1920f)
        {
            currentHills[0].SetActive(false);
            currentHills.RemoveAt(0);
        }

        //miasto
        if (currentCities[currentCities.Count - 1].transform.localPosition.x <= 1920f)
        {
            SpawnCity();
        }

        foreach (GameObject g in currentCities)
        {
            g.transform.localPosition = new Vector3(g.transform.localPosition.x - (speed / 80f), g.transform.localPosition.y);
        }

        if (currentCities[0].transform.localPosition.x < -1920f)
        {
            currentCities[0].SetActive(false);
            currentCities.RemoveAt(0);
        }

        // bagno_podloze1
        if (currentSwamps1[currentSwamps1.Count - 1].transform.localPosition.x <= 1920f)
        {
            SpawnSwamp1();
        }

        foreach (GameObject g in currentSwamps1)
        {
            g.transform.localPosition = new Vector3(g.transform.localPosition.x - (speed / 60f), g.transform.localPosition.y);

        }

        if (currentSwamps1[0].transform.localPosition.x < -1920f)
        {
            currentSwamps1[0].SetActive(false);
            currentSwamps1.RemoveAt(0);
        }

        //drzewa
        foreach (GameObject g in currentTrees)
        {
            g.transform.localPosition = new Vector3(g.transform.localPosition.x - (speed / 60f), g.transform.localPosition.y);

        }
        if (currentTrees.Count > 0)
        {
            if (currentTrees[0].transform.localPosition.x < -1920f)
            {
                currentTrees[0].SetActive(false);
                currentTrees.RemoveAt(0);
            }
        }

        //bagno_podloze2
        if (currentSwamps2[currentSwamps2.Count - 1].transform.localPosition.x <= 1920f)
        {
            SpawnSwamp2();
        }

        foreach (GameObject g in currentSwamps2)
        {
            g.transform.localPosition = new Vector3(g.transform.localPosition.x - (speed / 40f), g.transform.localPosition.y);
        }

        if (currentSwamps2[0].transform.localPosition.x < -1920f)
        {
            currentSwamps2[0].SetActive(false);
            currentSwamps2.RemoveAt(0);
        }

        // Moves at the same divisor of 40 as the second swamp layer and the elements.
        distanceSign.transform.localPosition = new Vector3(distanceSign.transform.localPosition.x - (speed / 40f), distanceSign.transform.position.y);

        // Compares world x values: once the disk is more than 1500 to the right of the sign, the
        // sign is relocated ahead.
        if (disk.transform.position.x > distanceSign.transform.position.x + 1500f)
        {
            MoveDistanceSign();
        }
        //elements
        foreach (GameObject g in currentElements)
        {
            g.transform.localPosition = new Vector3(g.transform.localPosition.x - (speed / 40f), g.transform.localPosition.y);
        }
        if (currentElements.Count > 0)
        {
            if (currentElements[0].transform.localPosition.x < -1920f)
            {
                currentElements[0].SetActive(false);
                currentElements.RemoveAt(0);
            }
        }
    }

    void SpawnSky()
    {
        // The world position is set before parenting. The first tile goes at x 0, and each later
        // one 1920 right of the current rightmost tile, keeping neighbours 1920 apart.
        GameObject clone = skiesPool.Spawn();
        if (currentSkies.Count == 0)
        {
            clone.transform.position = new Vector3(0, 0, 0);
        }
        else
        {
            clone.transform.position = new Vector3(currentSkies[currentSkies.Count - 1].transform.position.x + (1920f), 0, 0);
        }
        clone.transform.SetParent(transform);
        currentSkies.Add(clone);
    }

    void SpawnClouds()
    {
        GameObject clone = cloudsPool.Spawn();
        if (currentClouds.Count == 0)
        {
            clone.transform.position = new Vector3(0, (212f), 0);
        }
        else
        {
            clone.transform.position = new Vector3(currentClouds[currentClouds.Count - 1].transform.position.x + (1920f), 212f, 0);
        }
        clone.transform.SetParent(transform);
        currentClouds.Add(clone);
    }

    void SpawnHills()
    {
        GameObject clone = hillsPool.Spawn();
        if (currentHills.Count == 0)
        {
            clone.transform.position = new Vector3(0, -86f, 0);
        }
        else
        {
            clone.transform.position = new Vector3(currentHills[currentHills.Count - 1].transform.position.x + (1920f), -86f, 0);
        }
        clone.transform.SetParent(transform);
        currentHills.Add(clone);
    }

    void SpawnCity()
    {
        GameObject clone = cityPool.Spawn();
        if (currentCities.Count == 0)
        {
            clone.transform.position = new Vector3(0, -98f, 0);
        }
        else
        {
            clone.transform.position = new Vector3(currentCities[currentCities.Count - 1].transform.position.x + (1920f), -98f, 0);
        }
        clone.transform.SetParent(transform);
        currentCities.Add(clone);
    }

    void SpawnSwamp1()
    {
        GameObject clone = swamp1Pool.Spawn();
        if (currentSwamps1.Count == 0)
        {
            clone.transform.position = new Vector3(0, -303f, 0);
        }
        else
        {
            clone.transform.position = new Vector3(currentSwamps1[currentSwamps1.Count - 1].transform.position.x + (1920f), -303f, 0);
        }
        clone.transform.SetParent(transform);
        currentSwamps1.Add(clone);
        // Every new first-layer swamp tile brings exactly one tree.
        SpawnTrees();
    }

    void SpawnSwamp2()
    {
        GameObject clone = swamp2Pool.Spawn();
        if (currentSwamps2.Count == 0)
        {
            clone.transform.position = new Vector3(0, -386f, 0);
        }
        else
        {
            clone.transform.position = new Vector3(currentSwamps2[currentSwamps2.Count - 1].transform.position.x + (1920f), -386f, 0);
        }
        clone.transform.SetParent(transform);
        currentSwamps2.Add(clone);
        // Every new second-layer swamp tile brings exactly one element.
        SpawnElement();
    }

    void SpawnElement()
    {
        // The int overload excludes the upper bound, so randomSkin is 0 to 4. Passed as normalized
        // time 0, 0.2, 0.4, 0.6 or 0.8, it starts the "bgElement" clip at one of five points.
        var randomSkin = Random.Range(0, 5);
        int x = Random.Range(-785, 790);
        int y = Random.Range(-460, -360);
        GameObject clone = elementsPool.Spawn();
        clone.GetComponent<Animator>().Play("bgElement", 0, (randomSkin * 0.2f));
        clone.transform.SetParent(transform);
        if (currentElements.Count == 0)
        {
            clone.transform.localPosition = new Vector3(x, y);
        }
        else
        {
            // Called after the new swamp tile was added, so the last entry is that tile. Example:
            // tile at world x 1920 and a roll of 100 gives local x 100 + 1920 + 1920 = 3940.
            clone.transform.localPosition = new Vector3(x + currentSwamps2[currentSwamps2.Count - 1].transform.position.x + 1920f, y, 0f);
        }
        currentElements.Add(clone);
    }

    void SpawnTrees()
    {
        // Yields -370 to 369, the random horizontal offset applied to the tree below.
        int x = Random.Range(-370, 370);
        GameObject clone = treesPool.Spawn();
        clone.transform.SetParent(transform);
        if (currentTrees.Count == 0)
        {
            clone.transform.localPosition = new Vector3(x, -260f);
        }
        else
        {
            // Same placement rule as elements, but using the newest first-layer swamp tile, which
            // SpawnSwamp1 has just added.
            clone.transform.localPosition = new Vector3(x + currentSwamps1[currentSwamps1.Count - 1].transform.position.x + 1920f, -260f);
        }

        currentTrees.Add(clone);
    }

    void MoveDistanceSign()
    {
        // Signs land at startDiskX + 10000, then + 20000, and so on, independent of how far the
        // sign has scrolled.
        if (distanceCounter == 0)
        {
            distanceSign.transform.position = new Vector3(10000f + disk.startDiskX, -276f);
        }
        else
        {
            distanceSign.transform.position = new Vector3(previousSignPosition.x + 10000f, -276f);
        }
        distanceCounter++;
        previousSignPosition = distanceSign.transform.position;

        // Displays the sign's distance from the disk's start divided by 50 and rounded. Example:
        // 10000 / 50 shows 200, and the next sign shows 400.
        disk.distanceText.text = Mathf.Round((distanceSign.transform.position.x - disk.startDiskX) / 50).ToString();
    }

    public void ResetBackground()
    {
        // Re-enables colliders on second-layer swamp tiles still listed. This must come before the
        // list is cleared below, or those tiles would be missed.
        foreach (GameObject g in currentSwamps2)
        {
            g.GetComponent<BoxCollider2D>().enabled = true;
        }

        distanceCounter = 0;
        // Parks the sign at -1300 and, with the counter at zero, makes the next move measure from
        // startDiskX again.
        distanceSign.transform.position = new Vector3(-1300f, -276f);

        skiesPool.KillAll();
        cloudsPool.KillAll();
        hillsPool.KillAll();
        cityPool.KillAll();
        swamp1Pool.KillAll();
        swamp2Pool.KillAll();
        elementsPool.KillAll();
        treesPool.KillAll();

        currentSkies.Clear();
        currentClouds.Clear();
        currentHills.Clear();
        currentCities.Clear();
        currentSwamps1.Clear();
        currentSwamps2.Clear();
        currentElements.Clear();
        currentTrees.Clear();

        // Two tiles per layer: the first at x 0 (empty list) and the second at 1920. This
        // satisfies MoveBackground's non-empty requirement.
        SpawnSky();
        SpawnSky();
        SpawnClouds();
        SpawnClouds();
        SpawnHills();
        SpawnHills();
        SpawnCity();
        SpawnCity();
        // Each swamp spawn also adds a tree or an element, so a reset leaves two of each.
        SpawnSwamp1();
        SpawnSwamp1();
        SpawnSwamp2();
        SpawnSwamp2(); 
    }
}
