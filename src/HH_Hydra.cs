/*
 * Makes three heads eat while the player holds touches on the screen. A touch left of leftPoint
 * feeds the left head, one right of rightPoint feeds the right head, and any other touch feeds the
 * middle head once it is enabled. Each head stores the finger that started its "eat" animation,
 * and only that finger's release, or a restart, plays "afterEat" and frees the head again.
 * InitData has to run before the first running frame, because Update and the tap handlers use the
 * Animator, game manager and AudioSource it looks up. WakeUpMidHead starts a 3-second countdown in
 * Update, and when it ends the middle head becomes tappable and the manager switches to its
 * three-head probabilities.
 */
using UnityEngine;
using DG.Tweening;

public class HH_Hydra : MonoBehaviour {

    public GameObject leftPoint;
    public GameObject rightPoint;

    public AudioClip barf;
    public AudioClip normal;

    /// <summary>
    /// Counts down in Update while above zero. Once it reaches zero or less but is still above -10,
    /// SetSickWeight runs on every following frame. InitData sets it to -10 so that nothing runs
    /// until a positive time is assigned.
    /// </summary>
    internal float sickTimer;
    internal bool wakeUpHead;
    internal Animator animHydra;
    HH_GameManager gameManager;
     internal AudioSource audio;
    /// <summary>
    /// Gates the middle head in TapHydra. It is set only when the countdown started by
    /// WakeUpMidHead runs out.
    /// </summary>
    internal bool tapMidHead;

    internal bool tapLeft;
    internal bool tapMid;
    internal bool tapRight;
    

    /// <summary>
    /// A value of -100 means idle. A positive value counts down, and the "&gt; -10" check in Update
    /// lets the level change fire exactly once before the value is parked at -100 again.
    /// </summary>
    float timeToChangeLevel;

    /// <summary>
    /// Holds the fingerId that owns each head. -10 marks that no finger owns it.
    /// </summary>
    int touchIdLeft;
    int touchIdMid;
    int touchIdRight;

    InputManager customInput;

    void Start()
    {
        customInput = IslandsManager.Instance.currentGameObject.InitInputModule();
    }
	
    void Update()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            if (!IslandsManager.Instance.currentGameObject.IsOverPauseButton())
            {
                // Only Began and Ended/Canceled phases matter. Moved and Stationary touches keep
                // their head eating without any further calls.
                foreach (Touch t in customInput.touches)
                {
                    if (t.phase == TouchPhase.Began)
                        TapHydra(t);
                    else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                        UntapHydra(false, t.fingerId);
                }
            }

            if (timeToChangeLevel > 0.0f)
                timeToChangeLevel -= Time.deltaTime;
            else if (timeToChangeLevel > -10.0f)
            {
                animHydra.SetLayerWeight(5, 0.0f);
                tapMidHead = true;
                gameManager.SetPropabilityForThree();
                timeToChangeLevel = -100.0f;
            }

