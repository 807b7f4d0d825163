/*
 * Builds an endless course of upper and lower platforms ahead of the spider from pooled pieces,
 * puts obstacles and flies on them, and retires what falls far behind. Start and Reset both lay a
 * lower platform at a fixed spot and then three more, each one starting near the right end of the
 * one before. While the game runs, Update copies the star score and calls HandlePlatforms and
 * HandleFlies. SpawnPlatform carries lastPlatformPos and lastObstacleX from call to call, so each
 * platform and obstacle is placed relative to the previous ones, and a higher star score makes
 * obstacles more likely. SpawnFly drops any fly that lands on one of the two newest obstacles.
 */
using System.Collections.Generic;
using UnityEngine;

public class SRU_PlatformSpawner : MonoBehaviour {

    /// <summary>
    /// The spider's x decides when a platform is added (the newest one starts less than 2000 ahead
    /// of it) and when platforms or flies are retired (4500 or 5000 behind it).
    /// </summary>
    public SRU_Spider spider = null;
    public LayerMask layer;
    public LayerMask obstacleLayer;

    /// <summary>
    /// Flies are parented here rather than to a platform container, so hiding a platform does not
    /// hide its flies; HandleFlies retires them on its own.
    /// </summary>
    public Transform fliesParent;

    //PLATFORMS POOL
    public ObjectsPool leftUpPool;
    public ObjectsPool middleUpPool;
    public ObjectsPool rightUpPool;
    public ObjectsPool leftDownPool;
    public ObjectsPool middleDownPool;
    public ObjectsPool rightDownPool;

    //OBSTACLES POOL
    public ObjectsPool columnUpPool;
    public ObjectsPool columnUpUpPool;
    public ObjectsPool columnDownPool;

    public ObjectsPool obstacleUpPool;
    public ObjectsPool obstacleUpUpPool;
    public ObjectsPool obstacleDownPool;

    //Flies
    public ObjectsPool fliesPool;

    //System
    public List<GameObject> currentPlatforms;
    public List<GameObject> currentFlies;
    public List<GameObject> currentObstacles;

    /// <summary>
    /// Position of the right end piece of the newest platform; the next start position and the
    /// obstacle and fly x ranges are taken from it.
    /// </summary>
    private Vector3 lastPlatformPos = Vector3.zero;
    /// <summary>
    /// X of the newest placed obstacle, used to keep obstacles apart. At -1000 the spacing test
    /// lastObstacleX + 1000 &lt; startPos.x + 400 becomes 0 &lt; startPos.x + 400, which holds for
    /// any start right of -400.
    /// </summary>
    private float lastObstacleX = -1000;
    /// <summary>
    /// False only during the first SpawnPlatform of Start or Reset, so the opening lower platform
    /// gets no flies.
    /// </summary>
    private bool started = false;

    /// <summary>
    /// Horizontal step between pieces: with the left piece at x, middle piece i sits at x + 105(i +
    /// 1) and the right piece at x + 105(maxLevel + 2).
    /// </summary>
    private float offset = 105;

    /// <summary>
    /// Star score copied each running frame; SpawnPlatform uses it to pick the obstacle odds.
    /// </summary>
    private float stars = 0;

    // Use this for initialization
    void Start () {
        // currentPlatforms is still empty here, so this platform also gets no obstacles.
        SpawnPlatform(false, new Vector3(-600, -400, 0));

        started = true;

        // Each start is 0 to 250 left of the previous right end, so each pair of neighbouring
        // upper (y 50) and lower (y -400) platforms overlaps.
        SpawnPlatform(true, new Vector3(lastPlatformPos.x - Random.Range(0, 250), 50, 0));
        SpawnPlatform(false, new Vector3(lastPlatformPos.x - Random.Range(0, 250), -400, 0));
        SpawnPlatform(true, new Vector3(lastPlatformPos.x - Random.Range(0, 250), 50, 0));
    }

