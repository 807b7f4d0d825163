/*
 * Runs one round of a fishing minigame. InitData resets and respawns the sunken-object pools,
 * rebuilds the looping background tweens and starts an entrance in which the boat moves from
 * startPoint to endPoint while the island game's timer is held. Update keys everything off the
 * island game's isRunning flag. Once the boat reaches 95% scale it hands control to the hook and
 * resumes the timer; after that it respawns the timer object, swaps fishnets by star count and
 * stages four ice sheets. When the game stops, Update freezes every tween, and the pause flag
 * makes the next running frame resume them.
 */
using UnityEngine;
using System.Collections.Generic;
using Vallara.Framework.Core;
using System;
using VallaraBCN;
using VallaraBCN.SuperClass;
using DG.Tweening;
using GameIslands;
using Managers;
using System.Linq;

/// <summary>
/// Scene objects are reached with GameObject.Find by exact name, so the scene must keep those names
/// (waves, boat, rope, hook, fishnets, ice sheets, cloud layers, objPoints, waypoints, startPoint,
/// endPoint).
/// </summary>
public class EC_GameManager : MonoBehaviour
{

    /// <summary>
    /// startAnimation stays true from InitData until the boat reaches 95% scale. pause is set
    /// whenever the scene was frozen or the game stopped, and the next running frame of Update uses
    /// it to resume the tweens.
    /// </summary>
    internal bool start = false, chest = false, timer = false, startAnimation = false, pause = false;
    /// <summary>
    /// Filled only on the first InitData and then read by index: 0 waves, 1 boat, 2-6 weeds, 7
    /// boat_wave, 8-11 ice sheets.
    /// </summary>
    internal List<GameObject> objectsBg = new List<GameObject>();
    /// <summary>
    /// Every entry is deactivated and the list cleared on each InitData, so nothing from a previous
    /// round stays visible.
    /// </summary>
    internal List<GameObject> objectsInWater = new List<GameObject>();
    private EC_Rope rope;


    /// <summary>
    /// Holds all eight pools. CheckBeforeSpawn shuffles this list in place and judges whichever
    /// pool ends up first.
    /// </summary>
    internal List<ObjectsPool> sunkenObjects;
    public ObjectsPool sunkenShoes;
    public ObjectsPool sunkenBarrel;
    public ObjectsPool sunkenTire;
    public ObjectsPool sunkenChest;
    public ObjectsPool sunkenTimer;
    public ObjectsPool sunkenFish1;
    public ObjectsPool sunkenFish2;
    public ObjectsPool sunkenFish3;
    /// <summary>
    /// Objects in the water right now. Update looks for a name containing object5, and
    /// CheckBeforeSpawn counts entries by the digit at index 6 of their names.
    /// </summary>
    internal List<GameObject> objectsInWaterAtMoment;
    public int lastPosIdX;
    public int lastPosIdY; 
    /// <summary>
    /// The three layer counters cap spawns in CheckBeforeSpawn at four each. InitData resets the
    /// counters to 0 and the idX and lastPosId fields to -1.
    /// </summary>
    public int globalOrder, countZeroLayer, countFirstLayer, countSecondLayer, idX0, idX1, idX2;
    internal float speedCoe = 0f;
    /// <summary>
    /// characteristicPoints gets one position per child of objPoints. waypointsFish and
    /// waypointsJunk each get four positions taken from the children of waypoints.
    /// </summary>
    internal Vector3[] characteristicPoints, waypointsFish, waypointsJunk;
    internal SpriteRenderer net01, net02, net03;
    /// <summary>
    /// iceToHide is the sheet HideIce fades out. Each ice stage sets it just before scheduling
    /// HideIce.
    /// </summary>
    private SpriteRenderer ice1, ice2, ice3, ice4, iceToHide;
    /// <summary>
    /// Update stops respawning the timer object once countTimer reaches 10, and CheckBeforeSpawn
    /// refuses it once countTimer passes 9.
    /// </summary>
    internal int countTimer = 0, idLayerTimer;
    /// <summary>
    /// Captured in Start before any tween moves the waves, so every InitData can restart the bob
    /// from the same point.
    /// </summary>
    private Vector2 orgWavPos;
    /// <summary>
    /// True when Start skipped InitData for the tutorial, so that Update runs InitData once the
    /// tutorial flag clears.
    /// </summary>
    private bool isTutorial;

