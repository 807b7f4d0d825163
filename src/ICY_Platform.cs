/*
 * Runs a platform's breaking sequence and optional side-to-side motion in FixedUpdate while the
 * game runs. Setting destroyed from outside starts a 1.5 second sequence: the collider goes off
 * and particles burst, then emission stops partway. At the end the animator is rewound and frozen,
 * the collider is restored and the object is deactivated for reuse.
 */
using UnityEngine;

public class ICY_Platform : MonoBehaviour
{
    public bool destroyed = false;
    public bool moving = false;
    private bool emissionStarted = false;
    public float destroyTimer = 1.5f;
    private bool moveRight = false;

    // Use this for initialization
    void Start()
    {
        if (tag == "Deadly")
        {
            GetComponent<Animator>().speed = 0;
            transform.FindChild("particles").GetComponent<ParticleSystem>().SetEmission(false);
        }
    }

    void FixedUpdate()
    {
        if (!IslandsManager.Instance.currentGameObject.isRunning)
        {
            return;
        }
            DestroyPlatform();
        MovePlatform();
    }
    void DestroyPlatform()
    {
        if (destroyed)
        {
            // The untouched 1.5 value marks the first destroyed step; moving is cleared so a
            // breaking platform stops sliding.
            if (destroyTimer == 1.5f)
            {
                if(moving)
                {
                    moving = false;
                }
                GetComponent<Animator>().speed = 1;
                GetComponent<Animator>().Play("destroyPlatform", 0, 0);
                GetComponent<BoxCollider2D>().enabled = false;
                transform.FindChild("particles").GetComponent<ParticleSystem>().SetEmission(true);
                transform.FindChild("particles").GetComponent<ParticleSystem>().Play();
                emissionStarted = true;
                destroyTimer -= Time.deltaTime;
            }
            else if(destroyTimer < 0.75f && destroyTimer > 0.5f&&emissionStarted)
            {
                destroyTimer -= Time.deltaTime;
                emissionStarted = false;
                transform.FindChild("particles").GetComponent<ParticleSystem>().SetEmission(false);
            }
            else if (destroyTimer > 0)
            {
                destroyTimer -= Time.deltaTime;
            }
            else
            {
                destroyed = false;
                destroyTimer = 1.5f;
                GetComponent<Animator>().speed = 0;
                // Replaying at frame 0 with speed 0 rewinds the clip, so the platform looks whole
                // when it is reactivated.
                GetComponent<Animator>().Play("destroyPlatform", 0, 0);
                GetComponent<BoxCollider2D>().enabled = true;
                gameObject.SetActive(false);
            }
        }
    }

    void MovePlatform()
    {
        if (moving)
        {
            if(moveRight)
            {
                // Moves 10 units per physics step and turns once x reaches 300 or -300, so it can
                // overshoot by up to 10; moveRight starts false, so the first leg goes left.
                transform.position = new Vector3(transform.position.x + 10, transform.position.y);
                if(transform.position.x >= 300)
                {
                    moveRight = false;
                }
            }
            else
            {
                transform.position = new Vector3(transform.position.x - 10, transform.position.y);
                if (transform.position.x <= -300)
                {
                    moveRight = true;
                }
            }
        }
    }
}
