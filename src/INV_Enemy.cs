/*
 * Runs one enemy's shooting timer and explosion. Update counts the timer down only while the enemy
 * is left of x 200, then sets shooting for INV_EnemiesSpawner to turn into a bullet. After an
 * explosion it hides the enemy for 0.9 seconds and sets canRemove so the spawner deactivates it.
 */
using UnityEngine;

public class INV_Enemy : MonoBehaviour 
{
    public int id;
    
    public bool shooting;
    public bool canRemove;

    public bool explosion;
    public bool treeHit;
    public bool playerHit;
    public GameObject bulletToDestroy;

    /// <summary>
    /// Starts at 2 seconds, but INV_EnemiesSpawner overwrites it on each spawn.
    /// </summary>
    public float shootTimer = 2;
    private float explodeTimer = 0.9f;

    private INV_GameController game;

    private void Start()
    {
        game = GameObject.Find("game_root").GetComponent<INV_GameController>();
    }

    private void Update()
    {
        if(IslandsManager.Instance.currentGame.isRunning)
        {
            if(shootTimer > 0 && !explosion)
            {
                if(transform.position.x < 200)
                {
                    shootTimer -= Time.deltaTime;
                }
            }
            else if(shootTimer <= 0 && !explosion)
            {
                if(transform.position.x < 200)
                {
                    shooting = true;
                    // Integer division of 15 to 34 by 5 gives the next interval as 3 to 6 whole
                    // seconds.
                    shootTimer = Random.Range(15,35)/5;
                }
            }

            if(explosion)
            {
                GetComponent<SpriteRenderer>().enabled = false;
                transform.FindChild("chopper").gameObject.SetActive(false);

                if(explodeTimer > 0)
                {
                    explodeTimer -= Time.deltaTime;
                }
                else
                {
                    // explosion is cleared before the spawner retires the object, so a reused
                    // pooled enemy starts without it.
                    canRemove = true;
                    explodeTimer = 0.9f;
                    explosion = false;
                }
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.tag == "Player") 
        {
            Explode();

            // Player-tagged hits score by type: 125 for 0, 75 for 1, 100 for 2.
            if(id == 0)
            {
                IslandsManager.Instance.currentGameObject.ChangeScore(125);
            }
            else if(id == 1)
            {
                IslandsManager.Instance.currentGameObject.ChangeScore(75);
            }
            else if(id == 2)
            {
                IslandsManager.Instance.currentGameObject.ChangeScore(100);
            }
        }
        if(other.tag == "Safe") 
        {
            Explode();
        }
        // An Interactive collider also blows up the game's player.
        if(other.tag == "Interactive") 
        {
            Explode();
            game.player.Explode();
        }
    }

    public void Explode()
    {
        transform.FindChild("explosion").gameObject.SetActive(true);
        transform.FindChild("explosion").GetComponent<Animator>().Play("explosion",0,0);

        if(id == 0) 
        {
            transform.FindChild("explosion").localScale = new Vector3(0.6f,0.6f);
            // The explosion sound is shared, so its volume is set per type just before it plays.
            game.enemyExplosionSound.volume = 0.6f;
        }
        else if(id == 1) 
        {
            transform.FindChild("explosion").localScale = new Vector3(0.9f,0.9f);
            game.enemyExplosionSound.volume = 0.9f;
        }
        else if(id == 2) 
        {
            transform.FindChild("explosion").localScale = new Vector3(0.7f,0.7f);
            game.enemyExplosionSound.volume = 0.7f;
        }

        explosion = true;

        game.enemyExplosionSound.Play();
    }
}
