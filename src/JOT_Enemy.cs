/*
 * Moves a pooled enemy sideways each frame and scores it when an arrow touches it. The spawner
 * sets speed, whose sign gives the direction, and the lane in occupiedSpace. On a hit the enemy
 * adds points for its lane, stops that lane's sound, frees its lane in the spawner and stays where
 * it is as dead.
 */
using UnityEngine;

public class JOT_Enemy : MonoBehaviour
{

    public bool moving = true;
    public bool dead;
    public float speed = 10;
    JOT_EnemySpawner spawner;
    JOT_GameController game;
    JOT_Balista balista;
    public int occupiedSpace = -1;
    SpriteRenderer bodySprite;
    /// <summary>
    /// Scales speed to units per second, so speed 6 moves 360 units per second.
    /// </summary>
    float speedFactor = 60;

    // Use this for initialization
    void Start()
    {
        game = GameObject.Find("game_root").GetComponent<JOT_GameController>();
        spawner = game.transform.FindChild("enemys").GetComponent<JOT_EnemySpawner>();
        balista = game.transform.FindChild("balista").GetComponent<JOT_Balista>();
        bodySprite = transform.FindChild("body").GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            Move();
        }
    }

    void Move()
    {
        if (moving)
        {
            transform.position = new Vector3(transform.position.x + speed * speedFactor * Time.deltaTime, transform.position.y, 0);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Deadly")
        {
            // Requiring a visible body ignores hits off screen, and dead stops the same enemy from
            // scoring twice.
            if (bodySprite.isVisible && !dead)
            {
                // The counter is raised before scoring, so the first hit uses hitCounter 1 and
                // earns no bonus.
                other.GetComponent<JOT_Arrow>().hitCounter++;
                int points = 0;
                if (occupiedSpace == 0)
                {
                    // With pointsForEnemy 100, lane 0 earns 100, lane 1 earns 150 and lane 2 earns
                    // 200, each plus 50 for every earlier enemy the same arrow hit.
                    points = int.Parse((game.pointsForEnemy + (game.pointsForEnemy / 2 * (other.GetComponent<JOT_Arrow>().hitCounter - 1))).ToString());
                    IslandsManager.Instance.currentGameObject.ChangeScore(points);
                    game.enemySound1.Stop();
                    game.hittedEnemy = gameObject;
                }
                else if (occupiedSpace == 1)
                {
                    points = int.Parse((game.pointsForEnemy * 1.5f + (game.pointsForEnemy / 2 * (other.GetComponent<JOT_Arrow>().hitCounter - 1))).ToString());
                    IslandsManager.Instance.currentGameObject.ChangeScore(points);
                    game.enemySound2.Stop();
                    game.hittedEnemy2 = gameObject;
                }
                else if (occupiedSpace == 2)
                {
                    points = int.Parse((game.pointsForEnemy * 2f + (game.pointsForEnemy / 2 * (other.GetComponent<JOT_Arrow>().hitCounter - 1))).ToString());
                    IslandsManager.Instance.currentGameObject.ChangeScore(points);
                    game.enemySound3.Stop();
                    game.hittedEnemy3 = gameObject;
                }
                // Ordinary arrows are spent on their first hit, while super arrows keep flying and
                // can collect the hit bonus.
                if (!other.GetComponent<JOT_Arrow>().isSuper)
                {
                    other.gameObject.SetActive(false);
                    balista.currentArrows.Remove(other.gameObject);
                }
                game.arrowSound.pitch = 1;
                game.arrowSound.clip = game.arrowHitClip;
                game.arrowSound.Play();
                game.ShowHit(transform.position, transform.localScale.y, occupiedSpace, points);
                // Removing the enemy here stops the spawner from charging a life when it later
                // leaves the screen, and frees its lane for new spawns.
                spawner.currentEnemys.Remove(gameObject);
                spawner.occupiedSpace.Remove(occupiedSpace);
                moving = false;
                dead = true;
                GetComponent<Animator>().SetFloat("speed", 0.5f);
            }
        }
    }
}
