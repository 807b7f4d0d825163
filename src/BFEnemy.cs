/*
 * Drives one enemy balloonist through its life: a two-second rise from the spawn point with
 * collisions and AI off, then flying on a balloon, drifting on a parachute after the first pop,
 * landing, re-pumping a balloon, and death by a second hit, electrocution or falling below the
 * kill height. Update makes the speed-based changes while the current game is running. Coroutines
 * handle pumping and electrocution. Hits arrive as OnGetHit messages, either from the balloon
 * child or from this object's own collision handler. Kill points go to BFComboLogic once, guarded
 * by a flag.
 */
using UnityEngine;
using System.Collections;

public class BFEnemy : MonoBehaviour
{
    /// <summary>
    /// Paid when a hit drops lives from two to one, separately from pointValue, which is paid on
    /// death.
    /// </summary>
    public int balloonPointValue = 20;
    private const float spawnSpeed = 200f;
    
    public int pointValue;
    public SpriteRenderer spriteDisplay;
    public SpriteRenderer balloonsDisplay;
    public Animator characterAnim;
    public Animator balloonsAnim;
    public Sprite balloon;
    public Sprite parachute;

    private BFAiBase ai;
    /// <summary>
    /// Guards kill points, so a kill followed by falling below killHeight scores only once.
    /// </summary>
    private bool pointsGiven = false;

    private Rigidbody2D rigidbody;
    private float defaultDrag;

    /// <summary>
    /// 2 means balloon up, 1 means parachute or landed, and 0 means dead. OnGetHit only lowers it
    /// while it is above zero.
    /// </summary>
    private int livesLeft = 2;

    /// <summary>
    /// Seconds left in the entry rise. Update uses colliderDelay / 2 as the lerp factor, so the
    /// value must start at 2 for the rise to begin at startPos.
    /// </summary>
    private float colliderDelay = 2;
    private Collider2D collider;
    private Collider2D balloonCollider;

    private BFCharacter charLogic;

    public bool landed { get; private set; }

    public bool electrocuted { get; private set; }

    public bool startGrounded;

    /// <summary>
    /// Set false only in Awake, so the entry rise plays once. Later Start calls through Reset keep
    /// the current position.
    /// </summary>
    private bool entered;

    private Vector3 spawnTarget;
    private Vector3 startPos;

    public SpriteRenderer goo;

    public Vector3 velocity;

    /// <summary>
    /// Seconds of hit cooldown: positive after a hit, then parked at -10. Body-contact hits on a
    /// landed enemy need it below zero.
    /// </summary>
    private float timeToNextHit = 0f;
    
    void Awake()
    {
        ai = GetComponent<BFAiBase>();
        rigidbody = GetComponent<Rigidbody2D>();
        defaultDrag = rigidbody.drag;
        collider = GetComponent<Collider2D>();
        balloonCollider = balloonsDisplay.GetComponent<Collider2D>();
        balloonsAnim = balloonsDisplay.GetComponent<Animator>();
        characterAnim = GetComponent<Animator>();
        spriteDisplay = GetComponent<SpriteRenderer>();
        charLogic = GetComponent<BFCharacter>();
        entered = false;
        goo.enabled = false;
        balloonsAnim.Play("yellow_solid");
        characterAnim.Play("flying");
        timeToNextHit = -10f;
    }

    void Start()
    {
        // Restores the full two-life flying state. Reset and a finished pump also come through
        // here.
        balloonsDisplay.gameObject.SetActive(true);
        balloonsAnim.Play("yellow_solid");
        characterAnim.Play("flying");
        balloonCollider.enabled = true;
        livesLeft = 2;
        timeToNextHit = -10f;
        rigidbody.drag = defaultDrag;
        collider.enabled = true;
        landed = false;
        electrocuted = false;
        
        // Grounded starters skip the rise and begin landed on one life, like an enemy whose
        // parachute has settled.
        if (startGrounded)
        {
            balloonsDisplay.gameObject.SetActive(false);
            rigidbody.drag = defaultDrag;
            ai.OnPopped();
            livesLeft = 1;
            characterAnim.Play("idle");
            balloonCollider.enabled = false;
            transform.SendMessage("OnLanded", SendMessageOptions.DontRequireReceiver);
            landed = true;
            startGrounded = false;
            colliderDelay = 0;
            entered = true;
        }
        else if (!entered)
        {
            // Puts the enemy behind other sprites and freezes AI, gravity and collisions until
            // Update ends the two-second rise.
            balloonCollider.enabled = false;
            collider.enabled = false;
            colliderDelay = 2;
            entered = true;
            spriteDisplay.sortingOrder = -3;
            balloonsDisplay.sortingOrder = -3;
            goo.sortingOrder = -3;
            ai.enabled = false;
            charLogic.enabled = false;
            rigidbody.gravityScale = 0;
            characterAnim.Play("flying");
        }
    }