    void Start()
    {
        Utils.SetupCameraForHorizontallCliping(9f / 16f);

        orgWavPos = GameObject.Find("waves").transform.position;

        // In tutorial mode no round is set up here. The non-running branch of Update calls
        // InitData after SceneManager's tutorial flag turns off.
        if (!SceneManager.Instance.MinigameTutorial) {
            InitData();
        } else {
            isTutorial = true;
        }
    }

    /// <summary>
    /// Puts the round back into its start state and is safe to call again. Pools are emptied, stale
    /// objects are hidden, and DOKill runs on every background target before its new looping tweens
    /// start, so loops don't stack.
    /// </summary>
    private void InitData() {
        isTutorial = false;

        startAnimation = true;
        start = true;
        pause = false;
        lastPosIdX = -1;
        lastPosIdY = -1;
        globalOrder = 5;
        countZeroLayer = 0;
        countFirstLayer = 0;
        countSecondLayer = 0;
        idX0 = -1;
        idX1 = -1;
        idX2 = -1;
        timeH = 0;
        net01 = GameObject.Find("fishnet01").GetComponent<SpriteRenderer>();
        net02 = GameObject.Find("fishnet02").GetComponent<SpriteRenderer>();
        net03 = GameObject.Find("fishnet03").GetComponent<SpriteRenderer>();
        cloudsBig = GameObject.Find("cloudsBig");
        cloudsMedium = GameObject.Find("cloudsMedium");
        cloudsSmall = GameObject.Find("cloudsSmall");

        // The nets start hidden at zero scale. Update enables one and scales it up as the star
        // count rises.
        net01.enabled = false;
        net02.enabled = false;
        net03.enabled = false;

        net01.gameObject.transform.localScale = Vector3.zero;
        net02.gameObject.transform.localScale = Vector3.zero;
        net03.gameObject.transform.localScale = Vector3.zero;

        speedCoe = 0f;

        objectsInWaterAtMoment = new List<GameObject>();
        countTimer = 0;
        // GetComponentInChildren<Transform> returns the objPoints transform itself, and
        // enumerating a Transform yields its direct children. The loop therefore fills one slot
        // per child, in hierarchy order, and childCount sizes the array to fit.
        characteristicPoints = new Vector3[GameObject.Find("objPoints").transform.childCount];
        int idCP = 0;
        foreach (Transform child in GameObject.Find("objPoints").GetComponentInChildren<Transform>()) {
            characteristicPoints[idCP] = child.position;
            idCP++;
        }
        waypointsFish = new Vector3[4];
        waypointsJunk = new Vector3[4];
        int idWP = 0;
        // Children 0-3 form the fish path. The junk path shares child 0 and takes children 4, 5
        // and 6 as slots 1, 2 and 3 (for example idWP 4 gives wp 1). Children 1-3 are not on the
        // junk path, and with fewer than seven children the unfilled junk slots stay at
        // Vector3.zero.
        foreach (Transform child in GameObject.Find("waypoints").GetComponentInChildren<Transform>()) {
            if (idWP < 4) {
                waypointsFish[idWP] = child.position;
            }
            if (idWP < 1) {
                waypointsJunk[idWP] = child.position;
            } else if (idWP > 3) {
                int wp = idWP - 3;
                waypointsJunk[wp] = child.position;
            }

            idWP++;
        }

        // Pools are emptied and leftover water objects deactivated before respawning, so a restart
        // starts clean.
        sunkenShoes.KillAll();
        sunkenBarrel.KillAll();
        sunkenTire.KillAll();
        sunkenFish1.KillAll();
        sunkenFish2.KillAll();
        sunkenFish3.KillAll();
        sunkenChest.KillAll();
        sunkenTimer.KillAll();
        if (objectsInWater.Count > 0) {
            foreach (var obj in objectsInWater) {
                obj.SetActive(false);
            }
        }
        objectsInWater.Clear();

        rope = GameObject.Find("rope").GetComponent<EC_Rope>();
        rope.InitData();
        // The left hook is reached through the rope's first child and reset along with the rope,
        // before any object spawns.
        rope.transform.GetChild(0).Find("hook_left").gameObject.GetComponent<EC_Hook>().InitData();

        sunkenObjects = new List<ObjectsPool>();
        sunkenObjects.Add(sunkenShoes);
        sunkenObjects.Add(sunkenBarrel);
        sunkenObjects.Add(sunkenTire);
        sunkenObjects.Add(sunkenChest);
        sunkenObjects.Add(sunkenTimer);
        sunkenObjects.Add(sunkenFish1);
        sunkenObjects.Add(sunkenFish2);
        sunkenObjects.Add(sunkenFish3);

        sunkenShoes.Spawn();
        sunkenBarrel.Spawn();
        sunkenTire.Spawn();
        sunkenTimer.Spawn();
        sunkenFish1.Spawn();
        sunkenFish2.Spawn();
        sunkenFish3.Spawn();
        sunkenChest.Spawn();
        // Update only counts timerTime down after the entrance ends, so the first timer-object
        // check comes 5 seconds after the boat arrives.
        timerTime = 5f;
        chest = true;

        // This guard stops a restart from appending the same objects again, which would shift the
        // indices used below.
        if (objectsBg.Count == 0) {
            objectsBg.Add(GameObject.Find("waves"));
            objectsBg.Add(GameObject.Find("boat"));
            objectsBg.Add(GameObject.Find("weed01"));
            objectsBg.Add(GameObject.Find("weed02"));
            objectsBg.Add(GameObject.Find("weed03"));
            objectsBg.Add(GameObject.Find("weed04"));
            objectsBg.Add(GameObject.Find("weed05"));
            objectsBg.Add(GameObject.Find("boat_wave"));
            objectsBg.Add(GameObject.Find("ice01"));
            objectsBg.Add(GameObject.Find("ice02"));
            objectsBg.Add(GameObject.Find("ice03"));
            objectsBg.Add(GameObject.Find("ice04"));
        }

        // Clears tweens left from earlier rounds. Ice parents become transparent and hidden, while
        // their children become opaque but are scaled to zero and hidden, ready for the ice stages
        // in Update.
        foreach (var obj in objectsBg) {
            obj.transform.DOKill();
            if (obj.name.Contains("boat_wave")) {
                obj.GetComponent<SpriteRenderer>().DOKill();
            } else if (obj.name.Contains("ice")) {
                obj.GetComponent<SpriteRenderer>().DOKill();
                obj.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
                obj.GetComponent<SpriteRenderer>().enabled = false;

                foreach (Transform child in obj.transform) {
                    child.gameObject.GetComponent<SpriteRenderer>().DOKill();
                    child.DOKill();
                    child.gameObject.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                    child.localScale = Vector3.zero;
                    child.gameObject.GetComponent<SpriteRenderer>().enabled = false;
                }
            }
        }

        // Each weed gets a starting tilt and then yoyos forever between that tilt and a second
        // angle, each weed with its own duration so they sway out of step.
        objectsBg[1].transform.localEulerAngles = new Vector3(0, 0, 355f);
        objectsBg[2].transform.localEulerAngles = new Vector3(0, 0, 350f);
        objectsBg[3].transform.localEulerAngles = new Vector3(0, 0, 6f);
        objectsBg[4].transform.localEulerAngles = new Vector3(0, 0, 9f);
        objectsBg[5].transform.localEulerAngles = new Vector3(0, 0, 350f);
        objectsBg[6].transform.localEulerAngles = new Vector3(0, 0, 8.5f);
        objectsBg[2].transform.DORotate(new Vector3(0, 0, -7f), 10f).SetLoops(-1, LoopType.Yoyo);
        objectsBg[3].transform.DORotate(new Vector3(0, 0, -7f), 12f).SetLoops(-1, LoopType.Yoyo);
        objectsBg[4].transform.DORotate(new Vector3(0, 0, 8f), 16f).SetLoops(-1, LoopType.Yoyo);
        objectsBg[5].transform.DORotate(new Vector3(0, 0, 7f), 6f).SetLoops(-1, LoopType.Yoyo);
        objectsBg[6].transform.DORotate(new Vector3(0, 0, 6f), 8f).SetLoops(-1, LoopType.Yoyo);
        // boat_wave repeats a 2-second ripple: it grows from zero to full scale while fading from
        // opaque to clear, then restarts.
        objectsBg[7].transform.localScale = Vector3.zero;
        objectsBg[7].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
        objectsBg[7].transform.DOScale(Vector3.one, 2f).SetLoops(-1, LoopType.Restart);
        objectsBg[7].GetComponent<SpriteRenderer>().DOFade(0, 2f).SetLoops(-1, LoopType.Restart);
        objectsBg[1].transform.DORotate(new Vector3(0, 0, 6f), 5f).SetLoops(-1, LoopType.Yoyo);
        // The waves are put back at the position saved in Start. The bob then travels down one
        // sixth of the sprite's height over 7 seconds and back.
        objectsBg[0].transform.position = orgWavPos;
        objectsBg[0].transform.DOMoveY(GameObject.Find("waves").transform.position.y - GameObject.Find("waves").GetComponent<SpriteRenderer>().bounds.size.y / 6f, 7f).SetLoops(-1, LoopType.Yoyo);
        // The boat starts at 0.05 scale at startPoint, then over 5 seconds moves to endPoint and
        // grows to full size. Update ends the entrance when the boat's scale reaches 0.95, before
        // these tweens finish.
        objectsBg[1].transform.position = GameObject.Find("startPoint").transform.position;
        objectsBg[1].transform.localScale = new Vector3(0.05f, 0.05f, 0.05f);

        GameObject.Find("rope").transform.localEulerAngles = Vector3.zero;

        GameObject.Find("boat").transform.DOMove(GameObject.Find("endPoint").transform.position, 5f);
        GameObject.Find("boat").transform.DOScale(Vector3.one, 5f);

        // During the entrance, the hook sprites and rope stack in orders 3, 2 and 1. Update raises
        // them and moves them to the Default layer once the boat arrives.
        GameObject.Find("hook_left").GetComponent<SpriteRenderer>().sortingOrder = 3;
        GameObject.Find("hook_right").GetComponent<SpriteRenderer>().sortingOrder = 2;
        GameObject.Find("ropeSprite").GetComponent<SpriteRenderer>().sortingOrder = 1;

        ice1 = GameObject.Find("ice01").GetComponent<SpriteRenderer>();
        ice2 = GameObject.Find("ice02").GetComponent<SpriteRenderer>();
        ice3 = GameObject.Find("ice03").GetComponent<SpriteRenderer>();
        ice4 = GameObject.Find("ice04").GetComponent<SpriteRenderer>();
        // Ice sheets start clear and disabled. Update reads their enabled flags to know which
        // stages have already run.
        ice1.color = new Color(1, 1, 1, 0);
        ice2.color = new Color(1, 1, 1, 0);
        ice3.color = new Color(1, 1, 1, 0);
        ice4.color = new Color(1, 1, 1, 0);
        ice1.enabled = false;
        ice2.enabled = false;
        ice3.enabled = false;
        ice4.enabled = false;

        GameObject.Find("waves").GetComponent<AudioSource>().Play();
        GameObject.Find("weed01").GetComponent<AudioSource>().Play();
        // The island game is started but its countdown is held until the boat has arrived.
        IslandsManager.Instance.currentGameObject.StartGame();
        IslandsManager.Instance.currentGameObject.PauseTimer();
    }

