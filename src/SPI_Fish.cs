/*
 * Controls the player fish: it swims sideways at a constant speed, rises when Bump is called, and
 * reverses direction each time it touches a "Safe" wall. Each wall turn awards points, picks a
 * spike layout from the current game's stars and score, shows a floating points text and starts a
 * yellow background flash. Touching a "Deadly" object kills it: all hidden spikes are shown, a red
 * flash runs, and after one second Die ends the game. Update reads stars and score from
 * IslandsManager.Instance.currentGameObject every frame and gates movement on its isRunning flag.
 * OnPause and OnResume must be called as a pair, and Reset restores the starting pose.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class SPI_Fish : MonoBehaviour 
{
    public bool moving, dead, emitBubble;
    public ParticleSystem bubbles, deathBubbles;
    public SPI_GameController game;
    public SPI_Background background;

    /// <summary>
    /// Points added through ChangeScore for each wall turn and each collected "PointsObject"; Awake
    /// copies them into the texts as "+75" and "+100".
    /// </summary>
    public int wallPoints = 75, collectPoints = 100;

    public Text collectPointsText, wallPointsText;

    /// <summary>
    /// Vertical velocity set by Bump; the Range attribute limits the Inspector slider to 500..2000.
    /// </summary>
    [Range(500, 2000)]
    public float bumpForce = 500f;

    /// <summary>
    /// Copied each frame from the current game; only the spike-layout ladder in OnCollisionEnter2D
    /// reads them.
    /// </summary>
    float stars, score;

    public Animator Anim { get { return _animator; } }
    public Rigidbody2D Rigid { get { return _rigidbody; } }

    /// <summary>
    /// speed times speedFactor gives 420 units per second; its sign is the swim direction and is
    /// flipped at each wall. The other values are countdowns in seconds.
    /// </summary>
    float speed = 7f, speedFactor = 60f, dieTimer = 1f, eyesTimer = 5f, collectPointsTimer = 1f, wallPointsTimer = 1f;

    Vector3 startPos;

    int bubblesCount;

    Rigidbody2D _rigidbody;
    Animator _animator;

    // Use this for initialization
    void Awake() 
    {
        _rigidbody = GetComponent<Rigidbody2D>();

        _animator = GetComponent<Animator>();

        // The fish starts kinematic, so physics leaves it in place until the body is made dynamic,
        // as OnResume does.
        _rigidbody.isKinematic = true;

        _animator.SetFloat("notDead", 1f);

        startPos = transform.position;

        collectPointsText.text = "+" + collectPoints;

        wallPointsText.text = "+" + wallPoints;
    }

    // Update is called once per frame
    void Update()
    {
        if (!dead)
        {
            HandleBlinking();

            HandleBubbles();
        }

        // These reads and the animator reset run even while dead or paused, so currentGameObject
        // must exist every frame.
        stars = IslandsManager.Instance.currentGameObject.GetStars();

        score = IslandsManager.Instance.currentGameObject.GetScore();

        // Undoes the zero animator speed left by OnPause once the game is no longer started.
        if (!IslandsManager.Instance.currentGameObject.isGameStarted && _animator.speed != 1f)
            _animator.speed = 1f;

        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            Move();

            Die();

            HandlePointsText();
        }
    }

    public void Bump()
    {
        if (!dead)
        {
            // Horizontal velocity is kept, so repeated bumps replace the upward speed rather than
            // add to it.
            _rigidbody.velocity = new Vector2(_rigidbody.velocity.x, bumpForce);

            game.bumpSound.Play();
        }
    }

    void Move()
    {
        if (moving)
        {
            transform.position = new Vector3(transform.position.x + speed * speedFactor * Time.deltaTime, transform.position.y, 0f);

            // Horizontal motion is driven through the transform, so any X velocity from collisions
            // is zeroed to stop physics adding drift.
            _rigidbody.velocity = new Vector2(0f, _rigidbody.velocity.y);
        }
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.tag == "Safe")
        {
            // Touching either wall restores the candy if it has been collected.
            if (!game.candy.activeSelf)
                game.SpawnCandy(false);

            // Only contacts at least 100 units from centre count as wall hits; contacts in between
            // do nothing.
            if (transform.position.x >= 100)
            {
                // The scale check makes a turn happen once per wall: after turning, the scale is
                // -1, so further contacts with the same wall are ignored.
                if (transform.localScale.x != -1f)
                {
                    speed = -speed;

                    // Steps 50 units back off the wall so that the next frame does not start
                    // inside it.
                    transform.position = new Vector3(transform.position.x - 50f, transform.position.y, 0f);

                    transform.localScale = new Vector3(-1f, 1f, 1f);

                    // Harder layouts as stars rise. From 3 stars the score also matters: stars 3
                    // with score 5000 still gives (2, 2), while stars 3 with score 7000 gives (1,
                    // 1).
                    if (stars < 0.5f)
                        game.ShowSpikes(false, 4, 3);
                    else if (stars < 1f)
                        game.ShowSpikes(false, 4, 2);
                    else if (stars < 1.5f)
                        game.ShowSpikes(false, 3, 3);
                    else if (stars < 2.5f)
                        game.ShowSpikes(false, 3, 2);
                    else if (stars < 3f || score < 5500f)
                        game.ShowSpikes(false, 2, 2);
                    else if (score < 6500f)
                        game.ShowSpikes(false, 2, 1);
                    else if (score < 7500f)
                        game.ShowSpikes(false, 1, 1);
                    else
                        game.ShowSpikes(false, 1, 0);

                    // Passes the opposite flag from ShowSpikes, so each call names the other wall.
                    game.HideSpikes(true);

                    IslandsManager.Instance.currentGameObject.ChangeScore(wallPoints);

                    wallPointsText.transform.position = Camera.main.WorldToScreenPoint(transform.position);

                    wallPointsText.enabled = true;

                    wallPointsText.color = new Color(wallPointsText.color.r, wallPointsText.color.g, wallPointsText.color.b, 1);

                    wallPointsTimer = 1f;

                    game.spikesSound.clip = game.hideShowSpikesClip;

                    game.spikesSound.Play();

                    game.fishSound.clip = game.hitWallClip;

                    game.fishSound.Play();

                    background.lights = true;

                    background.red = false;

                    // 0.65 starts ChangeLights in its fade-in half, giving a partial yellow flash
                    // (blue drops from 0.3 to 0, then back).
                    background.lightsTimer = 0.65f;
                }
            }
            else if (transform.position.x <= -100)
            {
                // Mirror of the right-wall branch: turns to face right, with the ShowSpikes and
                // HideSpikes flags swapped.
                if (transform.localScale.x != 1f)
                {
                    speed = -speed;

                    transform.position = new Vector3(transform.position.x + 50f, transform.position.y, 0f);

                    transform.localScale = Vector3.one;

                    if (stars < 0.5f)
                        game.ShowSpikes(true, 4, 3);
                    else if (stars < 1f)
                        game.ShowSpikes(true, 4, 2);
                    else if (stars < 1.5f)
                        game.ShowSpikes(true, 3, 3);
                    else if (stars < 2.5f)
                        game.ShowSpikes(true, 3, 2);
                    else if (stars < 3f || score < 5500f)
                        game.ShowSpikes(true, 2, 2);
                    else if (score < 6500f)
                        game.ShowSpikes(true, 2, 1);
                    else if (score < 7500f)
                        game.ShowSpikes(true, 1, 1);
                    else
                        game.ShowSpikes(true, 1, 0);

                    game.HideSpikes(false);

                    IslandsManager.Instance.currentGameObject.ChangeScore(wallPoints);

                    wallPointsText.transform.position = Camera.main.WorldToScreenPoint(transform.position);

                    wallPointsText.enabled = true;

                    wallPointsText.color = new Color(wallPointsText.color.r, wallPointsText.color.g, wallPointsText.color.b, 1);

                    wallPointsTimer = 1f;

                    game.spikesSound.clip = game.hideShowSpikesClip;

                    game.spikesSound.Play();

                    game.fishSound.clip = game.hitWallClip;

                    game.fishSound.Play();

                    background.lights = true;

                    background.red = false;

                    background.lightsTimer = 0.65f;
                }
            }
        }

        if (coll.gameObject.tag == "Deadly")
        {
            moving = false;

            // Going kinematic freezes the body where it hit; dead then stops Bump, blinking and
            // bubbles.
            _rigidbody.isKinematic = true;
            
            dead = true;

            transform.position = new Vector3(transform.position.x, transform.position.y - 35f, 0f);

            deathBubbles.Emit(25);

            _animator.SetBool("moving", moving);
            _animator.SetBool("dead", dead);
            _animator.SetFloat("notDead", 0f);

            // Jumps layer 1's "oczy" state to 20% of its length for the death pose.
            _animator.Play("oczy", 1, 0.2f);

            // Every spike still hidden slides to its visible position over 0.5 s. The isPlaying
            // check plays the sound once rather than once per spike.
            foreach (SPI_Spike spike in game.spikes)
                if (!spike.visible)
                {
                    spike.transform.DOMove(spike.visiblePos, 0.5f);

                    spike.visible = true;

                    if (!game.spikesSound.isPlaying)
                    {
                        game.spikesSound.clip = game.showSpikesClip;

                        game.spikesSound.Play();
                    }
                }

            game.fishSound.clip = game.hitSpikeClip;

            game.fishSound.Play();

            background.lights = true;

            background.red = true;

            // 1 runs both halves of ChangeLights, giving a full fade to red and back.
            background.lightsTimer = 1f;
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "PointsObject")
        {
            IslandsManager.Instance.currentGameObject.ChangeScore(collectPoints);

            // Deactivating the object stops it triggering again, so each candy scores once.
            other.gameObject.SetActive(false);

            // The text appears at the candy's screen position, not the fish's.
            collectPointsText.transform.position = Camera.main.WorldToScreenPoint(other.transform.position);

            collectPointsText.enabled = true;

            collectPointsText.color = new Color(collectPointsText.color.r, collectPointsText.color.g, collectPointsText.color.b, 1);

            collectPointsTimer = 1f;

            game.fishSound.clip = game.collectCandyClip;
            
            game.fishSound.Play();
        }
    }

    void Die()
    {
        if (dead)
        {
            if (dieTimer > 0f)
                dieTimer -= Time.deltaTime;
            else
            {
                // Rearmed so that a later death again waits a full second before EndGame(false).
                dieTimer = 1f;

                IslandsManager.Instance.currentGameObject.EndGame(false);
            }
        }
    }

    void HandleBlinking()
    {
        if (eyesTimer > 0)
            eyesTimer -= Time.deltaTime;
        else
        {
            _animator.Play("oczy", 1, 0f);

            // Int overload: the next blink comes after a whole 3 to 7 seconds.
            eyesTimer = UnityEngine.Random.Range(3, 8);
        }
    }

    void HandlePointsText()
    {
        if (collectPointsText.enabled)
        {
            if (collectPointsTimer > 0f)
            {
                collectPointsTimer -= Time.deltaTime;

                // Each text rises 1 unit per frame, and its alpha equals the remaining timer,
                // fading from 1 to 0 over one second.
                collectPointsText.transform.position = new Vector3(collectPointsText.transform.position.x, collectPointsText.transform.position.y + 1f, 0f);
                
                collectPointsText.color = new Color(collectPointsText.color.r, collectPointsText.color.g, collectPointsText.color.b, collectPointsTimer);
            }
            else
            {
                collectPointsTimer = 1f;

                collectPointsText.enabled = false;
            }
        }

        if (wallPointsText.enabled)
        {
            if (wallPointsTimer > 0f)
            {
                wallPointsTimer -= Time.deltaTime;

                wallPointsText.transform.position = new Vector3(wallPointsText.transform.position.x, wallPointsText.transform.position.y + 1f, 0f);

                wallPointsText.color = new Color(wallPointsText.color.r, wallPointsText.color.g, wallPointsText.color.b, wallPointsTimer);
            }
            else
            {
                wallPointsTimer = 1f;

                wallPointsText.enabled = false;
            }
        }
    }

    Vector2 previousVelocity;

    public void OnPause()
    {
        // Saved so that OnResume can restore the motion; OnResume without a prior OnPause restores
        // whatever was last saved.
        previousVelocity = _rigidbody.velocity;

        _rigidbody.isKinematic = true;
        _rigidbody.velocity = Vector2.zero;

        _animator.speed = 0f;
    }

    public void OnResume()
    {
        // Makes the body dynamic whatever it was before pausing.
        _rigidbody.isKinematic = false;
        _rigidbody.velocity = previousVelocity;

        _animator.speed = 1f;
    }

    public void Reset()
    {
        transform.position = startPos;

        transform.localScale = Vector3.one;

        // Resets the direction to rightward to match the scale of 1; moving, dieTimer and the
        // rigidbody are not changed here.
        speed = Mathf.Abs(speed);

        dead = false;

        _animator.SetBool("dead", dead);
        _animator.SetFloat("notDead", 1f);

        collectPointsTimer = 1f;

        wallPointsTimer = 1f;
        
        collectPointsText.enabled = false;

        wallPointsText.enabled = false;
    }

    void HandleBubbles()
    {
        // Emits one bubble per request and clears the flag. bubblesCount stays 1 until a frame
        // passes with emitBubble false, so a request set again right after an emission is held,
        // not emitted.
        if (emitBubble && bubblesCount < 1)
        {
            bubbles.Emit(1);

            emitBubble = false;

            bubblesCount = 1;
        }
        else if (emitBubble)
            bubblesCount = 1;
        else if (!emitBubble)
            bubblesCount = 0;
    }
}