    public void OnGetHit()
    {
        // Hits at zero lives are ignored, so a dead enemy cannot be killed or scored again through
        // this path.
        if (livesLeft > 0)
        {
            livesLeft--;
            // One second must pass before a landed enemy can be hit by body contact again.
            timeToNextHit = 1f;
            if (livesLeft == 1)
            {
                balloonsAnim.Play("yellow_break");
                // Doubled drag slows the parachute descent. Landing or death restores defaultDrag.
                rigidbody.drag *= 2;
                ai.OnPopped();
                GiveBalloonPoints();
            }
            else if (livesLeft == 0)
            {
                // Stops a pump in progress so a balloon cannot regrow on a dying enemy.
                StopCoroutine("PumpBalloon");
                balloonsAnim.Play("chute_break");
                characterAnim.Play("fall");
                rigidbody.drag = defaultDrag;
                
                OnEnemyKilled();
            }

            if (!landed)
            {
                BFGameLogic.Instance.PlayPopSound();
            }
        }
    }

    public void Update()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            // Mirrors the physics velocity into the public field each frame.
            velocity = rigidbody.velocity;

            if (colliderDelay > 0)
            {
                colliderDelay -= Time.deltaTime;

                // Example: with startPos (0,0,0) and spawnTarget (0,300,0), colliderDelay 1.5
                // gives factor 0.75 and position (0,75,0). At 0 the enemy reaches the target.
                transform.position = Vector3.Lerp(spawnTarget, startPos, colliderDelay / 2);

                // The frame the countdown crosses zero re-enables collisions, AI and normal
                // sorting.
                if (colliderDelay <= 0)
                {
                    balloonCollider.enabled = true;
                    collider.enabled = true;
                    spriteDisplay.sortingOrder = 0;
                    balloonsDisplay.sortingOrder = 0;
                    goo.sortingOrder = 0;
                    ai.enabled = true;
                    charLogic.enabled = true;
                }
            }

            // A parachuting enemy counts as landed once its speed drops below 2 (squared speed
            // under 4).
            if (livesLeft == 1 && !landed)
            {
                if (rigidbody.velocity.sqrMagnitude < 4)
                {
                    balloonsDisplay.gameObject.SetActive(false);
                    rigidbody.drag = defaultDrag;
                    transform.SendMessage("OnLanded", SendMessageOptions.DontRequireReceiver);
                    characterAnim.Play("idle");
                    balloonCollider.enabled = false;
                    landed = true;
                }
            }
            else if(livesLeft == 1 && landed && !electrocuted)
            {
                // Taking off again needs a squared speed of at least 5 rather than 4, so a speed
                // near the threshold does not toggle landing every frame.
                if (rigidbody.velocity.sqrMagnitude >= 5)
                {
                    characterAnim.Play("flying");
                    balloonsDisplay.gameObject.SetActive(true);
                    balloonsAnim.Play("chute_solid");
                    rigidbody.drag *= 2;
                    balloonCollider.enabled = true;
                    landed = false;
                    SendMessage("CancelPump");
                }
            }

            if (transform.position.y < BFGameLogic.Instance.killHeight)
            {
                OnFallen();
            }

            // The goo overlay shows while slow is active. Its alpha is SlowLeft * 0.75 clamped to
            // 1, so 1 s left gives 0.75 and about 1.34 s or more gives full opacity.
            goo.enabled = BFGameLogic.Instance.SlowMultiplier < 1;

            Color c = goo.color;
            c.a = Mathf.Clamp01(BFGameLogic.Instance.SlowLeft * 0.75f);
            goo.color = c;

