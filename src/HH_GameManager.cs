/*
 * Runs the hydra feeding round. It resets the scene and lives, and shows two tutorial clouds until
 * HideTutorialFood starts hiding them. After a start delay it spawns food on a timer that the
 * HH_Food objects shorten as they are eaten. Each spawn alternates sides, picks a start point from
 * weighted probabilities and may schedule a delayed extra spawn, while the foods read and write
 * shared fields such as foodMidExsist, timeToSpawn, maxAddSpawnerCount and lifes. Update also
 * scrolls the clouds and ends the game once lives run out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HH_GameManager : MonoBehaviour
{
    public GameObject boat;
    public GameObject fish;
    public GameObject monster;
    public GameObject cloud1;
    public GameObject cloud2;
    public GameObject heartBroken;
    public GameObject cloudTut1;
    public GameObject cloudTut2;

    public ObjectsPool foodSpawner;
    /// <summary>
    /// All food handed out by the pool since the last InitData; a reset disables and empties the
    /// list, and ClearGame disables its entries.
    /// </summary>
    public List<GameObject> foods;

    public List<GameObject> leftPoints;
    public List<GameObject> rightPoints;

    public List<GameObject> hearts;
    public List<GameObject> heartsBroken;
    public List<GameObject> texts;

    public Transform endPointCloud;

    public AudioClip hydraWakeUp;

    internal HH_Hydra hydra;

    /// <summary>
    /// timerSpawn counts down to the next timed spawn and is refilled from timeToSpawn, which
    /// starts at 1.5 s and shrinks as good food is eaten.
    /// </summary>
    internal float timerSpawn;
    internal float timeToSpawn;

    /// <summary>
    /// Weights for start points 0, 1 and 2. probs is rebuilt whenever they change, because the
    /// array holds copies of the float values.
    /// </summary>
    internal float p0; 
    internal float p1;
    internal float p2;
    /// <summary>
    /// Compared with addSpawn in SpawnFood to decide whether a delayed extra spawn is scheduled; it
    /// starts at 1 and HH_Food raises it.
    /// </summary>
    internal float maxAddSpawnerCount;
    internal float timeToAddSpawner;

    /// <summary>
    /// Side of the last spawn: -1 before the first, then 0 for left or 1 for right.
    /// </summary>
    internal int idSide;
    internal int idStartPoint;

    /// <summary>
    /// Remaining lives, 3 after a reset; also the index of the heart icon that SetLifes changes.
    /// </summary>
    internal int lifes;

    internal float[] probs;
    /// <summary>
    /// Delay before spawning starts: 3.5 s on a fresh round, 0.5 s on a restart.
    /// </summary>
    internal float timeToStart;
    internal float addSpawn;
    /// <summary>
    /// True while food from start point 0 is in flight, so no second one is placed there.
    /// </summary>
    internal bool foodMidExsist;
    /// <summary>
    /// False while the tutorial clouds are shown; spawning waits for it.
    /// </summary>
    internal bool tapToStart;

    /// <summary>
    /// Counts down the tutorial hide animation; -100 means idle.
    /// </summary>
    private float tutorialTimer;
    /// <summary>
    /// Whether the first spawn has already switched the hydra's head animation layers.
    /// </summary>
    private bool hydraHeads;

    private int id;

    /// <summary>
    /// Tutorial state must be set before InitData, which reads tapToStart to decide whether the
    /// hearts start visible.
    /// </summary>
    void Start()
    {
        InitTutorialFood();
        InitData();
    }

    void Update()
    {
        // Round logic runs only while the game is both started and running, so a pause freezes
        // timers, spawns and cloud scrolling.
        if (IslandsManager.Instance.currentGameObject.isGameStarted && IslandsManager.Instance.currentGameObject.isRunning)
        {
            // With no lives left, the round is ended through the islands manager and all food is
            // disabled; the check repeats every frame while running.
            if (lifes <= 0)
            {
                ClearGame();
            }

            // After HideTutorialFood the timer crosses zero, DeactivateTutorialFood runs once, and
            // the -100 sentinel blocks it from running again.
            if (tutorialTimer > 0)
            {
                tutorialTimer -= Time.deltaTime;
            }
            else if (tutorialTimer > -100f)
            {
                DeactivateTutorialFood();
                tutorialTimer = -100f;
            }

            if (timeToStart > 0)
            {
                timeToStart -= Time.deltaTime;

                // Near the end of the start delay, layer 4 is cleared and this object's audio
                // plays; the weight check makes this happen once.
                if (timeToStart < 0.6f && hydra.animHydra.GetLayerWeight(4) > 0)
                {
                    hydra.animHydra.SetLayerWeight(4, 0);
                    GetComponent<AudioSource>().Play();
                }
            }
            else
            {
                if (tapToStart)
                {
                    // When the timer elapses, the first spawn also switches the head layers.
                    // addSpawn resets so one delayed extra can follow, and the timer refills from
                    // the current interval.
                    if (timerSpawn > 0)
                    {
                        timerSpawn -= Time.deltaTime;
                    }
                    else
                    {
                        if (!hydraHeads)
                        {
                            hydra.ChangeAnimLayerWeight();
                            hydraHeads = true;
                        }

                        addSpawn = 0f;
                        SpawnFood();
                        timerSpawn = timeToSpawn;
                    }
                }
            }

            // Clouds scroll left at 10 units per second and jump back to their start markers once
            // past endPointCloud, keeping their height.
            cloud1.transform.Translate(Vector3.left * 10 * Time.deltaTime);
            cloud2.transform.Translate(Vector3.left * 10 * Time.deltaTime);

            if (cloud1.transform.position.x < endPointCloud.position.x)
            {
                cloud1.transform.position = new Vector2(GameObject.Find("startCloud1").transform.position.x, cloud1.transform.position.y);
            }

            if (cloud2.transform.position.x < endPointCloud.position.x)
            {
                cloud2.transform.position = new Vector2(GameObject.Find("startCloud2").transform.position.x, cloud2.transform.position.y);
            }
        }
    }

    /// <summary>
    /// Full reset, with a shorter 0.5 s start delay than the 3.5 s that InitData sets.
    /// </summary>
    void RestartGame()
    {
        InitData();
        timeToStart = 0.5f;
    }

    void InitData()
    {
        // After the tutorial the hearts show at once; on first load they stay transparent until
        // DeactivateTutorialFood fades them in. Both paths restart the pulsing scale between 1 and
        // 1.2.
        if (tapToStart)
        {
            cloudTut1.SetActive(false);
            cloudTut2.SetActive(false);

            foreach (GameObject t in hearts)
            {
                t.transform.DOKill();
                t.transform.localScale = Vector3.one;
                t.transform.DOScale(Vector2.one * 1.2f, 1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutQuad);
                t.GetComponent<Image>().DOKill();
                t.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            }
        }
        else
        {
            foreach (GameObject t in hearts)
            {
                t.transform.DOKill();
                t.transform.localScale = Vector3.one;
                t.transform.DOScale(Vector2.one * 1.2f, 1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutQuad);
                t.GetComponent<Image>().DOKill();
                t.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
            }
        }
       

        tutorialTimer = -100f;

        hydra = GameObject.Find("body").GetComponent<HH_Hydra>();
        hydra.InitData();

        heartBroken.GetComponent<SpriteRenderer>().DOKill();
        heartBroken.transform.DOKill();
        heartBroken.GetComponent<SpriteRenderer>().color = new Color(0.3f, 0.05f, 0.9f, 0f);

        idSide = -1;
        hydraHeads = false;
        foodMidExsist = false;

        IslandsManager.Instance.currentGameObject.StartGame();

        timeToSpawn = 1.5f;
        timerSpawn = timeToSpawn;

        timeToAddSpawner = -10f;
        maxAddSpawnerCount = 1f;

        lifes = 3;

        // Start point 0 has no weight at first, so Choose never returns it until
        // SetPropabilityForThree assigns some.
        p0 = 0f;
        p1 = 0.5f;
        p2 = 0.5f;

        timeToStart = 3.5f;

        probs = new float[] {p0, p1, p2};

        // Food left over from the last round is disabled and the list emptied.
        if (foods.Count > 0)
        {
            foreach (GameObject f in foods)
            {
                f.SetActive(false);
            }
            foods.Clear();
        }

        foreach (GameObject t in texts)
        {
            t.transform.DOKill();
            t.transform.localScale = Vector2.zero;
            t.GetComponent<MeshRenderer>().sortingLayerName = "Foreground";
            t.GetComponent<MeshRenderer>().sortingOrder = 5;
        }

        // The fish and monster start at fishStart and the boat at boatStart, then each crosses to
        // the opposite marker over 100 to 120 s and restarts. The monster waits 10 s first and
        // also spins.
        fish.transform.position = new Vector2(GameObject.Find("fishStart").transform.position.x, fish.transform.position.y);
        monster.transform.position = new Vector2(GameObject.Find("fishStart").transform.position.x, monster.transform.position.y);
        boat.transform.position = new Vector2(GameObject.Find("boatStart").transform.position.x, boat.transform.position.y);

        fish.transform.DOMoveX(GameObject.Find("boatStart").transform.position.x, 100f).SetLoops(-1, LoopType.Restart);
        monster.transform.DOMoveX(GameObject.Find("boatStart").transform.position.x, 120f).SetLoops(-1, LoopType.Restart).SetDelay(10f);
        boat.transform.DOMoveX(GameObject.Find("fishStart").transform.position.x, 120f).SetLoops(-1, LoopType.Restart);
        monster.transform.DORotate(new Vector3(0, 0, -180.0f), 20f).SetLoops(-1, LoopType.Restart);

        cloud1.transform.position = new Vector2(GameObject.Find("startCloud1First").transform.position.x, cloud1.transform.position.y);
        cloud2.transform.position = new Vector2(GameObject.Find("startCloud2First").transform.position.x, cloud2.transform.position.y);

        // Broken hearts start fully transparent and are faded in by SetLifes.
        foreach (GameObject t in heartsBroken)
        {
            t.GetComponent<Image>().DOKill();
            t.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        }
    }

    private void InitTutorialFood()
    {
        tapToStart = false;
        cloudTut1.SetActive(true);
        cloudTut2.SetActive(true);

        cloudTut1.GetComponent<Animator>().Play("cloudScale");
        cloudTut2.GetComponent<Animator>().Play("cloudBadScale");
    }

    /// <summary>
    /// Picks good or bad food 50/50 (the integer Random.Range excludes 2), then alternates the side
    /// after a random first one.
    /// </summary>
    internal void SpawnFood()
    {
        id = Random.Range(0, 2);

        if (idSide == -1)
        {
            idSide = Random.Range(0, 2);
        }
        else
        {
            if (idSide == 0)
            {
                idSide = 1;
            }
            else
            {
                idSide = 0;
            }
        }

        // Point 0 is never chosen twice in a row, nor while a point-0 food is still flying; either
        // case rerolls to 1 or 2. Otherwise, choosing 0 claims the flag, which HH_Food clears.
        int idStartPointLast = idStartPoint;
        idStartPoint = Mathf.RoundToInt(Choose(probs));

        if (idStartPoint == idStartPointLast && idStartPointLast == 0)
        {
            idStartPoint = Random.Range(1, 3);
        }

        if (foodMidExsist && idStartPoint == 0)
        {
            idStartPoint = Random.Range(1, 3);
        }
        else if (idStartPoint == 0)
        {
            foodMidExsist = true;
        }

        foods.Add(foodSpawner.Spawn());
        foods[foods.Count - 1].GetComponent<HH_Food>().InitData(id, idSide, idStartPoint);

        // When Update calls this, addSpawn was just set to 0 and the cap is at least 1, so each
        // timed spawn schedules one extra food 1.9 s later.
        if (addSpawn < maxAddSpawnerCount)
        {
            StartCoroutine("SpawnAddFood");
            addSpawn++;

            if (addSpawn >= maxAddSpawnerCount)
            {
                timeToAddSpawner = -10f;
            }
        }
        else
        {
            timeToAddSpawner = -10f;
        }
    }

    /// <summary>
    /// Weighted pick: a random point in [0, total] walks down the weights. With {0, 0.5, 0.5} and
    /// Random.value 0.7, index 0 is skipped because 0.7 is not below 0, and index 1 leaves 0.2.
    /// Since 0.2 &lt; 0.5, it returns 2. The final return covers a point equal to the total.
    /// </summary>
    private float Choose(float[] probs)
    {
        float total = 0f;
        foreach (float elem in probs)
        {
            total += elem;
        }

        float randomPoint = Random.value * total;

        for (int i = 0; i < probs.Length; i++)
        {
            if (randomPoint < probs[i])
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
    /// Acts only while p2 is below 0.3, which means after SetPropabilityForThree. Each call moves
    /// 0.02 of weight from point 0 to points 1 and 2, for example from 0.4/0.2/0.2 to
    /// 0.38/0.21/0.21.
    /// </summary>
    internal void ChangePropability()
    {
        if (p2 < 0.3f)
        {
            p2 += 0.01f;
            p1 += 0.01f;
            p0 -= 0.02f;
            probs = new float[] { p0, p1, p2};
        }
    }

    internal void ClearGame()
    {
        IslandsManager.Instance.currentGameObject.EndGame(false);

        foreach (GameObject f in foods)
        {
            f.SetActive(false);
        }
    }

    /// <summary>
    /// Gives back one life and its heart icon.
    /// </summary>
    void ContinueGame()
    {
        SetLifes(1);
        hydra.UntapHydra(true, -1);
    }

    internal void SetPropabilityForThree()
    {
        p0 = 0.4f;
        p1 = 0.2f;
        p2 = 0.2f;
        probs = new float[] { p0, p1, p2 };
    }

    /// <summary>
    /// Delays FoodNew by 1.9 s; that spawn is skipped if the game is not running at that moment.
    /// </summary>
    IEnumerator SpawnAddFood()
    {
        yield return new WaitForSeconds(1.9f);
        FoodNew();
    }

    /// <summary>
    /// Uses the same side and point rules as SpawnFood, minus the no-repeat check on point 0. It
    /// also overwrites idStartPoint, which the next SpawnFood compares against.
    /// </summary>
    void FoodNew()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            id = Random.Range(0, 2);

            if (idSide == -1)
            {
                idSide = Random.Range(0, 2);
            }
            else
            {
                if (idSide == 0)
                {
                    idSide = 1;
                }
                else
                {
                    idSide = 0;
                }
            }

            idStartPoint = Mathf.RoundToInt(Choose(probs));

            if (foodMidExsist && idStartPoint == 0)
            {
                idStartPoint = Random.Range(1, 3);
            }
            else if (idStartPoint == 0)
            {
                foodMidExsist = true;
            }

            foods.Add(foodSpawner.Spawn());
            foods[foods.Count - 1].GetComponent<HH_Food>().InitData(id, idSide, idStartPoint);
        }
    }

    /// <summary>
    /// id 0 removes a life, then uses the new count as the heart index, so 3 lives hides heart 2.
    /// Any other id shows the heart at index lifes before incrementing, so 0 lives restores heart
    /// 0. The lists need one entry per life, and lifes must stay within their range.
    /// </summary>
    internal void SetLifes(int id)
    {
        if (id == 0)
        {
            lifes--;
            hearts[lifes].GetComponent<Image>().DOFade(0f, 0.5f);
            heartsBroken[lifes].GetComponent<Image>().DOFade(1f, 0.5f);
        }
        else
        {
            hearts[lifes].GetComponent<Image>().DOFade(1f, 0.5f);
            heartsBroken[lifes].GetComponent<Image>().DOFade(0f, 0.5f);
            lifes++;
        }
    }

    /// <summary>
    /// Plays the cloud hide animations and gives them 0.5 s before Update calls
    /// DeactivateTutorialFood.
    /// </summary>
    internal void HideTutorialFood()
    {
        cloudTut1.GetComponent<Animator>().Play("cloudHide");
        cloudTut2.GetComponent<Animator>().Play("cloudBadHide");
        tutorialTimer = 0.5f;
    }

    /// <summary>
    /// Ends the tutorial: the clouds are hidden, the hearts fade to full opacity over 1 s, and
    /// tapToStart is set so the spawn timer starts.
    /// </summary>
    void DeactivateTutorialFood()
    {
        cloudTut1.SetActive(false);
        cloudTut2.SetActive(false);

        foreach (GameObject t in hearts)
        {
            t.GetComponent<Image>().DOColor(new Color(1f, 1f, 1f, 1f), 1f);
        }

        tapToStart = true;
    }
}
