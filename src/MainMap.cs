/*
 * Main map HUD. It fills the gold, lives, life-timer and notification-count texts from
 * PlayerManager, SocialManager and MessagesManager, and opens the shop, options, messages,
 * king-of-the-island and achievements screens. Start wires the camera and canvas to the map
 * object, starts a repeating poll that refreshes the timer and reloads social notifications, and
 * requests king scores for unlocked islands. While a life regenerates or infinite lives are
 * active, Update refreshes the timer every frame. Popups run as coroutines, and gold and timer are
 * refreshed when each one ends. Marked ExecuteInEditMode, so Start and Update also run in the
 * editor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
[ExecuteInEditMode]
public class MainMap : MonoBehaviour
{
    public Text goldText;
    public Text lifesText;
    public Text timeText;
    public Text messagesText;

    public Messages messagesWindow;
    public Shop2 shop;
    public OptionsPopup optionsPopup;

    public IslandProgressIndicator progressIndicator;

    public KingOfTheIsland kingOfTheIsland;
    TimeSpan remainingTime;
    bool counting = false;
    string currentMapName = "map1";
    public string CurrentMap
    {
        get
        {
            return currentMapName;
        }
    }

    public void Start()
    {
        SetGold();
        RestartTimer();
        UpdateNotifcations();
        float downloadDelay = SocialManager.Instance.NotificationsDownloadDelay;
        // Polls from time zero at SocialManager's download interval, calling the method by its
        // name string.
        InvokeRepeating("FBStatusChanged", 0f, downloadDelay);
        MapPositionSaver loader = FindObjectOfType<MapPositionSaver>();
        if (loader != null)
        {
            SetupMap(loader.gameObject); 
        }

        // load leaderboards for king of the island for all unlocked
        IslandsManager islandsManager = IslandsManager.Instance;
        IslandsManagerTypes.IslandData island = islandsManager.firstIsland;
        List<string> islandsNames = new List<string>();
        // Walks islands in order and stops at the first locked one, so only the unlocked run from
        // the start is collected, and only islands with more than one game are included.
        while (island != null && island.IsUnlocked())
        {
            if (island.games.Count > 1)
            {
                islandsNames.Add(island.name);
            }
            island = island.GetNextIsland();
        }
        if (islandsNames.Count > 0)
        {
            // Skipped when no island qualifies; null is passed as the callback.
            SocialManager.Instance.LoadKingScoresIfNecessary(islandsNames, null);
        }
    }

    void SetupMap(GameObject map)
    {
        Camera mainCamera = Camera.main;
        MainMapCamera camera = mainCamera.GetComponent<MainMapCamera>();
        Canvas target = map.GetComponent<Canvas>();

        // setup camera
        camera.target = target;
        // The target is assigned before Adjust because Adjust returns early without one.
        camera.Adjust();

        // setup canvas
        target.worldCamera = mainCamera;

        //Progress Indicator
        if (progressIndicator != null)
        {
            // An indicator that is already active is initialised directly; an inactive one is only
            // activated here.
            if (progressIndicator.gameObject.activeSelf)
            {              
                progressIndicator.Init();              
            }
            else
            {
                progressIndicator.gameObject.SetActive(true);
            }
        }      
    }

    public void Update()
    {
        if (NotificationsManager.Instance.SkipSplashScreen)
        {
            NotificationsManager.Instance.SkipSplashScreen = false;
        }

        // counting is recomputed in RestartTimer, so the per-frame refresh stops by itself once
        // neither regeneration nor infinite lives applies.
        if(counting)
            RestartTimer();
    }

    public void SetTime()
    {
        PlayerManager playerManager = PlayerManager.Instance;
        if (playerManager.IsInfiniteLives)
        {
            // Only the Minutes and Seconds components are shown, so a span of 1 h 5 min 3 s
            // appears as "05:03".
            timeText.text = string.Format("{0:D2}:{1:D2}", playerManager.InfiniteLivesTimeLeft.Minutes, playerManager.InfiniteLivesTimeLeft.Seconds);
        }
        else if(playerManager.GetLifes() != playerManager.MaxLifes)
        {
            // The regeneration countdown shows only while lives differ from the maximum; at the
            // maximum, the translated full-lives text replaces it.
            timeText.text = string.Format("{0:D2}:{1:D2}", remainingTime.Minutes, remainingTime.Seconds);
        }
        else
        {
            timeText.text = TranslationManager.Instance.GetTranslation("lifes", "full_lifes");
        }
    }

    public void SetLifes()
    {
        PlayerManager playerManager = PlayerManager.Instance;
        lifesText.text = playerManager.IsInfiniteLives ? "∞" : playerManager.GetLifes().ToString();
    }

    public void SetGold()
    {
        goldText.text = PlayerManager.Instance.GetGold().ToString();
    }

    public void UpdateUI()
    {
        RestartTimer();
        SetGold();
        UpdateNotifcations();
    }

    public void ShowMessages()
    {
        StartCoroutine(messagesWindow.Show(-1));
    }

    public void UpdateNotifcations()
    {
        SocialManager sm = SocialManager.Instance;
        List<SocialNotification> messages = sm.Notifications;
        int notificationsCount = 0;
        if (sm.CurrentLoginStatus != SocialManager.LoginStatus.NotLoggedIn)
        {
            // Social notifications count only when logged in, while active in-game messages always
            // count.
            notificationsCount += messages.Count;
        }
        notificationsCount += MessagesManager.Instance.GetActiveMessagesCount();

        if (notificationsCount == 0)
        {
            // At zero the whole badge (the text's parent) is hidden rather than showing "0".
            messagesText.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            messagesText.transform.parent.gameObject.SetActive(true);
            messagesText.text = notificationsCount.ToString();
        }
    }

    void RestartTimer()
    {
        remainingTime = PlayerManager.Instance.TimeToRegenerateNextLife();
        // Counting goes on while time to the next life is positive or infinite lives are on; once
        // neither holds, Update stops calling this method.
        counting = remainingTime.TotalSeconds > 0 || PlayerManager.Instance.IsInfiniteLives;
        SetTime();
        SetLifes();
    }

    public void FBStatusChanged()
    {
        RestartTimer();

        SocialManager sm = SocialManager.Instance;

        if (sm.CurrentLoginStatus != SocialManager.LoginStatus.NotLoggedIn)
        {
            // Notifications load only when logged in. FBNotificationsLoaded then recounts whatever
            // its error argument holds.
            sm.LoadNotifications(FBNotificationsLoaded);
        }
    }

    void FBNotificationsLoaded(string error)
    {
        UpdateNotifcations();
    }

    public void BuyGold()
    {
        StartCoroutine(PopupCouroutine(shop.BuyGold()));
    }

    public void BuyLifes()
    {
        StartCoroutine(PopupCouroutine(shop.BuyLifes()));
    }

    public void ShowOptions()
    {
        StartCoroutine(PopupCouroutine(optionsPopup.Show(-1)));
    }

    IEnumerator PopupCouroutine(IEnumerator enumerator)
    {
        // Steps the popup's routine once per frame until it ends, then refreshes gold, lives and
        // timer, which the popup may have changed.
        while (enumerator.MoveNext())
        {
            yield return null;
        }

        SetGold();
        RestartTimer();
    }

    public void ShowKing(string island)
    {
        kingOfTheIsland.Show(island);
    }

    public void ShowAchievementsUI()
    {
        if (!OnlineAchievements.Instance.isLoggedIn)
        {
            // When not logged in, a successful re-init repeats the call; a failed one shows
            // nothing.
            OnlineAchievements.Instance.ReInit((bool result) =>
            {
                if (result)
                {
                    ShowAchievementsUI();
                }
            });
        }
        else
        {
            OnlineAchievements.Instance.ShowAchievementsUI();
        }
    }

    public void TranslationChanged()
    {
        SetTime();
    }
}
