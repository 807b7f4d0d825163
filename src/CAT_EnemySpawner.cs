/*
 * Keeps a moving row of pooled bats and hornets ahead of the frog. Start places three, one in each
 * of three x bands. After that, each frame of a running game HandleEnemys adds one enemy when the
 * newest lies within distanceToSpawn of the frog, and retires the oldest once it is 1000 units
 * behind. currentEnemys holds enemies in spawn order, so its ends give the newest and the oldest.
 * The game controller calls Reset, OnPause, OnResume and OnContinue to rebuild the row, freeze or
 * restart enemy animators, and re-enable enemy colliders.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class CAT_EnemySpawner : MonoBehaviour
{
    public CAT_GameController game;
    public CAT_Frog frog;
    public CAT_Portal portal;
    public ObjectsPool batsPool;
    public ObjectsPool hornetsPool;

    /// <summary>
    /// In spawn order: index 0 is the oldest, furthest-left enemy and the last index is the newest,
    /// which HandleEnemys measures against the frog.
    /// </summary>
    public List<GameObject> currentEnemys;

    /// <summary>
    /// How far ahead of the frog the newest enemy may be before another is added. With 1000, a new
    /// enemy appears while the newest is still under 1000 units ahead. With -400, none appears
    /// until the frog is 400 units past it.
    /// </summary>
    float distanceToSpawn = 1000;

    void Start()
    {
        SpawnEnemy(Random.Range(1000, 2000));
        SpawnEnemy(Random.Range(3000, 4000));
        SpawnEnemy(Random.Range(5000, 6000));
    }

    void Update()
    {
		if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            HandleEnemys();

            // Higher star values lower distanceToSpawn, which pushes each new spawn later. For
            // example, stars 1.2 falls in the third band and gives 500. The value is set after
            // HandleEnemys, so it takes effect on the next frame.
            if (game.stars < 0.5f)
            {
                distanceToSpawn = 1000;
            }
            else if (game.stars < 1)
            {
                distanceToSpawn = 800;
            }
            else if (game.stars < 1.5f)
            {
                distanceToSpawn = 500;
            }
            else if (game.stars < 2)
            {
                distanceToSpawn = 200;
            }
            else if (game.stars < 2.5f)
            {
                distanceToSpawn = 0;
            }
            else if (game.stars < 3)
            {
                distanceToSpawn = -200;
            }
            else
            {
                distanceToSpawn = -400;
            }
        }
    }

    void SpawnEnemy(float x)
    {
        // Skips the spawn when the exit portal is within 300 units of x. For example, a portal at
        // 2100 and x at 2000 adds nothing. The newest enemy then stays the same, so HandleEnemys
        // retries next frame with a fresh random offset.
        if (portal.exitPortal.transform.position.x < x - 300 || portal.exitPortal.transform.position.x > x + 300)
        {
            // The integer overload of Random.Range excludes its maximum, so rand is 0 or 1, giving
            // each pool an even chance.
            int rand = Random.Range(0, 2);
            GameObject enemy;
            if (rand == 0)
            {
                enemy = batsPool.Spawn();
            }
            else
            {
                enemy = hornetsPool.Spawn();
            }

            float randY = Random.Range(100.0f, 500.0f);
            enemy.transform.parent = this.transform;
            enemy.transform.position = new Vector3(x, randY, 0);
            currentEnemys.Add(enemy);
        }
    }

    void HandleEnemys()
    {
        // Both steps read the list's ends, so with an empty list nothing is spawned or retired.
        if (currentEnemys.Count > 0)
        {
            float lastEnemyX = currentEnemys[currentEnemys.Count - 1].transform.position.x;
            if (lastEnemyX < frog.transform.position.x + distanceToSpawn)
            {
                SpawnEnemy(lastEnemyX + Random.Range(1000, 2000));
            }


            // At most one enemy is retired per frame, and none while the frog is dead, so the
            // enemy that was hit stays in place during the death animation.
            if (currentEnemys[0].transform.position.x < frog.transform.position.x - 1000 && !frog.dead)
            {
                currentEnemys[0].SetActive(false);
                currentEnemys.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// Returns every pooled enemy before clearing the list, then refills the same three bands that
    /// Start uses.
    /// </summary>
    public void Reset()
    {
        batsPool.KillAll();
        hornetsPool.KillAll();
        currentEnemys.Clear();
        SpawnEnemy(Random.Range(1000, 2000));
        SpawnEnemy(Random.Range(3000, 4000));
        SpawnEnemy(Random.Range(5000, 6000));
    }

    public void OnPause()
    {
        foreach (GameObject enemy in currentEnemys)
        {
            enemy.GetComponent<Animator>().speed = 0;
        }
    }

    public void OnResume()
    {
        foreach (GameObject enemy in currentEnemys)
        {
            enemy.GetComponent<Animator>().speed = 1;
        }
    }

    public void OnContinue()
    {
        // The frog disables an enemy's collider when it is hit, so continuing turns every listed
        // enemy's colliders back on and restarts its animation.
        foreach (GameObject enemy in currentEnemys)
        {
            foreach (Collider2D c in enemy.GetComponent<CAT_Enemy>().Colliders)
            {
                c.enabled = true;
            }
            enemy.GetComponent<Animator>().speed = 1;
        }
    }
}
