/*
 * Runs an endless climbing minigame in which a fox rises past pooled platforms, meat, cannons and
 * pickups. While the current minigame is running, each Update refreshes the score and the one-way
 * colliders, spawns objects ahead of the fox and recycles those left behind, runs the spring and
 * bonus timers, and ends the game if the fox drops below the camera. The stars value picks a
 * difficulty tier, which widens the random ranges so cracked and moving platforms appear and
 * cannons come closer together. The platform, meat and cannon lists are kept in spawn order,
 * oldest first: spawning appends and culling removes index 0. When the fox reaches y 32000 the
 * whole world is shifted down by 30000 and the score adds the shifted height back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ICY_GameController : MonoBehaviour {

    #region PUBLIC

    /// <summary>
    /// Seconds of jetpack flight left, counted down in FixedUpdate. It is refilled to 4 when a
    /// flight ends and set to 5 by RestartGame.
    /// </summary>
    public float flyTimer = 4f;
    
    /// <summary>
    /// Live platforms in spawn order. Spawn reads Count - 3, so at least three must exist before
    /// the first Update, and SpawnStartingPlatforms adds four or more.
    /// </summary>
    public List<GameObject> currentPlatforms;
    public List<GameObject> currentMeats;

    public ObjectsPool bigPlatformsPool;
    public ObjectsPool smallPlatformsPool;
    public ObjectsPool crackedPlatformsPool;
    public ObjectsPool cannonsPool;
    public ObjectsPool meatPool;

    public GameObject jetpack;
    public GameObject spring;
    public GameObject bonus;

    public ICY_Fox fox;
    public ICY_Input input;

    public SpriteScroller bg;

    public AudioSource jumpSound;
    public AudioSource platformSound;
    public AudioSource bonusSound;
    public AudioSource meatSound;
    public AudioSource cannonSound;
    public AudioSource snowballSound;

    public AudioClip normalJump;
    public AudioClip highJump;
    public AudioClip springJump;
    public AudioClip jetpackClip;
    public AudioClip snowballPlayer;
    public AudioClip snowballWall;

    /// <summary>
    /// Set outside this class when the fox picks up the jetpack. MoveJetpack clears it when the
    /// flight ends.
    /// </summary>
    public bool jetpackFlying;
    /// <summary>
    /// Set outside this class when the fox lands on the spring. UseSpring runs its launch sequence
    /// while this is true and clears it at the end.
    /// </summary>
    public bool onSpring;
    public bool jetpackUsed;
    /// <summary>
    /// Copied in LateUpdate, so during the next frame it still holds the running state of the frame
    /// before. Comparing it with isRunning shows that the state has just changed.
    /// </summary>
    public bool previousRunning;
    public bool higherJumps;
    public bool snowballProtection;

    #endregion

    #region PRIVATE
    
    private bool smallerPlatforms;
    private bool onlyCracked;
    private bool springUsed;
    /// <summary>
    /// True while the spring sits on a platform ahead of the fox. It blocks a second spring
    /// placement and is cleared once the spring is more than 1000 units below the fox.
    /// </summary>
    private bool springAbove;
    private bool started;
    private bool firstPlatform;

    /// <summary>
    /// Launch state machine timer. UseSpring detects the first frame of a launch by exact equality
    /// with 0.2, so every reset must assign this same literal.
    /// </summary>
    private float springTimer = 0.2f;
    /// <summary>
    /// World y at which the next cannon is due. Spawn fires it when the fox comes within 1500
    /// units, then pushes it higher by a gap that depends on the tier.
    /// </summary>
    private float cannonYSpawn;
    private float bonusTimer;
    private float bonusSpawnTimer = 10f;
    /// <summary>
    /// Difficulty value read each frame from the minigame. SpawnStartingPlatforms zeroes it so the
    /// opening platforms always use the easiest tier.
    /// </summary>
    private float stars;

    private List<GameObject> currentCannons;

    private string smaller;
    private string cracked;
    private string protection;
    private string high;

    /// <summary>
    /// World shift applied by ResetPositions. Each shift adds 30000 / 20 = 1500 points back into
    /// the score formula.
    /// </summary>
    private int resetPositionsOffset = 30000;
    private int resetPosCounter;

    #endregion

    #region UNITY_CALLS

    // Use this for initialization
    void Awake() {
        // Loads the four localized banners that RandomBonus shows when it grants a bonus.
        smaller = TranslationManager.Instance.GetTranslation("icytower", "smaller_platforms");
        cracked = TranslationManager.Instance.GetTranslation("icytower", "only_cracked");
        protection = TranslationManager.Instance.GetTranslation("icytower", "snowball_protection");
        high = TranslationManager.Instance.GetTranslation("icytower", "higher_jumps");
    }

    void Start() {
        // Registers each of the six sound sources with the current minigame using the Stop
        // behaviour.
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(jumpSound, Minigame.ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(platformSound, Minigame.ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(bonusSound, Minigame.ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(meatSound, Minigame.ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(cannonSound, Minigame.ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(snowballSound, Minigame.ManagedItemBehaviour.Stop);
        snowballProtection = false;
        currentMeats = new List<GameObject>();
        currentCannons = new List<GameObject>();
        currentPlatforms = new List<GameObject>();
        // Runs while started is still false, so the first meat is placed from y -500 rather than
        // relative to the fox.
        SpawnStartingPlatforms();
        cannonYSpawn = Random.Range(3000, 5000);
        // Keeps the spring frozen until UseSpring plays its launch animation.
        spring.GetComponent<Animator>().enabled = false;
        started = true;
        firstPlatform = true;
    }

    // Update is called once per frame
    void Update() {
        if (IslandsManager.Instance.currentGameObject.isRunning) {
            stars = IslandsManager.Instance.currentGameObject.GetStars();
            // The score is the climbed height / 20, plus 10 per meat, plus 1500 per world shift.
            // For example, currentY 2000 with 3 meats and one shift gives 100 + 30 + 1500 = 1630.
            IslandsManager.Instance.currentGameObject.SetScore((int)((fox.currentY / 20) + (fox.collectedMeats * 10) + (resetPositionsOffset * resetPosCounter / 20)));
            SetColliders();
            Spawn();
            CheckMeatCollisions();
            End();
            UseSpring();
            DisableBonus();
            SpawnBonus();

            // Shifting at 32000 rather than at 30000 leaves the fox at 2000 after the shift. That
            // keeps it above the spawn and jetpack height checks near zero.
            if (fox.transform.position.y >= 32000) {
                ResetPositions();
            }
        }
    }

    void LateUpdate() {
        previousRunning = IslandsManager.Instance.currentGameObject.isRunning;
    }

    void FixedUpdate() {
        if (IslandsManager.Instance.currentGameObject.isRunning) {
            // Runs in FixedUpdate, so the fixed climb of 40 units per step stays independent of
            // frame rate.
            MoveJetpack();
        }
    }

    #endregion

    /// <summary>
    /// Returns everything to the opening state. Cannons are reset through their own component
    /// before the lists are cleared, then every pool is emptied and the jetpack, spring and bonus
    /// are parked off-screen at x -800. firstPlatform and started are set before
    /// SpawnStartingPlatforms, so the first platform is small and the first meat goes 1000 to 1499
    /// units above the fox. The first cannon is due at y 2500 to 3499, which is lower than the 3000
    /// to 4999 used in Start.
    /// </summary>
    void RestartGame() {
        firstPlatform = true;
        smallerPlatforms = false;
        higherJumps = false;
        onlyCracked = false;
        snowballProtection = false;
        foreach (GameObject cannon in currentCannons) {
            cannon.GetComponent<ICY_Cannon>().ResetCannon();
        }
        currentMeats.Clear();
        currentPlatforms.Clear();
        currentCannons.Clear();
        crackedPlatformsPool.KillAll();
        bigPlatformsPool.KillAll();
        smallPlatformsPool.KillAll();
        meatPool.KillAll();
        cannonsPool.KillAll();
        jetpack.transform.position = new Vector3(-800, -200);
        spring.transform.position = new Vector3(-800, 20);
        bonus.transform.position = new Vector3(-800, 300);
        bonus.GetComponent<SpriteRenderer>().enabled = false;
        spring.GetComponent<Animator>().enabled = false;
        fox.ResetFox();
        jetpackFlying = false;
        onSpring = false;
        jetpackUsed = false;
        springUsed = false;
        springAbove = false;
        started = true;
        cannonYSpawn = Random.Range(2500, 3500);
        flyTimer = 5f;
        springTimer = 0.2f;
        bonusSpawnTimer = 10f;
        bonusTimer = 5f;
        SpawnStartingPlatforms();
        // Clearing the shift count removes the 1500-per-shift term from the score.
        resetPosCounter = 0;
        input.right.color = new Color(1, 1, 1, 1);
        input.left.color = new Color(1, 1, 1, 1);
        input.fadeTimer = 5f;
        input.fade = false;
        input.Reset();
    }

    /// <summary>
    /// Makes platforms one-way. A collider is enabled only when the object's y plus a margin of 120
    /// for platforms, or 100 for the jetpack and spring, is at or below the fox. For example, a
    /// platform at y 1000 blocks the fox only once the fox is at y 1120 or higher, so the fox
    /// passes up through it and lands on it when falling.
    /// </summary>
    void SetColliders() {
        foreach (GameObject p in currentPlatforms) {
            if ((p.transform.position.y + 120) > fox.transform.position.y) {
                p.GetComponent<BoxCollider2D>().enabled = false;
            }
            else {
                p.GetComponent<BoxCollider2D>().enabled = true;
            }
        }
        if ((jetpack.transform.position.y + 100) > fox.transform.position.y) {
            jetpack.GetComponent<BoxCollider2D>().enabled = false;
        }
        else {
            jetpack.GetComponent<BoxCollider2D>().enabled = true;
        }
        if ((spring.transform.position.y + 100) > fox.transform.position.y) {
            spring.transform.FindChild("spring_platform").GetComponent<BoxCollider2D>().enabled = false;
        }
        else {
            spring.transform.FindChild("spring_platform").GetComponent<BoxCollider2D>().enabled = true;
        }
        if (spring.transform.position.y < fox.transform.position.y - 1000) {
            springAbove = false;
        }
    }

    /// <summary>
    /// Builds the opening set of four platforms and six meats. Each SpawnPlatform call can add a
    /// second platform, so the platform count can exceed four.
    /// </summary>
    void SpawnStartingPlatforms() {
        stars = 0;
        SpawnPlatform();
        SpawnPlatform();
        SpawnPlatform();
        SpawnPlatform();
        SpawnMeat();
        SpawnMeat();
        SpawnMeat();
        SpawnMeat();
        SpawnMeat();
        SpawnMeat();
    }

    /// <summary>
    /// Places one platform above the newest one. The stars tier widens three rolls: rndTypeVal
    /// chooses the pool (0-7 small, 8-10 big, 11 and above cracked), rndYRange chooses the gap (500
    /// when it is 9, else 600) and the spring or jetpack chance (9 and 10), and rndCrackedVal
    /// decides movement. Integer Random.Range excludes its upper bound, so in the first tier
    /// rndTypeVal lies in 0..11 and one roll in 12 gives a cracked platform.
    /// </summary>
    void SpawnPlatform() {
        int rndTypeVal;
        int rndYRange;
        int rndCrackedVal;
        int counterDistance = 0;
        if (stars < 0.5f) {
            rndTypeVal = Random.Range(0, 12);
            rndYRange = Random.Range(0, 11);
            // Below 1.5 stars this stays 0, so neither cracked nor small platforms can move in the
            // first three tiers.
            rndCrackedVal = 0;
        }
        else if (stars < 1f) {
            rndTypeVal = Random.Range(0, 13);
            rndYRange = Random.Range(0, 12);
            rndCrackedVal = 0;
        }
        else if (stars < 1.5f) {
            rndTypeVal = Random.Range(0, 14);
            rndYRange = Random.Range(0, 13);
            rndCrackedVal = 0;
        }
        else if (stars < 2f) {
            rndTypeVal = Random.Range(0, 15);
            rndYRange = Random.Range(0, 14);
            rndCrackedVal = Random.Range(0, 8);
        }
        else if (stars < 2.5f) {
            rndTypeVal = Random.Range(0, 16);
            rndYRange = Random.Range(0, 15);
            rndCrackedVal = Random.Range(0, 10);
        }
        else if (stars < 3f) {
            rndTypeVal = Random.Range(0, 17);
            rndYRange = Random.Range(0, 16);
            rndCrackedVal = Random.Range(0, 13);
        }
        else {
            rndTypeVal = Random.Range(0, 20);
            rndYRange = Random.Range(0, 18);
            rndCrackedVal = Random.Range(0, 17);
        }
        GameObject platform;
        int xPos = Random.Range(-375, 375);
        int yRange;
        if (rndYRange == 9) {
            yRange = 500;
        }
        else {
            yRange = 600;
        }
        int xOffset = 0;
        // The overrides are applied in order and the last one wins: the first platform is always
        // small, even while a bonus forces cracked or smaller platforms.
        if (onlyCracked) {
            rndTypeVal = 11;
        }
        if (smallerPlatforms) {
            rndTypeVal = 0;
        }
        if (firstPlatform) {
            rndTypeVal = 0;
            firstPlatform = false;
        }
        if (rndTypeVal > 7 && rndTypeVal < 11) {
            platform = bigPlatformsPool.Spawn();
        }
        else if (rndTypeVal >= 11) {
            platform = crackedPlatformsPool.Spawn();
            // Cracked platforms move when rndCrackedVal is at least 7. In the 1.5 to 2 star tier
            // that is a roll of 7 in 0..7, which is one in eight.
            if (rndCrackedVal >= 7) {
                platform.GetComponent<ICY_Platform>().moving = true;
            }
            else {
                platform.GetComponent<ICY_Platform>().moving = false;
                // A value of 4, one chance in five, later adds an extra static platform beside
                // this one.
                counterDistance = Random.Range(0, 5);
            }
            // Pooled cracked platforms come back in whatever state they were last used in, so
            // their destruction state is rearmed here and their animation is paused on its first
            // frame.
            platform.GetComponent<ICY_Platform>().destroyed = false;
            platform.GetComponent<ICY_Platform>().destroyTimer = 1.5f;
            platform.GetComponent<SpriteRenderer>().enabled = true;
            platform.GetComponent<Animator>().speed = 0;
            platform.GetComponent<Animator>().Play("destroyPlatform", 0, 0);
        }
        else {
            platform = smallPlatformsPool.Spawn();
            platform.transform.localScale = Vector3.one;
            if (rndCrackedVal >= 5) {
                platform.GetComponent<ICY_Platform>().moving = true;
            }
            else {
                platform.GetComponent<ICY_Platform>().moving = false;
                counterDistance = Random.Range(0, 5);
            }
            if (smallerPlatforms) {
                platform.transform.localScale = new Vector3(0.6f, 0.6f, 1);
            }
        }
        if (currentPlatforms.Count > 0) {
            // Stacks the platform yRange above the last platform in the list. For the very first
            // platform the base is -650, so it lands at y -150 or -50.
            platform.transform.position = new Vector3(xPos, currentPlatforms[currentPlatforms.Count - 1].transform.position.y + yRange);
        }
        else {
            platform.transform.position = new Vector3(xPos, -650 + yRange);
        }
        platform.transform.SetParent(transform.FindChild("platforms"));
        // The spring is placed only on a static small platform rolled with rndYRange 9, and only
        // when no spring is already waiting ahead and the smaller-platforms bonus is off. It sits
        // 50 units above the platform's centre.
        if (rndYRange == 9 && rndTypeVal < 11 && !springAbove && !smallerPlatforms && rndTypeVal <= 7 && !platform.GetComponent<ICY_Platform>().moving) {
            if (rndTypeVal > 7 & rndTypeVal < 11) {
                xOffset = Random.Range(-100, 101);
                spring.transform.position = new Vector3(platform.transform.position.x + xOffset, platform.transform.position.y + 50);
            }
            else {
                spring.transform.position = new Vector3(platform.transform.position.x, platform.transform.position.y + 50);
            }
            springAbove = true;
        }
        // Moves the jetpack only when it lies more than 5000 units below the fox, which limits how
        // often it reappears. It also needs a static small platform rolled with rndYRange 10 and
        // the fox above y 2000.
        if (!onlyCracked && !smallerPlatforms && rndYRange == 10) {
            if (fox.transform.position.y > 2000f) {
                if (fox.transform.position.y > jetpack.transform.position.y + 5000f && rndTypeVal <= 7 && !platform.GetComponent<ICY_Platform>().moving) {
                    // Puts the jetpack on the side opposite the platform, at least 235 units away
                    // in x, or 320 units for type 7. For example, with a platform at x 300 and
                    // type 3, the jetpack's x is drawn from -270..64.
                    if (xPos >= 0 && rndTypeVal > 6 && rndTypeVal < 9) {
                        xPos = Random.Range(-270, xPos - 320);
                    }
                    else if (xPos < 0 && rndTypeVal > 6 && rndTypeVal < 9) {
                        xPos = Random.Range(xPos + 320, 270);
                    }
                    else if (xPos >= 0) {
                        xPos = Random.Range(-270, xPos - 235);
                    }
                    else if (xPos < 0) {
                        xPos = Random.Range(xPos + 235, 270);
                    }
                    // The height offset becomes 350..849 for a 600 gap. It is measured from the
                    // previous platform, because the new platform has not been added to the list
                    // yet.
                    yRange = Random.Range(yRange - 250, yRange + 250);
                    jetpack.transform.position = new Vector3(xPos, currentPlatforms[currentPlatforms.Count - 1].transform.position.y + yRange);
                    // The flames are hidden and the used flag is cleared so the jetpack can be
                    // picked up again.
                    jetpack.transform.FindChild("flames").gameObject.SetActive(false);
                    jetpack.GetComponent<BoxCollider2D>().enabled = true;
                    jetpackUsed = false;
                }
            }
        }
        currentPlatforms.Add(platform);
        // The extra platform goes on the opposite side, at least 350 units away in x, and up to
        // 150 units below the main platform. It is appended last, so the next SpawnPlatform stacks
        // on top of it rather than on the main platform.
        if (counterDistance == 4 && !onlyCracked && !smallerPlatforms && rndYRange != 10) {
            GameObject p1 = smallPlatformsPool.Spawn();
            p1.transform.localScale = Vector3.one;
            p1.GetComponent<ICY_Platform>().moving = false;
            if (smallerPlatforms) {
                p1.transform.localScale = new Vector3(0.6f, 0.6f, 1);
            }
            if (platform.transform.position.x >= 0) {
                xPos = Random.Range(-375, (int)platform.transform.position.x - 350);
            }
            else {
                xPos = Random.Range((int)platform.transform.position.x + 350, 375);
            }
            yRange = Random.Range((int)platform.transform.position.y - 150, (int)platform.transform.position.y);
            p1.transform.position = new Vector3(xPos, yRange);
            currentPlatforms.Add(p1);
        }
    }

    /// <summary>
    /// Places one meat 200 to 499 units above the newest meat. With an empty list it goes near y
    /// -500 before the game has started, or 1000 units above the fox after that.
    /// </summary>
    void SpawnMeat() {
        int x = Random.Range(-375, 375);
        int y = Random.Range(200, 500);
        GameObject meat = meatPool.Spawn();
        if (currentMeats.Count > 0) {
            meat.transform.position = new Vector3(x, currentMeats[currentMeats.Count - 1].transform.position.y + y);
        }
        else if (!started) {
            meat.transform.position = new Vector3(x, -500 + y);
        }
        else if (started && currentMeats.Count == 0) {
            meat.transform.position = new Vector3(x, fox.transform.position.y + 1000 + y);
        }
        currentMeats.Add(meat);
    }

    /// <summary>
    /// Spawns a cannon 1500 units above the fox on a random wall. Wall 0 is the left side at x -430
    /// facing right; wall 1 is the right side at x 445, turned 180 degrees around y to face left.
    /// The wall index is passed to the cannon component and its animator starts disabled.
    /// </summary>
    void SpawnCannon() {
        int rndWall = Random.Range(0, 2);
        GameObject cannon = cannonsPool.Spawn();
        if (rndWall == 0) {
            cannon.transform.position = new Vector3(-430, fox.transform.position.y + 1500);
            cannon.transform.localEulerAngles = Vector3.zero;
        }
        else if (rndWall == 1) {
            cannon.transform.position = new Vector3(445, fox.transform.position.y + 1500);
            cannon.transform.localEulerAngles = new Vector3(0, 180);
        }
        cannon.GetComponent<ICY_Cannon>().wall = rndWall;
        cannon.GetComponent<Animator>().enabled = false;
        currentCannons.Add(cannon);
    }

    /// <summary>
    /// Brings back the single bonus pickup, 1500 units above the fox at a random x, and makes it
    /// visible.
    /// </summary>
    void MoveBonus() {
        int x = Random.Range(-375, 375);
        bonus.transform.position = new Vector3(x, fox.transform.position.y + 1500);
        bonus.GetComponent<SpriteRenderer>().enabled = true;
    }

    /// <summary>
    /// Grants one of four effects for 10 seconds and shows its banner. Other active effects are not
    /// cleared, so several can run together and they share the one countdown restarted here.
    /// </summary>
    public void RandomBonus() {
        bonusTimer = 10;
        int rndBonus = Random.Range(0, 4);
        if (rndBonus == 0) {
            higherJumps = true;
            IslandsManager.Instance.currentGameObject.ShowText(high, new Vector3(0, 300), 1.0f, Color.white, Vector3.one, Minigame.TextAnimType.Scale, Minigame.TextAnimType.Fade);
        }
        else if (rndBonus == 1) {
            smallerPlatforms = true;
            IslandsManager.Instance.currentGameObject.ShowText(smaller, new Vector3(0, 300), 1.0f, Color.white, Vector3.one, Minigame.TextAnimType.Scale, Minigame.TextAnimType.Fade);
        }
        else if (rndBonus == 2) {
            onlyCracked = true;
            IslandsManager.Instance.currentGameObject.ShowText(cracked, new Vector3(0, 300), 1.0f, Color.white, Vector3.one, Minigame.TextAnimType.Scale, Minigame.TextAnimType.Fade);
        }
        else if (rndBonus == 3) {
            snowballProtection = true;
            IslandsManager.Instance.currentGameObject.ShowText(protection, new Vector3(0, 300), 1.0f, Color.white, Vector3.one, Minigame.TextAnimType.Scale, Minigame.TextAnimType.Fade);
        }
    }

    /// <summary>
    /// Counts down while any effect is active. When the countdown runs out it clears all effects at
    /// once and refills the timer to 10.
    /// </summary>
    void DisableBonus() {
        if (higherJumps || smallerPlatforms || onlyCracked || snowballProtection) {
            if (bonusTimer > 0) {
                bonusTimer -= Time.deltaTime;
            }
            else {
                if (higherJumps) {
                    higherJumps = false;
                }
                if (smallerPlatforms) {
                    smallerPlatforms = false;
                }
                if (onlyCracked) {
                    onlyCracked = false;
                }
                if (snowballProtection) {
                    snowballProtection = false;
                }
                bonusTimer = 10;
            }
        }
    }

    void SpawnBonus() {
        // The spawn countdown runs only while the bonus is hidden or has fallen more than 1500
        // units behind the fox. After it fires, the next delay is a whole number of seconds from
        // 15..29.
        if (!bonus.GetComponent<SpriteRenderer>().enabled || (fox.transform.position.y > bonus.transform.position.y + 1500)) {
            if (bonusSpawnTimer > 0) {
                bonusSpawnTimer -= Time.deltaTime;
            }
            else {
                MoveBonus();
                bonusSpawnTimer = Random.Range(15, 30);
            }
        }
    }

    /// <summary>
    /// Checks only the newest meat against every platform. When they overlap, the meat gets a new
    /// random x at the same height; it is not checked again until the next frame, so it may take
    /// several frames to land clear.
    /// </summary>
    void CheckMeatCollisions() {
        foreach (GameObject p in currentPlatforms) {
            if (currentMeats[currentMeats.Count - 1].GetComponent<BoxCollider2D>().IsTouching(p.GetComponent<Collider2D>())) {
                int x = Random.Range(-360, 380);
                currentMeats[currentMeats.Count - 1].transform.position = new Vector3(x, currentMeats[currentMeats.Count - 1].transform.position.y);
            }
        }
    }

    void Spawn() {
        // A new platform is added once the fox reaches the third-newest platform, which keeps
        // about three platforms ready above it.
        if (fox.transform.position.y >= currentPlatforms[currentPlatforms.Count - 3].transform.position.y) {
            SpawnPlatform();
        }
        // Platforms without a SpriteRenderer on the root are tested through their platform_base
        // child. At most one platform is culled per frame, and only after it has left every
        // camera's view.
        if (currentPlatforms[0].GetComponent<SpriteRenderer>()) {
            if (!currentPlatforms[0].GetComponent<SpriteRenderer>().isVisible) {
                currentPlatforms[0].SetActive(false);
                currentPlatforms.RemoveAt(0);
            }
        }
        else if (!currentPlatforms[0].transform.FindChild("platform_base").GetComponent<SpriteRenderer>().isVisible) {
            currentPlatforms[0].SetActive(false);
            currentPlatforms.RemoveAt(0);
        }
        // Adds a meat when the list is empty, or when the fox has passed the oldest meat and fewer
        // than 15 exist. This also guarantees that the index 0 read below is valid.
        if ((currentMeats.Count > 0 && ((fox.transform.position.y >= currentMeats[0].transform.position.y && currentMeats.Count < 15)) || currentMeats.Count == 0)) {
            SpawnMeat();
        }
        if (currentMeats[0].transform.position.y < fox.transform.position.y - 1300) {
            currentMeats[0].SetActive(false);
            currentMeats.RemoveAt(0);
        }
        // For example, at stars 0 a threshold of 4000 fires when the fox passes y 2500. The cannon
        // then appears near 4000 and the next threshold moves up by 2000..2999.
        if (fox.transform.position.y + 1500 > cannonYSpawn) {
            SpawnCannon();
            if (stars < 0.5f) {
                cannonYSpawn = Random.Range(2000, 3000) + cannonYSpawn;
            }
            else if (stars < 1f) {
                cannonYSpawn = Random.Range(1500, 2500) + cannonYSpawn;
            }
            else if (stars < 1.5f) {
                cannonYSpawn = Random.Range(1000, 2000) + cannonYSpawn;
            }
            else if (stars < 2f) {
                cannonYSpawn = Random.Range(750, 1500) + cannonYSpawn;
            }
            else if (stars < 2.5f) {
                cannonYSpawn = Random.Range(500, 1000) + cannonYSpawn;
            }
            else if (stars < 3f) {
                cannonYSpawn = Random.Range(300, 750) + cannonYSpawn;
            }
            else {
                cannonYSpawn = Random.Range(200, 500) + cannonYSpawn;
            }
        }
        if (currentCannons.Count > 0) {
            if (currentCannons[0].transform.position.y < fox.transform.position.y - 1300) {
                currentCannons[0].SetActive(false);
                currentCannons.RemoveAt(0);
            }
        }
    }

    void End() {
        // The game is lost once the fox is more than 1100 units below the camera. The fox's body
        // is then frozen so it stops falling.
        if (fox.transform.position.y < Camera.main.transform.position.y - 1100) {
            IslandsManager.Instance.currentGameObject.EndGame(false);
            fox.GetComponent<Rigidbody2D>().isKinematic = true;
            fox.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
        }
    }

    /// <summary>
    /// During flight each physics step raises the jetpack 40 units, keeps the fox 140 units above
    /// it and cancels gravity. At 50 steps per second, 4 seconds of flight climbs 200 × 40 = 8000
    /// units. Making the body dynamic again on the first step undoes a kinematic state left by the
    /// pickup.
    /// </summary>
    void MoveJetpack() {
        if (jetpackFlying) {
            if (flyTimer > 0) {
                fox.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                if (fox.GetComponent<Rigidbody2D>().isKinematic) {
                    fox.GetComponent<Rigidbody2D>().isKinematic = false;
                }
                jetpack.transform.position = new Vector3(jetpack.transform.position.x, jetpack.transform.position.y + 40.0f);
                fox.transform.position = new Vector3(fox.transform.position.x, jetpack.transform.position.y + 140);
                flyTimer -= Time.deltaTime;
            }
            else {
                // The flight ends with a high jump from the top. The timer is refilled for the
                // next pickup and the used flag keeps this jetpack from starting another flight.
                flyTimer = 4;
                fox.GetComponent<Animator>().enabled = true;
                fox.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                fox.JumpHigh();
                jetpack.transform.FindChild("flames").gameObject.SetActive(false);
                jetpackFlying = false;
                jetpackUsed = true;
            }
        }
    }

    /// <summary>
    /// Runs a 0.2 second spring launch. On the first frame it starts the animation, and once the
    /// timer drops below 0.15 it launches the fox exactly once, guarded by springUsed. When the
    /// timer reaches zero it stops the animation and rearms itself; the timer counts down by frame
    /// time, so each stage lasts at least one frame.
    /// </summary>
    void UseSpring() {
        if (onSpring) {
            if (springTimer == 0.2f) {
                springUsed = false;
                spring.GetComponent<Animator>().enabled = true;
                spring.GetComponent<Animator>().Play("spring", 0, 0);
                springTimer -= Time.deltaTime;
            }
            else if (springTimer >= 0.15f) {
                springTimer -= Time.deltaTime;
            }
            else if (springTimer < 0.15f && !springUsed) {
                springTimer -= Time.deltaTime;
                springUsed = true;
                fox.GetComponent<Animator>().enabled = true;
                fox.JumpHigh();
            }
            else if (springTimer > 0) {
                springTimer -= Time.deltaTime;
            }
            else {
                spring.GetComponent<Animator>().enabled = false;
                springTimer = 0.2f;
                onSpring = false;
            }
        }
    }

    /// <summary>
    /// Moves every tracked object, the fox, the pickups and the camera down by the same 30000
    /// units, so positions on screen do not change. The tracked height, the next cannon threshold
    /// and the shift count are adjusted to match, which keeps the score and spawn checks
    /// continuous.
    /// </summary>
    void ResetPositions() {
        if (currentCannons.Count > 0) {
            foreach (GameObject c in currentCannons) {
                c.transform.position = new Vector3(c.transform.position.x, c.transform.position.y - resetPositionsOffset);
            }
        }
        if (currentMeats.Count > 0) {
            foreach (GameObject m in currentMeats) {
                m.transform.position = new Vector3(m.transform.position.x, m.transform.position.y - resetPositionsOffset);
            }
        }
        if (currentPlatforms.Count > 0) {
            foreach (GameObject p in currentPlatforms) {
                p.transform.position = new Vector3(p.transform.position.x, p.transform.position.y - resetPositionsOffset);
            }
        }
        fox.transform.position = new Vector3(fox.transform.position.x, fox.transform.position.y - resetPositionsOffset);
        jetpack.transform.position = new Vector3(jetpack.transform.position.x, jetpack.transform.position.y - resetPositionsOffset);
        spring.transform.position = new Vector3(spring.transform.position.x, spring.transform.position.y - resetPositionsOffset);
        bonus.transform.position = new Vector3(bonus.transform.position.x, bonus.transform.position.y - resetPositionsOffset);
        // The background is reset to the camera's new position before the camera itself moves.
        bg.ResetCamera(new Vector3(0, Camera.main.transform.position.y - resetPositionsOffset, -10));
        Camera.main.transform.position = new Vector3(0, Camera.main.transform.position.y - resetPositionsOffset, -10);
        fox.currentY -= resetPositionsOffset;
        cannonYSpawn -= resetPositionsOffset;
        resetPosCounter++;
    }
}