    // Update is called once per frame
    void Update () {
        // Before the game has started, every fly whose Animator speed is not 1 is set back to 1,
        // with a GetComponent call per fly each frame.
        if (!IslandsManager.Instance.currentGameObject.isGameStarted)
        {
            foreach (GameObject flySlimy in currentFlies)
            {
                if (flySlimy.GetComponent<Animator>().speed != 1)
                {
                    flySlimy.GetComponent<Animator>().speed = 1;
                }
            }
            
        }
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            // The score is refreshed before HandlePlatforms so that any platform built this frame
            // uses the current odds.
            stars = IslandsManager.Instance.currentGameObject.GetStars();
            HandlePlatforms();
            HandleFlies();
        }//ENDIF
    }

    /// <summary>
    /// Builds an empty container at startPos under the spawner, fills it with pooled pieces, adds
    /// obstacles only if some platform already exists and flies only once started is true, then
    /// appends the container to currentPlatforms. HandlePlatforms later hides the whole platform by
    /// deactivating this container.
    /// </summary>
    void SpawnPlatform(bool up, Vector3 startPos)
    {

        GameObject newPlatform = new GameObject();
        newPlatform.transform.parent = this.transform;
        newPlatform.transform.position = startPos;

        newPlatform.name = "platform";

        bool killObstacle = false;

        if (up)
        {
            //create start of platform
            GameObject leftSide = leftUpPool.Spawn();
            leftSide.transform.position = startPos;
            leftSide.transform.parent = newPlatform.transform;

            // The integer Random.Range excludes its max, so maxLevel is 5 to 29. Example: maxLevel
            // 10 gives 11 middle pieces from x + 105 to x + 1155, with the right piece at x +
            // 1260.
            int maxLevel = Random.Range(5, 30);
            for (int i = 0; i <= maxLevel; i++)
            {
                GameObject middle = middleUpPool.Spawn();
                middle.transform.parent = newPlatform.transform;
                middle.transform.position = new Vector3(leftSide.transform.position.x + (offset * (i + 1)), leftSide.transform.position.y, 0);
            }

            GameObject rightSide = rightUpPool.Spawn();
            rightSide.transform.parent = newPlatform.transform;
            rightSide.transform.position = new Vector3(leftSide.transform.position.x + (offset * (maxLevel + 2)), leftSide.transform.position.y, 0);

            // Set before the obstacles so that their ranges end 300 before this platform's own
            // right end.
            lastPlatformPos = rightSide.transform.position;

            //SPAWN AN OBSTACLE
            if (currentPlatforms.Count > 0)
            {
                // Rolls the obstacle kind. Platforms with maxLevel of at least 20 use the first
                // table and those with at least 10 use the second; shorter ones get 100, which
                // means none. A roll of 0 gives an obstacle and a column, 1 to 3 one obstacle, 4
                // or 5 one column, and anything higher nothing. Example: stars 1.2 on a long
                // platform rolls 1 to 7, so 3 in 7 give an obstacle, 2 in 7 a column and 2 in 7
                // nothing.
                int rand = 0;

                if (maxLevel >= 20)
                {
                    if (stars < 0.5f)
                    {
                        rand = Random.Range(1, 15);
                    }
                    else if (stars < 1f)
                    {
                        rand = Random.Range(1, 10);
                    }
                    else if (stars < 1.5f)
                    {
                        rand = Random.Range(1, 8);
                    }
                    else if (stars < 2f)
                    {
                        // The pair roll 0 can come up only on long platforms once stars reach 1.5,
                        // and at 2.5 or more it is certain.
                        rand = Random.Range(0, 8);
                    }
                    else if (stars < 2.5f)
                    {
                        rand = Random.Range(0, 6);
                    }
                    else
                    {
                        rand = 0;
                    }
                }
                else if (maxLevel >= 10)
                {
                    if (stars < 0.5f)
                    {
                        rand = Random.Range(1, 50);
                    }
                    else if (stars < 1f)
                    {
                        rand = Random.Range(1, 25);
                    }
                    else if (stars < 1.5f)
                    {
                        rand = Random.Range(1, 15);
                    }
                    else if (stars < 2f)
                    {
                        rand = Random.Range(1, 10);
                    }
                    else if (stars < 2.5f)
                    {
                        rand = Random.Range(1, 7);
                    }
                    else
                    {
                        // Range(1, 6) yields 1 to 5, so at this score every medium platform gets a
                        // single obstacle or column.
                        rand = Random.Range(1, 6);
                    }
                }
                else
                {
                    rand = 100;
                }


                // Pair case: first an obstacle, then a column further right on the same platform,
                // each kind chosen with even odds.
                if (rand == 0)
                {
                    //SPAWN OBSTACLES
                    GameObject obstacleUpUpDown;
                    GameObject obstacleUpUpDown2;
                    int typeRand = Random.Range(0, 2);

                    if (typeRand == 0)
                    {

                        //obstacle up up
                        obstacleUpUpDown = obstacleUpUpPool.Spawn();
                        
                        // If the last obstacle lies more than 600 behind startPos.x, the obstacle
                        // goes 400 to 800 past the start. Otherwise it goes 1000 to 1600 past the
                        // last obstacle, provided that point falls inside this platform. Example:
                        // last obstacle 2000 and start 3000 gives 3000 < 3400, so x is 3400 to
                        // 3800.
                        if (lastObstacleX + 1000 < startPos.x + 400)
                        {
                            obstacleUpUpDown.transform.position = new Vector3(Random.Range(startPos.x + 400, startPos.x + 800), startPos.y + 80, 0);
                        }
                        else if (lastObstacleX + 1000 <= lastPlatformPos.x && lastObstacleX + 1000 > startPos.x)
                        {
                            obstacleUpUpDown.transform.position = new Vector3(Random.Range(lastObstacleX + 1000, lastObstacleX + 1600), startPos.y + 80, 0);
                        }
                        else
                        {
                            // With no room, the obstacle is deactivated and killObstacle is set,
                            // so lastObstacleX is not moved to it.
                            killObstacle = true;
                            obstacleUpUpDown.SetActive(false);
                        }
                    }
                    else
                    {
                        //obstacle up
                        obstacleUpUpDown = obstacleUpPool.Spawn();

                        if (lastObstacleX + 1000 < startPos.x + 400)
                        {
                            obstacleUpUpDown.transform.position = new Vector3(Random.Range(startPos.x + 400, startPos.x + 800), startPos.y - 80, 0);
                        }
                        else if (lastObstacleX + 1000 <= lastPlatformPos.x && lastObstacleX + 1000 > startPos.x)
                        {
                            obstacleUpUpDown.transform.position = new Vector3(Random.Range(lastObstacleX + 1000, lastObstacleX + 1600), startPos.y - 80, 0);
                        }
                        else
                        {
                            killObstacle = true;
                            obstacleUpUpDown.SetActive(false);
                        }
                    }//End if 

                    if (!killObstacle)
                    {
                        lastObstacleX = obstacleUpUpDown.transform.position.x;
                        obstacleUpUpDown.transform.parent = newPlatform.transform;
                    }


                    // The column goes from 600 past lastObstacleX to 300 before the right end, so
                    // it keeps clear of the obstacle just placed, or of the previous one if that
                    // was dropped.
                    typeRand = Random.Range(0, 2);
                    if (typeRand == 0)
                    {
                        //column up up
                        obstacleUpUpDown2 = columnUpUpPool.Spawn();
                        obstacleUpUpDown2.transform.position = new Vector3(Random.Range(lastObstacleX + 600, lastPlatformPos.x - 300), startPos.y + 90, 0);
                    }
                    else
                    {
                        //column up
                        obstacleUpUpDown2 = columnUpPool.Spawn();
                        obstacleUpUpDown2.transform.position = new Vector3(Random.Range(lastObstacleX + 600, lastPlatformPos.x - 300), startPos.y - 80, 0);
                    }//End if for
                    // The next platform's spacing test is measured from this column.
                    lastObstacleX = obstacleUpUpDown2.transform.position.x;
                    obstacleUpUpDown2.transform.parent = newPlatform.transform;

                    // Both pieces are appended, so SpawnFly's check of the last two entries covers
                    // the whole pair.
                    currentObstacles.Add(obstacleUpUpDown2);
                    currentObstacles.Add(obstacleUpUpDown);

                }
                else if (rand < 4 && rand > 0)
                {
                    GameObject obstacleUpUpDown;
                    int typeRand = Random.Range(0, 2);
                    if (typeRand == 0)
                    {
                        //obstacle up
                        obstacleUpUpDown = obstacleUpPool.Spawn();

                        if (lastObstacleX + 1000 < startPos.x + 400)
                        {
                            obstacleUpUpDown.transform.position = new Vector3(Random.Range(startPos.x + 400, lastPlatformPos.x - 300), startPos.y - 80, 0);
                        }
                        else if (lastObstacleX + 1000 <= lastPlatformPos.x && lastObstacleX + 1000 > startPos.x)
                        {
                            obstacleUpUpDown.transform.position = new Vector3(Random.Range(lastObstacleX + 1000, lastPlatformPos.x - 300), startPos.y - 80, 0);
                        }
                        else
                        {
                            killObstacle = true;
                            obstacleUpUpDown.SetActive(false);
                            Debug.Log("Przeszkoda wywalona!!! " + up);
                        }
                    }
                    else
                    {

                        //obstacle up up
                        obstacleUpUpDown = obstacleUpUpPool.Spawn();
                        if (lastObstacleX + 1000 < startPos.x + 400)
                        {
                            obstacleUpUpDown.transform.position = new Vector3(Random.Range(startPos.x + 400, lastPlatformPos.x - 300), startPos.y + 80, 0);
                        }
                        else if (lastObstacleX + 1000 <= lastPlatformPos.x && lastObstacleX + 1000 > startPos.x)
                        {
                            obstacleUpUpDown.transform.position = new Vector3(Random.Range(lastObstacleX + 1000, lastPlatformPos.x - 300), startPos.y + 80, 0);
                        }
                        else
                        {
                            killObstacle = true;
                            obstacleUpUpDown.SetActive(false);
                            Debug.Log("Przeszkoda wywalona!!! " + up);
                        }
                    }

                    if (!killObstacle)
                    {
                        lastObstacleX = obstacleUpUpDown.transform.position.x;
                        obstacleUpUpDown.transform.parent = newPlatform.transform;
                        currentObstacles.Add(obstacleUpUpDown);
                    }

                }
                else if (rand > 3 && rand < 6)
                {
                    GameObject obstacleUpUpDown;
                    int typeRand = Random.Range(0, 2);
                    if (typeRand == 0)
                    {
                        //column up
                        obstacleUpUpDown = columnUpPool.Spawn();
                        if (lastObstacleX + 1000 < startPos.x + 400)
                        {
                            obstacleUpUpDown.transform.position = new Vector3(Random.Range(startPos.x + 400, lastPlatformPos.x - 300), startPos.y - 80, 0);
                        }
                        else if (lastObstacleX + 1000 <= lastPlatformPos.x && lastObstacleX + 1000 > startPos.x)
                        {
                            obstacleUpUpDown.transform.position = new Vector3(Random.Range(lastObstacleX + 1000, lastPlatformPos.x - 300), startPos.y - 80, 0);
                        }
                        else
                        {
                            killObstacle = true;
                            obstacleUpUpDown.SetActive(false);
                        }
                    }
                    else
                    {
                        //column up up
                        obstacleUpUpDown = columnUpUpPool.Spawn();
                        if (lastObstacleX + 1000 < startPos.x + 400)
                        {
                            obstacleUpUpDown.transform.position = new Vector3(Random.Range(startPos.x + 400, lastPlatformPos.x - 300), startPos.y + 90, 0);
                        }
                        else if (lastObstacleX + 1000 <= lastPlatformPos.x && lastObstacleX + 1000 > startPos.x)
                        {
                            obstacleUpUpDown.transform.position = new Vector3(Random.Range(lastObstacleX + 1000, lastPlatformPos.x - 300), startPos.y + 80, 0);
                        }
                        else
                        {
                            killObstacle = true;
                            obstacleUpUpDown.SetActive(false);
                        }
                    }//End if for
                    if (!killObstacle)
                    {
                        lastObstacleX = obstacleUpUpDown.transform.position.x;
                        obstacleUpUpDown.transform.parent = newPlatform.transform;
                        currentObstacles.Add(obstacleUpUpDown);
                    }
                    
                }
                //END
            }
            //SPAWN FLY
            if (started)
            {
                int rand2 = Random.Range(0, 2);
                if (maxLevel > 20)
                {
                    if (rand2 == 0)
                    {
                        SpawnFly(Random.Range(startPos.x,  startPos.x + 800), true);  
                        SpawnFly(Random.Range(startPos.x + 1200, lastPlatformPos.x), true);
                    }
                    else
                    {
                        SpawnFly(Random.Range(startPos.x, lastPlatformPos.x), true);
                    }
                }
                else if (rand2 == 0)
                {
                     SpawnFly(Random.Range(startPos.x, lastPlatformPos.x), true);              
                }
            }
        }
        else//DOWN PLATFORM
        {
            //create start of platform
            GameObject leftSide = leftDownPool.Spawn();
            leftSide.transform.position = startPos;
            leftSide.transform.parent = newPlatform.transform;

            int maxLevel = Random.Range(5, 30);
            for (int i = 0; i <= maxLevel; i++)
            {
                GameObject middle = middleDownPool.Spawn();
                middle.transform.parent = newPlatform.transform;
                middle.transform.position = new Vector3(leftSide.transform.position.x + (offset * (i + 1)), leftSide.transform.position.y, 0);
            }

            GameObject rightSide = rightDownPool.Spawn();
            rightSide.transform.parent = newPlatform.transform;
            rightSide.transform.position = new Vector3(leftSide.transform.position.x + (offset * (maxLevel + 2)), leftSide.transform.position.y, 0);

            lastPlatformPos = rightSide.transform.position;

            if (currentPlatforms.Count > 0)
            {
                int rand = 0;
                if (maxLevel >= 20)
                {
                    if (stars < 0.5f)
                    {
                        rand = Random.Range(1, 15);
                    }
                    else if (stars < 1f)
                    {
                        rand = Random.Range(1, 10);
                    }
                    else if (stars < 1.5f)
                    {
                        rand = Random.Range(1, 8);
                    }
                    else if (stars < 2f)
                    {
                        rand = Random.Range(0, 8);
                    }
                    else if (stars < 2.5f)
                    {
                        rand = Random.Range(0, 6);
                    }
                    else
                    {
                        rand = 0;
                    }
                }
                else if (maxLevel >= 10)
                {
                    if (stars < 0.5f)
                    {
                        rand = Random.Range(1, 50);
                    }
                    else if (stars < 1f)
                    {
                        rand = Random.Range(1, 25);
                    }
                    else if (stars < 1.5f)
                    {
                        rand = Random.Range(1, 15);
                    }
                    else if (stars < 2f)
                    {
                        rand = Random.Range(1, 10);
                    }
                    else if (stars < 2.5f)
                    {
                        rand = Random.Range(1, 7);
                    }
                    else
                    {
                        rand = Random.Range(1, 6);
                    }
                }
                else
                {
                    rand = 100;
                }


                // This pair case has only two placement branches: when the 600-gap test fails, the
                // obstacle goes 1000 to 1600 past the last obstacle without checking the
                // platform's right end, and only the column is parented to the container.
                if (rand == 0)
                {
                    GameObject obstacleUpDown = obstacleDownPool.Spawn();
                    if (lastObstacleX + 1000 < startPos.x + 400)
                    {
                        obstacleUpDown.transform.position = new Vector3(Random.Range(startPos.x + 400, startPos.x + 800), startPos.y + 80, 0);
                    }
                    else
                    {
                        obstacleUpDown.transform.position = new Vector3(Random.Range(lastObstacleX + 1000, lastObstacleX + 1600), startPos.y + 80, 0);
                    }
                    lastObstacleX = obstacleUpDown.transform.position.x;

                    GameObject obstacleUpDown2 = columnDownPool.Spawn();
                    obstacleUpDown2.transform.position = new Vector3(Random.Range(lastObstacleX + 600, lastPlatformPos.x - 300), startPos.y + 80, 0);
                    lastObstacleX = obstacleUpDown2.transform.position.x;
                    obstacleUpDown2.transform.parent = newPlatform.transform;
                    currentObstacles.Add(obstacleUpDown2);
                    currentObstacles.Add(obstacleUpDown);

                }
                else if (rand < 4 && rand > 0)
                {
                    // Single-obstacle case on a lower platform, using the same three-way spacing
                    // test as on upper platforms.
                    GameObject obstacleUpDown = obstacleDownPool.Spawn();
                    if (lastObstacleX + 1000 < startPos.x + 400)
                    {
                        obstacleUpDown.transform.position = new Vector3(Random.Range(startPos.x + 400, lastPlatformPos.x - 300), startPos.y + 80, 0);
                    }
                    else if (lastObstacleX + 1000 <= lastPlatformPos.x && lastObstacleX + 1000 > startPos.x)
                    {
                        obstacleUpDown.transform.position = new Vector3(Random.Range(lastObstacleX + 1000, lastPlatformPos.x - 300), startPos.y + 80, 0);
                    }
                    else
                    {
                        killObstacle = true;
                        obstacleUpDown.SetActive(false);
                    }

                    if (!killObstacle)
                    {
                        lastObstacleX = obstacleUpDown.transform.position.x;
                        obstacleUpDown.transform.parent = newPlatform.transform;
                        currentObstacles.Add(obstacleUpDown);
                    }

                }
                else if (rand > 3 && rand < 6)
                {
                    // Single-column case on a lower platform; the column comes from
                    // columnDownPool.
                    GameObject obstacleUpDown = columnDownPool.Spawn();
                    if (lastObstacleX + 1000 < startPos.x + 400)
                    {
                        obstacleUpDown.transform.position = new Vector3(Random.Range(startPos.x + 400, lastPlatformPos.x - 300), startPos.y + 80, 0);
                    }
                    else if (lastObstacleX + 1000 <= lastPlatformPos.x && lastObstacleX + 1000 > startPos.x)
                    {
                        obstacleUpDown.transform.position = new Vector3(Random.Range(lastObstacleX + 1000, lastPlatformPos.x - 300), startPos.y + 80, 0);
                    }
                    else
                    {
                        killObstacle = true;
                        obstacleUpDown.SetActive(false);
                    }

                    if (!killObstacle)
                    {
                        lastObstacleX = obstacleUpDown.transform.position.x;
                        obstacleUpDown.transform.parent = newPlatform.transform;
                        currentObstacles.Add(obstacleUpDown);
                    }

                }
            }
            // Same fly counts as on upper platforms; false makes SpawnFly put these flies at y
            // -250.
            if (started)
            {
                int rand2 = Random.Range(0, 2);
                if (maxLevel > 20)
                {
                    if (rand2 == 0)
                    {
                        SpawnFly(Random.Range(startPos.x,  startPos.x + 800), false);
                        SpawnFly(Random.Range(startPos.x + 1200, lastPlatformPos.x), false);
                    }
                    else
                    {
                        SpawnFly(Random.Range(startPos.x, lastPlatformPos.x), false);
                    }
                }
                else if (rand2 == 0)
                {
                    SpawnFly(Random.Range(startPos.x, lastPlatformPos.x), false);
                }
            }
        }
        // Appended last, so HandlePlatforms sees it as the newest platform.
        currentPlatforms.Add(newPlatform);

    }

    /// <summary>
    /// Picks y from the platform kind: flies over upper platforms get 170 or -100 at even odds, and
    /// flies over lower platforms always get -250. The fly is parented to fliesParent, its Animator
    /// is reset to speed 1, and it is added to currentFlies. It is then deactivated and removed
    /// again if it overlaps either of the two newest obstacles.
    /// </summary>
    void SpawnFly(float x, bool up)
    {
        GameObject newFly = fliesPool.Spawn();
        float yY = 0;

        int rand = 0;
        if (up)
        {
            rand = Random.Range(0, 2);
        }
        else
        {
            rand = 2;
        }
        if (rand == 0)
        {
            yY = 170;
        }
        else if (rand == 1)
        {
            yY = -100;
        }
        else
        {
            yY = -250;
        }

        newFly.transform.position = new Vector3(x, yY, 0);
        newFly.transform.parent = fliesParent;

        newFly.GetComponent<Animator>().speed = 1;

        currentFlies.Add(newFly);

        // At least two obstacles are needed because the test reads indices Count - 1 and Count -
        // 2; with fewer, no fly is dropped.
        if (currentObstacles.Count > 1)
        {
            // Overlap means within 100 in x and 150 in y. Example: obstacle at (3500, -20) and fly
            // at (3550, -100) gives dx 50 and dy 80, so the fly is dropped.
            if ((newFly.transform.position.x > currentObstacles[currentObstacles.Count - 1].transform.position.x - 100 && newFly.transform.position.x < currentObstacles[currentObstacles.Count - 1].transform.position.x + 100 && newFly.transform.position.y > currentObstacles[currentObstacles.Count - 1].transform.position.y - 150 && newFly.transform.position.y < currentObstacles[currentObstacles.Count - 1].transform.position.y + 150) || (newFly.transform.position.x > currentObstacles[currentObstacles.Count - 2].transform.position.x - 100 && newFly.transform.position.x < currentObstacles[currentObstacles.Count - 2].transform.position.x + 100 && newFly.transform.position.y > currentObstacles[currentObstacles.Count - 2].transform.position.y - 150 && newFly.transform.position.y < currentObstacles[currentObstacles.Count - 2].transform.position.y + 150))
            {
                Debug.Log("Mucha usunięta!!!!");
                newFly.SetActive(false);
                currentFlies.Remove(newFly);
            }
        }

    }

    /// <summary>
    /// Adds at most one platform and retires at most one platform per frame. A container's position
    /// is its startPos, so x here is the platform's left end, and y &gt; 0 tells an upper platform
    /// (50) from a lower one (-400).
    /// </summary>
    void HandlePlatforms()
    {
        if (currentPlatforms.Count > 0)
        {
            if (currentPlatforms[currentPlatforms.Count - 1].transform.position.x < spider.transform.position.x + 2000)
            {
                if (currentPlatforms[currentPlatforms.Count - 1].transform.position.y > 0)
                {
                    // Range(0, 4) yields 0 to 3. In 1 case out of 4, a platform of the same kind
                    // follows after a gap of 500 to 800. Otherwise the other kind follows,
                    // overlapping by 0 to 250.
                    int rand = Random.Range(0, 4);
                    if (rand == 0)
                    {
                        SpawnPlatform(true, new Vector3(lastPlatformPos.x + Random.Range(500, 800), 50, 0));
                    }
                    else
                    {
                        SpawnPlatform(false, new Vector3(lastPlatformPos.x - Random.Range(0, 250), -400, 0));
                    }
                }
                else
                {
                    int rand = Random.Range(0, 4);
                    if (rand == 0)
                    {
                        SpawnPlatform(false, new Vector3(lastPlatformPos.x + Random.Range(500, 800), -400, 0));
                    }
                    else
                    {
                        SpawnPlatform(true, new Vector3(lastPlatformPos.x - Random.Range(0, 250), 50, 0));
                    }
                }

            }
            // The oldest container is deactivated, which also hides the pieces parented to it,
            // once its left end is more than 4500 behind the spider.
            if (currentPlatforms[0].transform.position.x < spider.transform.position.x - 4500)
            {
                currentPlatforms[0].SetActive(false);
                currentPlatforms.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// Checks only the oldest fly, so at most one fly is retired per frame, once it is more than
    /// 5000 behind the spider.
    /// </summary>
    void HandleFlies()
    {
        if (currentFlies.Count > 0)
        {
            if (currentFlies[0].transform.position.x < spider.transform.position.x - 5000)
            {
                currentFlies[0].SetActive(false);
                currentFlies.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// Returns every pooled piece to its pool through KillAll, clears the three lists, restores the
    /// starting values and rebuilds the same opening four platforms as Start. lastPlatformPos needs
    /// no reset because the first SpawnPlatform below sets it before reading it.
    /// </summary>
    public void Reset()
    {
        leftDownPool.KillAll(null);
        leftUpPool.KillAll(null);
        rightDownPool.KillAll(null);
        rightUpPool.KillAll(null);
        middleDownPool.KillAll(null);
        middleUpPool.KillAll(null);

        columnDownPool.KillAll(null);
        columnUpPool.KillAll(null);
        columnUpUpPool.KillAll(null);
        obstacleDownPool.KillAll(null);
        obstacleUpPool.KillAll(null);
        obstacleUpUpPool.KillAll(null);

        fliesPool.KillAll(null);

        currentPlatforms.Clear();
        currentFlies.Clear();
        currentObstacles.Clear();

        stars = 0;
        lastObstacleX = -1000;
        // Cleared around the first spawn so that, as in Start, the opening platform gets no flies.
        started = false;

        SpawnPlatform(false, new Vector3(-600, -400, 0));

        started = true;

        SpawnPlatform(true, new Vector3(lastPlatformPos.x - Random.Range(0, 250), 50, 0));
        SpawnPlatform(false, new Vector3(lastPlatformPos.x - Random.Range(0, 250), -400, 0));
        SpawnPlatform(true, new Vector3(lastPlatformPos.x - Random.Range(0, 250), 50, 0));
    }
}
