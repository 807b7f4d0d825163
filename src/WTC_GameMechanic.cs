/*
 * Runs a shell game of cups and coins as a per-frame state machine driven by the flags newLevel,
 * endLevel, swapping and gameOver. StartOver lays out three, four or five cups according to the
 * star count, and AttachCube hides one or two coins under random cups. GetReady then lowers the
 * cups, and CheckShuffleStart switches to shuffling once every cup reports down. SwapWait and
 * ResetSwapParams pick pairs of cups, and Shuffle animates each swap and trades the two cups'
 * order slots. After shuffleMoves swaps the cups become clickable, and OnLevelEnd scores the
 * lifted cups before NextLevel starts a fresh round or EndGame ends the minigame; three stars end
 * it through WonGame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class WTC_GameMechanic : MonoBehaviour
{
    public WTC_Cup cup;
    /// <summary>
    /// Cups of the current round in creation order. The swap picks and the coin search use indices
    /// into this list, while each cup's order field tracks which slot it currently sits in.
    /// </summary>
    List<WTC_Cup> cups;
    public GameObject cube;
    /// <summary>
    /// Coin objects of the current round, one or two, moved each frame by UpdateCube under their
    /// coin cups.
    /// </summary>
    List<GameObject> cubes;
    public Text getReadyText;

    //Audio
    public AudioSource shuffleSound;
    public AudioSource cupSound;
    public AudioSource putDownSound;
    public AudioSource crowdSound;
    public AudioClip moveUp;
    public AudioClip moveDown;
    public AudioClip applause;
    public AudioClip boo;

    /// <summary>
    /// Round phases: newLevel covers the get-ready and lowering phase, swapping is true while one
    /// swap animates, endLevel lets the player lift cups, and gameOver stops round logic for good.
    /// </summary>
    bool newLevel;
    bool endLevel;
    bool swapping;
    bool allCubesFound;
    bool gameOver;
    bool getReady;
    /// <summary>
    /// Cup row height and layout: firstX is the leftmost cup x and cupOffsetX the spacing, both set
    /// by StartOver for each cup count.
    /// </summary>
    float maxY;
    float stars;
    float firstX;
    float cupOffsetX;
    /// <summary>
    /// Progress of the current swap from 0 to 1, computed as currLerpTime / lerpTime.
    /// </summary>
    float amount;
    /// <summary>
    /// Multiplier from the minigame's difficulty setting that scales every swap duration.
    /// </summary>
    float difficulty;
    float lerpTime;
    float currLerpTime;
    /// <summary>
    /// Countdowns in seconds: swapTime is the pause before the next swap, startLevelTime the
    /// get-ready delay, changeOrderTime gates the slot exchange at swap end, and endTime delays the
    /// coin reveal after a loss.
    /// </summary>
    float swapTime;
    float startLevelTime;
    float changeOrderTime;
    float endTime;
    /// <summary>
    /// Positions of the two swapping cups, captured when the swap is chosen; the animation runs
    /// between these fixed points.
    /// </summary>
    Vector3 startPos;
    Vector3 targetPos;
    int swapCupA;
    int swapCupB;
    /// <summary>
    /// shuffleMoves is the number of swaps per round, upCupsNumber the number of cups lifted as
    /// counted this frame, and counter the number of swaps started since GetReady.
    /// </summary>
    int shuffleMoves;
    int upCupsNumber;
    int counter;

    void Awake()
    {
        // The prompt is localized once; StartOver, GetReady and Update only show, hide and scale
        // it.
        getReadyText.text = TranslationManager.Instance.GetTranslation("wheresthecoin", "get_ready");
    }

    void Start()
    {
        //registering managed items
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(crowdSound, Minigame.ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(cupSound, Minigame.ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(putDownSound, Minigame.ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(shuffleSound, Minigame.ManagedItemBehaviour.Stop);
        // InitVariables must run first because it creates the cups and cubes lists that StartOver
        // clears and fills.
        InitVariables();
        StartOver();
    }
    void Update()
    {
        // Nothing advances while the minigame is not running, so every countdown below freezes
        // during a pause.
        if (IslandsManager.Instance.currentGame.isRunning)
        {
            if (!gameOver)
            {
                UpdateCube();
                UpdateSorting();
                UpdateDifficulty();
                // Stars are read every frame, and StartOver uses the latest value to size the next
                // round.
                stars = IslandsManager.Instance.currentGameObject.GetStars();
                if (stars >= 3)
                {
                    // WonGame sets gameOver before its first yield, so it starts only once and the
                    // level-end check below is already skipped in this frame.
                    StartCoroutine(WonGame());
                }
                // At most one phase runs per frame: level-end judging, then swapping, then
                // get-ready, chosen by newLevel and endLevel.
                if (!newLevel && endLevel && !gameOver)
                {
                    OnLevelEnd();
                }
                else if (!newLevel && !endLevel)
                {
                    if (!swapping)
                    {
                        // SwapWait runs between swaps, and Shuffle runs while one animates.
                        SwapWait();
                    }
                    else
                    {
                        Shuffle();
                    }
                }
                else if (newLevel)
                {
                    GetReady();
                    CheckShuffleStart();
                }
                if (getReady)
                {
                    // The prompt grows by 0.03 per frame from the zero scale StartOver sets, so it
                    // reaches full size after about 34 frames, whatever the frame rate.
                    if (getReadyText.transform.localScale.x < 1)
                    {
                        getReadyText.transform.localScale += new Vector3(0.03f, 0.03f, 0.03f);
                    }
                }
            }
            else
            {
                //reveal cups on End
                MoveCupsUpOnEnd();
            }
        }
    }

    /// <summary>
    /// Resets every round and tuning value to its start. For example, a difficulty of 1.2 gives a
    /// 0.48 s swap, plus 0.5 s before each next swap and before each order change.
    /// </summary>
    void InitVariables()
    {
        newLevel = true;
        endLevel = false;
        swapping = false;
        allCubesFound = false;
        gameOver = false;
        getReady = true;
        getReadyText.transform.localPosition = Vector3.zero;
        difficulty = IslandsManager.Instance.currentGameObject.GetDifficultyInversedLerp(0.7f, 1.3f);
        maxY = 130;
        firstX = -330;
        cupOffsetX = 300;
        cups = new List<WTC_Cup>();
        cubes = new List<GameObject>();
        lerpTime = 0.4f * difficulty;
        changeOrderTime = lerpTime + 0.02f;
        swapTime = lerpTime + 0.02f;
        startLevelTime = 2;
        endTime = 1;
        amount = 0;
        shuffleMoves = 5;
        upCupsNumber = 3;
        counter = 0;
    }

    /// <summary>
    /// Tears down all cups and coins, zeroes score and stars, and rebuilds the round.
    /// StopAllCoroutines drops any pending NextLevel, EndGame or WonGame so they cannot act on the
    /// new round.
    /// </summary>
    void RestartGame()
    {
        for (int i = cups.Count - 1; i >= 0; i--)
        {
            Destroy(cups[i].gameObject);
            cups.Remove(cups[i]);
        }

        for (int i = cubes.Count - 1; i >= 0; i--)
        {
            Destroy(cubes[i]);
            cubes.Remove(cubes[i]);
        }
        IslandsManager.Instance.currentGameObject.SetScore(0);
        stars = 0;
        InitVariables();
        StopAllCoroutines();
        StartOver();
    }

    /// <summary>
    /// After gameOver, waits endTime (1 s), then lifts each coin cup still down so the coins are
    /// shown. It runs every frame, and the isUp check skips cups already reported up.
    /// </summary>
    void MoveCupsUpOnEnd()
    {
        if (endTime > 0)
        {
            endTime -= Time.deltaTime;
        }
        else
        {
            for (int i = 0; i < cups.Count; i++)
            {
                if (!cups[i].isUp && cups[i].isCube)
                {
                    cups[i].MoveCupUp(2f);
                }
            }
        }
    }

    /// <summary>
    /// After the 2 s startLevelTime countdown, resets swap counter and progress, stamps each cup
    /// with the current time and sets moveDown so the cups lower. It then clears getReady and hides
    /// the prompt, so this work happens once per round.
    /// </summary>
    void GetReady()
    {
        if (getReady)
        {
            if (startLevelTime > 0)
            {
                startLevelTime -= Time.deltaTime;
            }
            else
            {
                // Resetting counter here matters because SwapWait compares it to shuffleMoves to
                // end the shuffle.
                counter = 0;
                amount = 0;
                for (int i = 0; i < cups.Count; i++)
                {
                    cups[i].startTime = Time.time;
                    cups[i].moveDown = true;
                }
                getReady = false;
                getReadyText.enabled = false;
            }
        }
    }

    /// <summary>
    /// Creates three cups at slots 1 to 3, with draw order falling left to right. This is the same
    /// layout StartOver builds for three cups.
    /// </summary>
    void InitCups()
    {
        for (int i = 0; i < 3; i++)
        {
            WTC_Cup thisCup = Instantiate(cup);
            thisCup.transform.SetParent(transform);
            cups.Add(thisCup);

            if (i == 0)
            {
                cups[i].transform.localPosition = new Vector3(firstX, maxY, 0);
                cups[i].transform.localScale = new Vector3(0.85f, 0.85f);
                cups[i].order = 1;
                cups[i].GetComponent<SpriteRenderer>().sortingOrder = 4;
            }
            else if (i == 1)
            {
                cups[i].transform.localPosition = new Vector3(firstX + cupOffsetX, maxY, 0);
                cups[i].transform.localScale = new Vector3(0.85f, 0.85f);
                cups[i].order = 2;
                cups[i].GetComponent<SpriteRenderer>().sortingOrder = 3;
            }
            else if (i == 2)
            {
                cups[i].transform.localPosition = new Vector3(firstX + cupOffsetX * 2, maxY, 0);
                cups[i].transform.localScale = new Vector3(0.85f, 0.85f);
                cups[i].order = 3;
                cups[i].GetComponent<SpriteRenderer>().sortingOrder = 2;
            }
        }
    }

    /// <summary>
    /// Places both cups for the current amount, choosing paths from their order slots. For adjacent
    /// slots, the cup from the lower slot takes the elliptic path and the other slides linearly;
    /// for slots two or more apart, both go elliptic. For example, orders 2 and 3 put cup1 on the
    /// ellipse to targetPos and cup2 on a line back to startPos. Equal orders or orders outside 1
    /// to 5 leave both cups unmoved.
    /// </summary>
    void SwapPositions(WTC_Cup cup1, WTC_Cup cup2)
    {
        if ((cup1.order == 1 && cup2.order == 2) || (cup1.order == 2 && cup2.order == 3) || (cup1.order == 3 && cup2.order == 4) || (cup1.order == 4 && cup2.order == 5))
        {
            cup1.transform.localPosition = Utils.InterpolateEliptic(startPos, targetPos, amount, 80);
            cup2.transform.localPosition = Utils.Interpolate(targetPos, startPos, amount, Utils.InterpolationFunction.Linear);
        }
        else if ((cup1.order == 2 && cup2.order == 1) || (cup1.order == 3 && cup2.order == 2) || (cup1.order == 4 && cup2.order == 3) || (cup1.order == 5 && cup2.order == 4))
        {
            cup1.transform.localPosition = Utils.Interpolate(startPos, targetPos, amount, Utils.InterpolationFunction.Linear);
            cup2.transform.localPosition = Utils.InterpolateEliptic(targetPos, startPos, amount, 80);
        }
        else if ((cup1.order == 1 && cup2.order == 3) || (cup1.order == 3 && cup2.order == 1) || (cup1.order == 1 && cup2.order == 4) || (cup1.order == 4 && cup2.order == 1) ||
            (cup1.order == 1 && cup2.order == 5) || (cup1.order == 5 && cup2.order == 1) || (cup1.order == 2 && cup2.order == 4) || (cup1.order == 4 && cup2.order == 2)
            || (cup1.order == 2 && cup2.order == 5) || (cup1.order == 5 && cup2.order == 2) || (cup1.order == 3 && cup2.order == 5) || (cup1.order == 5 && cup2.order == 3))
        {
            cup1.transform.localPosition = Utils.InterpolateEliptic(startPos, targetPos, amount, 80);
            cup2.transform.localPosition = Utils.InterpolateEliptic(targetPos, startPos, amount, 80);
        }
    }

    /// <summary>
    /// Advances the active swap each frame. amount is elapsed time over lerpTime, clamped to 1; for
    /// example, 0.1 s into a 0.4 s swap gives 0.25. SwapPositions runs before amount updates, so
    /// each frame places the cups for the previous frame's progress, and the first frame only plays
    /// the sound.
    /// </summary>
    void Shuffle()
    {
        if (amount == 0)
        {
            shuffleSound.Play();
        }
        else
        {
            SwapPositions(cups[swapCupA], cups[swapCupB]);
        }
        currLerpTime += Time.deltaTime;
        if (currLerpTime > lerpTime)
        {
            currLerpTime = lerpTime;
        }
        amount = Mathf.Lerp(0, 1, currLerpTime / lerpTime);
        // Order values are exchanged only after changeOrderTime runs out and amount has reached 1,
        // so sorting and path choice keep the old slots during the motion. Setting swapping to
        // false hands control back to SwapWait.
        if (changeOrderTime > 0)
        {
            changeOrderTime -= Time.deltaTime;
        }
        else
        {
            if (amount == 1)
            {
                int temp = cups[swapCupA].order;
                cups[swapCupA].order = cups[swapCupB].order;
                cups[swapCupB].order = temp;
                swapping = false;
            }
            // Re-arms the gate; if amount was still below 1, the check repeats after another
            // lerpTime.
            changeOrderTime = lerpTime;
        }
    }

    /// <summary>
    /// Picks the cup indices swapCupA and swapCupB for the next swap. The random range goes past
    /// cups.Count (by 2 with two coins, by 1 with one coin), and any out-of-range pick is redirected
    /// to a coin cup. This biases swaps toward the cups holding coins, so the coin actually moves.
    /// </summary>
    void ResetSwapParams()
    {
        // Runs only between swaps, so a swap in progress never has its endpoints or counters
        // replaced.
        if (!swapping)
        {
            int firstCoinCup = -1;
            int secondCoinCup = -1;
            // Two or more stars is the count at which StartOver builds five cups and AttachCube
            // hides two coins, so the range gets two extra values, one per coin cup.
            if (stars >= 2)
            {
                for (int i = 0; i < cups.Count; i++)
                {
                    if (cups[i].isCube)
                    {
                        // firstCoinCup and secondCoinCup both start at -1. The first coin cup goes
                        // into firstCoinCup and the second into secondCoinCup.
                        if (firstCoinCup == secondCoinCup)
                        {
                            firstCoinCup = i;
                        }
                        else
                        {
                            secondCoinCup = i;
                        }
                    }
                }
                // With five cups the picks come from 0 to 6, and 5 or 6 stands for a coin cup. For
                // example, A=6 and B=1 with coin cups 0 and 3 turns A into 0.
                swapCupA = Random.Range(0, cups.Count + 2);
                swapCupB = Random.Range(0, cups.Count + 2);
                while (swapCupA == swapCupB)
                {
                    swapCupB = Random.Range(0, cups.Count + 2);
                }
                if (swapCupA > cups.Count - 1 && swapCupB != firstCoinCup)
                {
                    swapCupA = firstCoinCup;
                }
                else if (swapCupA > cups.Count - 1 && swapCupB == firstCoinCup)
                {
                    // When the other pick is already the coin cup, swapCupB is redrawn in range so
                    // swapCupA and swapCupB still differ.
                    while (swapCupB == firstCoinCup || swapCupA == swapCupB)
                    {
                        swapCupB = Random.Range(0, cups.Count);
                    }
                    swapCupA = firstCoinCup;
                }
                // An out-of-range B goes to the second coin cup; if A already is that cup, A is
                // first redrawn in range so the pair stays distinct.
                if (swapCupB > cups.Count - 1 && swapCupA != secondCoinCup)
                {
                    swapCupB = secondCoinCup;
                }
                else if (swapCupB > cups.Count - 1 && swapCupA == secondCoinCup)
                {
                    while (swapCupA == secondCoinCup || swapCupA == swapCupB)
                    {
                        swapCupA = Random.Range(0, cups.Count);
                    }
                    swapCupB = secondCoinCup;
                }
            }
            else
            {
                // With one coin, the last cup flagged isCube is the coin cup, and the single extra
                // value cups.Count stands for it; with three cups, a pick of 3 becomes the coin
                // cup.
                for (int i = 0; i < cups.Count; i++)
                {
                    if (cups[i].isCube)
                    {
                        firstCoinCup = i;
                    }
                }
                swapCupA = Random.Range(0, cups.Count + 1);
                swapCupB = Random.Range(0, cups.Count + 1);
                while (swapCupA == swapCupB)
                {
                    swapCupB = Random.Range(0, cups.Count + 1);
                }
                if (swapCupA > cups.Count - 1 && swapCupB != firstCoinCup)
                {
                    swapCupA = firstCoinCup;
                }
                else if (swapCupA > cups.Count - 1 && swapCupB == firstCoinCup)
                {
                    while (swapCupB == firstCoinCup || swapCupA == swapCupB)
                    {
                        swapCupB = Random.Range(0, cups.Count);
                    }
                    swapCupA = firstCoinCup;
                }
                if (swapCupB > cups.Count - 1 && swapCupA != firstCoinCup)
                {
                    swapCupB = firstCoinCup;
                }
                else if (swapCupB > cups.Count - 1 && swapCupA == firstCoinCup)
                {
                    while (swapCupA == firstCoinCup || swapCupA == swapCupB)
                    {
                        swapCupA = Random.Range(0, cups.Count);
                    }
                    swapCupB = firstCoinCup;
                }
            }
            // Both endpoints are fixed here for SwapPositions, and counter counts chosen swaps
            // toward shuffleMoves.
            startPos = cups[swapCupA].transform.localPosition;
            targetPos = cups[swapCupB].transform.localPosition;
            currLerpTime = 0;
            amount = 0;
            counter++;
            Debug.Log("counter: " + counter);
            swapping = true;
        }
    }

    /// <summary>
    /// Clears old coins, then hides one coin under a random cup when there are fewer than five
    /// cups, or two coins under two different random cups otherwise. Each coin sits at its cup's x
    /// with y fixed at -170, so the cups must already be laid out.
    /// </summary>
    void AttachCube()
    {
        for (int i = cubes.Count - 1; i >= 0; i--)
        {
            Destroy(cubes[i].gameObject);
            cubes.Remove(cubes[i]);
        }
        if (cups.Count < 5)
        {
            GameObject thisCube = Instantiate(cube);
            thisCube.transform.SetParent(transform);
            thisCube.transform.localScale = new Vector3(1, 1, 1);
            cubes.Add(thisCube);
            int r = Random.Range(0, cups.Count);
            cups[r].isCube = true;
            cubes[0].transform.localPosition = new Vector2(cups[r].transform.localPosition.x, -170);
        }
        else
        {
            int r = Random.Range(0, cups.Count);
            cups[r].isCube = true;
            int r_ = Random.Range(0, cups.Count);
            // Redrawing keeps the two coin cups distinct.
            while (r_ == r)
            {
                r_ = Random.Range(0, cups.Count);
            }
            cups[r_].isCube = true;
            if (cubes.Count == 0)
            {
                GameObject thisCube = Instantiate(cube);
                thisCube.transform.SetParent(transform);
                thisCube.transform.localScale = new Vector3(1, 1, 1);
                GameObject thisCube_ = Instantiate(cube);
                thisCube_.transform.SetParent(transform);
                thisCube_.transform.localScale = new Vector3(1, 1, 1);
                cubes.Add(thisCube);
                cubes.Add(thisCube_);
                cubes[0].transform.localPosition = new Vector2(cups[r].transform.localPosition.x, -170);
                cubes[1].transform.localPosition = new Vector2(cups[r_].transform.localPosition.x, -170);
            }
        }
    }

    /// <summary>
    /// Each frame, moves every coin under a coin cup's current x. It then counts lifted cups into
    /// upCupsNumber and sets allCubesFound from how many of those hold coins.
    /// </summary>
    void UpdateCube()
    {
        upCupsNumber = 0;
        int liftedCoinCups = 0;
        int lastCoinCup = -1;
        for (int i = 0; i < cubes.Count; i++)
        {
            for (int j = 0; j < cups.Count; j++)
            {
                // lastCoinCup stops the second coin from snapping to the same cup as the first, so
                // with two coin cups each coin tracks a different cup.
                if (cups[j].isCube && lastCoinCup != j)
                {
                    cubes[i].transform.localPosition = new Vector2(cups[j].transform.localPosition.x, -170);
                    lastCoinCup = j;
                    break;
                }
            }
        }
        // upCupsNumber counts every lifted cup and liftedCoinCups only those with coins;
        // OnLevelEnd relies on both.
        for (int i = 0; i < cups.Count; i++)
        {
            if (cups[i].isUp && cups[i].isCube)
            {
                liftedCoinCups++;
                upCupsNumber++;
            }
            else if (cups[i].isUp)
            {
                upCupsNumber++;
            }
        }
        // All coins count as found only when every coin cup is lifted. With no coins,
        // liftedCoinCups is 0 and this is true.
        if (liftedCoinCups != cubes.Count)
        {
            allCubesFound = false;
        }
        else
        {
            allCubesFound = true;
        }
    }

    /// <summary>
    /// Sets each cup's sortingOrder to 5 minus its order slot (slot 1 gives 4, slot 5 gives 0), so
    /// a lower slot draws above a higher one.
    /// </summary>
    void UpdateSorting()
    {
        foreach (WTC_Cup cupp in cups)
        {
            if (cupp.order == 1)
            {
                cupp.GetComponent<SpriteRenderer>().sortingOrder = 4;
            }
            else if (cupp.order == 2)
            {
                cupp.GetComponent<SpriteRenderer>().sortingOrder = 3;
            }
            else if (cupp.order == 3)
            {
                cupp.GetComponent<SpriteRenderer>().sortingOrder = 2;
            }
            else if (cupp.order == 4)
            {
                cupp.GetComponent<SpriteRenderer>().sortingOrder = 1;
            }
            else if (cupp.order == 5)
            {
                cupp.GetComponent<SpriteRenderer>().sortingOrder = 0;
            }

            // Cups count as shuffling outside the end phase. They are clickable only during it,
            // while not all coins are found and the cup is still not up.
            cupp.isShuffling = !endLevel;
            cupp.clickable = endLevel && !allCubesFound && !cupp.isUp;
        }
    }

    /// <summary>
    /// Sets swap speed and count from the score every frame. Moves rise through 5, 8, 10 and 12,
    /// while lerpTime alternates between 0.4 and 0.25 times difficulty. For example, 2500 gives 10
    /// moves at 0.25 × difficulty, and 3000 returns to 0.4; a negative score keeps the last values.
    /// </summary>
    void UpdateDifficulty()
    {
        float score = IslandsManager.Instance.currentGameObject.GetScore();
        if (score >= 4000)
        {
            lerpTime = 0.25f * difficulty;
            shuffleMoves = 12;
        }
        else if (score >= 3000)
        {
            lerpTime = 0.4f * difficulty;
            shuffleMoves = 10;
        }
        else if (score >= 2250)
        {
            lerpTime = 0.25f * difficulty;
            shuffleMoves = 10;
        }
        else  if (score >= 1500)
        {
            lerpTime = 0.4f * difficulty;
            shuffleMoves = 8;
        }
        else if (score >= 750)
        {
            lerpTime = 0.25f * difficulty;
            shuffleMoves = 8;
        }
        else if (score >= 0)
        {
            lerpTime = 0.4f * difficulty;
            shuffleMoves = 5;
        }
    }

    /// <summary>
    /// Runs each frame of the end phase and judges the cups lifted so far. With fewer than two
    /// stars, a lone lifted coin cup gives 750. With two or more stars, exactly two lifted cups
    /// holding both coins give 1000, while any lifted empty cup ends the game at once.
    /// </summary>
    void OnLevelEnd()
    {
        if (!newLevel && endLevel && IslandsManager.Instance.currentGame.isRunning && !gameOver)
        {
            for (int i = 0; i < cups.Count; i++)
            {
                if (cups[i].isUp && cups[i].isCube && endLevel)
                {
                    if (stars >= 2 && upCupsNumber == 2 && allCubesFound)
                    {
                        IslandsManager.Instance.currentGameObject.ChangeScore(1000);
                        newLevel = true;
                        endLevel = false;
                    }
                    else
                    {
                        if (stars >= 0 && stars < 2 && upCupsNumber == 1)
                        {
                            IslandsManager.Instance.currentGameObject.ChangeScore(750);
                            newLevel = true;
                            endLevel = false;
                        }
                    }

                }
                else if (stars >= 2 && cups[i].isUp && !cups[i].isCube)
                {
                    gameOver = true;
                }
            }
            // Catches a loss the loop does not: as many cups lifted as there are coins but not all
            // coins found, such as one empty cup in a one-coin round.
            if (!allCubesFound && upCupsNumber == cubes.Count)
            {
                gameOver = true;
            }
            // Clearing endLevel on a loss stops this method being called, and Update then switches
            // to MoveCupsUpOnEnd.
            if (gameOver)
            {
                endLevel = false;
                crowdSound.clip = boo;
                crowdSound.Play();
                StartCoroutine(EndGame());
            }
            else if (newLevel && !endLevel && !gameOver)
            {
                crowdSound.clip = applause;
                crowdSound.Play();
                StartCoroutine(NextLevel());
            }
        }
    }

    /// <summary>
    /// Builds a fresh round, with the star count setting cup count and spacing; for example, two
    /// stars give five cups at x = -580, -300, -20, 260 and 540. Cups get slots 1 to n left to
    /// right and sorting 4 down to 0. The get-ready phase is re-armed with the prompt at zero
    /// scale.
    /// </summary>
    void StartOver()
    {
        // Old cups are destroyed here, while old coins are cleared inside AttachCube.
        for (int i = cups.Count - 1; i >= 0; i--)
        {
            Destroy(cups[i].gameObject);
            cups.Remove(cups[i]);
        }
        if (stars >= 2)
        {
            for(int i = 0; i < 5; i++)
            {
                WTC_Cup thisCup = Instantiate(cup);
                thisCup.transform.SetParent(transform);
                cups.Add(thisCup);
            }
            firstX = -580;
            cupOffsetX = 280;
        }
        else if (stars >= 1)
        {
            for (int i = 0; i < 4; i++)
            {
                WTC_Cup thisCup = Instantiate(cup);
                thisCup.transform.SetParent(transform);
                cups.Add(thisCup);
            }
            firstX = -460;
            cupOffsetX = 300;
        }
        else
        {
            for (int i = 0; i < 3; i++)
            {
                WTC_Cup thisCup = Instantiate(cup);
                thisCup.transform.SetParent(transform);
                cups.Add(thisCup);
            }
            firstX = -330;
            cupOffsetX = 300;
        }

        for (int i = 0; i < cups.Count; i++)
        {
            if (i == 0)
            {
                cups[i].transform.localPosition = new Vector3(firstX, maxY, 0);
                cups[i].transform.localScale = new Vector3(0.85f, 0.85f);
                cups[i].order = 1;
                cups[i].GetComponent<SpriteRenderer>().sortingOrder = 4;
            }
            else if (i == 1)
            {
                cups[i].transform.localPosition = new Vector3(firstX + cupOffsetX, maxY, 0);
                cups[i].transform.localScale = new Vector3(0.85f, 0.85f);
                cups[i].order = 2;
                cups[i].GetComponent<SpriteRenderer>().sortingOrder = 3;
            }
            else if (i == 2)
            {
                cups[i].transform.localPosition = new Vector3(firstX + cupOffsetX * 2, maxY, 0);
                cups[i].transform.localScale = new Vector3(0.85f, 0.85f);
                cups[i].order = 3;
                cups[i].GetComponent<SpriteRenderer>().sortingOrder = 2;
            }
            else if (i == 3)
            {
                cups[i].transform.localPosition = new Vector3(firstX + cupOffsetX * 3, maxY, 0);
                cups[i].transform.localScale = new Vector3(0.85f, 0.85f);
                cups[i].order = 4;
                cups[i].GetComponent<SpriteRenderer>().sortingOrder = 1;
            }
            else if (i == 4)
            {
                cups[i].transform.localPosition = new Vector3(firstX + cupOffsetX * 4, maxY, 0);
                cups[i].transform.localScale = new Vector3(0.85f, 0.85f);
                cups[i].order = 5;
                cups[i].GetComponent<SpriteRenderer>().sortingOrder = 0;
            }
        }

        // Coins are attached after the layout because their x is read from the cups.
        AttachCube();
        newLevel = true;
        startLevelTime = 2;
        getReady = true;
        getReadyText.enabled = true;
        getReadyText.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Between swaps, waits swapTime (lerpTime plus 0.02 s) before starting the next swap. Once
    /// counter reaches shuffleMoves it ends shuffling, which enables clicking through
    /// UpdateSorting. With 5 moves, the round ends after the fifth swap finishes, since this only
    /// runs while no swap is active.
    /// </summary>
    void SwapWait()
    {
        if (counter < shuffleMoves)
        {
            if (swapTime > 0)
            {
                swapTime -= Time.deltaTime;
            }
            else
            {
                ResetSwapParams();
                swapTime = lerpTime + 0.02f;
            }
        }
        else if (counter >= shuffleMoves)
        {
            endLevel = true;
        }
    }

    /// <summary>
    /// Leaves the get-ready phase only when every cup reports isDown, so shuffling never starts
    /// while a cup is still lowering.
    /// </summary>
    void CheckShuffleStart()
    {
        int cupsDown = 0;
        for (int i = 0; i < cups.Count; i++)
        {
            if (cups[i].isDown)
            {
                cupsDown++;
            }
        }
        if (cupsDown == cups.Count)
        {
            newLevel = false;
        }
    }

    /// <summary>
    /// Calls the minigame's EndGame 3 s after a loss, first waiting out any pause; with three stars
    /// it does nothing and leaves the ending to WonGame.
    /// </summary>
    public IEnumerator EndGame()
    {
        if (stars < 3)
        {
            yield return new WaitForSeconds(3f);
            while (!IslandsManager.Instance.currentGame.isRunning)
            {
                yield return null;
            }
            IslandsManager.Instance.currentGameObject.EndGame(false);
        }
    }

    /// <summary>
    /// Sets gameOver before its first yield so Update stops the round in the same frame, then ends
    /// the minigame after 1 s and any pause.
    /// </summary>
    public IEnumerator WonGame()
    {
        gameOver = true;
        yield return new WaitForSeconds(1f);
        while (!IslandsManager.Instance.currentGame.isRunning)
        {
            yield return null;
        }
        IslandsManager.Instance.currentGameObject.EndGame(false);
    }

    /// <summary>
    /// Rebuilds the round 2 s after a win, once the minigame is running, unless gameOver was set
    /// meanwhile, for example by a third star.
    /// </summary>
    public IEnumerator NextLevel()
    {
        yield return new WaitForSeconds(2f);
        while (!IslandsManager.Instance.currentGame.isRunning)
        {
            yield return null;
        }
        if (!gameOver)
        {
            StartOver();
        }
    }
}
