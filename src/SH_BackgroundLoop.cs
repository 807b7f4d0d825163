/*
 * Scrolls a side-view scene made of seven layers of pooled sprites, each kept in its own list with
 * the oldest element at index 0 and the newest at the end. Start and ResetBackground each seed two
 * elements per layer. An outside caller drives MoveBackground, which tweens every layer left at
 * layer-specific fractions of the distance for a parallax effect. While no such move is in
 * progress, Update has MoveLava drift the lava and glow layers on their own. Each layer is
 * extended on the right when its newest element reaches x 615, and its oldest element is
 * deactivated once it passes x -700.
 */
using UnityEngine;
using System.Collections.Generic;
using Satsuma;
using DG.Tweening;

public class SH_BackgroundLoop : MonoBehaviour {

    public List<GameObject> currentBackTiles;
    public List<GameObject> currentFrontTiles;
    public List<GameObject> currentChains, currentRocks, currentRocks2;
    public List<GameObject> currentLava;
    public List<GameObject> currentLavaGlow;

    public ObjectsPool bgBackTiles;
    public ObjectsPool bgFrontTiles;
    public ObjectsPool chains, rocks, rocks2, lavaPool, lavaGlowPool;

    /// <summary>
    /// Counts front tiles spawned since the last reset; a chain is added only when the count is
    /// even, so on every other front tile.
    /// </summary>
    private int chainCounter;

    /// <summary>
    /// Set by MoveBackground and cleared by Update after moveTimer counts down; while set,
    /// MoveLava's per-frame drift is paused so it does not fight the tweens.
    /// </summary>
    private bool moving;
    /// <summary>
    /// Matches the 0.5 second duration of the DOMoveX tweens in MoveBackground.
    /// </summary>
    private float moveTimer = 0.5f;

	/// <summary>
	/// Two calls per layer place elements at x -150 and x 465, which is 615 apart. SpawnLavaGlow
	/// spawns two glows per call, so four glows exist afterwards.
	/// </summary>
	void Start () {

        SpawnBackBackground();
        SpawnBackBackground();
        SpawnFrontBackground();
        SpawnFrontBackground();

        SpawnRocks();
        SpawnRocks();
        SpawnRocks2();
        SpawnRocks2();

        SpawnLava();
        SpawnLava();
        SpawnLavaGlow();
        SpawnLavaGlow();

    }

    void Update ()
    {
        
        MoveLava();

        if (moving)
        {
            if (moveTimer > 0)
                moveTimer -= Time.deltaTime;
            else
            {
                moving = false;
                moveTimer = 0.5f;
            }
        }

    }

    /// <summary>
    /// Lava moves 0.3 units per frame and glow 0.5, so the speed depends on frame rate.
    /// </summary>
    void MoveLava()
    {
        if (!moving)
        {

            foreach (GameObject obj in currentLava)
                obj.transform.position = new Vector3(obj.transform.position.x - 0.3f, obj.transform.position.y);

            // Both extending and trimming index into the list, so they are skipped unless more
            // than one element exists.
            if (currentLava.Count > 1)
            {
                if (currentLava[currentLava.Count - 1].transform.position.x <= 615)
                    SpawnLava();

                if (currentLava[0].transform.position.x < -700)
                {
                    currentLava[0].SetActive(false);
                    currentLava.RemoveAt(0);
                }
            }

            foreach (GameObject obj in currentLavaGlow)
                obj.transform.position = new Vector3(obj.transform.position.x - 0.5f, obj.transform.position.y);

            // Glows are appended in pairs, so Count - 2 is the first glow of the newest pair;
            // spawn and position decisions are keyed to that glow.
            if (currentLavaGlow.Count > 2)
            {
                if (currentLavaGlow[currentLavaGlow.Count - 2].transform.position.x <= 615)
                    SpawnLavaGlow();

                if (currentLavaGlow[0].transform.position.x < -700)
                {
                    currentLavaGlow[0].SetActive(false);
                    currentLavaGlow.RemoveAt(0);
                }
            }

        }
    }