    void Update()
    {
        // Runs while the island game is running, or during the entrance as long as it isn't
        // paused. Otherwise control falls to the freeze branch at the end.
        if (IslandsManager.Instance.currentGameObject.isRunning || (startAnimation && !pause)) {
            Vector3 boatScale = GameObject.Find("boat").transform.localScale;
            // Keeps the countdown held while the boat is still under 95% scale, even if something
            // resumed it during the entrance.
            if (boatScale.x <= 0.95f && !IslandsManager.Instance.currentGameObject.isTimerPaused) {
                IslandsManager.Instance.currentGameObject.PauseTimer();
            }
            // pause being true here means an earlier frame froze the scene. The same tweens are
            // resumed, filtered by name as in the freeze branch, and ice is touched only if its
            // renderer is enabled.
            if (pause)
            {
                foreach (var obj in objectsBg)
                {
                    obj.transform.DOPlay();
                    if (obj.name.Contains("boat_wave"))
                    {
                        obj.GetComponent<SpriteRenderer>().DOPlay();
                    }
                    else if (obj.name.Contains("ice"))
                    {
                        if (obj.GetComponent<SpriteRenderer>().enabled)
                        {
                            obj.GetComponent<SpriteRenderer>().DOPlay();
                            foreach (Transform child in obj.transform)
                            {
                                child.gameObject.GetComponent<SpriteRenderer>().DOPlay();
                                child.DOPlay();
                            }
                        }
                    }
                }
                // Restores the hand animator speed that was saved when it was frozen.
                rope.escimoHand.GetComponent<Animator>().speed = escimoHandSpeed;
                pause = false;
                Vector3 boatScale2 = GameObject.Find("boat").transform.localScale;
                // The boat's tweens are resumed only if the entrance hadn't finished, meaning its
                // scale was still below 1.
                if (boatScale2.x < 1) {
                    GameObject.Find("boat").transform.DOPlay();
                }
            }
            // The big clouds scroll their texture, while the medium and small clouds move as
            // sprites at 7 and 13 units per second.
            MoveClouds(cloudsBig, 0.0015f, 0);
            MoveClouds(cloudsMedium, 7f, 1);
            MoveClouds(cloudsSmall, 13f, 1);
            if (!startAnimation) {
                // Every 5 seconds, a timer object is spawned unless one (a name containing
                // object5) is already in the water or countTimer has reached 10.
                if (timerTime > 0) {
                    timerTime -= Time.deltaTime;
                } else {
                    bool timerIsInWater = false;
                    foreach (var obj in objectsInWaterAtMoment)
                    {
                        if (obj.name.Contains("object5"))
                        {
                            timerIsInWater = true;
                        }
                    }
                    if (!timerIsInWater && countTimer < 10)
                    {
                        sunkenTimer.Spawn();
                    }
                    timerTime = 5f;
                }
                // The net follows the star count: above 2 shows net03 alone, above 1 up to 2 shows
                // net02, and above 0 up to 1 shows net01. The enabled checks make each swap start
                // its scale tween only once; for example, at 1.5 stars net02 is enabled on one
                // frame and later frames skip this branch.
                if (IslandsManager.Instance.currentGameObject.GetStars() > 2f && !net03.enabled) {
                    net03.enabled = true;
                    net02.enabled = false;
                    net01.enabled = false;
                    net03.gameObject.transform.DOScale(Vector3.one, 1f);
                } else if (IslandsManager.Instance.currentGameObject.GetStars() > 1f && IslandsManager.Instance.currentGameObject.GetStars() <= 2f && !net02.enabled) {
                    net02.enabled = true;
                    net01.enabled = false;
                    net02.gameObject.transform.DOScale(Vector3.one, 1f);
                } else if (IslandsManager.Instance.currentGameObject.GetStars() > 0f && IslandsManager.Instance.currentGameObject.GetStars() <= 1f && !net01.enabled) {
                    net01.enabled = true;
                    net01.gameObject.transform.DOScale(Vector3.one, 1f);
                }
            } else {
                // During the entrance, if the island game isn't running yet, it is started with
                // its timer held and the start sound plays.
                if (!IslandsManager.Instance.currentGameObject.isRunning) {
                    IslandsManager.Instance.currentGameObject.StartGame();
                    IslandsManager.Instance.currentGameObject.PauseTimer();
                    GameObject.Find("startPoint").GetComponent<AudioSource>().Play();
                }
                Vector3 boatScale2 = GameObject.Find("boat").transform.localScale;
                // At 95% scale the entrance counts as done. The hook starts rotating, the
                // countdown resumes, and the hooks and rope move to the Default layer with orders
                // 20, 3 and 2. Clearing startAnimation sends later frames to the gameplay branch.
                if (boatScale2.x >= 0.95f) {
                    GameObject.Find("hook").transform.Find("hook_left").gameObject.GetComponent<EC_Hook>().rotate = true;
                    IslandsManager.Instance.currentGameObject.ResumeTimer();
                    GameObject.Find("hook_left").GetComponent<SpriteRenderer>().sortingLayerName = "Default";
                    GameObject.Find("hook_right").GetComponent<SpriteRenderer>().sortingLayerName = "Default";
                    GameObject.Find("ropeSprite").GetComponent<SpriteRenderer>().sortingLayerName = "Default";
                    GameObject.Find("hook_left").GetComponent<SpriteRenderer>().sortingOrder = 20;
                    GameObject.Find("hook_right").GetComponent<SpriteRenderer>().sortingOrder = 3;
                    GameObject.Find("ropeSprite").GetComponent<SpriteRenderer>().sortingOrder = 2;
                    startAnimation = false;
                }
            }

            // Ice stages fire at rounded remaining times of 45, 35, 20 and 10. Mathf.Round keeps
            // each stage matching for about a second of frames (roughly 44.5 to 45.5 for the
            // first). Each stage therefore requires its own sheet and all later sheets to be
            // disabled; because sheets stay enabled after fading out, each stage runs only once.
            if (Mathf.Round(IslandsManager.Instance.currentGameObject.RemainingTime) == 45) {
                if (!ice1.enabled && !ice2.enabled && !ice3.enabled && !ice4.enabled) {
                    ice1.enabled = true;
                    ice1.DOFade(1f, 5f);
                    ice1.GetComponent<AudioSource>().Play();
                    // Each child loops, growing from zero while fading out. Periods are 2.5 s, 3
                    // s, 3.5 s and so on, so neighbouring children pulse out of step.
                    float iceScale = 2.5f;
                    foreach (Transform child in ice1.transform) {
                        child.gameObject.GetComponent<SpriteRenderer>().enabled = true;
                        child.gameObject.GetComponent<SpriteRenderer>().DOFade(1f, 5f);
                        child.DOScale(Vector3.one, iceScale).SetLoops(-1, LoopType.Restart);
                        child.gameObject.GetComponent<SpriteRenderer>().DOFade(0f, iceScale).SetLoops(-1, LoopType.Restart);
                        iceScale += 0.5f;
                    }
                }
            } else if (Mathf.Round(IslandsManager.Instance.currentGameObject.RemainingTime) == 35) {
                if (!ice2.enabled && !ice3.enabled && !ice4.enabled) {
                    ice2.enabled = true;
                    // Each later stage schedules HideIce 6 seconds out to fade the previous sheet.
                    // Stages are at least 10 seconds apart, so iceToHide isn't replaced before the
                    // pending call reads it.
                    iceToHide = ice1;
                    Invoke("HideIce", 6f);
                    ice2.DOFade(1f, 5f);
                    // Every stage plays its sound from ice1's AudioSource.
                    ice1.GetComponent<AudioSource>().Play();
                    float iceScale = 2.5f;
                    foreach (Transform child in ice2.transform) {
                        child.gameObject.GetComponent<SpriteRenderer>().enabled = true;
                        child.gameObject.GetComponent<SpriteRenderer>().DOFade(1f, 5f);
                        child.DOScale(Vector3.one, iceScale).SetLoops(-1, LoopType.Restart);
                        child.gameObject.GetComponent<SpriteRenderer>().DOFade(0f, iceScale).SetLoops(-1, LoopType.Restart);
                        iceScale += 0.5f;
                    }
                }
            } else if (Mathf.Round(IslandsManager.Instance.currentGameObject.RemainingTime) == 20) {
                if (!ice3.enabled && !ice4.enabled) {
                    ice3.enabled = true;
                    iceToHide = ice2;
                    Invoke("HideIce", 6f);
                    ice3.DOFade(1f, 5f);
                    ice1.GetComponent<AudioSource>().Play();
                    float iceScale = 2.5f;
                    foreach (Transform child in ice3.transform) {
                        child.gameObject.GetComponent<SpriteRenderer>().enabled = true;
                        child.gameObject.GetComponent<SpriteRenderer>().DOFade(1f, 5f);
                        child.DOScale(Vector3.one, iceScale).SetLoops(-1, LoopType.Restart);
                        child.gameObject.GetComponent<SpriteRenderer>().DOFade(0f, iceScale).SetLoops(-1, LoopType.Restart);
                        iceScale += 0.5f;
                    }
                }
            } else if (Mathf.Round(IslandsManager.Instance.currentGameObject.RemainingTime) == 10) {
                if (!ice4.enabled) {
                    ice4.enabled = true;
                    iceToHide = ice3;
                    Invoke("HideIce", 6f);
                    ice4.DOFade(1f, 5f);
                    ice1.GetComponent<AudioSource>().Play();
                    float iceScale = 2.5f;
                    foreach (Transform child in ice4.transform) {
                        child.gameObject.GetComponent<SpriteRenderer>().enabled = true;
                        child.gameObject.GetComponent<SpriteRenderer>().DOFade(1f, 5f);
                        child.DOScale(Vector3.one, iceScale).SetLoops(-1, LoopType.Restart);
                        child.gameObject.GetComponent<SpriteRenderer>().DOFade(0f, iceScale).SetLoops(-1, LoopType.Restart);
                        iceScale += 0.5f;
                    }
                }
            }

            // A stopped game sets pause, so on the next frame the outer condition fails and the
            // freeze branch below runs.
            if (!IslandsManager.Instance.currentGameObject.isRunning) {
                pause = true;
            }
        } else if (!SceneManager.Instance.MinigameTutorial) {
            if (isTutorial) {
                InitData();
            }
            pause = true;
            // While time remains or the entrance is still playing, the boat, every background
            // tween and the hand animator are paused. Once time has run out, only the clouds keep
            // moving.
            if (IslandsManager.Instance.currentGameObject.RemainingTime > 0 || startAnimation) {
                GameObject.Find("boat").transform.DOPause();
                foreach (var obj in objectsBg) {
                    obj.transform.DOPause();
                    if (obj.name.Contains("boat_wave")) {
                        obj.GetComponent<SpriteRenderer>().DOPause();
                    } else if (obj.name.Contains("ice")) {
                        if (obj.GetComponent<SpriteRenderer>().enabled) {
                            obj.GetComponent<SpriteRenderer>().DOPause();
                            foreach (Transform child in obj.transform) {
                                child.gameObject.GetComponent<SpriteRenderer>().DOPause();
                                child.DOPause();
                            }
                        }
                    }
                }
                // The check for a speed above 0 stops later frozen frames from overwriting the
                // saved speed with 0.
                if (rope.escimoHand.GetComponent<Animator>().speed > 0f) {
                    escimoHandSpeed = rope.escimoHand.GetComponent<Animator>().speed;
                    rope.escimoHand.GetComponent<Animator>().speed = 0f;
                }
            } else {
                MoveClouds(cloudsBig, 0.0015f, 0);
                MoveClouds(cloudsMedium, 7f, 1);
                MoveClouds(cloudsSmall, 13f, 1);
            }
        }
    }
    /// <summary>
    /// Restarting just reruns InitData, which is built to be repeated.
    /// </summary>
    private void RestartGame()
    {
        InitData();
    }
    /// <summary>
    /// Found by name in InitData, so they are null until InitData runs.
    /// </summary>
    private GameObject cloudsBig, cloudsMedium, cloudsSmall;
    /// <summary>
    /// timeH grows by deltaTime on every MoveClouds call. With three calls per frame it advances at
    /// three times real time, and only the texture scroll reads it.
    /// </summary>
    private float timeH = 0f;
    /// <summary>
    /// For idClouds 0, the material's texture offset scrolls by timeH times speed; for example,
    /// timeH 200 and speed 0.0015 give an offset of 0.3. Other ids move the sprite left at speed
    /// units per second and wrap it: once it sits fully past the camera's left edge, it jumps to
    /// just beyond the right edge.
    /// </summary>
    private void MoveClouds(GameObject clouds, float speed, int idClouds) {
        timeH += Time.deltaTime;
        if (idClouds == 0) {
            clouds.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(timeH * speed, 0);
        } else {
            if (clouds.transform.position.x < Camera.main.transform.position.x - Camera.main.orthographicSize * Camera.main.aspect - clouds.GetComponent<SpriteRenderer>().bounds.size.x / 2f) {
                clouds.transform.position = new Vector2(Camera.main.transform.position.x + Camera.main.orthographicSize * Camera.main.aspect + clouds.GetComponent<SpriteRenderer>().bounds.size.x / 2f, clouds.transform.position.y);
            }
            clouds.transform.Translate(Vector2.left * Time.deltaTime * speed);
        }

    }

