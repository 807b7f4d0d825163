/*
 * Runs the daily-reward slot machine: three reels spin, stop one by one, reveal a reward whose
 * multiplier comes from matching reels, and let the player accept it or roll again after a reward
 * video. `ChangeState` prepares the reels when a reward is available, `LetsGo` arms the roll, and
 * `Update` then walks through `state` and the `countPlay` step counter, with `timeToShow` pacing
 * the steps. `slotResults` is filled by `PickAwards` before the reels stop and is read by the
 * reveal, the multiplier text, `AcceptReward` and `HideWonAwardObjects`. `DismissMachine` collects
 * any pending reward and hands control back to `LoadDailyAward`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Advertisements;
using FenviVex;
using Managers;

public class Machine : MonoBehaviour
{
    /// <summary>
    /// The usual flow is Appeared, then Landed (from `ChangeState`), then Rolling, then Selected;
    /// WaitingForTime and NoInternet are set around `GetInternetTime`.
    /// </summary>
    public enum State
    {
        Appeared,
        Landed,
        Rolling,
        Selected,
        WaitingForTime,
        NoInternet
    }

    /// <summary>
    /// Set in `Start`, so it is not available before the machine's first frame.
    /// </summary>
    public static Machine instance
    {
        get; private set;
    }

    public float rollDuration = 4f;
    bool hidden = true;
    bool startAnim = true;
    float iconBaseScale = 1f;

    public ButtonDailyAwards goButton;
    public ButtonDailyAwards closeButton;
    public ButtonDailyAwards acceptButton;
    public ButtonDailyAwards rejectButton;
    public GameObject uiBlocker;
    public GameObject displayTommorrow;
    public GameObject displayNoInternet;
    public GameObject connectionProgress;
    public UnityEngine.UI.Text displayMultiplier;
    public GameObject infiniteLivesObject;
    public GameObject bonusLifeObject;
    public GameObject bonusGoldObject;
    public GameObject rainbow;

    public Animation bottomLightsAnim;
    public SpriteRenderer bottomLight1;
    public SpriteRenderer bottomLight2;

    public float pointY;
    internal bool isVisible;

    /// <summary>
    /// Null means no roll is pending, false means a roll started but has not been collected, and
    /// true means it was collected; `AcceptReward` acts only on false, so each roll pays out once.
    /// </summary>
    bool? rewardAccepted;

    GameObject heartIcon;

    /// <summary>
    /// Reveal step counter while Selected: 5 stops reel one, 6 reel two, 7 reel three, 8 reveals
    /// the icon and multiplier, and 9 shows the buttons; 10 matches no step.
    /// </summary>
    int countPlay;
    public State state;
    SpriteScroller award1;
    SpriteScroller award2;
    SpriteScroller award3;

    bool showingAd;

    Camera machineCamera;

    GameObject awards;
    GameObject icon;
    GameObject icon2;
    GameObject icon3;

    Animation lightsDown;
    Animation reflectors;
    Animation lightsUp;
    /// <summary>
    /// Countdown before the next reveal step; -100 marks idle because the `&gt; -100` check in
    /// `Update` then fails.
    /// </summary>
    float timeToShow;
    private float rollTimeLeft;
    float yOffset;

    /// <summary>
    /// `ChangeState` shuffles this, and element 0 sets the reels' base scroll speed, so the spin
    /// direction varies between rolls.
    /// </summary>
    int[] toShuffle = new int[] { -3, 3 };
    /// <summary>
    /// Reel one draws only types 0 to 2, while reels two and three also draw 3, which can never
    /// match reel one and so never raises the multiplier.
    /// </summary>
    int[] idsAwards1 = new int[] { 0, 1, 2 };
    int[] idsAwards2 = new int[] { 0, 1, 2, 3 };
    int[] slotResults = new int[3];

    /// <summary>
    /// Captured in `Awake` before any tween moves the icon, then used to put it back after the
    /// reveal's `DOLocalMoveX`.
    /// </summary>
    Vector3 awardIconBasePos; 

    List<GameObject> flyingIcons = new List<GameObject>();

    public void Awake()
    {
        // These objects are found by name, so the scene must contain "awards" with children
        // "icon", "icon2" and "icon3".
        awards = GameObject.Find("awards");
        icon = awards.transform.FindChild("icon").gameObject;
        icon2 = awards.transform.FindChild("icon2").gameObject;
        icon3 = awards.transform.FindChild("icon3").gameObject;
        awardIconBasePos = icon.transform.localPosition;
    }

    public void Start()
    {
        state = State.Appeared;
        instance = this;
        countPlay = 0;
        // Starts the reveal timer idle so Selected logic cannot fire before a roll.
        timeToShow = -100;
        startAnim = false;

        machineCamera = transform.parent.GetComponentInChildren<Camera>();

        heartIcon = GameObject.Find("hearts_ico");

        lightsDown = GameObject.Find("lightsDown").GetComponent<Animation>();

        reflectors = GameObject.Find("reflektory").GetComponent<Animation>();
        reflectors.Play("reflektoryOscar");

        lightsUp = GameObject.Find("lightsUp").GetComponent<Animation>();
        lightsUp.Play();

        goButton.Interactable = false;
        closeButton.Interactable = false;

        // The back button is handled only while the machine is visible.
        closeButton.GetComponent<BackButtonHandlerEx>().CustomResultCallback = ( b, wasInvoked ) =>
        {
            // Handle back button only if the machine is visisble
            return isVisible;
        };

        award1 = GameObject.Find("nagroda1").GetComponent<SpriteScroller>();
        award2 = GameObject.Find("nagroda2").GetComponent<SpriteScroller>();
        award3 = GameObject.Find("nagroda3").GetComponent<SpriteScroller>();
        
		// The reels stay hidden until `ChangeState` finds a reward available.
		award1.gameObject.GetComponent<SpriteRenderer>().enabled = false;
        award2.gameObject.GetComponent<SpriteRenderer>().enabled = false;
        award3.gameObject.GetComponent<SpriteRenderer>().enabled = false;
        
        displayMultiplier.gameObject.SetActive(false);

        // Half the camera height divided by five above its centre; for example, orthographic size
        // 5 at y 0 gives 1.
        pointY = Camera.main.transform.position.y + Camera.main.orthographicSize / 5;

        rainbow.SetActive(false);

        foreach (Transform child in icon.transform)
        {
            child.GetComponent<SpriteRenderer>().enabled = false;
        }

        foreach (Transform child in icon2.transform)
        {
            child.GetComponent<SpriteRenderer>().enabled = false;
        }

        foreach (Transform child in icon3.transform)
        {
            child.GetComponent<SpriteRenderer>().enabled = false;
        }

        displayTommorrow.SetActive(false);

        // Read once here because the reveal tweens the icon's scale up to 1.2, and each reveal
        // resets it to this value first.
        iconBaseScale = icon.transform.localScale.x;

        bottomLightsAnim.Play();
        bottomLight2.color = bottomLight1.color = Color.white;

        hidden = false;

        // Without internet time, availability cannot be judged, so time is fetched first and
        // `ChangeState` runs when it arrives.
        if (!PlayerManager.Instance.HasInternetTime)
        {
            // We don't have internet time... Let's show progress and try to get it
            state = State.WaitingForTime;
            StartCoroutine(GetInternetTime());
        }
    }

    /// <summary>
    /// Steps the player's time enumerator once per frame by hand, so any value it yields is
    /// discarded rather than waited on.
    /// </summary>
    private IEnumerator GetInternetTime()
    {
        // The spinner is skipped while the machine is hidden.
        if (!hidden)
        {
            connectionProgress.SetActive(true);
        }

        var player = PlayerManager.Instance;
        var progress = player.GetInternetTime();

        while (progress.MoveNext())
        {
            yield return null;
        }

        connectionProgress.SetActive(false);


        if (!player.HasInternetTime)
        {
            Debug.LogError("No Internet time");
            state = State.NoInternet;
            displayNoInternet.SetActive(true);
            // The close button is enabled so the player can leave after a failed fetch.
            closeButton.Interactable = true;
        }
        else
        {
            displayNoInternet.SetActive(false);
            state = State.Appeared;
            // Once time is known, `ChangeState` decides between rolling and the "tomorrow"
            // display.
            ChangeState();
        }
    }

    void Update()
    {

        switch (state)
        {

            case State.Landed:
                // Landed waits for `LetsGo` to set `startAnim`, which is consumed here on the next
                // frame.
                if (startAnim)
                {
                    startAnim = false;

                    // The three reels get slightly different speeds; base -3 gives -3, -3.2 and
                    // -2.8.
                    SetAwards(award1, toShuffle[0]);
                    SetAwards(award2, toShuffle[0] - 0.2f);
                    SetAwards(award3, toShuffle[0] + 0.2f);

                    state = State.Rolling;
                    rollTimeLeft = rollDuration;
                    // Results are fixed and saved when the spin starts, well before any reel
                    // stops.
                    PickAwards();

                    // Arms `AcceptReward` for this roll.
                    rewardAccepted = false;

                    var audioSource = awards.transform.FindChild("center").GetComponent<AudioSource>();
                    audioSource.Play();
                }
                break;

            case State.Rolling:
                rollTimeLeft -= Time.deltaTime;
                // With the default `rollDuration` the reels spin for 4 seconds before the reveal
                // starts.
                if (rollTimeLeft <= 0)
                {
                    StopMachine();
                }
                break;
            case State.Selected:
                // Each step runs once `timeToShow` drops to 0 or below, then sets a new delay,
                // giving 1 s, 1 s, 0.5 s and 2 s gaps between steps.
                if (timeToShow > 0)
                {
                    timeToShow -= Time.deltaTime;
                }
                else if (timeToShow > -100)
                {
                    ///// ZAKONCZENIE PRZ TRZECH NAGRODACH
                    if (countPlay == 5)
                    {
					SetAwards (award1, 0);

					// Reel one has three texture offsets for types 0 to 2; reels two and three
					// below use four offsets for types 0 to 3.
					if (slotResults [0] == 0)
						yOffset = 0.055f;
					else if (slotResults [0] == 1)
						yOffset = 0.385f;
					else
						yOffset = 0.724f;
					
					Vector2 off = GameObject.Find ("nagroda1").GetComponent<SpriteRenderer> ().material.mainTextureOffset;
						
					// Tweens only when the reel is not already showing the chosen face.
					if (off.y != yOffset)
						GameObject.Find ("nagroda1")
						          .GetComponent<SpriteRenderer> ()
						          .material
						          .DOOffset (new Vector2 (0f, yOffset), 0.5f)
						          .SetEase (Ease.OutExpo);

					// Puts the icon back where the previous reveal's move started.
					icon.transform.localPosition = awardIconBasePos;

					countPlay = 6;
					timeToShow = 1f;
				}//if countPlay == 5
				////ZAKONCZENIE DRUGIEJ NAGRODY
				else if (countPlay == 6) {			
						SetAwards (award2, 0);

						if (slotResults[1] == 0)
							yOffset = 0.16f;
						else if(slotResults [1] == 1)
							yOffset = 0.415f;
						else if(slotResults [1] == 2)
							yOffset = 0.666f;
						else
							yOffset = 0.915f;

						Vector2 off = GameObject.Find ("nagroda2").GetComponent<SpriteRenderer> ().material.mainTextureOffset;

						if (off.y != yOffset)
							GameObject.Find ("nagroda2")
						          .GetComponent<SpriteRenderer> ()
						          .material
						          .DOOffset (new Vector2 (0f, yOffset), 0.5f)
						          .SetEase (Ease.OutExpo);

						countPlay = 7;
						timeToShow = 1f;
					}//if countPlay == 6
					////ZAKOKCZENIE TRZECIEJ NAGRODY
					else if (countPlay == 7) {
						SetAwards (award3, 0f);

						if (slotResults [2] == 0)
							yOffset = 0.16f;
						else if(slotResults [2] == 1)
							yOffset = 0.415f;
						else if(slotResults [2] == 2)
							yOffset = 0.666f;
						else
							yOffset = 0.915f; 

						Vector2 off = GameObject.Find ("nagroda3").GetComponent<SpriteRenderer> ().material.mainTextureOffset;

						if (off.y != yOffset)
							GameObject.Find ("nagroda3")
						          .GetComponent<SpriteRenderer> ()
						          .material
						          .DOOffset (new Vector2 (0f, yOffset), 0.5f)
						          .SetEase (Ease.OutExpo);

						countPlay = 8;
						timeToShow = 0.5f;

	                        // After the last reel stops, the top lights switch to a
	                        // half-transparent ambient animation.
	                        lightsUp.Stop();
	                        foreach (Transform child in GameObject.Find("lightsUp").transform)
	                        {
	                            child.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.5f);
	                            child.GetComponent<SpriteRenderer>().enabled = true;
	                        }
	                        GameObject.Find("lightsUp").GetComponent<Animation>().Play("lightAmbient");

	                        bottomLight2.color = bottomLight1.color = Color.white;
	                    }
	                    else if (countPlay == 8)
	                    {
	                        award1.gameObject.GetComponent<SpriteRenderer>().DOFade(0, 1);
	                        award2.gameObject.GetComponent<SpriteRenderer>().DOFade(0, 1);
	                        award3.gameObject.GetComponent<SpriteRenderer>().DOFade(0, 1);

	                        // The icon's children must be named "0", "1" and "2" to match reward
	                        // types.
	                        Transform wonIcon = icon.transform.FindChild(slotResults[0].ToString());
	                        wonIcon.GetComponent<SpriteRenderer>().enabled = true;

	                        icon.transform.localScale = Vector3.one * iconBaseScale;
	                        icon.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 1f);
	                        // Slides the won icon 142 units right while it grows.
	                        icon.transform.DOLocalMoveX(awardIconBasePos.x + 142, 1f);

	                        rainbow.SetActive(true);

	                        countPlay = 9;
	                        timeToShow = 2;

	                    // Same rule as `AcceptReward`: {1,1,3} gives x2 and {0,0,0} gives x4.
	                    int wonAwardType = slotResults[0];
	                    int multiplier = 1;
	                    if (slotResults[1] == wonAwardType)
	                    {
	                        multiplier *= 2;
	                    }
	                    if (slotResults[2] == wonAwardType)
	                    {
	                        multiplier *= 2;
	                    }

	                    displayMultiplier.gameObject.SetActive(true);
	                    displayMultiplier.text = "x" + multiplier;
	                }
	                else if (countPlay == 9)
	                {
	                    goButton.gameObject.SetActive(false);
	                    acceptButton.gameObject.SetActive(true);
	                    acceptButton.Interactable = true;

	                        rejectButton.gameObject.SetActive(true);
	                        // Rolling again is offered only when a reward video can be shown.
	                        rejectButton.Interactable = AdManager.Instance.CanShowRewardVideo();
	                    }
	                }
	                break;
	        }
    }

    /// <summary>
    /// Passing true forces the reels ready and ignores internet time; `RejectRewardAction` uses
    /// this after a watched video.
    /// </summary>
    public void ChangeState(bool skipInternetCheck = false )
    {
        hidden = false;
        displayNoInternet.SetActive(false);
        bool machinesAvailable = PlayerManager.Instance.IsDailyRewardAvailable || skipInternetCheck;
        bool needInternetTime = !PlayerManager.Instance.HasInternetTime && !skipInternetCheck;

        if (machinesAvailable)
        {
            state = State.Landed;
            lightsUp.Play();
            goButton.Interactable = true;
            goButton.gameObject.SetActive(true);
            // Reorders `toShuffle` so that element 0, and with it the spin direction, is picked
            // here.
            toShuffle.Shuffle();
            toShuffle.Shuffle();
            toShuffle.Shuffle();

            award1.gameObject.GetComponent<SpriteRenderer>().enabled = true;
            award2.gameObject.GetComponent<SpriteRenderer>().enabled = true;
            award3.gameObject.GetComponent<SpriteRenderer>().enabled = true;

            award1.gameObject.GetComponent<SpriteRenderer>().DOFade(1, 0.1f);
            award2.gameObject.GetComponent<SpriteRenderer>().DOFade(1, 0.1f);
            award3.gameObject.GetComponent<SpriteRenderer>().DOFade(1, 0.1f);

            // Resets each reel to a fixed starting face before a roll.
            yOffset = 0.055f;
            GameObject.Find("nagroda1").GetComponent<SpriteRenderer>().material.mainTextureOffset = new Vector2(0f, yOffset);
            yOffset = 0.666f;
            GameObject.Find("nagroda2").GetComponent<SpriteRenderer>().material.mainTextureOffset = new Vector2(0f, yOffset);
            yOffset = 0.415f;
            GameObject.Find("nagroda3").GetComponent<SpriteRenderer>().material.mainTextureOffset = new Vector2(0f, yOffset);
        }
        else
        {
            award1.gameObject.GetComponent<SpriteRenderer>().enabled = false;
            award2.gameObject.GetComponent<SpriteRenderer>().enabled = false;
            award3.gameObject.GetComponent<SpriteRenderer>().enabled = false;

            // Unavailable with time unknown means fetch time; unavailable with time known means
            // the "tomorrow" message below.
            if (needInternetTime)
            {
                state = State.WaitingForTime;
                StartCoroutine(GetInternetTime());
            }
        }

        acceptButton.gameObject.SetActive(false);
        rejectButton.gameObject.SetActive(false);
        rewardAccepted = null;
        displayTommorrow.SetActive(!machinesAvailable && !needInternetTime);

        closeButton.Interactable = true;
    }

    private void StopMachine()
    {
        lightsDown.Stop();

        // Entering step 5 begins the reveal after a random 0.75 to 1 second pause.
        countPlay = 5;
        timeToShow = UnityEngine.Random.Range(0.75f, 1f);

        state = State.Selected;
    }

    private void PickAwards()
    {
        PlayerManager player = PlayerManager.Instance;
        int[] reward = player.dailyAwardReward.Reward;
        // A saved three-element reward is replayed, so reopening the machine shows the same result
        // instead of drawing again.
        if (player.dailyAwardReward.IsRewardSelected && reward.Length == slotResults.Length)
        {
            Array.Copy(reward, slotResults, slotResults.Length);
        }
        else
        {
            // Create new reward only when pressed "Let's go" button!
            if (player.dailyAwardReward.isFirstDraw)
            {
                // First time is always the first award type
                slotResults[0] = 0;
                // The flag is cleared here and persisted by `SaveData` below, together with the
                // reward.
                player.dailyAwardReward.isFirstDraw = false;
            }
            else
            {
                List<int> list = new List<int>(idsAwards1);
                // Takes the first element of the shuffled copy of types 0 to 2.
                slotResults[0] = list.Shuffle()[0];
            }

            // Pick up to 3 elements (with duplicates)
            List<int> list2 = new List<int>(idsAwards2);
            // Both reels draw from the full list, so duplicates between them are possible.
            slotResults[1] = list2.Shuffle()[0];
            slotResults[2] = list2.Shuffle()[0];

            // Save results
            player.dailyAwardReward.SetReward(slotResults);
            // Saving before the reels stop lets the replay branch above reproduce the result.
            player.SaveData();
        }
    }

    public void LetsGo()
    {
		Debug.Log ("In LetsGO state is " + state);
        // Ignored outside Landed; the Go and Close buttons are locked until the reveal ends.
        if (state == State.Landed)
        {
            startAnim = true;

            goButton.Interactable = false;
            closeButton.Interactable = false;

            // Bottom lights turn orange while spinning and go white again at step 7.
            bottomLight2.color = bottomLight1.color = new Color(1f, 0.5f, 0.1f);

        }

    }

    private void AcceptReward()
    {
        // Runs only for an uncollected roll; `slots` counts matching reels, so {2,2,2} gives
        // multiplier 4 and 3 slots.
        if (rewardAccepted.HasValue && !rewardAccepted.Value)
        {
            // Collect reward
            var rewardId = slotResults[0];
            int multiplier = 1;
            int slots = 1;
            if (slotResults[1] == rewardId)
            {
                multiplier *= 2;
                slots++;
            }
            if (slotResults[2] == rewardId)
            {
                multiplier *= 2;
                slots++;
            }
            CollectReward(rewardId, multiplier, slots);
            rewardAccepted = true;
        }
    }

    public void RejectReward()
    {
        // Every button is locked while the ad plays, so no accept or close can interleave with it.
        rejectButton.Interactable = false;
        acceptButton.Interactable = false;
        closeButton.Interactable = false;

        StartCoroutine(RejectRewardAction());
    }

    IEnumerator RejectRewardAction()
    {
        bool finished = false;

        showingAd = true;
        // Stays Failed unless the ad callback reports otherwise; the loop below polls each frame
        // until the callback sets `finished`.
        ShowResult actionResult = ShowResult.Failed;
        AdManager.Instance.ShowRewardVideo(result =>
        {
            actionResult = result;
            finished = true;
        });

        while (!finished)
        {
            yield return null;
        }

        showingAd = false;
        bool success = actionResult == ShowResult.Finished;

        // A watched video clears the saved reward, forces Landed and arms a new roll; accept and
        // reject are shown but stay locked until step 9 enables them.
        if (success)
        {
            PlayerManager.Instance.dailyAwardReward.Reset();

            // Change machine to state "Landed" and skip awards checking/watching actio (-> second parameter)
            HideWonAwardObjects();
            ChangeState(true);

            LetsGo();

            goButton.gameObject.SetActive(false);

            acceptButton.Interactable = false;
            acceptButton.gameObject.SetActive(true);

            rejectButton.Interactable = false;
            rejectButton.gameObject.SetActive(true);

            closeButton.Interactable = false;
        }
        else
        {
            // Finished == false -> mozna nic nie dostal wiec mozemy mu dac ponowna szanse na normalny automat
            rejectButton.Interactable = AdManager.Instance.CanShowRewardVideo();
            acceptButton.Interactable = true;

            closeButton.Interactable = true;
        }

        var ga = GoogleAnalyticsV4.instance;
        if (ga != null)
        {
            // The ad result's name is sent as the event label.
            ga.LogEvent("Reward Video", "Daily Reward", actionResult.ToString(), 0);
        }
    }

    void SetAwards(SpriteScroller scroller, float speed)
    {
		// Only the vertical scroll speed is set; 0 stops the reel.
		scroller.Speed = new Vector2 (0, speed);
    }

    //Powrot z automatu na Mape
    public void ReturnToGame()
    {
        SceneManager.Instance.ReturnToMap();
    }

    /// <summary>
    /// Called when we return from the slot machine. We need to accept reward and clear necessary objects
    /// </summary>
    public void DismissMachine()
    {
        // Stops any time fetch or ad wait before collecting, then `AcceptReward` pays out only an
        // uncollected roll.
        StopAllCoroutines();

        AcceptReward();
        HideWonAwardObjects();

        closeButton.Interactable = false;
        goButton.Interactable = false;

        goButton.gameObject.SetActive(true);
        acceptButton.gameObject.SetActive(false);
        rejectButton.gameObject.SetActive(false);

        state = State.Appeared;
        hidden = true;

        // Parks the Selected logic: step 10 matches no branch, and -100 disables the timer.
        countPlay = 10;
        timeToShow = -100;

        LoadDailyAward.instance.gameObject.SetActive(true);
        uiBlocker.SetActive(false);

        // Control returns to `LoadDailyAward` after its object is reactivated.
        LoadDailyAward.instance.OnMachineDismissed();
    }

    private void HideWonAwardObjects()
    {
        displayMultiplier.gameObject.SetActive(false);
        displayTommorrow.SetActive(false);
        displayNoInternet.SetActive(false);
        connectionProgress.SetActive(false);

        rainbow.SetActive(false);
        // Uses the last `slotResults`, so the icon hidden is the one the last reveal showed.
        Transform wonIcon = icon.transform.FindChild(slotResults[0].ToString());
        wonIcon.GetComponent<SpriteRenderer>().enabled = false;
    }

    /// <summary>
    /// `value` is the multiplier and doubles as the analytics value; for example, infinite lives at
    /// x4 lasts 20 minutes.
    /// </summary>
    void CollectReward(int rewardId, int value, int slots)
    {
        int goldValue = 0;
        string type = null;

        switch (rewardId)
        {
            case 0: // Infinite lives, 5 minutes per multiplier
                type = "Infinite Lifes";
                goldValue = 5 * value;
                PlayerManager.Instance.SetInfiniteLives(TimeSpan.FromMinutes(goldValue));
                break;
            case 1: // Gold
                type = "Gold";
                goldValue = PlayerManager.Instance.DailyAwardBaseGold * value;
                PlayerManager.Instance.AddGold(goldValue);
                break;
            case 2: // Life
                type = "Life";
                goldValue = value;
                // Lives are added one at a time, and the first refusal posts a message with the
                // full multiplier count and stops.
                for (int i = 0; i < value; i++)
                {
                    if (!PlayerManager.Instance.AcceptLife())
                    {
                        MessagesManager.Instance.AddLifeMessage( goldValue );
                        break;
                    }
                }
                break;
        }

        // Unknown reward ids set no type and are not logged, but still mark the reward used.
        if (GoogleAnalyticsV4.instance != null && !string.IsNullOrEmpty(type))
        {
            GoogleAnalyticsV4.instance.LogEvent("Daily Reward", type, slots.ToString(), goldValue); //string category, string action, string label, long value
        }

        // Update row avail
        MainMap map = FindObjectOfType<MainMap>();
        if (map != null)
        {
            map.UpdateUI();
        }

        PlayerManager.Instance.SetDailyRewardUsed();
    }

    /// <summary>
    /// Spawns `count` life icons 0.2 s apart, each flying along a curved path through a random
    /// midpoint to the heart icon; flight time drops 0.2 s per icon, so icons starting at 0, 0.2
    /// and 0.4 s with 1.5, 1.3 and 1.1 s flights all land at 1.5 s.
    /// </summary>
    IEnumerator AnimateMultipleLives(int count)
    {
        List<Vector3> path = new List<Vector3>();
        Vector3 targetPos = heartIcon.GetComponent<RectTransform>().position;
        targetPos.z = award1.transform.position.z;
        // Scales the heart's position by the ratio of the two cameras' orthographic sizes to map
        // it into the machine's view.
        targetPos *= machineCamera.orthographicSize / Camera.main.orthographicSize;
        // Middle point in the path
        Vector3 p1 = award1.transform.position;
        p1.y = Mathf.Lerp(p1.y, targetPos.y, UnityEngine.Random.Range(0.3f, 0.7f));
        p1.x = Mathf.Lerp(p1.x, targetPos.x, UnityEngine.Random.Range(0.3f, 0.7f));
        path.Add(p1);
        // Target path
        path.Add(targetPos);

        var animationTime = 1.5f;

        int i = 0;
        while (i < count)
        {
            var flyingIcon = Instantiate(bonusLifeObject, award1.transform.position, award1.transform.rotation);
            path.Clear();
            // Middle point in the path
            p1 = award1.transform.position;
            p1.y = Mathf.Lerp(p1.y, targetPos.y, UnityEngine.Random.Range(0.3f, 0.7f));
            p1.x = Mathf.Lerp(p1.x, targetPos.x, UnityEngine.Random.Range(0.3f, 0.7f));
            path.Add(p1);
            // Target path
            path.Add(targetPos);

            flyingIcon.transform.DOPath(path.ToArray(), animationTime, PathType.CatmullRom);
            flyingIcons.Add(flyingIcon);
            yield return new WaitForSeconds(0.2f);
            animationTime -= 0.2f;

            i++;
        }
    }

    private void DestroyFlyingIcon()
    {
        // Destroys every icon spawned by `AnimateMultipleLives` and empties the list.
        foreach (var flyingIcon in flyingIcons)
        {
            Destroy(flyingIcon);
        }
        flyingIcons.Clear();
    }

    public void OnApplicationPause(bool pause)
    {
        // Dzieki temu jesli mielismy automat i wracju z Ogl i poszedl jeszcze ogl bonusoy to ktory pokazuje to tez zostanie zamkniety
        if (!showingAd)
        {
            DismissMachine();
        }
    }
}
