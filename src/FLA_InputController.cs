/*
 * Turns mouse clicks into upward impulses on the ufo while the current game is running, and shows
 * a smoke puff under it for a short time after each click. Update keeps this object 500 units
 * ahead of the ufo on x, counts down the smoke timer, and calls Jump on a click that is not over
 * the pause button. The first jump also hands the ufo over to physics and gives it a forward speed
 * of 500.
 */
using DG.Tweening;
using UnityEngine;

public class FLA_InputController : MonoBehaviour
{
    public FLA_Ufo ufo;
    public GameObject smoke;
    public FLA_GameController game;
    private Rigidbody2D ufoRigidbody;
    /// <summary>
    /// Seconds the smoke stays visible after a jump. Jump sets it back to this value each time.
    /// </summary>
    private float smokeTimer = 0.833f;

    /// <summary>
    /// Init game.
    /// </summary>
    private void Start()
    {
        ufoRigidbody = ufo.GetComponent<Rigidbody2D>();

        smoke.SetActive(false);
    }

    private void Update()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            transform.position = new Vector3(ufo.transform.position.x + 500.0F, 0.0F, 0.0F);

            ControllSmoke();

            if (Input.GetMouseButtonDown(0) && !IslandsManager.Instance.currentGameObject.IsOverPauseButton())
            {
                Jump();
            }
        }
    }

    /// <summary>
    /// Show animation and sound when ufo is jumping.
    /// </summary>
    private void Jump()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            // While the body is still kinematic and the ufo is alive, this click starts the
            // flight: physics takes over and the body gets its starting forward velocity.
            if (ufoRigidbody.isKinematic && !ufo.isDead)
            {
                ufoRigidbody.isKinematic = false;
                ufo.isMoving = true;

                ufoRigidbody.velocity = new Vector2(500.0F, 0.0F);

                ufo.game.endGame = false;
            }

            if (!ufo.isDead)
            {
                // A ufo falling faster than 300 gets a larger upward impulse, 900 instead of 600,
                // so the jump can overcome the downward speed.
                if (ufoRigidbody.velocity.y <= -300.0F)
                {
                    ufoRigidbody.AddForce(new Vector2(1.0F, 900.0F), ForceMode2D.Impulse);
                }
                else
                {
                    ufoRigidbody.AddForce(new Vector2(1.0F, 600.0F), ForceMode2D.Impulse);
                }

                smoke.SetActive(true);
                smoke.GetComponent<Animator>().Play("smoke", 0, 0.0F);

                smokeTimer = 0.833F;

                game.steamSound.Play();
            }
        }
    }

    /// <summary>
    /// Hide animation under the ufo.
    /// </summary>
    private void ControllSmoke()
    {
        // The smoke counts down only while it is shown. It is hidden on the first frame the timer
        // is at 0 or below.
        if (smoke.activeSelf)
        {
            if (smokeTimer > 0.0F)
            {
                smokeTimer -= Time.deltaTime;
            }
            else
            {
                smoke.SetActive(false);
            }
        }
    }
}
