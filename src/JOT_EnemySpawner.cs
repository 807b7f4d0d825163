/*
 * Spawns pooled enemies in three lanes and tracks when they escape. Each enemy takes a free lane
 * listed in occupiedSpace and enters from one side at x ±900. Its speed and size are drawn from
 * ranges that shift as the star count rises. HandleEnemys checks only the oldest enemy in
 * currentEnemys: when it passes x ±800 on its far side a life is lost, and once no lives remain
 * dead stops spawning. New enemies come on a timer set by ResetSpawnTime, or at once when the
 * screen is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class JOT_EnemySpawner : MonoBehaviour
{
    public JOT_GameController game;
    public ObjectsPool jotunBrownPool;
    public ObjectsPool jotunIcePool;
    public ObjectsPool jotunPalePool;
    public List<GameObject> currentEnemys;
    /// <summary>
    /// Enemies count as escaped at 800 on the opposite side, so each one crosses 1700 units.
    /// </summary>
    const float xToSpawn = 900;
    float spawnTimer = 1;
    public bool dead;
    public List<int> occupiedSpace;
    /// <summary>
    /// Copied from the current game each Update and read by every difficulty table here.
    /// </summary>
    float stars;
    /// <summary>
    /// Base sorting orders for each enemy type, captured from the first instance spawned. Lane
    /// placement shifts orders by 20 and pooled objects keep that shift, so these values are
    /// restored on every spawn.
    /// </summary>
    List<int> iceSpritesOrder;
    List<int> paleSpritesOrder;
    List<int> brownSpritesOrder;
    // Use this for initialization

    void Start()
    {
        occupiedSpace = new List<int>();
        iceSpritesOrder = new List<int>();
        paleSpritesOrder = new List<int>();
        brownSpritesOrder = new List<int>();
        SpawnEnemy();
    }

    // Update is called once per frame
    void Update()
    {
        stars = IslandsManager.Instance.currentGameObject.GetStars();
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            HandleEnemys();
        }
    }

    /// <summary>
    /// Passing 0 for side picks a random entry side, 1 forces the left edge and 2 forces the right
    /// edge.
    /// </summary>
    public void SpawnEnemy(int side = 0)
    {
        // Random.Range with int bounds excludes the maximum, so this gives types 0 to 2, and the
        // lane roll below gives 0 to 2.
        int jotunType = Random.Range(0, 3);
        float yToSpawn = 0;
        float speed = Random.Range(-50f, 600f);
        int space = Random.Range(0, 3);
        float scale = Random.Range(0.4f, 1f);
        float moveSpeed = Random.Range(7f, 15f);

        GameObject enemy;
        if (jotunType == 0)
        {
            enemy = jotunBrownPool.Spawn();
            if (brownSpritesOrder.Count == 0)
            {
                foreach (SpriteRenderer sR in enemy.GetComponentsInChildren<SpriteRenderer>())
                {
                    brownSpritesOrder.Add(sR.sortingOrder);
                }
            }
            // Restoring the cached orders undoes the ±20 shift left from this object's previous
            // lane before the new lane's shift is applied, and the other two types do the same.
            for (int i = 0; i < brownSpritesOrder.Count; i++)
            {
                enemy.GetComponentsInChildren<SpriteRenderer>()[i].sortingOrder = brownSpritesOrder[i];
            }
        }
        else if (jotunType == 1)
        {
            enemy = jotunIcePool.Spawn();
            if (iceSpritesOrder.Count == 0)
            {
                foreach (SpriteRenderer sR in enemy.GetComponentsInChildren<SpriteRenderer>())
                {
                    iceSpritesOrder.Add(sR.sortingOrder);
                }
            }
            for (int i = 0; i < iceSpritesOrder.Count; i++)
            {
                enemy.GetComponentsInChildren<SpriteRenderer>()[i].sortingOrder = iceSpritesOrder[i];
            }
        }
        else
        {
            enemy = jotunPalePool.Spawn();
            if (paleSpritesOrder.Count == 0)
            {
                foreach (SpriteRenderer sR in enemy.GetComponentsInChildren<SpriteRenderer>())
                {
                    paleSpritesOrder.Add(sR.sortingOrder);
                }
            }
            for (int i = 0; i < paleSpritesOrder.Count; i++)
            {
                enemy.GetComponentsInChildren<SpriteRenderer>()[i].sortingOrder = paleSpritesOrder[i];
            }
        }

        // Rerolls until it finds a free lane. Callers only spawn while fewer than three lanes are
        // taken, because with all three taken this loop would not end.
        while (occupiedSpace.Contains(space))
        {
            space = Random.Range(0, 3);
        }

        occupiedSpace.Add(space);
        enemy.GetComponent<JOT_Enemy>().occupiedSpace = space;

        // The ranges rise with stars: at 1.2 stars speed is drawn from 5.5 to 7.5, and from 3
        // stars it is drawn from 8 to 11.
        if (stars < 0.5f)
        {
            moveSpeed = Random.Range(4.5f, 6.5f);
        }
        else if (stars < 1)
        {
            moveSpeed = Random.Range(5f, 7f);
        }
        else if (stars < 1.5f)
        {
            moveSpeed = Random.Range(5.5f, 7.5f);
        }
        else if (stars < 2)
        {
            moveSpeed = Random.Range(6f, 8f);
        }
        else if (stars < 2.5f)
        {
            moveSpeed = Random.Range(6.5f, 8.5f);
        }
        else if (stars < 3)
        {
            moveSpeed = Random.Range(7f, 9f);
        }
        else
        {
            moveSpeed = Random.Range(8f, 11f);
        }

        scale = SetScale(space);

        // Raising lane 0 by 20 and lowering lane 2 by 20 keeps lower lanes drawn over higher ones
        // when base orders are equal.
        if (space == 0)
        {
            yToSpawn = -50;
            foreach (SpriteRenderer s in enemy.GetComponentsInChildren<SpriteRenderer>())
            {
                s.sortingOrder += 20;
            }
        }
        else if (space == 1)
        {
            yToSpawn = 275;
        }
        else
        {
            yToSpawn = 600;
            foreach (SpriteRenderer s in enemy.GetComponentsInChildren<SpriteRenderer>())
            {
                s.sortingOrder -= 20;
            }
        }

        int whichside = Random.Range(0, 2);
        if (side == 1)
        {
            whichside = 0;
        }
        else if (side == 2)
        {
            whichside = 1;
        }
        // Left-side enemies face right and get positive speed. Right-side enemies are mirrored by
        // a negative x scale and move left, and HandleEnemys reads that sign to know which edge is
        // the exit.
        if (whichside == 0)
        {
            enemy.transform.position = new Vector3(-xToSpawn, yToSpawn, 0);
            enemy.transform.localScale = Vector3.one;
            enemy.GetComponent<JOT_Enemy>().speed = moveSpeed * game.Difficulty;
        }
        else
        {
            enemy.transform.position = new Vector3(xToSpawn, yToSpawn, 0);
            enemy.transform.localScale = new Vector3(-1, 1, 1);
            enemy.GetComponent<JOT_Enemy>().speed = -moveSpeed * game.Difficulty;
        }
        enemy.transform.parent = transform;
        // Multiplying keeps the sign set above while applying the lane size.
        enemy.transform.localScale *= scale;
        enemy.GetComponent<JOT_Enemy>().moving = true;
        enemy.GetComponent<JOT_Enemy>().dead = false;
        // Animation speed follows walking speed, so speed 6 sets the parameter to 1.2.
        enemy.GetComponent<Animator>().SetFloat("speed", Mathf.Abs(enemy.GetComponent<JOT_Enemy>().speed / 5));
        enemy.GetComponent<Animator>().speed = 1;

        currentEnemys.Add(enemy);
    }

    /// <summary>
    /// Checks only the front of currentEnemys, the oldest enemy still alive, so at most one escape
    /// is handled per frame.
    /// </summary>
    void HandleEnemys()
    {
        if (currentEnemys.Count > 0)
        {
            if (currentEnemys[0].transform.localScale.x > 0)
            {
                if (currentEnemys[0].transform.position.x > 800)
                {
                    occupiedSpace.Remove(currentEnemys[0].GetComponent<JOT_Enemy>().occupiedSpace);
                    currentEnemys[0].GetComponent<JOT_Enemy>().occupiedSpace = -1;
                    currentEnemys[0].SetActive(false);
                    currentEnemys.RemoveAt(0);
                    game.blondeViking.Play("lose", 0, 0);
                    game.gingerViking.Play("lose", 0, 0);
                    game.vikingsSound.volume = 0.7f;
                    game.vikingsSound.clip = game.loseClip;
                    game.vikingsSound.Play();
                    // With 3 lives an escape leaves 2 and hides life3, and escapes at 2 and 1
                    // lives hide life2 and life1. An escape with no lives left sets dead, which
                    // stops all spawning until Reset.
                    if (game.lifes > 0)
                    {
                        game.lifes--;
                        if (game.lifes == 2)
                        {
                            game.life3.enabled = false;
                        }
                        else if (game.lifes == 1)
                        {
                            game.life2.enabled = false;
                        }
                        else
                        {
                            game.life1.enabled = false;
                        }
                    }
                    else
                    {
                        dead = true;
                    }
                }
            }
            else
            {
                if (currentEnemys[0].transform.position.x < -800)
                {
                    occupiedSpace.Remove(currentEnemys[0].GetComponent<JOT_Enemy>().occupiedSpace);
                    currentEnemys[0].GetComponent<JOT_Enemy>().occupiedSpace = -1;
                    currentEnemys[0].SetActive(false);
                    currentEnemys.RemoveAt(0);
                    game.blondeViking.Play("lose", 0, 0);
                    game.gingerViking.Play("lose", 0, 0);
                    game.vikingsSound.volume = 0.7f;
                    game.vikingsSound.clip = game.loseClip;
                    game.vikingsSound.Play();
                    if (game.lifes > 0)
                    {
                        game.lifes--;
                        if (game.lifes == 2)
                        {
                            game.life3.enabled = false;
                        }
                        else if (game.lifes == 1)
                        {
                            game.life2.enabled = false;
                        }
                        else
                        {
                            game.life1.enabled = false;
                        }
                    }
                    else
                    {
                        dead = true;
                    }
                }
            }
        }
        else
        {
            // With the screen empty and more than half a star, a new wave starts at once instead
            // of waiting for the timer. One time in five it is a pair entering from opposite
            // sides.
            if (!dead && occupiedSpace.Count < 3 && stars > 0.5f && occupiedSpace.Count < 2)
            {
                int type = Random.Range(0, 5);
                if (type == 0)
                {
                    SpawnEnemy(1);
                    SpawnEnemy(2);
                }
                else
                {
                    SpawnEnemy(0);
                }

                ResetSpawnTime();
            }
        }


        // The timer spawns whenever a lane is free, even with enemies on screen. A pair needs two
        // free lanes, so with two lanes taken, or at half a star or less, a single enemy with a
        // random side is spawned.
        if (!dead)
        {
            if (spawnTimer > 0)
            {
                spawnTimer -= Time.deltaTime;
            }
            else if (occupiedSpace.Count < 3)
            {
                if (stars > 0.5f && occupiedSpace.Count < 2)
                {
                    int type = Random.Range(0, 5);
                    if (type == 0)
                    {
                        SpawnEnemy(1);
                        SpawnEnemy(2);
                    }
                    else
                    {
                        SpawnEnemy(0);
                    }
                }
                else
                {
                    SpawnEnemy();
                }
                ResetSpawnTime();
            }
        }
    }

    /// <summary>
    /// The delay to the next timed spawn shrinks by 0.1 seconds per half star, from 1.1 seconds
    /// below half a star to 0.5 seconds at 3 stars or more.
    /// </summary>
    void ResetSpawnTime()
    {
        if (stars < 0.5f)
        {
            spawnTimer = 1.1f;
        }
        else if (stars < 1)
        {
            spawnTimer = 1f;
        }
        else if (stars < 1.5f)
        {
            spawnTimer = 0.9f;
        }
        else if (stars < 2)
        {
            spawnTimer = 0.8f;
        }
        else if (stars < 2.5f)
        {
            spawnTimer = 0.7f;
        }
        else if (stars < 3)
        {
            spawnTimer = 0.6f;
        }
        else
        {
            spawnTimer = 0.5f;
        }
    }

    /// <summary>
    /// Returns a size factor where higher lanes and more stars give smaller ranges. For example,
    /// lane 0 below half a star gives 0.6 to 1, and lane 2 at 3 stars gives 0.3 to 0.5.
    /// </summary>
    float SetScale(int space)
    {
        if (space == 0)
        {
            if (stars < 0.5f)
            {
                return Random.Range(0.6f, 1f);
            }
            else if (stars < 1)
            {
                return Random.Range(0.55f, 1f);
            }
            else if (stars < 1.5f)
            {
                return Random.Range(0.5f, 1f);
            }
            else if (stars < 2)
            {
                return Random.Range(0.45f, 0.95f);
            }
            else if (stars < 2.5f)
            {
                return Random.Range(0.45f, 0.9f);
            }
            else if (stars < 3)
            {
                return Random.Range(0.4f, 0.85f);
            }
            else
            {
                return Random.Range(0.35f, 0.8f);
            }
        }
        else if (space == 1)
        {
            if (stars < 0.5f)
            {
                return Random.Range(0.55f, 0.9f);
            }
            else if (stars < 1)
            {
                return Random.Range(0.55f, 0.9f);
            }
            else if (stars < 1.5f)
            {
                return Random.Range(0.5f, 0.9f);
            }
            else if (stars < 2)
            {
                return Random.Range(0.45f, 0.85f);
            }
            else if (stars < 2.5f)
            {
                return Random.Range(0.45f, 0.8f);
            }
            else if (stars < 3)
            {
                return Random.Range(0.4f, 0.75f);
            }
            else
            {
                return Random.Range(0.35f, 0.7f);
            }
        }
        else
        {
            if (stars < 0.5f)
            {
                return Random.Range(0.55f, 0.8f);
            }
            else if (stars < 1)
            {
                return Random.Range(0.5f, 0.75f);
            }
            else if (stars < 1.5f)
            {
                return Random.Range(0.5f, 0.7f);
            }
            else if (stars < 2)
            {
                return Random.Range(0.45f, 0.65f);
            }
            else if (stars < 2.5f)
            {
                return Random.Range(0.45f, 0.6f);
            }
            else if (stars < 3)
            {
                return Random.Range(0.4f, 0.6f);
            }
            else
            {
                return Random.Range(0.3f, 0.5f);
            }
        }
    }

    public void Reset(bool ifContinue)
    {
        if (!ifContinue)
        {
            // Zeroing stars affects only the spawn time and first spawn below, because Update
            // copies the current star count again each frame.
            stars = 0;
        }
        ResetSpawnTime();
        dead = false;
        // Lanes and the enemy list are cleared along with the pools, so no lane stays reserved by
        // an enemy that was returned.
        occupiedSpace.Clear();
        jotunBrownPool.KillAll();
        jotunIcePool.KillAll();
        jotunPalePool.KillAll();
        currentEnemys.Clear();
        // The new round gets an enemy at once, and the cleared lane list guarantees the lane loop
        // finds a free lane.
        SpawnEnemy();
    }
}
