/*
 * Tracks the player's two balloons, shield and post-hit invulnerability. The game ends when the
 * last balloon pops, the player falls below the kill height or an electrocution finishes. Hits
 * arrive as OnGetHit and Electrocute messages: an active shield absorbs both with a short pulse,
 * and invulnerability ignores both. While the game runs, Update counts both timers down, tints the
 * balloons and drives the shield sprite and HUD bar. Losing a balloon narrows the balloon collider
 * to match.
 */
using UnityEngine;
using System.Collections;

public class BFPlayer : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently awakened player.
    /// </summary>
    public static BFPlayer Player { get; private set; }

    public SpriteRenderer spriteDisplay;
    public SpriteRenderer balloonsDisplay;

    public Sprite twoBalloons;
    public Sprite singleBalloon;

    public Animator characterAnim;
    public Animator balloonsAnim;
    
    public int livesLeft { get; private set; }

    private BFPlayerController ctrl;
    private Collider2D collider;
    private BoxCollider2D balloonCollider;
    private BFCharacter charLogic;

    public Collider2D Collider
    {
        get
        {
            return collider;
        }
    }

    public Collider2D BalloonCollider
    {
        get
        {
            return balloonCollider;
        }
    }

    /// <summary>
    /// The balloon collider swaps between these widths as lives change, so the hitbox matches one
    /// or two balloons.
    /// </summary>
    public float oneBalloonColliderWidth = 80;
    public float twoBalloonsColliderWidth = 120;

    public SpriteRenderer shieldDisplay;
    public SpriteRenderer shield2Display;

    /// <summary>
    /// Seconds of shield left. Any positive value blocks hits.
    /// </summary>
    private float shieldDuration;

    /// <summary>
    /// Last shield length granted, used as the denominator of the HUD fill.
    /// </summary>
    private float maxShieldDuration = 1f;

    /// <summary>
    /// Stops a new shield pulse from starting while one is running.
    /// </summary>
    private bool animInProgress;

    /// <summary>
    /// Seconds left without damage after losing the first balloon.
    /// </summary>
    private float invulnerabilityLeft;

    public float invulnerabilityDuration = 2;

    public bool electrocuted = false;

    public int excessiveLifePoints = 100;

    void Awake()
    {
        Player = this;
        ctrl = GetComponent<BFPlayerController>();
        collider = GetComponent<Collider2D>();
        balloonCollider = balloonsDisplay.GetComponent<BoxCollider2D>();
        charLogic = GetComponent<BFCharacter>();
        balloonsAnim = balloonsDisplay.GetComponent<Animator>();
        characterAnim = GetComponent<Animator>();
        spriteDisplay = GetComponent<SpriteRenderer>();
        shieldDisplay.gameObject.SetActive(false);
        balloonsAnim.Play("two_solid");
        characterAnim.Play("BF_green");
        characterAnim.enabled = false;
    }

    void Start()
    {
        balloonsDisplay.sprite = twoBalloons;
        // Reset comes through here too, restoring both balloons and clearing shield and
        // electrocution.
        livesLeft = 2;
        ctrl.enabled = true;
        collider.enabled = true;
        balloonsAnim.Play("two_solid");
        characterAnim.Play("BF_green");
        shieldDuration = 0;
        electrocuted = false;
        balloonCollider.size = new Vector2(twoBalloonsColliderWidth, balloonCollider.size.y);
        BFGameLogic.Instance.shieldDisplay.fillAmount = shieldDuration / maxShieldDuration;
        BFGameLogic.Instance.shieldDisplay.transform.parent.gameObject.SetActive(shieldDuration > 0);
    }

    public void Update()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            if (transform.position.y < BFGameLogic.Instance.killHeight)
            {
                OnFallen();
            }

            if (shieldDuration > 0)
            {
                shieldDuration -= Time.deltaTime;
            }

            Color c = Color.white;

            if (invulnerabilityLeft > 0)
            {
                invulnerabilityLeft -= Time.deltaTime;
                float flashPercentage = invulnerabilityLeft / invulnerabilityDuration;
                // flashPercentage starts at 1. Times 10, it stays clamped at full until the last
                // tenth (0.2 s of the default 2), then fades. The blend toward blue pulses between
                // 0.25 and 0.55.
                c = Color.Lerp(Color.white, Color.blue, Mathf.Clamp01(flashPercentage * 10) * (0.4f + 0.15f * Mathf.Sin(Time.timeSinceLevelLoad * 10)));
            }
            else
            {
                c.a = 1;
            }

            balloonsDisplay.color = c;

            shieldDisplay.gameObject.SetActive(shieldDuration > 0);
            Color c2 = shieldDisplay.color;
            // The shield fades during its last 1.33 s. For example, 0.5 s left gives alpha 0.375.
            c2.a = Mathf.Clamp01(shieldDuration * 0.75f);
            shieldDisplay.color = c2;
            // Example: 1.5 s left of a 3 s shield fills half the bar.
            BFGameLogic.Instance.shieldDisplay.fillAmount = shieldDuration / maxShieldDuration;
            BFGameLogic.Instance.shieldDisplay.transform.parent.gameObject.SetActive(shieldDuration > 0);
        }
    }

    public void OnGetHit() 
    {
        // A hit while shielded only pulses the shield and costs nothing.
        if (shieldDuration > 0)
        {
            AnimateShield();
        }
        else if (invulnerabilityLeft <= 0)
        {
            BFGameLogic.Instance.PlayPopSound();
            livesLeft--;
            if (livesLeft == 1)
            {
                balloonsAnim.Play("two_break");
                balloonCollider.size = new Vector2(oneBalloonColliderWidth, balloonCollider.size.y);
                // Invulnerability starts only after the first pop, giving time to escape before
                // the second.
                invulnerabilityLeft = invulnerabilityDuration;
            }
            else if (livesLeft == 0)
            {
                balloonsAnim.Play("one_break");
                GameOver();
            }
        }
    }

    public void Reset()
    {
        Start();
    }

    /// <summary>
    /// Shared end path for a popped last balloon, a fall and a finished electrocution. It stops
    /// control and the body collider and ends the game.
    /// </summary>
    private void GameOver()
    {
        charLogic.OnKilled();
        ctrl.enabled = false;
        collider.enabled = false;
        IslandsManager.Instance.currentGameObject.EndGame(true);
        shieldDuration = 0;
    }

    public Vector3 GetBalloonPos()
    {
        // Top-centre of the balloon collider.
        return balloonCollider.bounds.center +
               new Vector3(0, balloonCollider.bounds.extents.y, 0);
    }

    private void OnFallen()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            GameOver();
        }
    }

    public void OnLifePicked()
    {
        // Restores the second balloon. With both balloons intact, it pays excessiveLifePoints
        // without the combo boost instead, and at zero lives it does nothing.
        if (livesLeft == 1)
        {
            livesLeft = 2;
            balloonsAnim.Play("two_solid");
            balloonCollider.size = new Vector2(twoBalloonsColliderWidth, balloonCollider.size.y);
        }
        else if (livesLeft == 2)
        {
            Vector3 diff = transform.position - Camera.main.transform.position;
            diff.y = Mathf.Max(diff.y, BFGameLogic.Instance.minimumPointY);
            BFComboLogic.Instance.AddPoints(excessiveLifePoints, diff, false);
        }
    }

    public void EnableShield(float duration)
    {
        // Setting both makes the HUD bar start full for any duration.
        maxShieldDuration = shieldDuration = duration;
    }

    private void Electrocute()
    {
        if (shieldDuration > 0)
        {
            AnimateShield();
        }
        else if (invulnerabilityLeft <= 0)
        {
            // Invulnerability blocks electrocution as well.
            StartCoroutine("ExecuteElectrocution");
        }
    }

    private IEnumerator ExecuteElectrocution()
    {
        charLogic.OnKilled();
        electrocuted = true;

        BFGameLogic.Instance.PlaySoundEffect(BFGameLogic.Instance.electrocuteSound);

        characterAnim.Play("electrocute");
        balloonsDisplay.gameObject.SetActive(false);

        // Plays 1.5 seconds of electrocution animation, then game over and destruction.
        float t = 1.5f;

        while (t > 0)
        {
            t -= Time.deltaTime;

            yield return null;
        }

        BFGameLogic.Instance.StopLongSound();
        GameOver();
        Destroy(gameObject);
    }

    private void AnimateShield()
    {
        if (!animInProgress)
        {
            StartCoroutine("ShieldAnimation");
        }
    }

    private IEnumerator ShieldAnimation()
    {
        animInProgress = true;
        float t = 0;
        float duration = 0.2f;

        while (t < duration)
        {
            // Example with duration 0.2: t = 0 gives scale 1, t = 0.1 gives |cos(pi/2)| = 0 and
            // scale 0.7, and t = 0.2 returns to 1. That makes one shrink-and-return pulse.
            float scale = Mathf.Lerp(0.7f, 1, Mathf.Abs(Mathf.Cos(t * Mathf.PI / duration)));
            shield2Display.transform.localScale = Vector3.one * scale;
            t += Time.deltaTime;

            yield return null;

            // Holds the pulse still while the game is paused.
            while (!IslandsManager.Instance.currentGameObject.isRunning)
            {
                yield return null;
            }
        }

        shield2Display.transform.localScale = Vector3.one;
        animInProgress = false;
    }
}