    /// <summary>
    /// Fades the sheet in iceToHide to clear over 2 seconds but leaves its renderer enabled, which
    /// the stage checks in Update rely on. Its children are hidden at once, and their looping
    /// tweens are killed before a final fade.
    /// </summary>
    private void HideIce()
    {
        iceToHide.DOFade(0f, 2f);
        foreach (Transform child in iceToHide.transform)
        {
            child.gameObject.GetComponent<SpriteRenderer>().enabled = false;
            child.DOKill();
            child.gameObject.GetComponent<SpriteRenderer>().DOKill();
            child.gameObject.GetComponent<SpriteRenderer>().DOFade(0f, 2f);
        }
    }

    /// <summary>
    /// Decides whether the pool that lands first after shuffling may spawn now. The kind of object
    /// comes from its name, so every checked name must be at least seven characters long.
    /// </summary>
    private bool CheckBeforeSpawn()
    {
        sunkenObjects.Shuffle();
        // The digit at index 6 gives the kind, for example object5 gives 5. GetNumericValue
        // returns -1 for a non-digit, which falls into the first branch.
        int objId = (int)Char.GetNumericValue(sunkenObjects[0].sourceObject.name[6]);
        int objWithSameIdInWater = 0;
        foreach (var obj in objectsInWaterAtMoment)
        {
            if ((int)Char.GetNumericValue(obj.name[6]) == objId)
            {
                objWithSameIdInWater++;
            }
        }
        // Kinds 0-3 allow only one in the water at a time.
        if (objId < 4)
        {
            if (objWithSameIdInWater > 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        else if (objId > 5 && objId != 8)
        {
            if (objWithSameIdInWater > 1)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        else if (objId == 8)
        {
            if (objWithSameIdInWater > 1)
            {
                return false;
            }
            else
            {
                if (countZeroLayer >= 4 && countFirstLayer >= 4)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        else if (objId == 5)
        {
            if (countTimer > 9)
            {
                return false;
            }
            if (objWithSameIdInWater > 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        else
        {
            if (objWithSameIdInWater > 0)
            {
                return false;
            }
            else
            {
                if (countSecondLayer >= 4)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
    }

    /// <summary>
    /// escimoHandSpeed carries the hand animator speed across a freeze, and timerTime counts down
    /// to the next timer-object check.
    /// </summary>
    private float escimoHandSpeed, timerTime;
}