    /// <summary>
    /// Each layer is checked for spawning before its tween starts and for removal afterwards, using
    /// positions read in this same frame, since DOMoveX only changes them over the next 0.5
    /// seconds. Front tiles, lava, glow and chains move the full distance, rocks2 half, rocks a
    /// third and back tiles a quarter. For example, a distance of 120 moves them 120, 60, 40 and 30
    /// units.
    /// </summary>
    public void MoveBackground(float distance)
    {
        moving = true;

        if (currentFrontTiles[currentFrontTiles.Count - 1].transform.position.x <= 615)
            SpawnFrontBackground();

        // Each tween targets the current x minus the distance, so a call made while an earlier
        // tween is still running aims from a partly moved position.
        foreach (GameObject obj in currentFrontTiles)
            obj.transform.DOMoveX(obj.transform.position.x - distance, 0.5f);

        if (currentFrontTiles[0].transform.position.x < -700)
        {
            currentFrontTiles[0].SetActive(false);
            currentFrontTiles.RemoveAt(0);
        }

        if (currentLava[currentLava.Count - 1].transform.position.x <= 615)
            SpawnLava();

        foreach (GameObject obj in currentLava)
            obj.transform.DOMoveX(obj.transform.position.x - distance, 0.5f);

        if (currentLava[0].transform.position.x < -700)
        {
            currentLava[0].SetActive(false);
            currentLava.RemoveAt(0);
        }

        if (currentLavaGlow[currentLavaGlow.Count - 1].transform.position.x <= 615)
            SpawnLavaGlow();

        foreach (GameObject obj in currentLavaGlow)
            obj.transform.DOMoveX(obj.transform.position.x - distance, 0.5f);

        if (currentLavaGlow[0].transform.position.x < -700)
        {
            currentLavaGlow[0].SetActive(false);
            currentLavaGlow.RemoveAt(0);
        }

        if (currentBackTiles[currentBackTiles.Count - 1].transform.position.x <= 615)
            SpawnBackBackground();

        foreach (GameObject obj in currentBackTiles)
            obj.transform.DOMoveX(obj.transform.position.x - distance/4, 0.5f);

        if (currentBackTiles[0].transform.position.x < -700)
        {
            currentBackTiles[0].SetActive(false);
            currentBackTiles.RemoveAt(0);
        }

        if (currentRocks[currentRocks.Count - 1].transform.position.x <= 615)
            SpawnRocks();

        foreach (GameObject obj in currentRocks)
            obj.transform.DOMoveX(obj.transform.position.x - distance/3, 0.5f);

        if (currentRocks[0].transform.position.x < -700)
        {
            currentRocks[0].SetActive(false);
            currentRocks.RemoveAt(0);
        }

        if (currentRocks2[currentRocks2.Count - 1].transform.position.x <= 615)
            SpawnRocks2();

        foreach (GameObject obj in currentRocks2)
            obj.transform.DOMoveX(obj.transform.position.x - distance/2, 0.5f);

        if (currentRocks2[0].transform.position.x < -700)
        {
            currentRocks2[0].SetActive(false);
            currentRocks2.RemoveAt(0);
        }

        // Chains are never spawned here; they only come from SpawnFrontBackground, so this layer
        // only moves and trims.
        foreach (GameObject obj in currentChains)
            obj.transform.DOMoveX(obj.transform.position.x - distance, 0.5f);

        if (currentChains.Count > 0)
        {
            if (currentChains[0].transform.position.x < -700)
            {
                currentChains[0].SetActive(false);
                currentChains.RemoveAt(0);
            }
        }

    }

    /// <summary>
    /// A new lava piece sits 615 to the right of the newest one, or at x -150 when the list is
    /// empty, always at y -474.
    /// </summary>
    void SpawnLava()
    {
        var position = new Vector3();
        GameObject temp = lavaPool.Spawn();

        if (currentLava.Count == 0)
            position = new Vector3(-150, -474, 0);
        else
            position = new Vector3(currentLava[currentLava.Count - 1].transform.position.x + 615, -474, 0);

        temp.transform.position = position;
        temp.transform.SetParent(this.transform);
        currentLava.Add(temp);
    }

    /// <summary>
    /// Spawns a pair of glows that share an x but sit on opposite sides of y -475. The two glows
    /// start their lavaGlow animation at different normalized times: a random multiple of 0.2,
    /// chosen from 0 to 0.8.
    /// </summary>
    void SpawnLavaGlow()
    {

        var position = new Vector3();
        GameObject temp = lavaGlowPool.Spawn();
        // Random.Range with ints excludes the upper bound, so startPoint is 0 to 4 and yPos is
        // -500 to -456.
        int startPoint = Random.Range(0, 5);
        int yPos = Random.Range(-500, -455);

        temp.GetComponent<Animator>().Play("lavaGlow", 0, startPoint * 0.2f);

        if (currentLavaGlow.Count == 0)
            position = new Vector3(-150, yPos, 0);
        else
            position = new Vector3(currentLavaGlow[currentLavaGlow.Count - 2].transform.position.x + 615, yPos, 0);

        temp.transform.localPosition = position;
        temp.transform.SetParent(this.transform);
        // The first glow of each pair gets fadeGlowTimer 2 with lavaGlowFade on, and the second
        // gets 0.5 with it off.
        temp.GetComponent<SH_LavaGlow>().fadeGlowTimer = 2;
        temp.GetComponent<SH_LavaGlow>().lavaGlowFade = true;

        GameObject temp2 = lavaGlowPool.Spawn();
        int startPoint2 = Random.Range(0, 5);

        // Moves the second glow to the other band. For example, if the first glow has yPos -490,
        // the second gets a value from -475 to -456.
        if (yPos < -475)
            yPos = Random.Range(-475, -455);
        else
            yPos = Random.Range(-500, -475);

        // Rerolls until the two start points differ, so the pair never animates in step.
        while (startPoint2 == startPoint)
            startPoint2 = Random.Range(0, 5);

        temp2.GetComponent<Animator>().Play("lavaGlow", 0, startPoint2 * 0.2f);

        if (currentLavaGlow.Count == 0)
            position = new Vector3(-50, yPos, 0);
        else
            position = new Vector3(currentLavaGlow[currentLavaGlow.Count - 2].transform.position.x + 615, yPos, 0);

        temp2.transform.localPosition = position;
        temp2.transform.SetParent(this.transform);
        temp2.GetComponent<SH_LavaGlow>().fadeGlowTimer = 0.5f;
        temp2.GetComponent<SH_LavaGlow>().lavaGlowFade = false;

        currentLavaGlow.Add(temp);
        currentLavaGlow.Add(temp2);

    }

