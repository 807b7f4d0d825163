/*
 * Runs one vertical climbing round: taps push a Rigidbody2D upward and sideways between two walls,
 * while the manager keeps both walls stocked with pooled obstacles above the camera and keeps gold
 * and shield pickups queued in the middle of the screen. Start calls InitData, which resets every
 * list, timer, difficulty value and scenery position and then tells the island's current game to
 * start. Each Update, once that game reports started, reads taps, tops up obstacles and pickups,
 * runs the countdown timers, and raises difficulty in tiers by reweighting the arrays that
 * SpawnBarrier passes to Choose. SetBackGrounds and MoveBeams leapfrog pairs of scenery pieces
 * upward, and Bump takes a wall flag that keeps the vertical speed.
 */
using Satsuma;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BC_GameManager : MonoBehaviour
{
    int barriersMaxCount = 15;

    [Header("GameObjects")]
    public GameObject octopus;
    public GameObject gradient01;
    public GameObject gradient02;
    public GameObject leftBeams1;
    public GameObject leftBeams2;
    public GameObject rightBeams1;
    public GameObject rightBeams2;
    public GameObject lastLeftBeam1;
    public GameObject lastLeftBeam2;
    public GameObject lastRightBeam1;
    public GameObject lastRightBeam2;
    public GameObject shieldTimer;
    public GameObject pointsText;
    public GameObject superJump;
    public GameObject waves;
    public GameObject fish1;
    public GameObject fish2;

    [Header("Transforms")]
    public Transform beamPoint1;
    public Transform beamPoint2;
    public Transform barrierPointLeft;
    public Transform barrierPointRight;

    [Header("ObjectsPools")]
    public ObjectsPool leftSpawner;
    public ObjectsPool rightSpawner;
    public ObjectsPool goldSpawner;
    public ObjectsPool shieldSpawner;
    public ObjectsPool purpleLeftSpawner;
    public ObjectsPool purpleRightSpawner;
    public ObjectsPool fishSpawner;

    [Header("Lists")]
    public List<GameObject> barriersLeft;
    public List<GameObject> barriersRight;
    public List<GameObject> gold;
    public List<GameObject> shields;
    public List<GameObject> purpleCreaturesLeft;
    public List<GameObject> purpleCreaturesRight;
    public List<GameObject> fishes;
    public List<Sprite> spritesLeft;
    public List<Sprite> spritesRight;
    /// <summary>
    /// Scratch list rebuilt on every SpawnBarrier call with the allowed gap multipliers, then
    /// shuffled so its first entry is a random pick.
    /// </summary>
    List<int> spaceList;

    [Header("Other")]
    public Transform octopusStartPos;
    public Rigidbody2D fishBody;
    public float bumpForce;
    public float bumpForceWall;
    public float velX;
    public float velY;
    public List<Transform> gradients;
    public BC_CameraFollow cameraFollow;

    internal int idGradient;
    internal List<float> gradientsSize;
    internal int touchCounter;
    internal float cameraSizeY;
    internal float gradientSize01;
    internal float gradientSize02;
    internal float timeToCreateLeftBarrier;
    internal float timeToCreateRightBarrier;
    internal float timerText;

    /// <summary>
    /// Weights for how many column pieces stack in one spawn; SpawnBarrier rebuilds it as a leading
    /// zero followed by bSeq1 to bSeq5, so Choose returns a count from 1 to 5.
    /// </summary>
    float[] barrierSequence;
    /// <summary>
    /// Weights for which obstacle kind SpawnBarrier places: index 0 is a zero weight, then column,
    /// two purple-creature weights and fish, so Choose returns 1 to 4.
    /// </summary>
    float[] barrierType;

    /// <summary>
    /// Inclusive bounds, in obstacle heights, of the gap left above the previous obstacle on a
    /// wall; the difficulty tiers in Update shrink them from 9–15 down to 1–2.
    /// </summary>
    int randomRangeMinSpace;
    int randomRangeMaxSpace;
    /// <summary>
    /// Upper bound of the narrower range starting at 5 that the current special wall uses;
    /// SpawnBarrier resets it to randomRangeMinSpace + 1 on every call.
    /// </summary>
    int randomRangeMaxSpaceSpeciale;
    /// <summary>
    /// Gap multiplier chosen last on each wall, kept so the tightest gap is not picked twice in a
    /// row.
    /// </summary>
    int spaceLastIdLeft;
    int spaceLastIdRight;

    /// <summary>
    /// Holds the two possible bubble counts; Bump shuffles it and emits the first, so each tap
    /// releases one or two bubbles.
    /// </summary>
    int[] randomBubbles;

    public BC_Octopus octoScript;
    public Animator collectAnim;

    /// <summary>
    /// Weights for stacks of one to five column pieces; bSeq1 also decides how many barriers Update
    /// keeps queued per wall.
    /// </summary>
    float bSeq1;
    float bSeq2;
    float bSeq3;
    float bSeq4;
    float bSeq5;
    float bSeq6;
    /// <summary>
    /// Pickup spacing unit, a third of the camera's orthographic size.
    /// </summary>
    float goldDistance;
    /// <summary>
    /// Horizontal range for pickups, set in InitData to the middle half of the screen width around
    /// the camera's x at that moment.
    /// </summary>
    float powerUpMinX;
    float powerUpMaxX;
    /// <summary>
    /// Golds placed since the last shield, and how many golds to place before the next shield.
    /// </summary>
    int goldCounterAfterShield;
    int goldCounterMax;
    /// <summary>
    /// Tap count after the first push at which the super jump is awarded; set per screen aspect in
    /// InitData.
    /// </summary>
    int stepsToRacer;
    /// <summary>
    /// Seconds left until leftSpecialSide flips.
    /// </summary>
    float timerChangeSideSpecialRange;
    /// <summary>
    /// Current kind weights copied into barrierType; a nonzero showFish also marks that the first
    /// difficulty tier has run.
    /// </summary>
    float showColumn;
    float showCreatureL;
    float showCreaturR;
    float showFish;
    
    public AudioSource audioOcto;
    public AudioClip clipShield;
    public AudioClip clipWall;
    public AudioClip clipGold;
    public AudioClip clipSuperJump;
    public AudioClip clipEnd;
    public List<AudioClip> clipJump;

    /// <summary>
    /// Which wall currently draws its gap from the narrower special range; the other wall uses the
    /// normal range.
    /// </summary>
    public bool leftSpecialSide;
    /// <summary>
    /// start turns true on the first push that frees the body; pause records that Update froze the
    /// body because the game reported a pause.
    /// </summary>
    public bool pause;
    public bool start;

    public bool showSuperJump;

    float shieldsTimer;
    /// <summary>
    /// Seconds the super jump label stays up; parked at -20 when idle so the hide branch in Update
    /// runs once.
    /// </summary>
    float superJumpTimer;

    /// <summary>
    /// Topmost obstacle spawned on each wall; every new obstacle on that wall is positioned
    /// relative to it.
    /// </summary>
    GameObject lastSpawnObjLeft;
    GameObject lastSpawnObjRight;

    void Start()
    {
        InitData();
    }

    void Update()
    {
        // Nothing below runs until the current game reports started, so spawning and all timers
        // are frozen before then.
        if(IslandsManager.Instance.currentGameObject.isGameStarted)
        {
            // Taps are read only while running and only when the octopus is above camera y minus
            // half the orthographic size, i.e. outside the bottom quarter of the view.
            if(IslandsManager.Instance.currentGameObject.isRunning)
            {
                //Check Input
                if(octopus.transform.position.y > Camera.main.transform.position.y - cameraSizeY)
                {
                    TouchManager();
                }
            }
            //Barriers
            if(barriersLeft.Count < 20 && bSeq1 < 0.25f || barriersLeft.Count < 10 && bSeq1 >= 0.25f)
            {
                // Keeps 20 queued barriers per wall while single-piece stacks are rare (bSeq1
                // below 0.25) and 10 otherwise. Purple creatures and fish go to their own lists,
                // so only column spawns raise these counts; the other kinds just move the wall's
                // top up and the check repeats next frame.
                SpawnBarrier(true);
            }
            if(barriersRight.Count < 20 && bSeq1 < 0.25f || barriersRight.Count < 10 && bSeq1 >= 0.25f)
            {
                SpawnBarrier(false);
            }
            //PowerUps
            if(gold.Count < 5)
            {
                // Keeps five pickups queued; shields count toward the five because SpawnGold adds
                // them to the same list.
                SpawnGold();
            }

            if(timeToCreateLeftBarrier > 0f)
            {
                // These two countdowns end parked at -20, so their else branch runs at most once
                // per reset.
                timeToCreateLeftBarrier -= Time.deltaTime;
            }
            else if(timeToCreateLeftBarrier > -10f)
            {
                timeToCreateLeftBarrier = -20f;
            }

            if(timeToCreateRightBarrier > 0f)
            {
                timeToCreateRightBarrier -= Time.deltaTime;
            }
            else if(timeToCreateRightBarrier > -10f)
            {
                timeToCreateRightBarrier = -20f;
            }

            if(timerChangeSideSpecialRange > 0f)
            {
                timerChangeSideSpecialRange -= Time.deltaTime;
            }
            else
            {
                // Swaps which wall gets the narrower special gap range every 2.7 to 7.3 seconds.
                leftSpecialSide = !leftSpecialSide;
                timerChangeSideSpecialRange = UnityEngine.Random.RandomRange(2.7f,7.3f);
            }

            if(shieldsTimer > 0f)
            {
                shieldsTimer -= Time.deltaTime;
            }

            if(superJumpTimer > 0f)
            {
                superJumpTimer -= Time.deltaTime;
            }
            else if(superJumpTimer > -10)
            {
                // Runs once after the one-second display, since HideSuperJump parks the timer at
                // -20.
                HideSuperJump();
            }

            if(touchCounter == stepsToRacer && !showSuperJump && !octoScript.shieldProtection)
            {
                // Awarded only when the tap count equals stepsToRacer exactly and no shield is
                // active; if a shield is active at that count, later taps pass it and the award
                // does not come. showSuperJump is reset only by InitData, so this fires at most
                // once per round.
                SetSuperJump();
            }

            if(timerText > 0f)
            {
                timerText -= Time.deltaTime;
            }
            else if(timerText > -10f)
            {
                // Hides the points text once when its timer runs out, then parks the timer.
                HideText();
                timerText = -20f;
            }

            // Difficulty tiers: only the first branch whose two tests both hold runs in a frame,
            // and each branch's second test reads a value that the same branch changes, so a tier
            // applies once and later frames move down the chain. Tiers reweight barrierType (which
            // kind), barrierSequence through bSeq1–bSeq5 (stack length) and the gap range.
            if(IslandsManager.Instance.currentGameObject.GetStars() > 0.05f && showFish == 0)
            {
                // First tier: columns stay at 70% and the other three weights get 10% each.
                showColumn = 0.7f;
                showCreatureL = 0.1f;
                showCreaturR = 0.1f;
                showFish = 0.1f;
                barrierType = new float[] { 0, showColumn, showCreatureL, showCreaturR, showFish};
            }
            else if(IslandsManager.Instance.currentGameObject.GetStars() > 0.5f && randomRangeMaxSpace >= 14)
            {
                // Gaps drop to 8–13 heights and stacks become one or two pieces, at 55% and 45%.
                randomRangeMinSpace = 8;
                randomRangeMaxSpace = 13;

                bSeq1 = 0.55f;
                bSeq2 = 0.45f;
                bSeq3 = 0f;
                bSeq4 = 0f;
                bSeq5 = 0f;

                barrierSequence = new float[6] {
                    0,
                    bSeq1,
                    bSeq2,
                    bSeq3,
                    bSeq4,
                    bSeq5
                };

            }
            else if(IslandsManager.Instance.currentGameObject.GetStars() > 0.95f && bSeq1 >= 0.3f)
            {
                bSeq1 = 0.25f;
                bSeq2 = 0.35f;
                bSeq3 = 0.4f;
                bSeq4 = 0f;
                bSeq5 = 0f;

                barrierSequence = new float[6] {
                    0,
                    bSeq1,
                    bSeq2,
                    bSeq3,
                    bSeq4,
                    bSeq5
                };

                showColumn = 0.55f;
                showCreatureL = 0.15f;
                showCreaturR = 0.15f;
                showFish = 0.15f;
                barrierType = new float[] { 0, showColumn, showCreatureL, showCreaturR, showFish };
            }
            else if(IslandsManager.Instance.currentGameObject.GetStars() > 1.25f && randomRangeMaxSpace >= 12)
            {
                randomRangeMinSpace = 7;
                randomRangeMaxSpace = 9;

                randomRangeMinSpace = 8;
                randomRangeMaxSpace = 11;

                // Stacks now range from one to four pieces, most often two or three.
                bSeq1 = 0.1f;
                bSeq2 = 0.35f;
                bSeq3 = 0.4f;
                bSeq4 = 0.15f;
                bSeq5 = 0f;

                barrierSequence = new float[6] {
                    0,
                    bSeq1,
                    bSeq2,
                    bSeq3,
                    bSeq4,
                    bSeq5
                };
            }
            else if(IslandsManager.Instance.currentGameObject.GetStars() > 1.5 && showColumn > 0.45f)
            {
                // Columns fall to 45% of spawns, with the rest split among creatures and fish.
                showColumn = 0.45f;
                showCreatureL = 0.2f;
                showCreaturR = 0.15f;
                showFish = 0.2f;
                barrierType = new float[] { 0, showColumn, showCreatureL, showCreaturR, showFish };
            }
            else if(IslandsManager.Instance.currentGameObject.GetStars() > 1.85f && randomRangeMaxSpace >= 9)
            {
                // Gaps narrow to 6–7 heights and all five stack lengths become possible.
                randomRangeMinSpace = 6;
                randomRangeMaxSpace = 7;

                bSeq1 = 0.1f;
                bSeq2 = 0.17f;
                bSeq3 = 0.29f;
                bSeq4 = 0.25f;
                bSeq5 = 0.15f;

                barrierSequence = new float[6] {
                    0,
                    bSeq1,
                    bSeq2,
                    bSeq3,
                    bSeq4,
                    bSeq5
                };
            }
            else if(IslandsManager.Instance.currentGameObject.GetStars() > 2.25f && showColumn >= 0.8f)
            {
                showColumn = 0.35f;
                showCreatureL = 0.2f;
                showCreaturR = 0.2f;
                showFish = 0.25f;
                barrierType = new float[] { 0, showColumn, showCreatureL, showCreaturR, showFish };
            }
            else if(IslandsManager.Instance.currentGameObject.GetStars() > 3f && randomRangeMinSpace >= 6)
            {
                // From here the stack weights stay the same and only the gap range narrows, to 5–6
                // heights; the next two tiers test score instead of stars.
                randomRangeMinSpace = 5;
                randomRangeMaxSpace = 6;

                bSeq1 = 0.1f;
                bSeq2 = 0.21f;
                bSeq3 = 0.15f;
                bSeq4 = 0.25f;
                bSeq5 = 0.24f;

                barrierSequence = new float[6] {
                    0,
                    bSeq1,
                    bSeq2,
                    bSeq3,
                    bSeq4,
                    bSeq5
                };
            }
            else if(IslandsManager.Instance.currentGameObject.GetScore() > 7000 && randomRangeMinSpace >= 5)
            {
                // Above 7000 points the gap range drops to 2–4; once randomRangeMinSpace is below
                // 5, SpawnBarrier stops using the special range starting at 5 on either wall.
                randomRangeMinSpace = 2;
                randomRangeMaxSpace = 4;

                bSeq1 = 0.1f;
                bSeq2 = 0.21f;
                bSeq3 = 0.15f;
                bSeq4 = 0.25f;
                bSeq5 = 0.24f;

                barrierSequence = new float[6] {
                    0,
                    bSeq1,
                    bSeq2,
                    bSeq3,
                    bSeq4,
                    bSeq5
                };
            }
            else if(IslandsManager.Instance.currentGameObject.GetScore() > 9000 && randomRangeMinSpace >= 2)
            {
                randomRangeMinSpace = 1;
                randomRangeMaxSpace = 2;

                bSeq1 = 0.1f;
                bSeq2 = 0.21f;
                bSeq3 = 0.15f;
                bSeq4 = 0.25f;
                bSeq5 = 0.24f;

                barrierSequence = new float[6] {
                    0,
                    bSeq1,
                    bSeq2,
                    bSeq3,
                    bSeq4,
                    bSeq5
                };
            }

            // Past 1.5 stars the waves and background fish are switched on, each only once its
            // position is below the camera's bottom edge, so they never pop in inside the view.
            if(IslandsManager.Instance.currentGameObject.GetStars() > 1.5)
            {
                if(!waves.activeSelf)
                {
                    if(waves.transform.position.y < Camera.main.transform.position.y - Camera.main.orthographicSize)
                    {
                        waves.SetActive(true);
                    }
                }
                if(!fish1.activeSelf)
                {
                    if(fish1.transform.position.y < Camera.main.transform.position.y - Camera.main.orthographicSize)
                    {
                        fish1.SetActive(true);
                        fish2.SetActive(true);
                    }
                }
            }

            if(IslandsManager.Instance.currentGameObject.isGamePaused && !pause && start)
            {
                // A reported pause makes the body kinematic so it stops in place; start keeps this
                // from running before the first push.
                fishBody.isKinematic = true;
                pause = true;
            }

            if(IslandsManager.Instance.currentGameObject.isRunning && pause && start)
            {
                // Restores physics once the game reports running again.
                fishBody.isKinematic = false;
                pause = false;
            }
        }
    }

    /// <summary>
    /// Puts the octopus back into a waiting state: the body is frozen, its transform tweens are
    /// stopped, the tilt is cleared and it is centred on the camera's x at its current height. The
    /// next tap's Bump unfreezes it; start is already true then, so touchCounter is not reset.
    /// </summary>
    void ContinueGame()
    {
        fishBody.isKinematic = true;
        octopus.transform.DOKill();
        octopus.transform.eulerAngles = Vector3.zero;
        octopus.transform.position = new Vector2(Camera.main.transform.position.x, octopus.transform.position.y);
    }

    /// <summary>
    /// Resets a round. Order matters in places: beam pieces are placed before the walls copy their
    /// positions, the fish are moved to their start points before their tweens read each other's x,
    /// and StartGame is called last once every value is set.
    /// </summary>
    void InitData()
    {
        octopus.transform.position = octopusStartPos.position;
        // Upward velocity that each tap sets in Bump.
        bumpForce = 940f;
        bumpForceWall = 600f;

        // Half the orthographic size; Update reads taps only while the octopus is above camera y
        // minus this value.
        cameraSizeY = Camera.main.orthographicSize / 2;

        pause = false;
        start = false;

        // The camera's half width is orthographicSize * aspect, so halving it gives the middle
        // half of the screen; e.g. size 5 and aspect 0.5 give x from -1.25 to +1.25 around the
        // camera.
        powerUpMinX = Camera.main.transform.position.x - Camera.main.orthographicSize * Camera.main.aspect / 2f;
        powerUpMaxX = Camera.main.transform.position.x + Camera.main.orthographicSize * Camera.main.aspect / 2f;

        goldDistance = Camera.main.orthographicSize / 3f;

        octopus.GetComponent<BC_Octopus>().InitData();

        randomBubbles = new int[] { 1, 2 };

        // Each obstacle and pickup list is emptied after its objects are deactivated, so the Count
        // == 1 checks in SpawnBarrier and SpawnGold place the first new piece relative to the
        // camera.
        foreach(GameObject barrier in barriersLeft)
        {
            barrier.SetActive(false);
        }
        barriersLeft.Clear();

        foreach(GameObject barrier in barriersRight)
        {
            barrier.SetActive(false);
        }
        barriersRight.Clear();

        foreach(GameObject g in gold)
        {
            g.SetActive(false);
        }
        gold.Clear();

        foreach(GameObject s in shields)
        {
            s.SetActive(false);
        }
        shields.Clear();

        foreach(GameObject cc in purpleCreaturesLeft)
        {
            cc.SetActive(false);
        }
        purpleCreaturesLeft.Clear();

        foreach(GameObject fr in purpleCreaturesRight)
        {
            fr.SetActive(false);
        }
        purpleCreaturesRight.Clear();

        foreach(GameObject ff in fishes)
        {
            ff.SetActive(false);
        }
        fishes.Clear();

        idGradient = 0;
        gradientsSize = new List<float>();
        gradientsSize.Add(gradient01.GetComponent<SpriteRenderer>().bounds.size.y);
        gradientsSize.Add(gradient02.GetComponent<SpriteRenderer>().bounds.size.y);

        gradientSize01 = gradient01.gameObject.GetComponent<SpriteRenderer>().bounds.size.y;
        gradientSize02 = gradient02.gameObject.GetComponent<SpriteRenderer>().bounds.size.y;

        // Scenery is reset to marker objects looked up by name in the scene; if a marker is
        // missing, Find returns null and these lines throw.
        gradient01.transform.position = GameObject.Find("gradient1Start").transform.position;
        gradient02.transform.position = GameObject.Find("gradient2Start").transform.position;

        GameObject.Find("bg2").transform.position = GameObject.Find("bg2Start").transform.position;

        // The first beam pieces sit at the left and right screen edges at the bottom of the view;
        // the second pieces start at the top markers of the first.
        leftBeams1.transform.position = new Vector2(Camera.main.transform.position.x - Camera.main.orthographicSize * Camera.main.aspect, Camera.main.transform.position.y - Camera.main.orthographicSize);
        leftBeams2.transform.position = new Vector2(Camera.main.transform.position.x - Camera.main.orthographicSize * Camera.main.aspect, lastLeftBeam1.transform.position.y);
        rightBeams1.transform.position = new Vector2(Camera.main.transform.position.x + Camera.main.orthographicSize * Camera.main.aspect, Camera.main.transform.position.y - Camera.main.orthographicSize);
        rightBeams2.transform.position = new Vector2(Camera.main.transform.position.x + Camera.main.orthographicSize * Camera.main.aspect, lastRightBeam1.transform.position.y);

        // Random.Range with int arguments excludes the upper bound, so these give 2–4 and 3–5
        // seconds.
        timeToCreateLeftBarrier = Random.Range(2, 5);
        timeToCreateRightBarrier = Random.Range(3, 6);

        GameObject.Find("plantLeft").transform.position = barrierPointLeft.transform.position;
        GameObject.Find("plantRight").transform.position = new Vector2(Camera.main.transform.position.x + Camera.main.orthographicSize * Camera.main.aspect / 2, barrierPointRight.transform.position.y);

        //Barrier Sequence
        bSeq1 = 1f;
        // With bSeq1 alone at 1, every column spawn starts as a single piece.
        bSeq2 = 0f;
        bSeq3 = 0f;
        bSeq4 = 0f;
        bSeq5 = 0f;
        // With only showColumn nonzero, early spawns are all columns, which gives lastSpawnObjLeft
        // and lastSpawnObjRight a value before the creature and fish branches read them.
        showColumn = 1f;
        showCreatureL = 0f;
        showCreaturR = 0f;
        showFish = 0f;

        // Golds before the first shield, 5 to 9.
        goldCounterMax = UnityEngine.Random.Range (5, 10);
        goldCounterAfterShield = 0;

        GameObject.Find("bg2").GetComponent<BC_BackgroundParallax>().InitData();
		barrierType = new float[] {
            0,
            showColumn,
            showCreatureL,
            showCreaturR,
            showFish
        };
        spaceLastIdLeft = 0;
        spaceLastIdRight = 0;

        // Starting gap range of 9–15 obstacle heights.
        randomRangeMinSpace = 9;
        randomRangeMaxSpace = 15;
        randomRangeMaxSpaceSpeciale = randomRangeMinSpace + 2;
        leftSpecialSide = true;
        timerChangeSideSpecialRange = UnityEngine.Random.RandomRange(3.7f,7.3f);

        // SpawnBarrier rebuilds this array with a leading zero before each use, so this
        // five-element form is only the starting value.
        barrierSequence = new float[5] {
            bSeq1,
            bSeq2,
            bSeq3,
            bSeq4,
            bSeq5
        };

        cameraFollow.beamPoint = beamPoint1;

        shieldTimer.SetActive(false);
        shieldsTimer = 20f;
        collectAnim.GetComponent<SpriteRenderer>().enabled = false;
        // Timers start parked at -20 so their expiry branches in Update stay idle until something
        // sets them positive.
        timerText = -20f;
        superJump.SetActive(false);
        superJumpTimer = -20f;
        showSuperJump = false;

        waves.SetActive(false);
        fish1.SetActive(false);
        fish2.SetActive(false);

        fish1.transform.DOKill();
        fish2.transform.DOKill();
        fish1.transform.position = GameObject.Find("fish1Start").transform.position;
        fish2.transform.position = GameObject.Find("fish2Start").transform.position;
        // The two fish move toward each other's start x over ten seconds and loop forever; their
        // positions are reset first, and the DOKill calls above stop the previous round's tweens.
        fish1.transform.DOMoveX(fish2.transform.position.x, 10f).SetLoops(-1);
        fish2.transform.DOMoveX(fish1.transform.position.x, 10f).SetLoops(-1);

        GameObject.Find("wallLeft").transform.position = leftBeams1.transform.position;
        GameObject.Find("wallRight").transform.position = rightBeams1.transform.position;


        // Wider screens (aspect above 0.6) need 13 taps for the super jump, narrower ones 9.
        if(Camera.main.aspect > 0.6f)
        {
            stepsToRacer = 13;
        }
        else
        {
            stepsToRacer = 9;
        }

        IslandsManager.Instance.currentGameObject.StartGame();
    }

    void RestartGame()
    {
        InitData();
    }

    /// <summary>
    /// Handles taps only when they are not over the pause button, not during the tutorial, and only
    /// while the octopus's end timer is negative. Each touch that began this frame plays a jump
    /// sound if none is playing, pushes the body and counts toward the super jump.
    /// </summary>
    void TouchManager()
    {
        Touch[] myTouches = TouchCreator.GetMultiplatformTouches().ToArray();

        if(myTouches.Length > 0)
        {
            if(!IslandsManager.Instance.currentGameObject.IsOverPauseButton() && octopus.GetComponent<BC_Octopus>().timerForEnd < 0f && !IslandsManager.Instance.currentGameObject.isPlayingTutorial)
            {
                foreach(Touch t in myTouches.Where(t => t.phase == TouchPhase.Began))
                {
                    if(fishBody.isKinematic)
                    {
                        // While the body is frozen (before the first push or after ContinueGame),
                        // the tap's side picks the horizontal direction: right of the camera
                        // centre gives +500, otherwise -500; taps while the body moves leave velX
                        // as it is here.
                        if(Camera.main.ScreenToWorldPoint(t.position).x > Camera.main.transform.position.x)
                        {
                            velX = 500;
                        }
                        else
                        {
                            velX = -500;
                        }
                    }

                    if(!audioOcto.isPlaying)
                    {
                        // Random.Range(0, 3) picks index 0, 1 or 2, so clipJump needs at least
                        // three clips.
                        audioOcto.PlayOneShot(clipJump[Random.Range(0, 3)]);
                    }

                    Bump(false);
                    touchCounter++;
                }
            }
        }
    }

    /// <summary>
    /// Sets the body's velocity for a push; the wall flag keeps the current vertical speed and
    /// replaces only the horizontal one with velX.
    /// </summary>
    public void Bump(bool wall)
    {
        if(wall)
        {
            fishBody.velocity = new Vector2(velX, fishBody.velocity.y);
        }
        else
        {
            // A tap replaces both components: velX sideways and bumpForce upward, regardless of
            // the current fall speed.
            fishBody.velocity = new Vector2(velX, bumpForce);
            randomBubbles.Shuffle();
            octoScript.particleBubble.Emit(randomBubbles[0]);
        }
        if(fishBody.isKinematic && !IslandsManager.Instance.currentGameObject.isGamePaused)
        {
            // The frozen body is released on any push, wall pushes included, but not while the
            // game reports a pause.
            fishBody.isKinematic = false;
            if(!start)
            {
                start = true;
                // Zeroed before TouchManager increments it, so the first tap counts as 1 toward
                // stepsToRacer.
                touchCounter = 0;
            }

            if(velX < 0f)
            {
                // Tweens the octopus to a 5-degree tilt over one second.
                octopus.transform.DORotate(new Vector3(0, 0, 5), 1);
            }
            else
            {
                octopus.transform.DORotate(new Vector3(0, 0, 5), 1);
            }
        }
    }

    /// <summary>
    /// Leapfrogs the two gradient backgrounds: the one idGradient names is moved to sit directly
    /// above the other, using the heights cached in InitData, then idGradient flips. E.g. gradient
    /// 1 at y 10 with a cached height of 12 puts gradient 0 at y 22.
    /// </summary>
    internal void SetBackGrounds()
    {
        if(idGradient == 0)
        {
            gradients[0].position = new Vector2(gradients[0].position.x, gradients[1].position.y + gradientSize02);
            idGradient = 1;
        }
        else
        {
            gradients[1].position = new Vector2(gradients[1].position.x, gradients[0].position.y + gradientSize01);
            idGradient = 0;
        }
    }

    /// <summary>
    /// Leapfrogs the wall beam pieces: whichever pair is lower, judged by the left pieces, is moved
    /// up to the top markers of the other pair, and cameraFollow.beamPoint switches between
    /// beamPoint2 and beamPoint1 to match.
    /// </summary>
    internal void MoveBeams()
    {
        if(leftBeams1.transform.position.y < leftBeams2.transform.position.y)
        {
            leftBeams1.transform.position = new Vector2(leftBeams1.transform.position.x, lastLeftBeam2.transform.position.y);
            rightBeams1.transform.position = new Vector2(rightBeams1.transform.position.x, lastRightBeam2.transform.position.y);
            cameraFollow.beamPoint = beamPoint2;
        }
        else
        {
            leftBeams2.transform.position = new Vector2(leftBeams1.transform.position.x, lastLeftBeam1.transform.position.y);
            rightBeams2.transform.position = new Vector2(rightBeams1.transform.position.x, lastRightBeam1.transform.position.y);
            cameraFollow.beamPoint = beamPoint1;
        }
    }

    /// <summary>
    /// Places an obstacle at the chosen wall's barrier x and the given height.
    /// </summary>
    internal void SetBarrier(GameObject barrier, bool left, float posY)
    {
        if(left)
        {
            barrier.transform.position = new Vector2(barrierPointLeft.transform.position.x, posY);
        }
        else
        {
            barrier.transform.position = new Vector2(barrierPointRight.transform.position.x, posY);
        }
    }

    /// <summary>
    /// Adds obstacles on one wall above its current top. Choose over barrierType picks the kind: 1
    /// gives a stack of column pieces, 2 or 3 a purple creature, 4 a fish. Each branch first picks
    /// a gap multiplier, then places the new object that many of its own collider heights above
    /// lastSpawnObjLeft or lastSpawnObjRight and makes it the new top.
    /// </summary>
    internal void SpawnBarrier(bool left)
    {
        // CeilToInt leaves Choose's whole index unchanged. E.g. weights {0, 0.7, 0.1, 0.1, 0.1}
        // and Random.value 0.75 leave 0.05 after the column weight, which is below 0.1, so rand is
        // 2.
        float rand = Mathf.CeilToInt(Choose(barrierType));
        spaceList = new List<int>();
        randomRangeMaxSpaceSpeciale = randomRangeMinSpace + 1;

        if(rand < 2)
        {
            barrierSequence = new float[6] {
                0,
                bSeq1,
                bSeq2,
                bSeq3,
                bSeq4,
                bSeq5
            };
            // Stack length of 1 to 5 from the bSeq weights; the helper keeps the drawn value so
            // the loop can tell which piece gets the gap.
            float randomSpawnBarrier = Mathf.CeilToInt(Choose(barrierSequence));
            float randomSpawnBarrierHelper = randomSpawnBarrier;
            // Past 2 stars a single piece becomes three; the helper still holds 1, so the first
            // two pieces stack directly and only the third, where the counter equals the helper,
            // is placed after the gap.
            if(IslandsManager.Instance.currentGameObject.GetStars() > 2f && randomSpawnBarrier == 1)
            {
                randomSpawnBarrier = 3;
            }
            if(left)
            {
                // The special wall draws gaps from 5 to randomRangeMinSpace + 1, e.g. 5–10 with
                // the starting range of 9–15; the other wall uses the full range. Once
                // randomRangeMinSpace is below 5, both walls use the full range.
                if(leftSpecialSide && randomRangeMinSpace >= 5)
                {
                    for(int i = 5; i <= randomRangeMaxSpaceSpeciale; i++)
                    {
                        spaceList.Add(i);
                    }
                }
                else
                {
                    for(int i = randomRangeMinSpace; i <= randomRangeMaxSpace; i++)
                    {
                        spaceList.Add(i);
                    }
                }
                spaceList.Shuffle();
                // If the last gap was the minimum or 5 and the shuffle draws it again, the gap
                // becomes randomRangeMinSpace + 1 instead; e.g. min 9, last 9 and a drawn 9 give
                // 10.
                if((spaceLastIdLeft == randomRangeMinSpace || spaceLastIdLeft == 5) && spaceList[0] == spaceLastIdLeft)
                {
                    spaceLastIdLeft = randomRangeMinSpace + 1;
                }
                else
                {
                    spaceLastIdLeft = spaceList[0];
                }
                // A do-while, so at least one piece is placed for any drawn count.
                do
                {
                    barriersLeft.Add(leftSpawner.Spawn());
                    barriersLeft[barriersLeft.Count - 1].GetComponent<BC_Barrier>().InitData(false);
                    if(barriersLeft.Count == 1)
                    {
                        // The first column in an empty list starts 1.2 to 1.6 orthographic sizes
                        // above the camera centre, past the top edge of the view; the right wall's
                        // first column uses 0.7 to 1.0, inside the upper part of the view, so the
                        // two walls start offset.
                        barriersLeft[barriersLeft.Count - 1].transform.position = new Vector2(barrierPointLeft.transform.position.x, Camera.main.transform.position.y + Camera.main.orthographicSize * Random.Range(1.2f, 1.6f));
                    }
                    else if(randomSpawnBarrier == randomSpawnBarrierHelper)
                    {
                        // The gap piece sits spaceLastIdLeft of its own collider heights above the
                        // previous top; the other pieces of the stack sit exactly one height above
                        // it, touching.
                        barriersLeft[barriersLeft.Count - 1].transform.position = new Vector2(barrierPointLeft.transform.position.x, lastSpawnObjLeft.transform.position.y + barriersLeft[barriersLeft.Count - 1].GetComponent<Collider2D>().bounds.size.y * spaceLastIdLeft);
                    }
                    else
                    {
                        barriersLeft[barriersLeft.Count - 1].transform.position = new Vector2(barrierPointLeft.transform.position.x, lastSpawnObjLeft.transform.position.y + barriersLeft[barriersLeft.Count - 1].GetComponent<Collider2D>().bounds.size.y);
                    }
                    lastSpawnObjLeft = barriersLeft[barriersLeft.Count - 1];
                    randomSpawnBarrier--;
                } while(randomSpawnBarrier > 0);
            }
            else
            {
                // Mirrors the left branch: the right wall uses the special range when
                // leftSpecialSide is false.
                if(!leftSpecialSide && randomRangeMinSpace >= 5)
                {
                    for(int j = 5; j <= randomRangeMaxSpaceSpeciale; j++)
                    {
                        spaceList.Add(j);
                    }
                }
                else
                {
                    for(int j = randomRangeMinSpace; j <= randomRangeMaxSpace; j++)
                    {
                        spaceList.Add(j);
                    }
                }
                spaceList.Shuffle();
                if((spaceLastIdRight == randomRangeMinSpace || spaceLastIdRight == 5) && spaceList[0] == spaceLastIdRight)
                {
                    spaceLastIdRight = randomRangeMinSpace + 1;
                }
                else
                {
                    spaceLastIdRight = spaceList[0];
                }
                do
                {
                    barriersRight.Add(rightSpawner.Spawn());
                    barriersRight[barriersRight.Count - 1].GetComponent<BC_Barrier>().InitData(false);
                    if(barriersRight.Count == 1)
                    {
                        barriersRight[barriersRight.Count - 1].transform.position = new Vector2(barrierPointRight.transform.position.x, Camera.main.transform.position.y + Camera.main.orthographicSize * Random.Range(.7f, 1f));
                    }
                    else if(randomSpawnBarrier == randomSpawnBarrierHelper)
                    {
                        barriersRight[barriersRight.Count - 1].transform.position = new Vector2(barrierPointRight.transform.position.x, lastSpawnObjRight.transform.position.y + barriersRight[barriersRight.Count - 1].GetComponent<Collider2D>().bounds.size.y * spaceLastIdRight);
                    }
                    else
                    {
                        barriersRight[barriersRight.Count - 1].transform.position = new Vector2(barrierPointRight.transform.position.x, lastSpawnObjRight.transform.position.y + barriersRight[barriersRight.Count - 1].GetComponent<Collider2D>().bounds.size.y);
                    }
                    lastSpawnObjRight = barriersRight[barriersRight.Count - 1];
                    randomSpawnBarrier--;
                } while(randomSpawnBarrier > 0);
            }
        }
        else if(rand == 2 || rand == 3)
        {
            if(left)
            {
                if(leftSpecialSide && randomRangeMinSpace >= 5)
                {
                    for(int i = 5; i <= randomRangeMaxSpaceSpeciale; i++)
                    {
                        spaceList.Add(i);
                    }
                }
                else
                {
                    for(int i = randomRangeMinSpace; i <= randomRangeMaxSpace; i++)
                    {
                        spaceList.Add(i);
                    }
                }
                spaceList.Shuffle();
                if((spaceLastIdLeft == randomRangeMinSpace || spaceLastIdLeft == 5) && spaceList[0] == spaceLastIdLeft)
                {
                    spaceLastIdLeft = randomRangeMinSpace + 1;
                }
                else
                {
                    spaceLastIdLeft = spaceList[0];
                }
                // A single purple creature, placed after the gap on the chosen wall; creatures do
                // not stack.
                purpleCreaturesLeft.Add(purpleLeftSpawner.Spawn());
                purpleCreaturesLeft[purpleCreaturesLeft.Count - 1].GetComponent<BC_Barrier>().InitData(false);
                purpleCreaturesLeft[purpleCreaturesLeft.Count - 1].transform.position = new Vector2(barrierPointLeft.transform.position.x, lastSpawnObjLeft.transform.position.y + purpleCreaturesLeft[purpleCreaturesLeft.Count - 1].GetComponent<Collider2D>().bounds.size.y * spaceLastIdLeft);
                lastSpawnObjLeft = purpleCreaturesLeft[purpleCreaturesLeft.Count - 1];
            }
            else
            {
                if(!leftSpecialSide && randomRangeMinSpace >= 5)
                {
                    for(int i = 5; i <= randomRangeMaxSpaceSpeciale; i++)
                    {
                        spaceList.Add(i);
                    }
                }
                else
                {
                    for(int i = randomRangeMinSpace; i <= randomRangeMaxSpace; i++)
                    {
                        spaceList.Add(i);
                    }
                }
                spaceList.Shuffle();
                if((spaceLastIdRight == randomRangeMinSpace || spaceLastIdRight == 5) && spaceList[0] == spaceLastIdRight)
                {
                    spaceLastIdRight = randomRangeMinSpace + 1;
                }
                else
                {
                    spaceLastIdRight = spaceList[0];
                }
                purpleCreaturesRight.Add(purpleRightSpawner.Spawn());
                purpleCreaturesRight[purpleCreaturesRight.Count - 1].GetComponent<BC_Barrier>().InitData(false);
                purpleCreaturesRight[purpleCreaturesRight.Count - 1].transform.position = new Vector2(barrierPointRight.transform.position.x, lastSpawnObjRight.transform.position.y + purpleCreaturesRight[purpleCreaturesRight.Count - 1].GetComponent<Collider2D>().bounds.size.y * spaceLastIdRight);
                lastSpawnObjRight = purpleCreaturesRight[purpleCreaturesRight.Count - 1];
            }
        }
        else
        {
            if(left)
            {
                if(leftSpecialSide && randomRangeMinSpace >= 5)
                {
                    for(int i = 5; i <= randomRangeMaxSpaceSpeciale; i++)
                    {
                        spaceList.Add(i);
                    }
                }
                else
                {
                    for(int i = randomRangeMinSpace; i <= randomRangeMaxSpace; i++)
                    {
                        spaceList.Add(i);
                    }
                }
                spaceList.Shuffle();
                if((spaceLastIdLeft == randomRangeMinSpace || spaceLastIdLeft == 5) && spaceList[0] == spaceLastIdLeft)
                {
                    spaceLastIdLeft = randomRangeMinSpace + 1;
                }
                else
                {
                    spaceLastIdLeft = spaceList[0];
                }

                fishes.Add(fishSpawner.Spawn());
                fishes[fishes.Count - 1].GetComponent<BC_Barrier>().InitData(false);
                // Left fish keep their default facing; right fish get a negative x scale further
                // down.
                fishes[fishes.Count - 1].transform.localScale = Vector2.one;
                fishes[fishes.Count - 1].transform.position = new Vector2(barrierPointLeft.transform.position.x, lastSpawnObjLeft.transform.position.y + fishes[fishes.Count - 1].GetComponent<Collider2D>().bounds.size.y * spaceLastIdLeft);
                lastSpawnObjLeft = fishes[fishes.Count - 1];
            }
            else
            {
                if(!leftSpecialSide && randomRangeMinSpace >= 5)
                {
                    for(int i = 5; i <= randomRangeMaxSpaceSpeciale; i++)
                    {
                        spaceList.Add(i);
                    }
                }
                else
                {
                    for(int i = randomRangeMinSpace; i <= randomRangeMaxSpace; i++)
                    {
                        spaceList.Add(i);
                    }
                }
                spaceList.Shuffle();
                if((spaceLastIdRight == randomRangeMinSpace || spaceLastIdRight == 5) && spaceList[0] == spaceLastIdRight)
                {
                    spaceLastIdRight = randomRangeMinSpace + 1;
                }
                else
                {
                    spaceLastIdRight = spaceList[0];
                }
                fishes.Add(fishSpawner.Spawn());
                fishes[fishes.Count - 1].GetComponent<BC_Barrier>().InitData(false);
                fishes[fishes.Count - 1].transform.localScale = new Vector2(-1f, 1f);
                fishes[fishes.Count - 1].transform.position = new Vector2(barrierPointRight.transform.position.x, lastSpawnObjRight.transform.position.y + fishes[fishes.Count - 1].GetComponent<Collider2D>().bounds.size.y * spaceLastIdRight);
                lastSpawnObjRight = fishes[fishes.Count - 1];
            }
        }
    }

    /// <summary>
    /// Weighted random pick that returns the index whose share of the total weight contains a
    /// uniform point. It walks the weights, subtracting each until the point falls inside one.
    /// Since the point is never negative, a zero weight is never picked. If the point is not inside
    /// any weight, as when every weight is zero or Random.value is exactly 1, the last index is
    /// returned.
    /// </summary>
    float Choose(float[] probs)
    {
        float total = 0;
        foreach(float elem in probs)
        {
            total += elem;
        }
        float randomPoint = Random.value * total;
        for(int i = 0; i < probs.Length; i++)
        {
            if(randomPoint < probs[i])
            {
                return i;
            }
            else
            {
                randomPoint -= probs[i];
            }
        }
        return probs.Length - 1;
    }

    /// <summary>
    /// Adds one pickup above the highest queued one: usually gold, but after goldCounterMax golds a
    /// shield from the shield pool, after which a new limit of 8 to 14 is drawn. The first pickup
    /// in an empty list sits two thirds of an orthographic size above the camera; each later one is
    /// 5 to 10 spacing units above the previous, e.g. size 6 gives a unit of 2, and 7 units give
    /// 14.
    /// </summary>
    void SpawnGold()
    {
        bool hasShield = false;
        foreach(GameObject g in gold)
        {
            if(g.name.Contains("shield"))
            {
                hasShield = true;
            }
        }
        if(goldCounterAfterShield < goldCounterMax)
        {
            gold.Add(goldSpawner.Spawn());
            gold[gold.Count - 1].GetComponent<BC_Barrier>().InitData(true);
            goldCounterAfterShield++;
        }
        else
        {
            gold.Add(shieldSpawner.Spawn());
            gold[gold.Count - 1].GetComponent<BC_Barrier>().InitData(false);
            goldCounterMax = UnityEngine.Random.Range(8,15);
            goldCounterAfterShield = 0;
        }
        if(gold.Count == 1)
        {
            gold[gold.Count - 1].transform.position = new Vector2(Random.Range(powerUpMinX, powerUpMaxX), Camera.main.transform.position.y + Camera.main.orthographicSize / 1.5f);
        }
        else
        {
            gold[gold.Count - 1].transform.position = new Vector2(Random.Range(powerUpMinX, powerUpMaxX), gold[gold.Count - 2].transform.position.y + goldDistance * UnityEngine.Random.Range (5,11));
        }
    }

    /// <summary>
    /// Adds a shield to the shields list: the first one 10 orthographic sizes above the camera,
    /// later ones 50 to 69 spacing units above the last gold pickup, so the gold list must not be
    /// empty then.
    /// </summary>
    void SpawnShield()
    {
        shields.Add(shieldSpawner.Spawn());
        shields[shields.Count - 1].GetComponent<BC_Barrier>().InitData(false);
        if(shields.Count == 1)
        {
            shields[shields.Count - 1].transform.position = new Vector2(Random.Range(powerUpMinX, powerUpMaxX), Camera.main.transform.position.y + Camera.main.orthographicSize * 10);
        }
        else
        {
            shields[shields.Count - 1].transform.position = new Vector2(Random.Range(powerUpMinX, powerUpMaxX), gold[gold.Count - 1].transform.position.y + goldDistance * UnityEngine.Random.Range(50, 70));
        }
    }

    /// <summary>
    /// Shows the points text at sorting order 15 on the Default layer with a pop: its scale grows
    /// from zero to one in half a second and yoyos back, so it ends at zero after the two loops.
    /// </summary>
    internal void ShowText()
    {
        pointsText.GetComponent<MeshRenderer>().sortingOrder = 15;
        pointsText.GetComponent<MeshRenderer>().sortingLayerName = "Default";
        pointsText.SetActive(true);
        pointsText.transform.localScale = Vector2.zero;
        pointsText.transform.DOScale(Vector3.one, 0.5f).SetLoops(2, LoopType.Yoyo);
    }

    /// <summary>
    /// Stops the pop tween before hiding so it does not keep scaling the inactive object; Update
    /// calls this when timerText runs out.
    /// </summary>
    void HideText()
    {
        pointsText.transform.DOKill();
        pointsText.SetActive(false);
    }

    /// <summary>
    /// Awards the super jump: adds 100 points, shows a translated label formatted with 50, pops it
    /// in from zero scale, plays its clip and starts the one-second timer after which Update hides
    /// it. showSuperJump stays true, so Update does not award it again.
    /// </summary>
    internal void SetSuperJump()
    {
        IslandsManager.Instance.currentGameObject.ChangeScore(100);
        showSuperJump = true;
        superJump.SetActive(true);
        superJump.GetComponent<Text>().text = TranslationManager.Instance.GetTranslationFormat("birdclimb", "jump", new object[] {50});
        superJump.transform.DOKill();
        superJump.transform.localScale = Vector2.zero;
        superJump.transform.DOScale(Vector3.one, 0.5f).SetLoops(-2, LoopType.Yoyo).SetEase(Ease.OutExpo);
        audioOcto.PlayOneShot(clipSuperJump);
        superJumpTimer = 1;
    }

    /// <summary>
    /// Parks the timer at -20 so Update's hide branch runs only once per display.
    /// </summary>
    private void HideSuperJump()
    {
        superJump.SetActive(false);
        superJumpTimer = -20f;
    }
}
