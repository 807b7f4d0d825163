/*
 * Moves the current platform sideways by touch drag, limited to a range that depends on the
 * platform's mode (short, extended or normal), and makes two cavemen follow it at fixed offsets.
 * While the drag is far from the platform, their leg animators run. Update keeps the three
 * platform variants on the current platform's position and parents resting balls to it so they
 * ride along. A press sets ballReady only if the platform has a child tagged "Interactive", and
 * the release launches balls at an angle set by where each ball sits on the platform. ShootBall
 * clears ballReady after one launch, so each release launches at most one ball.
 */
using static Minigame;
using UnityEngine;

public class ARK_InputController : MonoBehaviour
{
    /// <summary>
    /// Source of the shared state read here: platforms, cavemen, balls, mode flags, speeds and
    /// sounds.
    /// </summary>
    public ARK_GameController game;
    /// <summary>
    /// Set by OnMouseDown and consumed by ShootBall, which clears it after a launch.
    /// </summary>
    public bool ballReady;
    /// <summary>
    /// Caveman x offsets from the drag target. The "short" pair applies only when game.shorten is
    /// set, so extended mode uses the normal pair.
    /// </summary>
    public float normalXCaveman1 = -120;
    public float normalXCaveman2 = 107;
    public float shortXCaveman1 = -88;
    public float shortXCaveman2 = 80;
    /// <summary>
    /// Allowed platform x range for each mode, passed to UpdatePosition by OnMouseDrag.
    /// </summary>
    float normalMin = -365;
    float normalMax = 370;
    float shortMin = -425;
    float shortMax = 425;
    float extendedMin = -310;
    float extendedMax = 310;
    /// <summary>
    /// SmoothDamp's running velocity, carried between frames and passed by ref to every SmoothDamp
    /// call in UpdatePosition.
    /// </summary>
    public Vector3 velocity = Vector3.zero;

    void Start()
    {
    }

    void Update()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            // Sync the variants first so all three platforms share the current platform's x this
            // frame.
            UpdatePlatformsPosition();

