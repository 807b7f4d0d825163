/*
 * Moves one pooled enemy straight in from its spawn side and reacts to what it touches. A "Deadly"
 * collider scores the enemy, plays its hit feedback and sends it back to the pool after a short
 * delay. Touching the "Player" ends the round for the viking and freezes every live enemy. The
 * enemy finds the controller by object name and the spawner through its parent, so it must be
 * parented under the spawner before Start runs.
 */
using UnityEngine;

public class FIST_Enemy : MonoBehaviour
{
    public string side;
    public float speed = 5f;
    private float speedFactor = 60f;
    private float deadTimer = 0.3f;
    private bool dead;
    private FIST_GameController game;
    private FIST_EnemySpawner spawner;

    // Use this for initialization
    private void Start()
    {
        game = GameObject.Find("game_root").GetComponent<FIST_GameController>();
        spawner = transform.parent.GetComponent<FIST_EnemySpawner>();
    }

    // Update is called once per frame
    private void Update()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            Move();
            Die();
        }
    }

    private void Move()
    {
        if (!dead && game.input.started)
        {
            if (side == "up")
            {
                // Each side moves toward the opposite one; a speed of 5 gives 5 × 60 = 300 units
                // per second.
                transform.position = new Vector3(transform.position.x, transform.position.y - speed * speedFactor * Time.deltaTime, 0f);
            }
            else if (side == "down")
            {
                transform.position = new Vector3(transform.position.x, transform.position.y + speed * speedFactor * Time.deltaTime, 0f);
            }
            else if (side == "left")
            {
                transform.position = new Vector3(transform.position.x + speed * speedFactor * Time.deltaTime, transform.position.y, 0f);
            }
            else if (side == "right")
            {
                transform.position = new Vector3(transform.position.x - speed * speedFactor * Time.deltaTime, transform.position.y, 0f);
            }
        }
    }

    private void Die()
    {
        if (dead)
        {
            if (deadTimer > 0f)
            {
                deadTimer -= Time.deltaTime;
            }
            else
            {
                // The delay lets the hit animation show first. Clearing dead and restoring
                // deadTimer readies the object for its next spawn from the pool.
                spawner.IncreaseSpeed();
                spawner.currentEnemies.Remove(gameObject);
                gameObject.SetActive(false);
                deadTimer = 0.3f;
                dead = false;
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Deadly")
        {
            IslandsManager.Instance.currentGameObject.ChangeScore(50);
            // Only the animator's "speed" parameter is halved here; the object itself stops
            // because Move skips dead enemies.
            GetComponentInChildren<Animator>().SetFloat("speed", 0.5f);
            dead = true;
            spawner.SpawnHit(transform.position);
            game.SpawnPoints(transform.position);
            game.hitSound.clip = game.hitBearClip;
            game.hitSound.Play();
        }
        if (other.tag == "Player")
        {
            game.bearSound.clip = game.bigRoarClip;
            game.bearSound.Play();
            game.vikingSound.clip = game.vikingDieClip;
            game.vikingSound.Play();
            game.walkSound.Stop();
            spawner.viking.dead = true;
            spawner.viking.GetComponent<Animator>().Play("viking_lose", 0, 0f);
            // Setting each speed to zero stops their movement, and the spawner stops spawning
            // because it checks viking.dead.
            foreach (GameObject obj in spawner.currentEnemies)
            {
                obj.GetComponentInChildren<Animator>().SetFloat("speed", 0.5f);
                obj.GetComponent<FIST_Enemy>().speed = 0;
            }
        }
    }
}
