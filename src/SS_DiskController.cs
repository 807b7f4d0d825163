using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Drives the disk during a round: rotation, bounce physics on water, camera and scenery scroll,
/// effects, scoring and ending after sinking.
/// </summary>
public class SS_DiskController : MonoBehaviour
{
    public SS_BackgroundLoop background;
    public SS_InputController input;
    public SS_LaucherController launcher;

    public Animator splash;
    public Animator bubbles;
    public Animator waves;

    public Text jumpsText;
    public TextMesh distanceText;

    public bool moving;
    public bool rotating;

    public int jumpsCounter;
    bool showBubbles = true;

    float animationWavesTime = 0.42f;
    float animationSplashTime = 0.35f;
    float animationBubblesTime = 1.5f;

    bool showWaves;
    bool showSplash;
    bool fading = false;
    bool ending = false;

    float speedFadeTimer = 0.1f;
    float endTimer = 1.55f;

    int jumpsPoints;
    int distancePoints;
    int i;
    public float travelledDistance;
    public float startDiskX;

    float stars;
    float currentBounceY;
    float angle;
    float startAngle;
    float startYForce;
    float waterFactor;

    float difficulty;

    Vector3 pauseVelocity;
    Vector3 velocity;


    void Start ()
    {
        // Difficulty scales distance points.
        difficulty = IslandsManager.Instance.currentGameObject.GetDifficultyInversedLerp(0.5f, 1.5f);
        splash.GetComponent<SpriteRenderer>().enabled = false;
        splash.transform.FindChild("points").FindChild("points").GetComponent<Text>().enabled = false;
        bubbles.gameObject.SetActive(false);
        waves.gameObject.SetActive(false);
        showBubbles = true;
        startDiskX = transform.position.x;
        // -470 is the water baseline; currentBounceY tracks the highest y since the last bounce,
        // and its rise above this sets speed loss.
        currentBounceY = -470f;
        waterFactor = 100f;
    }
	
	void Update ()
    {
        // Only while running and also running last frame; the frame after a resume goes to the
        // branch that restores the saved velocity.
        if (IslandsManager.Instance.currentGame.isRunning && input.previousRunning)
        {
            startAngle = launcher.barrell.transform.eulerAngles.z;
            startYForce = 50f * (launcher.shootDirection.y - 0.0872f);

            velocity = GetComponent<Rigidbody2D>().velocity;

            if (currentBounceY < transform.position.y)
            {
                currentBounceY = transform.position.y;
            }

            stars = IslandsManager.Instance.currentGameObject.GetStars();
            UpdateTexts();

            if (moving)
            {
                // Drains 2 units of horizontal speed each frame, so flights always end.
                GetComponent<Rigidbody2D>().velocity = new Vector2(velocity.x - 2f, velocity.y);
                transform.FindChild("rotation").gameObject.SetActive(true);

                i++;
                if (startAngle <= 360f && startAngle > 300f)
                {
                    // Angles in 300 to 360 are read as negative tilt; the 1.5 factor and the
                    // per-frame 0.0075 drift tip the nose down over time.
                    angle = -(360f - startAngle) * 1.5f - 0.0075f * i;
                }
                else
                {
                    angle = startAngle * 1.5f - 0.0075f * i;
                }

                transform.DORotate(new Vector3(0f, 0f, angle), 0.05f).SetEase(Ease.Linear);
            }
            else
            {
                transform.FindChild("rotation").gameObject.SetActive(false);
                transform.localEulerAngles = Vector3.zero;
            }

            // The camera and scenery follow only while x speed exceeds 50 and the flight is not
            // steeper than 2:1.
            if (transform.position.x > 0f && velocity.x > 50f && Mathf.Abs(velocity.y) <= 2f * velocity.x)
            {
                MoveCamera();
            }
            else if (transform.position.x > 0f && moving)
            {
                StopDisk();
            }
            else if (velocity.x < 50f || Mathf.Abs(velocity.y) > 2f * velocity.x && transform.position.y < -380f)
            {
                if (moving)
                {
                    StopDisk();
                }
            }

            HandleAnimations();
            SpeedEffect();

            // All three star bands apply the same formula.
            if (stars >= 0f && stars < 1f)
            {
                // With difficulty 1, 5000 units travelled give 50 points.
                distancePoints = (int)((travelledDistance * difficulty) / 100f);
                IslandsManager.Instance.currentGameObject.SetScore(jumpsPoints + distancePoints);
            }
            else if (stars >= 1f && stars < 2f)
            {
                distancePoints = (int)((travelledDistance * difficulty) / 100f);
                IslandsManager.Instance.currentGameObject.SetScore(jumpsPoints + distancePoints);
            }
            else if (stars >= 2f)
            {
                distancePoints = (int)((travelledDistance * difficulty) / 100f);
                IslandsManager.Instance.currentGameObject.SetScore(jumpsPoints + distancePoints);
            }

            // After sinking, waits 1.55 seconds so bubbles can play before ending the round as not
            // won.
            if (ending)
            {
                if (endTimer > 0f)
                {
                    endTimer -= Time.deltaTime;
                }
                else
                {
                    IslandsManager.Instance.currentGameObject.EndGame(false);
                }
            }

            // Saved each running frame so a pause can restore it.
            pauseVelocity = GetComponent<Rigidbody2D>().velocity;
        }
        else if (IslandsManager.Instance.currentGame.isRunning && !input.previousRunning)
        {
            GetComponent<Rigidbody2D>().velocity = pauseVelocity;

            if (moving)
            {
                GetComponent<Rigidbody2D>().isKinematic = false;
            }
        }

        if (!IslandsManager.Instance.currentGame.isRunning)
        {
            GetComponent<Rigidbody2D>().velocity = Vector3.zero;
            // Frozen while not running; velocity comes back from pauseVelocity.
            GetComponent<Rigidbody2D>().isKinematic = true;
        }
    }