            foreach (ARK_Ball ball in game.balls)
            {
                // A resting ball is parented to the platform so it moves with it. The parent check
                // skips reassigning a parent that is already set.
                if (!ball.moving && ball.transform.parent != game.currentPlatform.transform)
                {
                    ball.transform.parent = game.currentPlatform.transform;
                }
            }
        }
    }

    private void OnMouseDown()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            // This only ever sets ballReady; it never clears it.
            foreach (Transform child in game.currentPlatform.transform)
            {
                if (child.CompareTag("Interactive"))
                {
                    ballReady = true;
                }
            }
        }
    }

    private void OnMouseDrag()
    {
        if (IslandsManager.Instance.currentGame.isRunning)
        {
            // The position comes from touch 0, not the mouse, converted to world space.
            var posTouch = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
            // shorten is checked before extended, so the short range wins if both are set.
            if (game.shorten)
            {
                UpdatePosition(shortMin, shortMax, posTouch);
            }
            else if (game.extended)
            {
                UpdatePosition(extendedMin, extendedMax, posTouch);
            }
            else
            {
                UpdatePosition(normalMin, normalMax, posTouch);
            }
        }
    }

    /// <summary>
    /// Inside (min, max) the platform eases toward the finger's x. Beyond either bound it eases
    /// toward that bound instead. Example in normal mode: finger at -400 is below -365, so the
    /// platform targets -365, caveman1 targets -485 and caveman2 targets -258.
    /// </summary>
    void UpdatePosition(float min, float max, Vector2 screen)
    {
        if (screen.x < max && screen.x > min)
        {
            // Five-unit dead zone around the platform's x. Example: platform at 100 and finger at
            // 103 stops the legs, while a finger at 106 starts them.
            if (screen.x >= game.currentPlatform.transform.position.x + 5 || screen.x <= game.currentPlatform.transform.position.x - 5)
            {
                // Only caveman1's animator is checked; caveman2's is enabled alongside it.
                if (!game.caveman1.transform.FindChild("legs").GetComponent<Animator>().enabled)
                {
                    game.caveman1.transform.FindChild("legs").GetComponent<Animator>().enabled = true;
                    game.caveman2.transform.FindChild("legs").GetComponent<Animator>().enabled = true;
                }
            }
            else
            {
                game.caveman1.transform.FindChild("legs").GetComponent<Animator>().enabled = false;
                game.caveman2.transform.FindChild("legs").GetComponent<Animator>().enabled = false;
            }

            // Eases toward the target x with 0.15 s smoothing, keeping the current y and forcing z
            // to 0.
            game.currentPlatform.transform.position = Vector3.SmoothDamp(game.currentPlatform.transform.position, new Vector3(screen.x, game.currentPlatform.transform.position.y, 0), ref velocity, 0.15f);
            if (!game.shorten)
            {
                game.caveman1.transform.position = Vector3.SmoothDamp(game.caveman1.transform.position, new Vector3(screen.x + normalXCaveman1, game.caveman1.transform.position.y, 0), ref velocity, 0.15f);
                game.caveman2.transform.position = Vector3.SmoothDamp(game.caveman2.transform.position, new Vector3(screen.x + normalXCaveman2, game.caveman2.transform.position.y, 0), ref velocity, 0.15f);
            }
            else
            {
                game.caveman1.transform.position = Vector3.SmoothDamp(game.caveman1.transform.position, new Vector3(screen.x + shortXCaveman1, game.caveman1.transform.position.y, 0), ref velocity, 0.15f);
                game.caveman2.transform.position = Vector3.SmoothDamp(game.caveman2.transform.position, new Vector3(screen.x + shortXCaveman2, game.caveman2.transform.position.y, 0), ref velocity, 0.15f);
            }
        }
        else if (screen.x < min)
        {
            // Here the dead zone compares the platform's own x with the bound, since the target is
            // the bound and not the finger.
            if (game.currentPlatform.transform.position.x >= min + 5 || game.currentPlatform.transform.position.x <= min - 5)
            {
                if (!game.caveman1.transform.FindChild("legs").GetComponent<Animator>().enabled)
                {
                    game.caveman1.transform.FindChild("legs").GetComponent<Animator>().enabled = true;
                    game.caveman2.transform.FindChild("legs").GetComponent<Animator>().enabled = true;
                }
            }
            else
            {
                game.caveman1.transform.FindChild("legs").GetComponent<Animator>().enabled = false;
                game.caveman2.transform.FindChild("legs").GetComponent<Animator>().enabled = false;
            }
            // Pins the target at the lower bound while the finger is past it.
            game.currentPlatform.transform.position = Vector3.SmoothDamp(game.currentPlatform.transform.position, new Vector3(min, game.currentPlatform.transform.position.y, 0), ref velocity, 0.15f);
            if (!game.shorten)
            {
                game.caveman1.transform.position = Vector3.SmoothDamp(game.caveman1.transform.position, new Vector3(min + normalXCaveman1, game.caveman1.transform.position.y, 0), ref velocity, 0.15f);
                game.caveman2.transform.position = Vector3.SmoothDamp(game.caveman2.transform.position, new Vector3(min + normalXCaveman2, game.caveman2.transform.position.y, 0), ref velocity, 0.15f);
            }
            else
            {
                game.caveman1.transform.position = Vector3.SmoothDamp(game.caveman1.transform.position, new Vector3(min + shortXCaveman1, game.caveman1.transform.position.y, 0), ref velocity, 0.15f);
                game.caveman2.transform.position = Vector3.SmoothDamp(game.caveman2.transform.position, new Vector3(min + shortXCaveman2, game.caveman2.transform.position.y, 0), ref velocity, 0.15f);
            }
        }
        else if (screen.x > max)
        {
            // Same dead-zone test against the upper bound.
            if (game.currentPlatform.transform.position.x >= max + 5 || game.currentPlatform.transform.position.x <= max - 5)
            {
                if (!game.caveman1.transform.FindChild("legs").GetComponent<Animator>().enabled)
                {
                    game.caveman1.transform.FindChild("legs").GetComponent<Animator>().enabled = true;
                    game.caveman2.transform.FindChild("legs").GetComponent<Animator>().enabled = true;
                }
            }
            else
            {
                game.caveman1.transform.FindChild("legs").GetComponent<Animator>().enabled = false;
                game.caveman2.transform.FindChild("legs").GetComponent<Animator>().enabled = false;
            }
            // Pins the target at the upper bound.
            game.currentPlatform.transform.position = Vector3.SmoothDamp(game.currentPlatform.transform.position, new Vector3(max, game.currentPlatform.transform.position.y, 0), ref velocity, 0.15f);
            if (!game.shorten)
            {
                game.caveman1.transform.position = Vector3.SmoothDamp(game.caveman1.transform.position, new Vector3(max + normalXCaveman1, game.caveman1.transform.position.y, 0), ref velocity, 0.15f);
                game.caveman2.transform.position = Vector3.SmoothDamp(game.caveman2.transform.position, new Vector3(max + normalXCaveman2, game.caveman2.transform.position.y, 0), ref velocity, 0.15f);
            }
            else
            {
                game.caveman1.transform.position = Vector3.SmoothDamp(game.caveman1.transform.position, new Vector3(max + shortXCaveman1, game.caveman1.transform.position.y, 0), ref velocity, 0.15f);
                game.caveman2.transform.position = Vector3.SmoothDamp(game.caveman2.transform.position, new Vector3(max + shortXCaveman2, game.caveman2.transform.position.y, 0), ref velocity, 0.15f);
            }
        }
    }

    private void OnMouseUp()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            // Releasing always stops the walking animation, even if no ball launches.
            game.caveman1.transform.FindChild("legs").GetComponent<Animator>().enabled = false;
            game.caveman2.transform.FindChild("legs").GetComponent<Animator>().enabled = false;

            // Each ball is offered a launch, but ballReady falls to false after the first launch.
            foreach (ARK_Ball ball in game.balls)
            {
                ShootBall(ball);
            }
        }
    }

    public void ShootBall(ARK_Ball ball)
    {
        // Needs a resting ball and a press on a platform that had an Interactive child.
        if (!ball.moving && ballReady)
        {
            // The ball's offset from the platform centre is divided by the current mode's platform
            // length. Example: 50 units right on a length of 200 gives 0.25, so the direction
            // (0.25, 1) normalises to about (0.243, 0.970). A centred ball goes straight up.
            float normalisedDirection = 0;
            if (game.shorten)
            {
                normalisedDirection = (ball.transform.position.x - game.currentPlatform.transform.position.x) / game.shortPlatformLength;
            }
            else if (game.extended)
            {
                normalisedDirection = (ball.transform.position.x - game.currentPlatform.transform.position.x) / game.extendedPlatformLength;
            }
            else
            {
                normalisedDirection = (ball.transform.position.x - game.currentPlatform.transform.position.x) / game.normalPlatformLength;
            }

            // Reparent to the game object so later platform motion no longer carries the ball.
            ball.transform.parent = game.transform;
            Vector2 velocity = new Vector2(normalisedDirection, 1).normalized;

            // Switch the ball to dynamic physics before giving it velocity, so it moves under the
            // physics engine.
            ball.GetComponent<Rigidbody2D>().isKinematic = false;
            ball.GetComponent<Rigidbody2D>().velocity = velocity * game.speed;
            ball.moving = true;
            // Shows the trail only while the ball is in flight.
            ball.transform.FindChild("trail").gameObject.SetActive(true);
            ballReady = false;

            // The sound depends on whether glue mode is active.
            if (game.glued)
            {
                game.ballSound.clip = game.hitGlue;
                game.ballSound.Play();
            }
            else
            {
                game.ballSound.clip = game.hitPlatform;
                game.ballSound.Play();
            }
        }
    }

    /// <summary>
    /// Keeps the platforms not in use under the active one, so a mode switch keeps the player's
    /// position.
    /// </summary>
    void UpdatePlatformsPosition()
    {
        game.platformExtended.transform.position = game.currentPlatform.transform.position;
        game.platformNormal.transform.position = game.currentPlatform.transform.position;
        game.platformShort.transform.position = game.currentPlatform.transform.position;
    }
}