            if (sickTimer > 0.0f)
                sickTimer -= Time.deltaTime;
            else if (sickTimer > -10.0f)
                SetSickWeight();
        }
        else if (IslandsManager.Instance.currentGameObject.isGamePaused)
        {
            // Reads the fixed layer indices 1, 3 and 2, which have to match the HeadLeft,
            // HeadRight and HeadMid layers used for Play. Because of the else-if, at most one
            // eating head is switched to "afterEat" per paused frame. The tap flags are not
            // touched here.
            if (animHydra.GetCurrentAnimatorStateInfo(1).IsName("eat"))
                animHydra.Play("afterEat", animHydra.GetLayerIndex("HeadLeft"));
            else if (animHydra.GetCurrentAnimatorStateInfo(3).IsName("eat"))
                animHydra.Play("afterEat", animHydra.GetLayerIndex("HeadRight"));
            else if (animHydra.GetCurrentAnimatorStateInfo(2).IsName("eat"))
                animHydra.Play("afterEat", animHydra.GetLayerIndex("HeadMid"));
        }
	}

    internal void InitData()
    {
        // Looks up the manager on the scene object named "game".
        gameManager = GameObject.Find("game").GetComponent<HH_GameManager>();
        animHydra = GetComponent<Animator>();      

        animHydra.Play("HeadLeft", animHydra.GetLayerIndex("HeadLeft"));
        animHydra.Play("HeadMid", animHydra.GetLayerIndex("HeadMid"));
        animHydra.Play("HeadRight", animHydra.GetLayerIndex("HeadRight"));

        // Layers 4, 5 and 6 start fully weighted. SetHeadWeight and ChangeAnimLayerWeight later
        // drop them to zero, and the level change in Update drops layer 5.
        animHydra.SetLayerWeight(4, 1.0f);
        animHydra.SetLayerWeight(5, 1.0f);
        animHydra.SetLayerWeight(6, 1.0f);

        // The side heads wake up while the middle head stays asleep until WakeUpMidHead plays its
        // "wakeUp".
        animHydra.Play("wakeUp", animHydra.GetLayerIndex("HeadLeftSleep"));
        animHydra.Play("wakeUp", animHydra.GetLayerIndex("HeadRightSleep"));
        animHydra.Play("sleep", animHydra.GetLayerIndex("HeadMidSleep"));

        tapLeft = false;
        tapMid = false;
        tapRight = false;

        // Dims the middle icon to grey at 75% alpha. WakeUpMidHead tweens it back to opaque white
        // over 2 seconds.
        GameObject.Find("icon_mid").GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, 0.75f);
        timeToChangeLevel = -100.0f;
        wakeUpHead = false;
        tapMidHead = false;

        touchIdLeft = -10;
        touchIdMid = -10;
        touchIdRight = -10;

        sickTimer = -10.0f;

        audio = GetComponent<AudioSource>();

        SetSickWeight();
    }

    internal void SetParam(int id)
    {
    }

    void TapHydra(Touch touch)
    {
        // When tapToStart is false, a touch can only dismiss the tutorial food, and only while the
        // tutorial cloud is in its "cloudBadScale" state.
        if (gameManager.tapToStart)
        {
            // Converts the touch to world space so its x can be compared with the two marker
            // objects.
            Vector3 touchedPos = Camera.main.ScreenToWorldPoint(touch.position);
            
            // The branches run in priority order. For example, if the left head is already eating
            // and a second finger lands left of leftPoint, the left test fails and the right test
            // fails too (provided leftPoint lies left of rightPoint), so that touch feeds the
            // middle head if it is enabled.
            if (!tapLeft && (touchedPos.x < leftPoint.transform.position.x))
            {
                animHydra.Play("eat", animHydra.GetLayerIndex("HeadLeft"));
                touchIdLeft = touch.fingerId;
                tapLeft = true;
                // The "normal" clip starts only when the source is idle, so overlapping taps never
                // cut off a clip that is already playing.
                if (!audio.isPlaying)
                {
                    audio.clip = normal;
                    audio.Play();
                }
            }
            else if (!tapRight && (touchedPos.x > rightPoint.transform.position.x))
            {
                // Until timeToStart reaches zero, a right-side touch is consumed without effect.
                // Because of the else-if, it does not fall through to the middle head.
                if (gameManager.timeToStart <= 0.0f)
                {
                    animHydra.Play("eat", animHydra.GetLayerIndex("HeadRight"));
                    touchIdRight = touch.fingerId;
                    tapRight = true;
                    if (!audio.isPlaying)
                    {
                        audio.clip = normal;
                        audio.Play();
                    }
                }
            }
            else if (!tapMid && tapMidHead)
            {
                animHydra.Play("eat", animHydra.GetLayerIndex("HeadMid"));
                touchIdMid = touch.fingerId;
                tapMid = true;
                if (!audio.isPlaying)
                {
                    audio.clip = normal;
                    audio.Play();
                }
            }
        }
        else if (gameManager.cloudTut2.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("cloudBadScale"))
        {
            gameManager.HideTutorialFood();
        }
    }

    /// <summary>
    /// With restart set, all three flags are cleared regardless of fingerID. The middle head is
    /// reset and its layer weight dropped only when the star rating is above 0.75.
    /// </summary>
    internal void UntapHydra(bool restart, int fingerID)
    {
        if (restart)
        {
            animHydra.Play("afterEat", animHydra.GetLayerIndex("HeadLeft"));
            animHydra.Play("afterEat", animHydra.GetLayerIndex("HeadRight"));

            // Zeroes layers 4 and 6, the same pair that ChangeAnimLayerWeight clears.
            SetHeadWeight(0);
            SetHeadWeight(2);

            tapLeft = false;
            tapMid = false;
            tapRight = false;

            if (IslandsManager.Instance.currentGameObject.GetStars() > 0.75f)
            {
                animHydra.Play("afterEat", animHydra.GetLayerIndex("HeadMid"));
                SetHeadWeight(1);
            }
        }
        else{
            // A release frees a head only while that layer is still in "eat". Otherwise the flag
            // and the stored id stay set until a restart clears the flags. Checks run
            // independently, but one finger can own only one head, because TapHydra assigns each
            // touch to a single branch.
            if (fingerID == touchIdLeft) {
                if (animHydra.GetCurrentAnimatorStateInfo(1).IsName("eat"))
                {
                    animHydra.Play("afterEat", animHydra.GetLayerIndex("HeadLeft"));
                    touchIdLeft = -10;
                    tapLeft = false;
                }
            }
            if (fingerID == touchIdMid) {
                if (animHydra.GetCurrentAnimatorStateInfo(2).IsName("eat"))
                {
                    animHydra.Play("afterEat", animHydra.GetLayerIndex("HeadMid"));
                    touchIdMid = -10;
                    tapMid = false;
                }
            }
            if (fingerID == touchIdRight)
            {
                if (animHydra.GetCurrentAnimatorStateInfo(3).IsName("eat"))
                {
                    animHydra.Play("afterEat", animHydra.GetLayerIndex("HeadRight"));
                    touchIdRight = -10;
                    tapRight = false;
                }
            }
        }
    }

    /// <summary>
    /// Has the same effect as SetHeadWeight(0) followed by SetHeadWeight(2).
    /// </summary>
    internal void ChangeAnimLayerWeight()
    {
        animHydra.SetLayerWeight(4, 0.0f);
        animHydra.SetLayerWeight(6, 0.0f);
    }

    internal void WakeUpMidHead()
    {
        wakeUpHead = true;
        animHydra.Play("wakeUp", animHydra.GetLayerIndex("HeadMidSleep"));
        gameManager.GetComponent<AudioSource>().Play();
        GameObject.Find("icon_mid").GetComponent<SpriteRenderer>().DOColor(new Color(1.0f, 1.0f, 1.0f, 1.0f), 2.0f);
        // Update counts this down. After 3 seconds it enables middle-head taps and calls
        // SetPropabilityForThree.
        timeToChangeLevel = 3.0f;
    }

    internal void SetSickWeight()
    {
        // Each of layers 7 to 9 is written only when its weight is positive, so calling this every
        // frame costs only the reads.
        if (animHydra.GetLayerWeight(7) > 0.0f)
            animHydra.SetLayerWeight(7, 0.0f);

        if (animHydra.GetLayerWeight(8) > 0.0f)
            animHydra.SetLayerWeight(8, 0.0f);

        if (animHydra.GetLayerWeight(9) > 0.0f)
            animHydra.SetLayerWeight(9, 0.0f);
    }

    internal void SetHeadWeight(int id)
    {
        // An id of 0 maps to layer 4 and 1 maps to layer 5. Any other id, not just 2, falls
        // through to layer 6.
        if (id == 0)
            animHydra.SetLayerWeight(4, 0.0f);
        else if (id == 1)
            animHydra.SetLayerWeight(5, 0.0f);
        else
            animHydra.SetLayerWeight(6, 0.0f);
    }
}