    void RestartGame()
    {
        input.forceBar.transform.FindChild("bar").GetComponent<Image>().enabled = false;
        input.forceBar.transform.FindChild("bar").FindChild("pointer").gameObject.SetActive(false);
        input.forceBar.transform.FindChild("frame").GetComponent<Image>().enabled = false;

        input.barTimer = -0.25f;
        launcher.jumpsPanel.SetActive(false);

        background.distanceCounter = 0;
        ResetDisk();
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.tag == "Safe" && velocity.x > 50f)
        {
            if (Mathf.Abs(velocity.y) <= 2f * velocity.x || transform.position.y >= -380f)
            {
                // The first bounce counts as coming from at most -430, so a low launch is not a
                // sink.
                if (jumpsCounter == 0 && currentBounceY < -430f)
                {
                    currentBounceY = -430f;
                }

                // A bounce fails, and the disk sinks, when it has risen too little or the angles
                // fall in these ranges.
                if (currentBounceY < -430f || (angle <= 360f && angle >= 50f || (angle <= 0f || startAngle < 350f && startAngle >= 50f)))
                {
                    StopDisk();
                    launcher.hitWaterSound.Play();
                    launcher.sinkSound.Play();
                }
                else
                {
                    waves.transform.position = new Vector3(transform.position.x, -479f);

                    if (velocity.x > 500f && !showSplash)
                    {
                        splash.GetComponent<SpriteRenderer>().enabled = true;
                        splash.transform.FindChild("points").FindChild("points").GetComponent<Text>().enabled = true;
                        splash.Play("splash", 0, 0f);
                        showSplash = true;
                    }
                    else if (!showSplash)
                    {
                        splash.transform.FindChild("points").FindChild("points").GetComponent<Text>().enabled = true;
                    }

                    if (!showWaves)
                    {
                        waves.gameObject.SetActive(true);
                        waves.Play("waves", 0, 0f);
                        showWaves = true;
                    }

                    jumpsCounter++;
                    launcher.hitWaterSound.Play();

                    if (stars >= 0f && stars < 1f)
                    {
                        jumpsPoints = jumpsPoints + 250;
                    }
                    else if (stars >= 1f && stars < 2f)
                    {
                        jumpsPoints = jumpsPoints + 250;
                    }
                    else if (stars >= 2f)
                    {
                        jumpsPoints = jumpsPoints + 250;
                    }

                    if (startYForce < -1f)
                    {
                        startYForce = -1f;
                    }
                    // Loss grows with height since the last bounce, divided by launch speed.
                    // Height 40 above -470 and speed 400000 give 20, which is raised to the floor
                    // of 50.
                    float bounceSpeedLoss = Mathf.Abs(currentBounceY + 470f) / 2f * 400000f / input.speed;
                    // Steeper launches lose more; faster disks lose less.
                    float fallSpeedLoss = Mathf.Pow(startYForce, 2f) * waterFactor / (velocity.x / 500f);

                    if (bounceSpeedLoss < 50f)
                    {
                        bounceSpeedLoss = 50f;
                    }

                    // The vertical velocity is reflected and lowered by fallSpeedLoss.
                    GetComponent<Rigidbody2D>().velocity = new Vector2(velocity.x - bounceSpeedLoss, -velocity.y - fallSpeedLoss);
                    currentBounceY = -470f;
                }
            }
        }
    }

    /// <summary>
    /// Turns off water colliders so the hidden disk no longer hits water, then starts the ending
    /// timer.
    /// </summary>
    void StopDisk()
    {
        foreach (GameObject g in background.currentSwamps2)
        {
            g.GetComponent<BoxCollider2D>().enabled = false;
        }

        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        GetComponent<Rigidbody2D>().isKinematic = true;
        transform.DORotate(new Vector3(0f, 0f, 0f), 0.05f);
        GetComponent<SpriteRenderer>().enabled = false;
        bubbles.gameObject.SetActive(true);

        moving = false;
        ending = true;
    }

    void HandleAnimations()
    {
        splash.transform.position = new Vector3(transform.position.x, -450f);
        bubbles.transform.position = new Vector3(transform.position.x, -520f);

        if (waves.gameObject.activeSelf)
        {
            if (animationWavesTime > 0f)
            {
                animationWavesTime = animationWavesTime - Time.deltaTime;
            }
            else
            {
                waves.gameObject.SetActive(false);
                animationWavesTime = 0.42f;
                showWaves = false;
            }
        }

        if (splash.GetComponent<SpriteRenderer>().enabled || splash.transform.FindChild("points").FindChild("points").GetComponent<Text>().enabled)
        {
            if (animationSplashTime > 0f)
            {
                animationSplashTime = animationSplashTime - Time.deltaTime;
            }
            else
            {
                splash.GetComponent<SpriteRenderer>().enabled = false;
                splash.transform.FindChild("points").FindChild("points").GetComponent<Text>().enabled = false;
                animationSplashTime = 0.35f;
                showSplash = false;
            }
        }

        if (bubbles.gameObject.activeSelf && showBubbles)
        {
            // Exact 1.5 marks the first frame, starting the clip once; the timer then counts down
            // to its 0 reset.
            if (animationBubblesTime == 1.5f)
            {
                bubbles.Play("bubbles", 0, 0f);
                animationBubblesTime = animationBubblesTime - Time.deltaTime;
            }
            else if (animationBubblesTime > 0f && animationBubblesTime < 1.6f)
            {
                animationBubblesTime = animationBubblesTime - Time.deltaTime;
            }
            else
            {
                bubbles.gameObject.SetActive(false);
                showBubbles = false;
                animationBubblesTime = 1.5f;
            }
        }
        else if (bubbles.gameObject.activeSelf && !showBubbles)
        {
            bubbles.gameObject.SetActive(false);
        }
    }

    void MoveCamera()
    {
        Camera.main.transform.position = new Vector3(transform.position.x, 0f, -10f);
        background.MoveBackground(transform.GetComponent<Rigidbody2D>().velocity.x);
    }

    void UpdateTexts()
    {
        travelledDistance = (transform.position.x - startDiskX);
        // Less than 50 units, one shown step, counts as zero.
        if (travelledDistance / 50f < 1f)
        {
            travelledDistance = 0f;
        }
        jumpsText.text = jumpsCounter.ToString();
    }

    public void ResetDisk()
    {
        launcher.rotating = true;

        pauseVelocity = Vector2.zero;
        GetComponent<Rigidbody2D>().velocity = Vector3.zero;
        GetComponent<Rigidbody2D>().isKinematic = true;
        GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
        GetComponent<SpriteRenderer>().enabled = true;
        Camera.main.transform.position = new Vector3(0f, 0f, -10f);
        transform.position = launcher.diskPos;
        transform.localEulerAngles = Vector3.zero;

        // Resetting the scenery also reenables the water colliders.
        background.ResetBackground();

        moving = false;
        showBubbles = true;
        jumpsCounter = 0;
        jumpsPoints = 0;
        distancePoints = 0;
        ending = false;
        endTimer = 1.55f;
        i = 0;
    }

    void SpeedEffect()
    {
        // The effect reaches full alpha at 5000 speed and shows only above 2000.
        float alpha = Mathf.Lerp(0f, 1f, GetComponent<Rigidbody2D>().velocity.x / 5000f);

        if (GetComponent<Rigidbody2D>().velocity.x > 2000f)
        {
            transform.FindChild("speed").gameObject.SetActive(true);
        }
        else
        {
            transform.FindChild("speed").gameObject.SetActive(false);
        }

        if (transform.FindChild("speed").gameObject.activeSelf)
        {
            // speedFadeTimer pulses between 0 and 0.1, times 10 as alpha, and is capped by the
            // speed alpha.
            if (speedFadeTimer > 0f && !fading)
            {
                if (speedFadeTimer * 10f > alpha)
                {
                    // Color takes values 0 to 1, so 255 reaches the same upper limit as 1.
                    transform.FindChild("speed").GetComponent<SpriteRenderer>().color = new Color(255f, 255f, 255f, alpha);
                }
                else
                {
                    transform.FindChild("speed").GetComponent<SpriteRenderer>().color = new Color(255f, 255f, 255f, speedFadeTimer * 10f);
                }
                speedFadeTimer = speedFadeTimer - Time.deltaTime;
            }
            else if (speedFadeTimer < 0.1f && fading)
            {
                if (speedFadeTimer * 10f > alpha)
                {
                    transform.FindChild("speed").GetComponent<SpriteRenderer>().color = new Color(255f, 255f, 255f, alpha);
                }
                else
                {
                    transform.FindChild("speed").GetComponent<SpriteRenderer>().color = new Color(255f, 255f, 255f, speedFadeTimer * 10f);
                }
                speedFadeTimer = speedFadeTimer + Time.deltaTime;
            }
            else if (speedFadeTimer <= 0f && !fading)
            {
                fading = true;
            }
            else if (speedFadeTimer >= 0.1f && fading)
            {
                fading = false;
            }
        }
        else
        {
            speedFadeTimer = 0.1f;
        }
    }
}
