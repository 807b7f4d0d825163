/*
 * Builds the jump course ahead of the bunny from pooled pieces and culls it behind.
 * SpawnPlatformLevel lays one long platform, then a run of short ones, then a short platform
 * carrying a mushroom. Each is placed relative to lastPlatformPos, the end cap of the previous
 * platform. SpawnPlatform assembles a platform from a start cap, center pieces and an end cap
 * under a new parent, and scatters eggs above it. The right flag picks whether platforms grow
 * toward +x or −x, while stars, refreshed each running frame, sets egg counts and heights.
 * HandlePlatforms trims the oldest objects, and Reset clears everything and rebuilds level 0.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Spawn platform (static) and mushroom objects in game
/// </summary>
public class EAS_PlatformSpawner : MonoBehaviour
{

    public ObjectsPool leftPool;
    public ObjectsPool rightPool;
    public ObjectsPool centerPool;
    public ObjectsPool mushroomsPool;
    public ObjectsPool eggsPool;

    public Vector2 firstPlatformPos;
    /// <summary>
    /// Platforms in spawn order; index 0 is the oldest, which HandlePlatforms checks for culling.
    /// </summary>
    public List<GameObject> currentPlatforms;
    public List<GameObject> currentEggs;
    public List<GameObject> currentMushrooms;

    public EAS_Bunny bunny;

    public Transform eggsParent;
    public Transform mushroomsParent;

    /// <summary>
    /// The lowest y among current platforms, recomputed after each level is spawned.
    /// </summary>
    public float minY;
    public int currentLevel;
    /// <summary>
    /// Build direction: true lays platforms toward +x from the left cap, false toward −x from the
    /// right cap.
    /// </summary>
    public bool right = true;
    /// <summary>
    /// Position of the end cap of the most recently built platform; every new platform is offset
    /// from it.
    /// </summary>
    private Vector3 lastPlatformPos = Vector3.zero;

    /// <summary>
    /// Cached from GetStars in Update and read while spawning, so a level uses the value from the
    /// last running frame.
    /// </summary>
    private float stars;

    // Use this for initialization
    void Start()
    {
        // Builds the first level; with currentLevel 0, the first platform sits at
        // firstPlatformPos.
        SpawnPlatformLevel(currentLevel);
    }

    // Update is called once per frame
    void Update()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {

            // Culling runs before stars is refreshed; stars only matters at the next spawn.
            HandlePlatforms();
            stars = IslandsManager.Instance.currentGameObject.GetStars();
        }
    }

    /// <summary>
    /// Spawn platform object
    /// </summary>
    /// <param name="isLong">Long platform</param>
    /// <param name="startPos">Start position</param>
    /// <param name="spawnMushroom">Spawn Mushrooms</param>
    /// <param name="firstPlatform">Spawn first platform</param>
    /// <param name="eggCounter">How many eggs to spawn</param>
    private void SpawnPlatform(bool isLong, Vector3 startPos, bool spawnMushroom, bool firstPlatform, int eggCounter)
    {
        // A fresh parent groups the pieces, so the whole platform is tracked and deactivated as
        // one entry of currentPlatforms.
        GameObject platformParent = new GameObject();
        platformParent.transform.parent = transform;
        platformParent.transform.position = startPos;
        platformParent.name = "platform";

        if (right)
        {
            GameObject leftObj = leftPool.Spawn();
            leftObj.transform.position = startPos;
            leftObj.transform.parent = platformParent.transform;

            // Integer Random.Range excludes its maximum. Short platforms get 6 or 7 as
            // lengthCenter, long ones 8 to 10, and a mushroom platform 0.
            int lengthCenter = Random.Range(6, 8);
            if (isLong)
                lengthCenter = Random.Range(8, 11);

            if (spawnMushroom)
                lengthCenter = 0;

            // The loop is inclusive, so lengthCenter + 1 center pieces are placed 180 apart,
            // starting 135 past the start cap. Example: lengthCenter 6 gives seven pieces at +135
            // through +1215, and the end cap at +270 + 1080 − 1 = +1349.
            for (int i = 0; i <= lengthCenter; i++)
            {
                GameObject centerObj = centerPool.Spawn();
                int rand = Random.Range(0, 3);
                // Starting each piece at 0, 1/3 or 2/3 of its clip puts neighboring pieces out of
                // step.
                centerObj.GetComponent<Animator>().Play("center", 0, (rand / 3.0f));
                centerObj.transform.parent = platformParent.transform;
                centerObj.transform.position = new Vector3(leftObj.transform.position.x + 135 + 180 * i, leftObj.transform.position.y, 0);
            }

            GameObject rightObj = rightPool.Spawn();
            rightObj.transform.parent = platformParent.transform;
            rightObj.transform.position = new Vector3(leftObj.transform.position.x + 270 + 180 * lengthCenter - 1, leftObj.transform.position.y, 0);
            // Remembers the end cap so the next platform is offset from it.
            lastPlatformPos = rightObj.transform.position;

            currentPlatforms.Add(platformParent);

            for (int i = 0; i < eggCounter; i++)
            {
                GameObject eggObj = eggsPool.Spawn();
                int rand = Random.Range(0, 3);

                int finalRand = 0;

                // Egg height above the platform rises with stars. The upper bound is exclusive,
                // e.g. stars 1.2 gives 450 to 699.
                if (stars < 0.5f)
                    finalRand = Random.Range(350, 650);
                else if (stars < 1.0f)
                    finalRand = Random.Range(400, 650);
                else if (stars < 1.5f)
                    finalRand = Random.Range(450, 700);
                else if (stars < 2.0f)
                    finalRand = Random.Range(500, 700);
                else if (stars < 2.5f)
                    finalRand = Random.Range(550, 750);
                else if (stars < 3.0f)
                    finalRand = Random.Range(600, 750);
                else
                    finalRand = Random.Range(650, 800);

                eggObj.GetComponent<Animator>().Play("egg", 0, (rand / 3.0f));
                eggObj.transform.parent = eggsParent;
                // The first egg lands within 300 past the start cap, or 400 to 600 along on the
                // very first platform. Each later egg goes 200 to 500 beyond the previous egg in
                // currentEggs, so eggs spread along the platform in order.
                if (i == 0)
                {
                    if (!firstPlatform)
                        eggObj.transform.position = new Vector3(Random.Range(leftObj.transform.position.x, leftObj.transform.position.x + 300), leftObj.transform.position.y + finalRand, 0);
                    else
                        eggObj.transform.position = new Vector3(Random.Range(leftObj.transform.position.x + 400, leftObj.transform.position.x + 600), leftObj.transform.position.y + finalRand, 0);
                }
                else
                    eggObj.transform.position = new Vector3(Random.Range(currentEggs[currentEggs.Count - 1].transform.position.x + 200, currentEggs[currentEggs.Count - 1].transform.position.x + 500), leftObj.transform.position.y + finalRand, 0);

                currentEggs.Add(eggObj);
            }

            // The mushroom sits 35 inside the end cap and 95 above it.
            if (spawnMushroom)
            {
                GameObject mushroomObj = mushroomsPool.Spawn();
                mushroomObj.transform.parent = mushroomsParent;
                mushroomObj.transform.localScale = Vector3.one;
                mushroomObj.transform.position = new Vector3(rightObj.transform.position.x - 35, rightObj.transform.position.y + 95, 0);
                // The named child's scale is set back to one each time the mushroom is taken from
                // the pool.
                mushroomObj.transform.FindChild("kapelusz").localScale = Vector3.one;
                currentMushrooms.Add(mushroomObj);
            }
        }
        else
        {
            // Mirror of the rightward branch: the given position is the right cap, and pieces are
            // laid toward −x.
            GameObject rightObj = rightPool.Spawn();
            rightObj.transform.position = startPos;
            rightObj.transform.parent = platformParent.transform;

            int lengthCenter = Random.Range(6, 8);
            if (isLong)
                lengthCenter = Random.Range(8, 11);

            if (spawnMushroom)
                lengthCenter = 0;

            for (int i = 0; i <= lengthCenter; i++)
            {
                GameObject centerObj = centerPool.Spawn();
                int rand = Random.Range(0, 3);
                centerObj.GetComponent<Animator>().Play("center", 0, (rand / 3.0f));
                centerObj.transform.parent = platformParent.transform;
                centerObj.transform.position = new Vector3(rightObj.transform.position.x - 135 - 180 * i, rightObj.transform.position.y, 0);
            }

            GameObject leftObj = leftPool.Spawn();
            leftObj.transform.parent = platformParent.transform;
            // The left cap lands 270 + 180 × lengthCenter before the right cap, e.g. −1530 for
            // lengthCenter 7.
            leftObj.transform.position = new Vector3(rightObj.transform.position.x - 269 - 180 * lengthCenter - 1, rightObj.transform.position.y, 0);
            lastPlatformPos = leftObj.transform.position;
            currentPlatforms.Add(platformParent);

            for (int i = 0; i < eggCounter; i++)
            {
                GameObject eggObj = eggsPool.Spawn();
                int rand = Random.Range(0, 3);

                int finalRand = 0;
                // Same banding by stars, but with a lower height table than the rightward branch.
                if (stars < 0.5f)
                    finalRand = Random.Range(350, 600);
                else if (stars < 1f)
                    finalRand = Random.Range(400, 600);
                else if (stars < 1.5f)
                    finalRand = Random.Range(450, 650);
                else if (stars < 2f)
                    finalRand = Random.Range(450, 650);
                else if (stars < 2.5f)
                    finalRand = Random.Range(500, 700);
                else if (stars < 3f)
                    finalRand = Random.Range(550, 700);
                else
                    finalRand = Random.Range(600, 750);

                eggObj.GetComponent<Animator>().Play("egg", 0, (rand / 3.0f));
                eggObj.transform.parent = eggsParent;
                // Eggs march toward −x: the first within 300 before the right cap, later ones 200
                // to 500 before the previous egg.
                if (i == 0)
                    eggObj.transform.position = new Vector3(Random.Range(rightObj.transform.position.x, rightObj.transform.position.x - 300), leftObj.transform.position.y + finalRand, 0);
                else
                    eggObj.transform.position = new Vector3(Random.Range(currentEggs[currentEggs.Count - 1].transform.position.x - 200, currentEggs[currentEggs.Count - 1].transform.position.x - 500), leftObj.transform.position.y + finalRand, 0);

                currentEggs.Add(eggObj);
            }

            if (spawnMushroom)
            {
                GameObject mushroomObj = mushroomsPool.Spawn();
                mushroomObj.transform.parent = mushroomsParent;
                // A negative x scale mirrors the mushroom for leftward travel.
                mushroomObj.transform.localScale = new Vector3(-1, 1, 1);
                mushroomObj.transform.position = new Vector3(leftObj.transform.position.x + 35, leftObj.transform.position.y + 95, 0);
                mushroomObj.transform.FindChild("kapelusz").localScale = Vector3.one;
                currentMushrooms.Add(mushroomObj);
            }
        }
    }

    /// <summary>
    /// Spawn platforms for each level
    /// Each level => 1x Long platform, several short platforms and a short platform with a mushroom
    /// </summary>
    /// <param name="level">Spawn current level</param>
    public void SpawnPlatformLevel(int level)
    {
        // Integer range 4 to 6; the inclusive loop below then makes 5 to 7 short platforms.
        int distanceCounter = Random.Range(4, 7);

        int eggCounter = 0;

        if (right)
        {
            // Level 0 starts with a long platform at firstPlatformPos holding one egg. Later
            // levels put the long platform 1200 above the previous end cap and |bunny.speed| × 100
            // further along.
            if (level == 0)
                SpawnPlatform(true, firstPlatformPos, false, true, 1);
            else
            {
                // Eggs per platform: 2 or 3 below 2 stars, exactly 2 below 3 stars, and 1 or 2
                // from 3 stars on.
                if (stars < 2.0f)
                    eggCounter = Random.Range(2, 4);
                else if (stars < 3.0f)
                    eggCounter = 2;
                else
                    eggCounter = Random.Range(1, 3);

                SpawnPlatform(true, new Vector3(lastPlatformPos.x + Mathf.Abs(bunny.speed) * 100, lastPlatformPos.y + 1200, 0), false, false, eggCounter);
            }

            for (int i = 0; i <= distanceCounter; i++)
            {
                if (stars < 2.0f)
                    eggCounter = Random.Range(2, 4);
                else if (stars < 3.0f)
                    eggCounter = 2;
                else
                    eggCounter = Random.Range(1, 3);

                // Short platforms go speed × 55 to speed × 85 along x, and −100 to 299 in y, from
                // the last end cap. With speed 10, the gap is 550 to 850.
                SpawnPlatform(false, new Vector3(lastPlatformPos.x + Random.Range(bunny.speed * 55, bunny.speed * 85), lastPlatformPos.y + Random.Range(-100, 300), 0), false, false, eggCounter);
            }
            // Last platform of the level: the mushroom flag gives it one center piece and no eggs.
            SpawnPlatform(false, new Vector3(lastPlatformPos.x + Random.Range(bunny.speed * 55, bunny.speed * 85), lastPlatformPos.y + Random.Range(-100, 300), 0), true, false, 0);
        }
        else
        {
            if (level == 0)
                SpawnPlatform(true, firstPlatformPos, false, true, 1);
            else
            {
                if (stars < 2.0f)
                    eggCounter = Random.Range(2, 4);
                else if (stars < 3.0f)
                    eggCounter = 2;
                else
                    eggCounter = Random.Range(1, 3);

                SpawnPlatform(true, new Vector3(lastPlatformPos.x - Mathf.Abs(bunny.speed) * 100, lastPlatformPos.y + 1200, 0), false, false, eggCounter);
            }

            for (int i = 0; i <= distanceCounter; i++)
            {
                if (stars < 2.0f)
                    eggCounter = Random.Range(2, 4);
                else if (stars < 3.0f)
                    eggCounter = 2;
                else
                    eggCounter = Random.Range(1, 3);

                // Subtracting a range of negated offsets equals adding bunny.speed × 55 to × 85,
                // so the direction here follows the sign of bunny.speed.
                SpawnPlatform(false, new Vector3(lastPlatformPos.x - Random.Range(-bunny.speed * 55, -bunny.speed * 85), lastPlatformPos.y + Random.Range(-100, 300), 0), false, false, eggCounter);
            }
            SpawnPlatform(false, new Vector3(lastPlatformPos.x - Random.Range(-bunny.speed * 55, -bunny.speed * 85), lastPlatformPos.y + Random.Range(-100, 300), 0), true, false, 0);
        }

        currentLevel++;

        // minY starts at the newest platform and is lowered to the smallest y in the list.
        minY = currentPlatforms[currentPlatforms.Count - 1].transform.position.y;

        foreach (var platform in currentPlatforms)
        {
            if (platform.transform.position.y < minY)
                minY = platform.transform.position.y;
        }
    }

    /// <summary>
    /// Check list of current platform objects and delete if out of players sight
    /// </summary>
    private void HandlePlatforms()
    {
        // Only index 0 of each list is checked, so the lists shrink gradually from the oldest end,
        // a few objects per frame at most.
        if (currentPlatforms.Count > 0)
        {
            if (right)
            {
                // A platform is culled once it is 3500 behind the bunny in the direction of
                // travel.
                if (currentPlatforms[0].transform.position.x < bunny.transform.position.x - 3500)
                {
                    currentPlatforms[0].SetActive(false);
                    currentPlatforms.RemoveAt(0);
                }
            }
            else if (!right)
            {
                if (currentPlatforms[0].transform.position.x > bunny.transform.position.x + 3500)
                {
                    currentPlatforms[0].SetActive(false);
                    currentPlatforms.RemoveAt(0);
                }
            }
            // Anything more than 1000 below the bunny is culled regardless of direction.
            if (currentPlatforms[0].transform.position.y < bunny.transform.position.y - 1000)
            {
                currentPlatforms[0].SetActive(false);
                currentPlatforms.RemoveAt(0);
            }
        }

        if (currentMushrooms.Count > 0)
        {
            // Mushrooms and eggs are culled only by height.
            if (currentMushrooms[0].transform.position.y < bunny.transform.position.y - 1000)
            {
                currentMushrooms[0].SetActive(false);
                currentMushrooms.RemoveAt(0);
            }
        }

        if (currentEggs.Count > 0)
        {
            if (currentEggs[0].transform.position.y < bunny.transform.position.y - 1000)
            {
                currentEggs[0].SetActive(false);
                currentEggs.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// Destroy all platform objects in game and spawn the first level again
    /// </summary>
    public void Reset()
    {
        // Pools are emptied and lists cleared before the level, stars, direction and position are
        // reset. The fresh level 0 therefore starts at firstPlatformPos with the lowest egg height
        // band.
        centerPool.KillAll();
        leftPool.KillAll();
        rightPool.KillAll();
        mushroomsPool.KillAll();
        eggsPool.KillAll();
        currentPlatforms.Clear();
        currentMushrooms.Clear();
        currentEggs.Clear();

        currentLevel = 0;

        stars = 0;

        right = true;
        lastPlatformPos = Vector3.zero;
        SpawnPlatformLevel(currentLevel);
    }
}
