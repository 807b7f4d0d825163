/*
 * Spawns enemies from four sides on a timer while input has started and the viking lives. Enemies
 * come from object pools and are recorded in currentEnemies, which the enemies, hits and
 * controller all read. The spawn interval and the speed bonus per kill both scale with the star
 * count polled each frame, and the bonus also scales with a difficulty read once at Start. Reset
 * empties both lists and pools, and only a restart returns the timer and speed to their starting
 * values.
 */
using System.Collections.Generic;
using UnityEngine;

public class FIST_EnemySpawner : MonoBehaviour
{
    public FIST_Viking viking;
    public FIST_GameController game;
    public float difficulty;
    public ObjectsPool enemyDownPool;
    public ObjectsPool enemyUpPool;
    public ObjectsPool enemySidePool;
    public ObjectsPool hitsPool;
    public Vector3 upSpawnPoint;
    public Vector3 downSpawnPoint;
    public Vector3 leftSpawnPoint;
    public Vector3 rightSpawnPoint;
    public List<GameObject> currentEnemies;
    public List<GameObject> currentHits;
    private float spawnTimer;
    private float stars;
    public float currentSpeed = 5f;

    // Use this for initialization
    private void Start()
    {
        difficulty = IslandsManager.Instance.currentGameObject.GetDifficultyLerp(0.75f, 1.25f);
    }

    // Update is called once per frame
    private void Update()
    {
        stars = IslandsManager.Instance.currentGameObject.GetStars();
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            HandleEnemies();
        }
    }

    /// <summary>
    /// Called by each killed enemy. For example, 1.5 stars and difficulty 1 add 0.05, so 5 becomes
    /// 5.05. The walk pitch then becomes 5.05 / 5 = 1.01; it is exactly 1 at the starting speed.
    /// </summary>
    public void IncreaseSpeed()
    {
        if (stars < 2)
        {
            currentSpeed += 0.05f * difficulty;
        }
        else if (stars < 3)
        {
            currentSpeed += 0.03f * difficulty;
        }
        else if (stars > 3)
        {
            currentSpeed += 0.01f * difficulty;
        }
        game.walkSound.pitch = currentSpeed / 5f;
    }

    /// <summary>
    /// The wait between spawns shrinks as stars rise, in 0.5-star steps: 1.2 stars gives 0.8
    /// seconds, and three or more gives 0.4.
    /// </summary>
    private void ResetSpawnTime()
    {
        if (stars < 0.5f)
        {
            spawnTimer = 1f;
        }
        else if (stars < 1f)
        {
            spawnTimer = 0.9f;
        }
        else if (stars < 1.5f)
        {
            spawnTimer = 0.8f;
        }
        else if (stars < 2f)
        {
            spawnTimer = 0.7f;
        }
        else if (stars < 2.5f)
        {
            spawnTimer = 0.6f;
        }
        else if (stars < 3f)
        {
            spawnTimer = 0.5f;
        }
        else if (stars >= 3f)
        {
            spawnTimer = 0.4f;
        }
    }

    private void SpawnEnemy()
    {
        // The integer Range excludes its upper end, so it picks up, down, right or left with equal
        // odds.
        int side = Random.Range(0, 4);
        GameObject enemy;
        if (side == 0)
        {
            enemy = enemyUpPool.Spawn();
            enemy.transform.parent = transform;
            enemy.transform.position = upSpawnPoint;
            enemy.GetComponent<FIST_Enemy>().side = "up";
        }
        else if (side == 1)
        {
            enemy = enemyDownPool.Spawn();
            enemy.transform.parent = transform;
            enemy.transform.position = downSpawnPoint;
            enemy.GetComponent<FIST_Enemy>().side = "down";
        }
        else if (side == 2)
        {
            enemy = enemySidePool.Spawn();
            // Left and right share one pool, so the scale must be set every time; -1 on x mirrors
            // the sprite for the left side.
            enemy.transform.localScale = Vector3.one;
            enemy.transform.parent = transform;
            enemy.transform.position = rightSpawnPoint;
            enemy.GetComponent<FIST_Enemy>().side = "right";
        }
        else
        {
            enemy = enemySidePool.Spawn();
            enemy.transform.localScale = new Vector3(-1, 1, 1);
            enemy.transform.parent = transform;
            enemy.transform.position = leftSpawnPoint;
            enemy.GetComponent<FIST_Enemy>().side = "left";
        }
        // Speed is copied at spawn time, so later kills raise currentSpeed only for enemies
        // spawned afterwards.
        enemy.GetComponent<FIST_Enemy>().speed = currentSpeed;
        enemy.GetComponentInChildren<Animator>().SetFloat("speed", currentSpeed / 2f);
        enemy.GetComponentInChildren<Animator>().speed = 1f;
        currentEnemies.Add(enemy);

        int whichRoar = Random.Range(0, 3);
        if (whichRoar == 0)
        {
            game.bearSound.clip = game.smallRoarClip1;
        }
        else if (whichRoar == 1)
        {
            game.bearSound.clip = game.smallRoarClip2;
        }
        else
        {
            game.bearSound.clip = game.smallRoarClip3;
        }
        game.bearSound.Play();
        if (!game.walkSound.isPlaying)
        {
            game.walkSound.Play();
        }
    }

    private void HandleEnemies()
    {
        if (!viking.dead && game.input.started)
        {
            // spawnTimer starts at zero, so the first enemy appears on the first running frame
            // after input starts.
            if (spawnTimer > 0f)
            {
                spawnTimer -= Time.deltaTime;
            }
            else
            {
                SpawnEnemy();
                ResetSpawnTime();
            }
        }
    }

    public void SpawnHit(Vector3 pos)
    {
        GameObject hit = hitsPool.Spawn();
        hit.transform.parent = transform;
        hit.transform.position = pos;
        hit.GetComponent<Animator>().Play(0);
        currentHits.Add(hit);
    }

    public void Reset(bool restart)
    {
        currentEnemies.Clear();
        currentHits.Clear();
        enemyDownPool.KillAll();
        enemySidePool.KillAll();
        enemyUpPool.KillAll();
        hitsPool.KillAll();
        if (restart)
        {
            // Continuing keeps the speed already reached; only a full restart goes back to speed 5
            // and an immediate spawn.
            spawnTimer = 0f;
            currentSpeed = 5f;
        }
    }
}
