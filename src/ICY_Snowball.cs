/*
 * Handles a snowball's impact and cleanup. OnCollisionEnter2D marks the ball destroyed when it
 * hits the Player or an object named left or right, and it picks a sound. Update then runs
 * DestroySnowBall, which plays the destroy clip and pushes the fox sideways if it was hit. After
 * 0.5 seconds the ball's sprite and collider are turned off and its flags cleared, while the
 * object stays active.
 */
using UnityEngine;

public class ICY_Snowball : MonoBehaviour
{
    public bool destroyed = false;
    public bool moving = true;
    public bool playerHitted = false;
    private float destroyTimer = 0.5f;
    private ICY_GameController game;

    // Use this for initialization
    void Start ()
    {
        GetComponent<Animator>().speed = 0;
        game = GameObject.Find("game_root").GetComponent<ICY_GameController>();
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (!IslandsManager.Instance.currentGameObject.isRunning)
        {
            return;
        }
        DestroySnowBall();
	}

    void DestroySnowBall()
    {
        if(destroyed)
        {
            // 0.5 is the untouched start value, so this branch runs once per impact; the collision
            // handler resets the timer to re-arm it.
            if (destroyTimer == 0.5f)
            {
                GetComponent<Animator>().speed = 1;
                GetComponent<Animator>().Play("destroy_snowball", 0, 0);
                destroyTimer -= Time.deltaTime;
                if(playerHitted&&!GetComponentInParent<ICY_Cannon>().game.snowballProtection)
                {
                    // wall 0 pushes the fox toward +x and wall 1 toward -x with a 1000 impulse;
                    // any other value pushes nothing but still sets Pushed.
                    if(GetComponentInParent<ICY_Cannon>().wall == 0)
                    {
                        GetComponentInParent<ICY_Cannon>().game.fox.GetComponent<Rigidbody2D>().AddForce(new Vector2(1000,0),ForceMode2D.Impulse);
                    }
                    else if(GetComponentInParent<ICY_Cannon>().wall == 1)
                    {
                        GetComponentInParent<ICY_Cannon>().game.fox.GetComponent<Rigidbody2D>().AddForce(new Vector2(-1000, 0), ForceMode2D.Impulse);
                    }
                    GetComponentInParent<ICY_Cannon>().game.fox.Pushed = true;
                }
            }
            else if(destroyTimer > 0)
            {
                destroyTimer -= Time.deltaTime;               
            }
            else
            {
                // Pushed is cleared here even when no push happened.
                GetComponentInParent<ICY_Cannon>().game.fox.Pushed = false;
                GetComponent<SpriteRenderer>().enabled = false;
                GetComponent<CircleCollider2D>().enabled = false;
                GetComponent<Animator>().speed = 0;
                GetComponent<Animator>().Play("destroy_snowball", 0, 0);
                destroyTimer = 0.5f;
                destroyed = false;
                playerHitted = false;
            }
        }
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.name == "right" || coll.gameObject.name == "left")
        {
            destroyTimer = 0.5f;
            playerHitted = false;
            destroyed = true;
            moving = false;
            if(!game.snowballSound.isPlaying)
            {
                game.snowballSound.clip = game.snowballWall;
                game.snowballSound.Play();
            }
        }
        // The destroyed check ignores a player touch after a wall hit until the ball resets.
        if (coll.gameObject.tag == "Player" && !destroyed)
        {
            destroyTimer = 0.5f;
            destroyed = true;
            moving = false;
            playerHitted = true;
            // The player sound may cut off a playing wall sound but never a playing player sound.
            if (!game.snowballSound.isPlaying || game.snowballSound.clip == game.snowballWall)
            {
                game.snowballSound.clip = game.snowballPlayer;
                game.snowballSound.Play();
            }
        }
    }
}