            // Counts the cooldown down, then parks it at -10 so it stops changing until the next
            // hit.
            if (timeToNextHit > 0)
            {
                timeToNextHit -= Time.deltaTime;
            }
            else if (timeToNextHit > -10)
            {
                timeToNextHit = -10;
            }
        }
    }

    public void Reset()
    {
        Start();
    }

    /// <summary>
    /// Pays kill points unless already paid, with the combo boost only for a death that is not
    /// electrocution. It then disables the body collider and sends OnKilled.
    /// </summary>
    private void OnEnemyKilled()
    {
        if (!pointsGiven)
        {
            GivePoints(!electrocuted);
        }
        collider.enabled = false;
        SendMessage("OnKilled");
        BFGameLogic.Instance.PlayExtraSounds(BFGameLogic.Instance.fallSound);
    }

    /// <summary>
    /// Falling out of bounds pays points without the boost, and only while the game runs.
    /// </summary>
    private void OnFallen()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            if (!pointsGiven)
            {
                GivePoints(false);
            }
            Destroy(gameObject);
        }
    }

    private void GivePoints(bool boostMultiplier = true)
    {
        pointsGiven = true;
        
        // The popup position is relative to the camera, with y floored at minimumPointY. With a
        // floor of -426, a y of -500 becomes -426.
        Vector3 diff = transform.position - Camera.main.transform.position;
        diff.y = Mathf.Max(diff.y, BFGameLogic.Instance.minimumPointY);

        BFComboLogic.Instance.AddPoints(pointValue, diff, boostMultiplier);
    }

    private void GiveBalloonPoints()
    {
        Vector3 diff = transform.position - Camera.main.transform.position;
        diff.y = Mathf.Max(diff.y, BFGameLogic.Instance.minimumPointY);
        BFComboLogic.Instance.AddPoints(balloonPointValue, diff, true);
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        // Only a landed enemy can be hit by body contact. A flying enemy is popped through its
        // balloon child.
        if (landed && coll.gameObject.name.StartsWith("BF_player") && timeToNextHit < 0)
        {
            transform.SendMessage("OnGetHit");
        }
    }

    /// <summary>
    /// A completed pump restores two lives and the yellow balloon through Reset.
    /// </summary>
    private void OnPumpFinished()
    {
        Reset();
    }
    
    private void OnPumpStarted(float duration)
    {
        // Dead or electrocuted enemies ignore pump requests.
        if (!electrocuted && livesLeft > 0)
        {
            StartCoroutine("PumpBalloon", duration);
        }
    }

    /// <summary>
    /// Grows the balloon over duration seconds, from zero scale at the body's collider offset to
    /// its normal local position. It pauses whenever the game is not running.
    /// </summary>
    private IEnumerator PumpBalloon(float duration)
    {
        while (!IslandsManager.Instance.currentGameObject.isRunning)
        {
            yield return null;
        }

        characterAnim.Play("pump");

        float t = 0;
        balloonsDisplay.gameObject.SetActive(true);
        balloonsAnim.Play("yellow_solid");
        BFGameLogic.Instance.PlayExtraSounds(BFGameLogic.Instance.blowSound);
        balloonsDisplay.gameObject.transform.localScale = Vector3.zero;
        Vector3 startPosition = new Vector3(0, collider.offset.y, 0);
        Vector3 endPosition = balloonsDisplay.gameObject.transform.localPosition;

        while (t < duration)
        {
            // Example: with duration 2, at t = 0.5 the balloon is at quarter scale and a quarter
            // of the way to its end position.
            balloonsDisplay.gameObject.transform.localScale = Vector3.one * Mathf.Lerp(0f, 1f, t / duration);
            balloonsDisplay.gameObject.transform.localPosition = Vector3.Lerp(startPosition, endPosition, t / duration);
            t += Time.deltaTime;
    
            yield return null;

            // Checked after each frame. Being pushed above squared speed 5 aborts the pump and
            // restores the balloon transform. The enemy then returns to the parachute, or to the
            // fall if no lives are left.
            if (rigidbody.velocity.sqrMagnitude > 5)
            {
                balloonsDisplay.gameObject.SetActive(false);
                balloonsDisplay.gameObject.transform.localScale = Vector3.one;
                balloonsDisplay.gameObject.transform.localPosition = endPosition;
                rigidbody.drag = defaultDrag;

                if (livesLeft == 0)
                {
                    characterAnim.Play("fall");
                }
                else
                {
                    characterAnim.Play("flying");
                    balloonsAnim.Play("chute_solid");
                    balloonsDisplay.gameObject.SetActive(true);
                }
                landed = false;
                SendMessage("CancelPump");
                yield break;
            }

            while (!IslandsManager.Instance.currentGameObject.isRunning)
            {
                yield return null;
            }
        }

        // The loop's last frame used a t below duration, so scale and position are set exactly
        // here before OnPumpFinished.
        balloonsDisplay.gameObject.transform.localScale = Vector3.one;
        balloonsDisplay.gameObject.transform.localPosition = endPosition;
        SendMessage("OnPumpFinished");
    }

    private void Electrocute()
    {
        StartCoroutine("ExecuteElectrocution");
    }

    private IEnumerator ExecuteElectrocution()
    {
        // Set before OnEnemyKilled so kill points are paid without the combo boost.
        electrocuted = true;
        OnEnemyKilled();
        characterAnim.Play("electrocute");
        BFGameLogic.Instance.PlayLongSound(BFGameLogic.Instance.electrocuteSound);
        StopCoroutine("PumpBalloon");
        balloonsDisplay.gameObject.SetActive(false);
        ai.OnPopped();

        // The body lingers 1.5 seconds for the electrocution animation. Then the long sound stops
        // and the object is destroyed.
        float t = 1.5f;

        while (t > 0)
        {
            t -= Time.deltaTime;

            yield return null;
        }

        BFGameLogic.Instance.StopLongSound();
        
        Destroy(gameObject);
    }

    /// <summary>
    /// Records the rise from the current position up to position. SpawnEnemy calls this right after
    /// instantiation, before the rise begins.
    /// </summary>
    public void Enter(Vector3 position)
    {
        startPos = transform.position;
        spawnTarget = position;
    }
}
