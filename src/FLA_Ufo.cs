/*
 * Drives the ufo each frame: its tilt, forward speed, distance from the start, collisions, candy
 * pickup and the candy bonus that decays over time. Update runs only while the current game is
 * running. It keeps the last velocity whose x did not drop in previousVelocity, and that value is
 * used to restore forward speed after slowdowns, after touching "bg" and on resume. A deadly
 * contact, by collision or by trigger, sets isDead, freezes the body and plays the explosion once.
 * A candy trigger adds to the game's candy score and removes the candy from game.currentCandies,
 * whose eyes ControllBonusPoints moves to match the current bonus.
 */
using DG.Tweening;
using UnityEngine;

public class FLA_Ufo : MonoBehaviour
{
    // Game manager.
    public FLA_GameController game;

    // Is ufo moving?
    public bool isMoving = false;

    // Is ufo destroyedy?
    public bool isDead = false;

    // Is ufo's moving closer?
    public bool gettingClose;

    // Is ufo rotating?
    public bool rotating;

    // Smoke animation.
    public GameObject smoke;

    // Explosion animation.
    public GameObject explosion;

    // Distance from start.
    public float travelledDistance;

    // How many candies is ufo collect.
    public int collectedCandies;

    // Coins for the candy.
    public int bonusPoints;

    /// <summary>
    /// Seconds left in the current bonus window. It restarts at 1.6 on each candy.
    /// </summary>
    public float bonusPointsTimer = 1.6F;

    // Ufo's velocity before collision.
    public Vector2 previousVelocity = Vector2.zero;

    // Start position X
    private float startPosX;

    /// <summary>
    /// Set only by PauseGame, and only once a game has started, so ResumeGame restores state only
    /// after a real pause.
    /// </summary>
    private bool wasPaused = false;
    private float prevAnimatorSpeed;
    private float prevExplosionAnimatorSpeed;

    private bool previousRunning = true;

    /// <summary>
    /// Init game.
    /// </summary>
    private void Start()
    {
        explosion.SetActive(false);

        travelledDistance = 0;
        collectedCandies = 0;

        startPosX = transform.position.x;
    }

    /// <summary>
    /// This function is called once per frame.
    /// </summary>
    private void Update()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            GetComponent<Animator>().SetBool("gettingClose", gettingClose);

            SetAngle();

            ControllBonusPoints();

            // Distance is measured from the x recorded in Start and clamped at 0, so moving left
            // of the start never gives a negative value.
            travelledDistance = transform.position.x - startPosX;

            if (travelledDistance < 0.0F)
            {
                travelledDistance = 0.0F;
            }

            // previousVelocity follows the body only while x speed does not drop. For a live ufo,
            // a drop below 500 is undone. For example, stored (500, 200) and current (450, -50)
            // reset the body to (500, 200), y included.
            if (GetComponent<Rigidbody2D>().velocity.x >= previousVelocity.x)
            {
                previousVelocity = GetComponent<Rigidbody2D>().velocity;
            }
            else
            {
                if (GetComponent<Rigidbody2D>().velocity.x < 500.0F && !isDead)
                {
                    GetComponent<Rigidbody2D>().velocity = previousVelocity;
                }
            }

