/*
 * Spawns, moves and retires enemies and their bullets. Update counts down to the next spawn, drops
 * at most one finished enemy, turns each enemy's shooting flag into a pooled bullet and drops at
 * most one off-screen bullet. FixedUpdate moves bullets and live enemies rightward by fixed steps.
 * The spawn interval shrinks as the current star count rises and is scaled by a difficulty factor
 * read once in Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class INV_EnemiesSpawner : MonoBehaviour 
{
    public ObjectsPool enemyBananasPool;
    public ObjectsPool enemyMelonsPool;
    public ObjectsPool enemyPearsPool;
    public ObjectsPool enemyBulletsPool;

    public List<GameObject> currentBullets;
    public List<GameObject> currentEnemies;

    private float stars;
    private float difficulty;

    private float spawnTime = 2;
    private INV_GameController game;

    private void Start()
    {
        game = GameObject.Find("game_root").GetComponent<INV_GameController>();
        currentEnemies = new List<GameObject>();

        // Read only here, so the interval scale stays fixed for the life of this component.
        difficulty = IslandsManager.Instance.currentGameObject.GetDifficultyInversedLerp(0.7f,1.3f);
    }

    private void Update()
    {
        if(IslandsManager.Instance.currentGame.isRunning)
        {
            stars = IslandsManager.Instance.currentGameObject.GetStars();
            
            SpawnEnemy();
            RemoveEnemies();

            foreach(GameObject o in currentEnemies)
            {
                // INV_Enemy sets shooting when its own timer runs out; clearing it here makes each
                // flag yield exactly one bullet.
                if(o.GetComponent<INV_Enemy>().shooting)
                {
                    Shoot(o.GetComponent<INV_Enemy>());
                    o.GetComponent<INV_Enemy>().shooting = false;
                }
            }

            RemoveBullets();
        }
    }

    private void FixedUpdate()
    {
        if(IslandsManager.Instance.currentGame.isRunning)
        {
            MoveBullets();
            MoveEnemies();
        }
    }

    private void SpawnEnemy()
    {
        if(spawnTime > 0)
        {
            spawnTime -= Time.deltaTime;
        }
        else
        {
            // Integer Random.Range excludes its upper bound: 0 to 2 picks one of three pools, and
            // the height runs from -385 to 349.
            int randomEnemy = Random.Range(0,3);
            int randomHight = Random.Range(-385,350);

            GameObject enemy = null;

            if(randomEnemy == 0)
            {
                enemy = enemyBananasPool.Spawn();
            }
            else if(randomEnemy == 1)
            {
                enemy = enemyMelonsPool.Spawn();
            }
            else if(randomEnemy == 2)
            {
                enemy = enemyPearsPool.Spawn();
            }

            // Pooled enemies come back with state from their last life, so visibility, chopper,
            // hit flags and the explosion child are all reset here.
            enemy.GetComponent<SpriteRenderer>().enabled = true;
            enemy.transform.FindChild("chopper").gameObject.SetActive(true);
            enemy.GetComponent<INV_Enemy>().id = randomEnemy;
            // Integer division: 2 or 3 gives 1 and 4 gives 2, so the first shot comes after 1 or 2
            // seconds of counting.
            enemy.GetComponent<INV_Enemy>().shootTimer = Random.Range(2,5)/2;
            enemy.GetComponent<INV_Enemy>().canRemove = false;
            enemy.GetComponent<INV_Enemy>().treeHit = false;
            enemy.GetComponent<INV_Enemy>().playerHit = false;
            enemy.transform.position = new Vector3(-1050,randomHight);
            enemy.transform.FindChild("explosion").gameObject.SetActive(false);
            currentEnemies.Add(enemy);

            // Higher stars mean shorter gaps, in 0.25 steps from 2.5 down to 1, times difficulty;
            // for example, 2.2 stars and a difficulty of 1.3 give 1.5 times 1.3, or 1.95 seconds.
            if(stars >= 3)
            {
                spawnTime = 1 * difficulty;
            }
            else if(stars >= 2.5f && stars < 3)
            {
                spawnTime = 1.25f * difficulty;
            }
            else if(stars >= 2 && stars < 2.5f)
            {
                spawnTime = 1.5f * difficulty;
            }
            else if(stars >= 1.5f && stars < 2)
            {
                spawnTime = 1.75f * difficulty;
            }
            else if(stars >= 1 && stars < 1.5f)
            {
                spawnTime = 2 * difficulty;
            }
            else if(stars >= 0.5f && stars < 1)
            {
                spawnTime = 2.25f * difficulty;
            }
            else if(stars >= 0 && stars < 0.5f)
            {
                spawnTime = 2.5f * difficulty;
            }
        }
    }

    private void RemoveEnemies()
    {
        if(currentEnemies.Count > 0)
        {
            foreach(GameObject o in currentEnemies)
            {
                // Removing inside foreach would break the enumerator on its next step, so the loop
                // stops after one removal; further finished enemies wait for later frames.
                if(o.transform.position.x >= 1050 || o.GetComponent<INV_Enemy>().canRemove)
                {
                    o.SetActive(false);
                    currentEnemies.Remove(o);
                    break;
                }
            }
        }
    }

    private void Shoot(INV_Enemy enemy)
    {
        GameObject bullet = enemyBulletsPool.Spawn();

        if(enemy.id == 0)
        {
            // The muzzle offset depends on enemy type: 36 below for type 0, 37 right and 16 below
            // for type 1, 33 below for type 2.
            bullet.transform.position = new Vector3(enemy.transform.position.x,enemy.transform.position.y-36);
        }
        else if(enemy.id == 1)
        {
            bullet.transform.position = new Vector3(enemy.transform.position.x+37,enemy.transform.position.y-16);
        }
        else if(enemy.id == 2)
        {
            bullet.transform.position = new Vector3(enemy.transform.position.x,enemy.transform.position.y-33);
        }

        bullet.transform.SetParent(transform);
        currentBullets.Add(bullet);

        game.enemyShootSound.Play();
    }

    private void MoveBullets()
    {
        if(currentBullets.Count > 0)
        {
            foreach(GameObject o in currentBullets)
            {
                // Moves 15 units per physics step, unscaled; RemoveBullets retires bullets at x
                // 1050.
                o.transform.position = new Vector3(o.transform.position.x+15,o.transform.position.y);
            }
        }
    }

    private void MoveEnemies()
    {
        if(currentEnemies.Count > 0)
        {
            foreach(GameObject o in currentEnemies)
            {
                // Exploding enemies stay where they were hit until INV_Enemy marks them removable.
                if(!o.GetComponent<INV_Enemy>().explosion)
                {
                    // Enemies enter at x -1050 and slow down by band: 7 steps of 15 bring one to
                    // -945, then steps of 13, 11, 9 and 7 follow, then 2 units per step from -750
                    // on.
                    if(o.transform.position.x < -950) o.transform.position = new Vector3(o.transform.position.x+15,o.transform.position.y);
                    else if(o.transform.position.x < -900) o.transform.position = new Vector3(o.transform.position.x+13,o.transform.position.y);
                    else if(o.transform.position.x < -850) o.transform.position = new Vector3(o.transform.position.x+11,o.transform.position.y);
                    else if(o.transform.position.x < -800) o.transform.position = new Vector3(o.transform.position.x+9,o.transform.position.y);
                    else if(o.transform.position.x < -750) o.transform.position = new Vector3(o.transform.position.x+7,o.transform.position.y);
                    else o.transform.position = new Vector3(o.transform.position.x+2,o.transform.position.y);
                }
            }
        }
    }

    private void RemoveBullets()
    {
        if(currentBullets.Count > 0)
        {
            foreach(GameObject o in currentBullets)
            {
                if(o.transform.position.x >= 1050)
                {
                    o.SetActive(false);
                    currentBullets.Remove(o);
                    break;
                }
            }
        }
    }

    public void ResetEnemies()
    {
        enemyBananasPool.KillAll();
        enemyMelonsPool.KillAll();
        enemyPearsPool.KillAll();
        enemyBulletsPool.KillAll();

        // Empties both lists after the pools' KillAll so tracking starts fresh.
        currentEnemies.Clear();
        currentBullets.Clear();
    }
}
