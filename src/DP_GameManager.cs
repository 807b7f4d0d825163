/*
 * Runs a tap-to-recolor puzzle: each board is a grid of pooled dinos in two colors, or three once
 * blue mode starts, and a board is solved when every dino shows one color. Start calls InitData,
 * which resets all state and builds the first board through SetDinos. Update drives the shared
 * minigame timer and elapsed-time counters and routes each new tap to TapDino. TapDino calls
 * SetDinos again when the board is uniform. SetDinos scores the cleared board, advances the round,
 * lays out the next grid and sets its minimum step count and time budget. The per-color counters
 * are zeroed in SetDinos and compared in TapDino, but no code in this class increments them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class DP_GameManager : MonoBehaviour
{
    /// <summary>
    /// Pool that SetDinos draws one object from per grid cell.
    /// </summary>
    public ObjectsPool dinoToSpawn;
    /// <summary>
    /// Dinos of the current board; deactivated and cleared before each rebuild, and its Count is
    /// what a color counter must reach to solve the board.
    /// </summary>
    public List<GameObject> dinosList;
    /// <summary>
    /// Per-color counters; TapDino treats the board as solved when any one of them equals
    /// dinosList.Count.
    /// </summary>
    public int dinosYello;
    public int dinosGreen;
    public int dinosBlue;
    /// <summary>
    /// Only sounds[0] is ever played; shuffling it after taps varies which clip comes next.
    /// </summary>
    public List<AudioClip> sounds;
    public AudioSource audio01;
    /// <summary>
    /// Used when audio01 is still playing, so two quick taps both sound.
    /// </summary>
    public AudioSource audio02;
    /// <summary>
    /// Difficulty level: 1 to 5 in two-color mode, up to 6 in blue mode; while it is 1 the shared
    /// timer stays paused.
    /// </summary>
    public int round;
    public GameObject tips;
    /// <summary>
    /// Three-color mode, switched on once two-color round 5 is finished and turned off only by
    /// InitData.
    /// </summary>
    internal bool addBlue = false;

    /// <summary>
    /// True while a board is being rebuilt; TapDino then skips the paint animation and cannot
    /// trigger another rebuild.
    /// </summary>
    bool newRound = true;
    /// <summary>
    /// Boards played at the current round; reaching the threshold in SetDinos moves to the next
    /// round.
    /// </summary>
    int countRepeatedRound = 0;
    int rows;
    int columns;
    int minDinosCount;
    /// <summary>
    /// Layout option of the previous board, which the next pick must differ from; 0 matches no
    /// option.
    /// </summary>
    int lastRoundOption = 0;
    /// <summary>
    /// Fewest taps that solve the current board, computed at the end of SetDinos.
    /// </summary>
    int countStepsToDo = 0;
    /// <summary>
    /// Taps made on the current board, used to average the time per tap.
    /// </summary>
    int countStepsPlayer = 0;
    /// <summary>
    /// Blue-mode tap costs to turn the whole board yellow, green or blue.
    /// </summary>
    int blueSteps;
    int yellowSteps;
    int greenSteps;
    int allRounds=0;
    /// <summary>
    /// Color rotation used by the previous blue-mode board; 5 means none yet.
    /// </summary>
    int lastColor = 5;
    /// <summary>
    /// Far corner of the grid; each cell is placed at a whole multiple of startPos divided by the
    /// row or column count.
    /// </summary>
    Vector2 startPos;
    /// <summary>
    /// Time allowed for the current board; above a score of 6800 it is reduced from its previous
    /// value.
    /// </summary>
    float timeToResolve;
    /// <summary>
    /// Seconds spent on the current board; negative means not started, and Update only advances it
    /// from 0.
    /// </summary>
    float timeResolving = -10f;
    float timePerDino = 0f;
    /// <summary>
    /// Sum of each solved board's average time per tap.
    /// </summary>
    float timePerDinoAll = 0f;
    /// <summary>
    /// Fraction of the cells that sets the minimum size of the smaller color groups; it also scales
    /// the extra time in the budget.
    /// </summary>
    float dinoCoe;
    float timeBlueCoe = 4;

    /// <summary>
    /// Layout variants 1 to 3, shuffled so that roundOptions[0] picks the next board's layout.
    /// </summary>
    List<int> roundOptions;
    void Start()
    {
        InitData();
    }

    void Update()
    {
        // Nothing runs until the shared minigame reports that it is running.
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            // Round 1 is a single untimed board, so the timer is paused for it and resumed from
            // round 2 on.
            if (round == 1 && !IslandsManager.Instance.currentGameObject.isTimerPaused)
            {
                IslandsManager.Instance.currentGameObject.PauseTimer();
            }
            else if (round > 1 && IslandsManager.Instance.currentGameObject.isTimerPaused)
            {
                IslandsManager.Instance.currentGameObject.ResumeTimer();
            }

            if (!IslandsManager.Instance.currentGameObject.isTimerPaused)
            {
                // Counts only unpaused time, so the round 1 board adds nothing.
                timePerDino += Time.deltaTime;
            }

            if (Application.isEditor)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    TapDino(Input.mousePosition);
                }
            }
            else
            {
                // Every touch that begins this frame is a separate tap, so several fingers can
                // paint at once.
                foreach (Touch touch in Input.touches)
                {
                    if (touch.phase == TouchPhase.Began)
                    {
                        TapDino(touch.position);
                    }
                }
            }

            // Stays frozen at -10 until SetDinos resets it to 0.
            if (timeResolving >= 0f)
            {
                timeResolving += Time.deltaTime;
            }
        }
    }

    void TapDino(Vector2 pos)
    {
        // A zero-direction raycast from the world point returns the collider under the tap.
        RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(pos), Vector2.zero);
        if (hit.collider != null)
        {
            // Only colliders whose object name contains "trice" react.
            if (hit.collider.gameObject.name.Contains("trice"))
            {
                // The first dino tap in blue mode while the tip is shown kills the pulse loop,
                // shrinks the tip over 0.5 s, and HideTips deactivates it afterwards.
                if (addBlue && tips.activeSelf)
                {
                    tips.transform.DOKill(false);
                    tips.transform.DOScale(Vector3.zero, .5f);
                    StartCoroutine("HideTips");
                }


                hit.collider.gameObject.GetComponent<DP_Dino>().ChangeColor(0);

                // Counted before the solved check, so countStepsPlayer is at least 1 when it
                // divides timePerDino below.
                countStepsPlayer++;
                if (!newRound)
                {
                    hit.collider.gameObject.GetComponent<Animator>().Play("painted", 0, 0);
                    sounds.Shuffle();
                }
                if (!audio01.isPlaying)
                {
                    audio01.PlayOneShot(sounds[0]);
                }
                else
                {
                    audio02.PlayOneShot(sounds[0]);
                }

                // Any color covering the whole board solves it.
                if (dinosYello == dinosList.Count || dinosGreen == dinosList.Count || dinosBlue == dinosList.Count)
                {
                    // The newRound guard stops a tap that lands during a rebuild from starting
                    // another rebuild.
                    if (!newRound && dinosList.Count > 0)
                    {
                        // Passes the negated unused budget; for example a 4.6 s budget solved in
                        // 3.1 s passes -1.5 with true.
                        if (timeToResolve - timeResolving > 0)
                        {
                            IslandsManager.Instance.currentGameObject.ChangeRemainingTime(-(timeToResolve - timeResolving), true);
                        }
                        newRound = true;
                        timePerDinoAll += timePerDino / countStepsPlayer;

                        // Builds the next board at once; the solved board's dinos are deactivated
                        // inside SetDinos.
                        SetDinos();
                    }
                }
            }
        }
    }

    void InitData()
    {
        round = 1;
        countRepeatedRound = 0;
        countStepsToDo = 0;
        countStepsPlayer = 0;
        minDinosCount = 1;
        lastColor = 5;
        dinoCoe = 0;
        timeBlueCoe = 4;

        allRounds = 0;
        timePerDinoAll = 0;
        timeToResolve = 0;
        timeResolving = -10;
        timePerDino = 0;

        newRound = true;
        addBlue = false;
        // Provisional only; SetDinos replaces startPos for every round-1 to round-5 layout.
        startPos = Camera.main.transform.position;
        roundOptions = new List<int>();
        roundOptions.Add(1);
        roundOptions.Add(2);
        roundOptions.Add(3);

        // Deactivates dinos left from an earlier game before the list is emptied.
        if (dinosList.Count > 0)
        {
            foreach (GameObject dino in dinosList)
            {
                dino.SetActive(false);
            }
        }

        dinosList.Clear();
        // The shared game is started before the first board is built.
        IslandsManager.Instance.currentGameObject.StartGame();
        SetDinos();
    }

    void RestartGame()
    {
        // A restart is a full reset through InitData.
        InitData();
    }

    /// <summary>
    /// Builds the next board: scores the last one, updates round and mode, picks a layout, spawns
    /// and colors the dinos, places them and sets the step count and time budget.
    /// </summary>
    void SetDinos()
    {
        countStepsPlayer = 0;
        countStepsToDo = 0;
        allRounds++;

        if (dinosList.Count > 0)
        {
            foreach (GameObject dino in dinosList)
            {
                dino.SetActive(false);
            }
            dinosList.Clear();
        }

        newRound = true;
        // Scores the board just cleared at its own round, because the round changes only after
        // this; nothing is scored while the round is 1.
        if (round > 1)
        {
            if (addBlue)
            {
                if (round < 6)
                {
                    IslandsManager.Instance.currentGameObject.ChangeScore(120);
                }
                else
                {
                    IslandsManager.Instance.currentGameObject.ChangeScore(200);
                }
            }
            else 
            {
                if (round < 6)
                {
                    IslandsManager.Instance.currentGameObject.ChangeScore(70);
                }
                else
                {
                    IslandsManager.Instance.currentGameObject.ChangeScore(150);
                }
            }
        }

        // Round advances after 8 boards at rounds 1–2, 10 at round 3 and 12 later in two-color
        // mode, or after 10, 12 and 10 boards in blue mode; it never goes past 6.
        if ((!addBlue && ((countRepeatedRound >= 8 && round < 3) || (countRepeatedRound >= 10 && round == 3) || (countRepeatedRound >= 12 && round > 3))) ||
            (addBlue && ((countRepeatedRound >= 10 && round < 3) || ((countRepeatedRound >= 12 && round == 3) || (countRepeatedRound >= 10 && round > 3) ))))
        {
            if (round < 6)
            {
                round++;
                countRepeatedRound = 0;
            }
        }

        // Finishing two-color round 5 restarts at round 1 in blue mode and shows a translated tip
        // that grows in over 0.4 s and then pulses between 1 and 1.1 indefinitely.
        if (round > 5 && !addBlue)
        {
            round = 1;
            addBlue = true;
            countRepeatedRound = 0;
            lastRoundOption = 0;

            string s = TranslationManager.Instance.GetTranslationFormat("dinopainter", "bluemode");
            tips.GetComponent<TextMesh>().text = TranslationManager.Instance.GetTranslation("dinopainter", "bluemode");
            tips.transform.localScale = Vector2.zero;
            tips.SetActive(true);
            tips.transform.DOScale(Vector3.one, .4f);
            tips.transform.DOScale(Vector3.one * 1.1f, .75f).SetLoops(-1, LoopType.Yoyo).SetDelay(.45f);
        }

        dinosGreen = 0;
        dinosYello = 0;
        dinosBlue = 0;

        // Reshuffles until the first entry differs from the last option; with three options the
        // loop always ends.
        roundOptions.Shuffle();
        while (lastRoundOption == roundOptions[0])
        {
            roundOptions.Shuffle();
        }
        lastRoundOption = roundOptions[0];

        // countRepeatedRound is 0 only on a round's first board, which uses these layouts; later
        // boards use the repeated-round layouts below.
        if (countRepeatedRound == 0)   //new config round
        {
            if (round == 1)
            {
                rows = 1;
                columns = 3;
                startPos = new Vector2(GameObject.Find("start01").transform.position.x, Camera.main.transform.position.y);
                // Setting 10 here, plus the increment at the end, meets the round-1 threshold on
                // the next call, so round 1 is one 1×3 board; lastRoundOption 1 keeps the first
                // round-2 board off option 1.
                countRepeatedRound = 10;
                lastRoundOption = 1;
            }
            else if (round == 2)
            {
                if (roundOptions[0] == 1)
                {
                    rows = 2;
                    columns = 2;
                    startPos = GameObject.Find("start04").transform.position;
                }
                else if (roundOptions[0] == 2)
                {
                    rows = 1;
                    columns = 3;
                    startPos = new Vector2(GameObject.Find("start01").transform.position.x, Camera.main.transform.position.y);  
                }
                else
                {
                    rows = 2;
                    columns = 2;
                    startPos = GameObject.Find("start06").transform.position;
                }
            }
            else if (round == 3)
            {
                if (roundOptions[0] == 1)
                {
                    rows = 2;
                    columns = 3;
                    startPos = GameObject.Find("start07").transform.position;
                }
                else if (roundOptions[0] == 2)
                {
                    rows = 4;
                    columns = 2;
                    startPos = GameObject.Find("start09").transform.position;
                }
                else
                {
                    rows = 2;
                    columns = 4;
                    startPos = GameObject.Find("start08").transform.position;
                }

            }
            else if (round == 4)
            {
                if (roundOptions[0] == 1)
                {
                    rows = 3;
                    columns = 4;
                    startPos = GameObject.Find("start11").transform.position;
                }
                else if (roundOptions[0] == 2)
                {
                    rows = 4;
                    columns = 3;
                    startPos = GameObject.Find("start03").transform.position;
                }
                else
                {
                    rows = 4;
                    columns = 4;
                    startPos = GameObject.Find("start10").transform.position;
                }
            }
            else if (round == 5)
            {
                // Options 1 and 2 give the same 4×5 layout. Round 6 matches no branch here or
                // below, so its boards reuse the last layout that was set.
                if (roundOptions[0] == 1)
                {
                    rows = 4;
                    columns = 5;
                    startPos = GameObject.Find("start10").transform.position;
                }
                else if (roundOptions[0] == 2)
                {
                    rows = 4;
                    columns = 5;
                    startPos = GameObject.Find("start10").transform.position;
                }
                else
                {
                    rows = 4;
                    columns = 6;
                    startPos = GameObject.Find("start10").transform.position;
                }
            }
        }
        else   //repeated round config
        {
            if (round == 1)
            {
                rows = 1;
                startPos = new Vector2(GameObject.Find("start01").transform.position.x, Camera.main.transform.position.y);
                countRepeatedRound = 4;
            }
            else if (round == 2)
            {
                if (roundOptions[0] == 1)
                {
                    rows = 2;
                    columns = 2;
                    startPos = GameObject.Find("start06").transform.position;
                }
                else if (roundOptions[0] == 2)
                {
                    rows = 2;
                    columns = 3;
                    startPos = GameObject.Find("start01").transform.position;
                }
                else
                {
                    rows = 3;
                    columns = 2;
                    startPos = GameObject.Find("start09").transform.position;
                }
            }
            else if (round == 3)
            {
                if (roundOptions[0] == 1)
                {
                    rows = 2;
                    columns = 3;
                    startPos = GameObject.Find("start07").transform.position;
                }
                else if (roundOptions[0] == 2)
                {
                    rows = 4;
                    columns = 2;
                    startPos = GameObject.Find("start09").transform.position;
                }
                else
                {
                    rows = 2;
                    columns = 4;
                    startPos = GameObject.Find("start08").transform.position;
                }
            }
            else if (round == 4)
            {
                if (roundOptions[0] == 1)
                {
                    rows = 3;
                    columns = 4;
                    startPos = GameObject.Find("start08").transform.position;
                }
                else if (roundOptions[0] == 2)
                {
                    rows = 4;
                    columns = 3;
                    startPos = GameObject.Find("start03").transform.position;
                }
                else
                {
                    rows = 4;
                    columns = 4;
                    startPos = GameObject.Find("start10").transform.position;
                }
            }
            else if (round == 5)
            {
                if (roundOptions[0] == 1)
                {
                    rows = 4;
                    columns = 5;
                    startPos = GameObject.Find("start10").transform.position;
                }
                else if (roundOptions[0] == 2)
                {
                    rows = 4;
                    columns = 5;
                    startPos = GameObject.Find("start10").transform.position;
                }
                else
                {
                    rows = 4;
                    columns = 6;
                    startPos = GameObject.Find("start10").transform.position;
                }
            }
            
        }

        // dinoCoe depends on the cell count; in blue mode above a score of 7500 it keeps its
        // previous value.
        if (addBlue)   //blue mode
        {
            if (IslandsManager.Instance.currentGameObject.GetScore() <= 7500)
            {
                if (rows * columns > 12)
                {
                    dinoCoe = .3f;
                }
                else if (rows * columns > 8)
                {
                    dinoCoe = .2f;
                }
                else
                {
                    dinoCoe = .2f;
                }
            }
        }
        else
        {
            if (rows * columns > 8)
            {
                dinoCoe = .4f;
            }
            else if (rows * columns > 8)
            {
                dinoCoe = .375f;
            }
            else
            {
                dinoCoe = .35f;
            }
        }

        // For example a 4×5 two-color board gives 20 × 0.4 = 8, and a 2×2 gives 4 × 0.35 = 1.4,
        // rounded to 1.
        minDinosCount = Mathf.RoundToInt((rows * columns) * dinoCoe);

        // Spawns one dino per cell, hidden and reset, before any colors are given.
        for (int i = 1; i <= rows; i++)
        {
            for (int j = 1; j <= columns; j++)
            {
                dinosList.Add(dinoToSpawn.Spawn());
                dinosList[dinosList.Count - 1].GetComponent<DP_Dino>().HideOrShow(0);
                dinosList[dinosList.Count - 1].GetComponent<DP_Dino>().InitData();
            }
        }

        dinosGreen = 0;
        dinosYello = 0;
        dinosBlue = 0;

        int yellowCount = 0;
        int greenCount = 0;
        int blueCount = 0;
        int count = 1;

        #region not blue
        if (!addBlue)
        {
            blueCount = 0;
            // The integer Range excludes its maximum. On a 1×3 board the minimum and maximum are
            // both 1, so yellowCount is 1 and greenCount 2.
            yellowCount = UnityEngine.Random.Range(minDinosCount, ((rows * columns) / 2));
            greenCount = (rows * columns) - yellowCount;

            // Picks at random whether the smaller group is given SetColor index 0 or 1; colors
            // follow list order and are scattered by the shuffle later.
            int col = UnityEngine.Random.Range(0, 2);
            if (col == 0)
            { 
                foreach (GameObject dinoo in dinosList)
                {
                    if (count <= yellowCount)
                    {
                        dinoo.GetComponent<DP_Dino>().SetColor(0);
                    }
                    else
                    {
                        dinoo.GetComponent<DP_Dino>().SetColor(1);
                    }
                    count++;
                } 
            }
            else
            {
                foreach (GameObject dinoo in dinosList)
                {
                    if (count <= yellowCount)
                    {
                        dinoo.GetComponent<DP_Dino>().SetColor(1);
                    }
                    else
                    {
                        dinoo.GetComponent<DP_Dino>().SetColor(0);
                    }
                    count++;
                } 
           }
        }
        #endregion

        #region blue
        else   //blue
        {
            // A rotation equal to the previous board's moves to the next one, so two blue boards
            // in a row never map the counts to colors the same way.
            int col = UnityEngine.Random.Range(0, 3);

            if (col == lastColor)
            {
                if (col == 0)
                    col = 1;
                else if (col == 1)
                    col = 2;
                else
                    col = 0;
            }
            lastColor = col;

            // With more than 2.3 stars the groups follow fixed thirds; otherwise the first group's
            // upper bound depends on the round.
            if (IslandsManager.Instance.currentGameObject.GetStars() > 2.3f)
            {
                yellowCount = UnityEngine.Random.Range(minDinosCount, (rows * columns) / 3);
                blueCount = UnityEngine.Random.Range(minDinosCount, ((rows * columns) - yellowCount) / 2);
                greenCount = (rows * columns) - (yellowCount + blueCount);
            }
            else
            {
                if (round == 1)
                {
                    yellowCount = UnityEngine.Random.Range(minDinosCount, Mathf.FloorToInt((rows * columns) / 3));
                }
                else if (round == 2)
                {
                    yellowCount = UnityEngine.Random.Range(minDinosCount, Mathf.FloorToInt((rows * columns) / 4));
                }
                else if (round <= 4)
                {
                    yellowCount = UnityEngine.Random.Range(minDinosCount, Mathf.FloorToInt((rows * columns) / 3.5f));
                }
                else
                {
                    yellowCount = UnityEngine.Random.Range(minDinosCount, Mathf.FloorToInt((rows * columns) / 2.75f));
                }
                
                // For example a 4×5 board at round 5 with min 6: yellowCount = Range(6, 7) = 6,
                // blueCount = Range(6, 7) = 6, greenCount = 8.
                blueCount = UnityEngine.Random.Range(minDinosCount, Mathf.FloorToInt((rows * columns - yellowCount) / 2));
                greenCount = (rows * columns) - (yellowCount + blueCount);
            }

            // Each rotation sends the three group sizes to a different SetColor index.
            if (col == 0)
            {
                foreach (GameObject dinoo in dinosList)
                {
                    if (count <= yellowCount)
                    {
                        dinoo.GetComponent<DP_Dino>().SetColor(0);
                    }
                    else if (count <= yellowCount + blueCount)
                    {
                        dinoo.GetComponent<DP_Dino>().SetColor(1);
                    }
                    else
                    {
                        dinoo.GetComponent<DP_Dino>().SetColor(2);
                    }
                    count++;
                }
            }
            else if (col == 1)
            {
                foreach (GameObject dinoo in dinosList)
                {
                    if (count <= yellowCount)
                    {
                        dinoo.GetComponent<DP_Dino>().SetColor(2);
                    }
                    else if (count <= yellowCount + blueCount)
                    {
                        dinoo.GetComponent<DP_Dino>().SetColor(0);
                    }
                    else
                    {
                        dinoo.GetComponent<DP_Dino>().SetColor(1);
                    }
                    count++;
                }
            }
            else
            {
                foreach (GameObject dinoo in dinosList)
                {
                    if (count <= yellowCount)
                    {
                        dinoo.GetComponent<DP_Dino>().SetColor(1);
                    }
                    else if (count <= yellowCount + blueCount)
                    {
                        dinoo.GetComponent<DP_Dino>().SetColor(2);
                    }
                    else
                    {
                        dinoo.GetComponent<DP_Dino>().SetColor(0);
                    }
                    count++;
                }
            }
        }

        #endregion

        // Counters are zeroed right before each dino's SetColorsCounters call.
        dinosGreen = 0;
        dinosYello = 0;
        dinosBlue = 0;

        // Shuffling after coloring spreads the same-colored groups across the grid.
        dinosList.Shuffle();

        foreach (GameObject dino in dinosList)
        {
            dino.GetComponent<DP_Dino>().SetColorsCounters();
            dino.GetComponent<DP_Dino>().HideOrShow(1);
        }
        int dinoIndex = 0;
        for (int i = 1; i <= rows; i++)
        {
            for (int j = 1; j <= columns; j++)
            {
                // Cell (i, j) goes to (floor(x / columns) × j, floor(y / rows) × i); with startPos
                // (9, 8) on a 2×3 grid the x values are 3, 6, 9 and the y values 4, 8.
                dinosList[dinoIndex].transform.position = new Vector2(Mathf.Floor(startPos.x / columns) * j, (Mathf.Floor(startPos.y / rows))*i);
                dinoIndex++;
            }
        }
        countRepeatedRound++;
        // Only from here on can a tap finish the board.
        newRound = false;

        // Each blue-mode dino costs 1 tap to reach one color and 2 to reach the other, so the
        // cheapest target color gives the minimum step count.
        if (addBlue)
        {
            greenSteps = 0;
            yellowSteps = 0;
            blueSteps = 0;

            foreach (GameObject dino in dinosList)
            {
                if (dino.GetComponent<DP_Dino>().chooseColor == dino.GetComponent<DP_Dino>().blue)
                {
                    yellowSteps += 1;
                    greenSteps += 2;
                }
                else if (dino.GetComponent<DP_Dino>().chooseColor == dino.GetComponent<DP_Dino>().green)
                {
                    blueSteps += 1;
                    yellowSteps += 2;
                }
                else
                {
                    greenSteps += 1;
                    blueSteps += 2;
                }
            }

            int[] stepsToCount = { yellowSteps, greenSteps, blueSteps };
            countStepsToDo = stepsToCount[0];
            for (int i = 0; i < stepsToCount.Length; i++)
            {
                if (stepsToCount[i] < countStepsToDo)
                {
                    countStepsToDo = stepsToCount[i];
                }
            }
        }
        else if (dinosYello >= dinosGreen)
        {
            foreach (GameObject dino in dinosList)
            {
                if (dino.GetComponent<DP_Dino>().chooseColor == dino.GetComponent<DP_Dino>().green)
                {
                    countStepsToDo += 1;
                }
            }
        }
        else
        {
            foreach (GameObject dino in dinosList)
            {
                if (dino.GetComponent<DP_Dino>().chooseColor == dino.GetComponent<DP_Dino>().yellow)
                {
                    countStepsToDo += 1;
                }
            }
        }
               
        // Starts the solve clock that Update advances and TapDino reads.
        timeResolving = 0f;
        timePerDino = 0f;
        // Up to a score of 6800 the budget is 0.45 s per step plus extra time; for example 8 steps
        // with dinoCoe 0.4 give 3.6 + 1.0 = 4.6 s.
        if (IslandsManager.Instance.currentGameObject.GetScore()<=6800)
        {
            timeToResolve = countStepsToDo * .45f;
            
            if (!addBlue)
            {
                timeToResolve += 2.5f * dinoCoe;
            }
            else
            {
                timeToResolve += timeBlueCoe * dinoCoe;
            }
        }
        else
        {
            // Above 6800 each board cuts the previous budget by 0.4 s until it drops below 1, then
            // it is fixed at 0.5 s, so 1.3 becomes 0.9 and then 0.5.
            if (timeToResolve >= 1)
            {
                timeToResolve-=.4f;
            }
            else
            {
                timeToResolve = .5f;
            }
            
        }
    }

    /// <summary>
    /// Sets the parameter's TimeBonus to 15.
    /// </summary>
    void ContinueGame(Minigame.ContinueGameParam param)
    {
        param.TimeBonus = 15f;
    }

    /// <summary>
    /// Waits for the 0.5 s shrink tween started in TapDino before deactivating the tip.
    /// </summary>
    IEnumerator HideTips()
    {
        yield return new WaitForSeconds(.5F);
        tips.SetActive(false);
    }
}
