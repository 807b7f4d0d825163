/*
 * Drives one person from waving to a warned jump and a fall under physics. Landing on the
 * "pillows" object makes the body kinematic and, after a delay, walks the person toward one of two
 * collectors. Touching "fireman" scores 100, while touching either side wall removes the person
 * without points. The rigidbody is frozen while the minigame is paused, and its saved state is
 * restored on resume.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FPD_Person : MonoBehaviour
{
    public float delayBeforeJump = 5f;
    public float delayBeforeMoving = 1f;
    public GameObject[] collectors = new GameObject[2];
    public GameObject warning;
    public List<GameObject> humans; // тут будуть людьки
    private Animator animator;
    private bool walkingAway;
    private bool pause;
    /// <summary>
    /// The jump and landing code keep this in step, so resuming restores the body's current mode
    /// rather than an older one.
    /// </summary>
    private bool wasKinematic;
    private Vector2 velocityLast;

    private Vector2 velocity = Vector2.zero;
    private int whichWay;

    // Use this for initialization
    private void Start()
    {
        animator = gameObject.GetComponent<Animator>();

        animator.SetBool("Waving", true);
        animator.SetBool("Jumping", false);
        animator.SetBool("Landing", false);
        animator.SetBool("WalkAwayLeft", false);
        animator.SetBool("WalkAwayRight", false);

        StartCoroutine(waitBeforeJump());
    }

    // Update is called once per frame
    private void Update()
    {
        if (walkingAway)
        {
            // whichWay is 1 or 2, because the integer Range excludes 3. A value of 1 heads for the
            // first collector's x and 2 for the second's, keeping the current height. SmoothDamp
            // with a smoothing time of 2.5 slows the person as it nears.
            if (whichWay == 1)
            {
                transform.position = Vector2.SmoothDamp(transform.position, new Vector2(collectors[0].transform.position.x, transform.position.y), ref velocity, 2.5f);
                animator.Play("WalkAwayLeft");
            }
            if (whichWay == 2)
            {
                animator.Play("WalkAwayRight");
                transform.position = Vector2.SmoothDamp(transform.position, new Vector2(collectors[1].transform.position.x, transform.position.y), ref velocity, 2.5f);
            }
        }
        if (IslandsManager.Instance.currentGameObject.isGamePaused)
        {
            // Velocity is captured only on the first paused frame; later paused frames would read
            // the zero written here.
            if (!pause)
            {
                wasKinematic = gameObject.GetComponent<Rigidbody2D>().isKinematic;
                velocityLast = gameObject.GetComponent<Rigidbody2D>().velocity;
                gameObject.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            }
            gameObject.GetComponent<Rigidbody2D>().isKinematic = true;
            pause = true;
        }

        if (!IslandsManager.Instance.currentGameObject.isGamePaused && pause)
        {
            pause = false;
            gameObject.GetComponent<Rigidbody2D>().isKinematic = wasKinematic;
            gameObject.GetComponent<Rigidbody2D>().velocity = velocityLast;
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.name.Equals("pillows"))
        {
            animator.Play("Landing");
            gameObject.GetComponent<Rigidbody2D>().isKinematic = true;
            wasKinematic = true;
            whichWay = UnityEngine.Random.Range(1, 3);
            StartCoroutine(waitBeforeMove());
        }

        if (other.gameObject.name.Equals("fireman"))
        {
            Destroy(gameObject);
            IslandsManager.Instance.currentGameObject.ChangeScore(100);
            humans.Remove(gameObject);
        }

        // Like the fireman case, the side walls also drop the person from the shared humans list.
        if (other.gameObject.name.Equals("leftside") || other.gameObject.name.Equals("rightside"))
        {
            Destroy(gameObject);
            humans.Remove(gameObject);
        }
    }

    private IEnumerator waitBeforeMove()
    {
        yield return new WaitForSeconds(delayBeforeMoving);
        walkingAway = true;
        StopCoroutine(waitBeforeMove());
    }

    private IEnumerator waitBeforeJump()
    {
        // With the default of 5, the warning shows after 3 seconds and stays for 2. The jump
        // animation then gets 0.25 seconds before gravity takes over.
        yield return new WaitForSeconds(delayBeforeJump - 2);
        warning.SetActive(true);
        yield return new WaitForSeconds(delayBeforeJump - 3);
        warning.SetActive(false);
        animator.Play("Jumping");
        yield return new WaitForSeconds(0.25f);
        gameObject.GetComponent<Rigidbody2D>().isKinematic = false;
        wasKinematic = false;
        StopCoroutine(waitBeforeJump());
    }
}