    /// <summary>
    /// Public, so front tiles can also be added from outside this class. The child named sparks is
    /// put on the Background sorting layer at order 7 each time a tile spawns.
    /// </summary>
    public void SpawnFrontBackground()
    {

        var position = new Vector3();

        GameObject temp = bgFrontTiles.Spawn();

        if (currentFrontTiles.Count == 0)
            position = new Vector3(-150, 0, 0);
        else
            position = new Vector3(currentFrontTiles[currentFrontTiles.Count - 1].transform.position.x + 615, 0, 0);

        temp.transform.position = position;

        temp.transform.FindChild("sparks").GetComponent<Renderer>().sortingLayerName = "Background";
        temp.transform.FindChild("sparks").GetComponent<Renderer>().sortingOrder = 7;

        if (chainCounter %2 == 0)
        {
            GameObject chainTemp = chains.Spawn();

            int xPos = Random.Range(-280, 280);
            int yPos = Random.Range(540, 830);
            int startPoint = Random.Range(0, 10);

            chainTemp.GetComponent<Animator>().Play("chain", -1, startPoint * 0.1f);

            // The tile has not been added to the list yet, so the newest entry plus 615 is the new
            // tile's x. The chain lands within -280 to 279 of that x. The first chain after a
            // reset is instead placed relative to x 0.
            if (currentChains.Count == 0)
                position = new Vector3(xPos, yPos, 0);
            else
                position = new Vector3(xPos + currentFrontTiles[currentFrontTiles.Count -1].transform.position.x + 615, yPos, 0);

            chainTemp.transform.position = position;
            chainTemp.transform.SetParent(this.transform);
            currentChains.Add(chainTemp);
        }

        // Parenting and adding to the list come after the chain step, which relies on the list not
        // yet holding this tile.
        temp.transform.SetParent(this.transform);

        currentFrontTiles.Add(temp);

        // Incremented after the parity check, so the first tile after a reset (counter 0) gets a
        // chain.
        chainCounter++;

    }

    void SpawnBackBackground()
    {

        var position = new Vector3();

        GameObject temp = bgBackTiles.Spawn();

        if (currentBackTiles.Count == 0)
            position = new Vector3(-150, 0, 0);
        else
            position = new Vector3(currentBackTiles[currentBackTiles.Count - 1].transform.position.x + 615, 0, 0);

        temp.transform.position = position;

        temp.transform.SetParent(this.transform);

        currentBackTiles.Add(temp);

    }

    /// <summary>
    /// Rocks are laid at y 53 and rocks2 at y -271, both with the same 615 spacing as the other
    /// layers.
    /// </summary>
    void SpawnRocks()
    {

        var position = new Vector3();

        GameObject temp = rocks.Spawn();

        if (currentRocks.Count == 0)
            position = new Vector3(-150, 53, 0);
        else
            position = new Vector3(currentRocks[currentRocks.Count - 1].transform.position.x + 615, 53, 0);

        temp.transform.position = position;

        temp.transform.SetParent(this.transform);

        currentRocks.Add(temp);

    }

    void SpawnRocks2()
    {

        var position = new Vector3();

        GameObject temp = rocks2.Spawn();

        if (currentRocks2.Count == 0)
            position = new Vector3(-150, -271, 0);
        else
            position = new Vector3(currentRocks2[currentRocks2.Count - 1].transform.position.x + 615, -271, 0);

        temp.transform.position = position;

        temp.transform.SetParent(this.transform);

        currentRocks2.Add(temp);

    }

    /// <summary>
    /// KillAll is called on each pool and all seven lists are cleared before reseeding. The spawn
    /// methods treat an empty list as the start position, so the layers begin again from x -150,
    /// the same as in Start.
    /// </summary>
    public void ResetBackground()
    {

        bgFrontTiles.KillAll();
        bgBackTiles.KillAll();
        chains.KillAll();
        rocks.KillAll();
        rocks2.KillAll();
        lavaPool.KillAll();
        lavaGlowPool.KillAll();

        chainCounter = 0;

        currentBackTiles.Clear();
        currentFrontTiles.Clear();
        currentChains.Clear();
        currentRocks.Clear();
        currentRocks2.Clear();
        currentLava.Clear();
        currentLavaGlow.Clear();

        SpawnBackBackground();
        SpawnBackBackground();
        SpawnFrontBackground();
        SpawnFrontBackground();

        SpawnRocks();
        SpawnRocks();
        SpawnRocks2();
        SpawnRocks2();

        SpawnLava();
        SpawnLava();
        SpawnLavaGlow();
        SpawnLavaGlow();

    }

}