            // A moving ufo whose x speed has fallen below 1 gets the stored velocity back.
            if (GetComponent<Rigidbody2D>().velocity.x < 1.0F && isMoving)
            {
                GetComponent<Rigidbody2D>().velocity = previousVelocity;
            }
        }
    }

    /// <summary>
    /// Undoes PauseGame. A live ufo gets physics and its stored velocity back, and the ufo,
    /// explosion and smoke animators run again.
    /// </summary>
    private void ResumeGame()
    {
        if (wasPaused)
        {
            if (!isDead)
            {
                GetComponent<Rigidbody2D>().isKinematic = false;
                GetComponent<Rigidbody2D>().velocity = previousVelocity;
            }

            GetComponent<Animator>().enabled = true;
            explosion.GetComponent<Animator>().enabled = true;
            smoke.GetComponent<Animator>().enabled = true;

            wasPaused = false;
        }
    }

    private void RestartGame()
    {
        wasPaused = false;
    }

    /// <summary>
    /// Zeroes the body's velocity but leaves previousVelocity alone. Update does not run while the
    /// game is stopped, so the stored value is still there for ResumeGame.
    /// </summary>
    private void PauseGame()
    {
        if (IslandsManager.Instance.currentGameObject.isGameStarted)
        {
            wasPaused = true;

            GetComponent<Rigidbody2D>().isKinematic = true;
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;

            GetComponent<Animator>().enabled = false;
            explosion.GetComponent<Animator>().enabled = false;
            smoke.GetComponent<Animator>().enabled = false;
        }
    }

    /// <summary>
    /// Show animation and sound when ufo getting collision.
    /// </summary>
    /// <param name="coll">Collider object.</param>
    private void OnCollisionEnter2D(Collision2D coll)
    {
        // The !isDead check makes the death sequence run only once. OnTriggerEnter2D repeats it
        // for trigger colliders.
        if (coll.gameObject.tag == "Deadly" && !isDead)
        {
            isDead = true;
            isMoving = false;

            GetComponent<Rigidbody2D>().isKinematic = true;
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;

            explosion.SetActive(true);
            explosion.GetComponent<Animator>().Play("explosion", 0, 0.0F);

            game.explosionSound.Play();
        }

        // Collision with background.
        if (coll.gameObject.name == "bg")
        {
            // Hitting "bg" keeps the stored forward speed and pushes y down by 200, so a y of 150
            // becomes -50.
            GetComponent<Rigidbody2D>().velocity = new Vector2(previousVelocity.x, GetComponent<Rigidbody2D>().velocity.y - 200.0F);

            game.hitWallSound.Play();
        }
    }

    /// <summary>
    /// Set ufo velocity after collision.
    /// </summary>
    /// <param name="coll">Collider object.</param>
    private void OnCollisionExit2D(Collision2D coll)
    {
        // Collision with background.
        if (coll.gameObject.name == "bg")
        {
            // On leaving "bg", an x speed that the contact lowered is raised back to the stored
            // one, and y is kept.
            if (GetComponent<Rigidbody2D>().velocity.x < previousVelocity.x)
            {
                GetComponent<Rigidbody2D>().velocity = new Vector2(previousVelocity.x, GetComponent<Rigidbody2D>().velocity.y);
            }
        }
    }

    /// <summary>
    /// Show animation and sound when ufo getting collision.
    /// </summary>
    /// <param name="other">Collider object.</param>
    private void OnTriggerEnter2D(Collider2D other)
    {
        // The collected flag keeps a candy from scoring twice while its destroy animation plays.
        if (other.tag == "PointsObject" && !other.GetComponent<FLA_Candy>().collected)
        {
            collectedCandies++;

            game.SpawnPoints(other.transform.position);

            // Bonus goes up by 10 and is capped at 20: 0 becomes 10, 10 becomes 20, 15 becomes 20.
            if (bonusPoints <= 10)
            {
                bonusPoints += 10;
            }
            else
            {
                bonusPoints = 20;
            }

            // The first candy of a streak adds candyPoints + 10. A second one inside the window
            // adds candyPoints + 20.
            game.summaryCandyPoints += game.candyPoints + bonusPoints;
            bonusPointsTimer = 1.6F;

            other.GetComponent<Animator>().enabled = true;
            other.GetComponent<Animator>().Play("destroyCandy",0,0.0F);
            other.transform.FindChild("candy_eye1").gameObject.SetActive(false);
            other.transform.FindChild("candy_eye2").gameObject.SetActive(false);
            other.GetComponent<FLA_Candy>().collected = true;

            game.currentCandies.Remove(other.gameObject);

            game.candySound.Play();
        }

        // Collision with obstacles.
        if (other.tag == "Deadly" && !isDead)
        {
            isDead = true;
            isMoving = false;

            GetComponent<Rigidbody2D>().isKinematic = true;
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;

            explosion.SetActive(true);
            explosion.GetComponent<Animator>().Play("explosion", 0, 0.0F);

            game.explosionSound.Play();
        }
    }

    /// <summary>
    /// Set animation angle.
    /// </summary>
    private void SetAngle()
    {
        // A change from not rising to rising tweens the angle to +5 degrees. A change from rising
        // at 100 or more to falling tweens it to -10. Otherwise the angle is velocity y / 40, so a
        // y of -400 gives -10 degrees. previousVelocity here is still the value stored before this
        // frame.
        if (GetComponent<Rigidbody2D>().velocity.y > 0.0F && previousVelocity.y <= 0.0F)
        {
            transform.DORotate(new Vector3(0.0F, 0.0F, 5.0F), 0.1F);
        }
        else
        {
            if (GetComponent<Rigidbody2D>().velocity.y < 0.0F && previousVelocity.y >= 100.0F)
            {
                transform.DORotate(new Vector3(0.0F, 0.0F, -10.0F), 0.1F);
            }
            else
            {
                transform.localEulerAngles = new Vector3(0.0F, 0.0F, GetComponent<Rigidbody2D>().velocity.y / 40.0F);
            }
        }
    }

    /// <summary>
    /// Controll bonus points.
    /// </summary>
    private void ControllBonusPoints()
    {
        if (bonusPoints > 0)
        {
            // Each band takes 5 off once. On entering a band the timer is pushed to at most the
            // band's lower edge, so the next frame is outside it. Starting from 20: about 0.8 s in
            // it becomes 15, near 0.4 s it becomes 10, and at 0 it becomes 0 and the timer is
            // reset to 1.6.
            if (bonusPointsTimer <= 0.8F && bonusPointsTimer > 0.77F)
            {
                bonusPointsTimer = Mathf.Min(bonusPointsTimer - Time.deltaTime, 0.77F);

                bonusPoints -= 5;
            }
            else if (bonusPointsTimer <= 0.4F && bonusPointsTimer > 0.37F)
            {
                bonusPointsTimer = Mathf.Min(bonusPointsTimer - Time.deltaTime, 0.37F);

                bonusPoints -= 5;
            }
            else
            {
                if (bonusPointsTimer > 0.0F)
                {
                    bonusPointsTimer -= Time.deltaTime;
                }
                else
                {
                    bonusPointsTimer = 1.6F;

                    bonusPoints = 0;
                }
            }
        }

        // A bonus of 20 puts the eyes at the far end of each Lerp, and 0 puts them at the start. A
        // bonus of 10 puts eye1 at (5, -10).
        float eyeLertpItem = bonusPoints / 20.0F;

        // Runs every frame, starting new 0.3 s eye tweens for each candy each time.
        foreach (GameObject candy in game.currentCandies)
        {
            candy.transform.FindChild("candy_eye1").DOLocalMove(Vector2.Lerp(new Vector2(20.0F, -30.0F), new Vector2(-10.0F, 10.0F), eyeLertpItem), 0.3F);
            candy.transform.FindChild("candy_eye2").DOLocalMove(Vector2.Lerp(new Vector2(-20.0F, -30.0F), new Vector2(10.0F, 10.0F), eyeLertpItem), 0.3F);
        }
    }
}
