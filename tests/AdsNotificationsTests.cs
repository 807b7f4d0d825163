// Rewarded videos through the ads' stand-in, the device's local notifications, the rate screen and
// the map's rate-us prompt, and the scores board's tips.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

namespace Game.Tests
{
    public class AdsNotificationsTests : IDisposable
    {
        /// <summary>
        /// The two addresses are static and StartServer rewrites them, so they are kept here and
        /// put back in Dispose.
        /// </summary>
        readonly string serverAddress = ServerSDK.SDK.ServerAddress, timeServerUrl = InternetTimeDownloader.timeServerUrl;
        GameServer.Server server;

        public AdsNotificationsTests()
        {
            GameHost.FreshInstall();
            // The notification lists are static, so each test starts with none scheduled or
            // delivered.
            Obvodor.NotificationServices.TestReset();
        }

        public void Dispose()
        {
            if (server != null) server.Dispose();
            ServerSDK.SDK.ServerAddress = serverAddress;
            InternetTimeDownloader.timeServerUrl = timeServerUrl;
            // The ad flags and the platform go back to the values the other tests expect, as some
            // tests here change them.
            Advertisement.TestReady = true;
            Advertisement.TestResult = ShowResult.Finished;
            Application.platform = RuntimePlatform.Android;
            GameHost.Restart();
        }

        static string ActiveScene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

        static MainUI UI { get { return UnityEngine.Object.FindObjectOfType<MainUI>(); } }

        /// <summary>Frames while an ad plays (the stand-in's few seconds) and a few more.</summary>
        static void WatchAd() { Host.Frames((int)(Advertisement.AdLength / Host.frameTime) + 5); }

        static MainMap OpenMap()
        {
            MinigameScene.Wake();
            MinigameScene.Reach(IslandsManager.Instance.firstIsland);
            MinigameScene.OpenMap();
            return UI.mainMap;
        }

        /// <summary>The additional island's game, its free plays used up to the given count.</summary>
        static IslandsManagerTypes.AdditionalGameData Hina(uint timesPlayed)
        {
            // GameData gives the base type; HinaMatsuri's data is the additional kind.
            var hina = (IslandsManagerTypes.AdditionalGameData)MinigameScene.GameData("HinaMatsuri");
            hina.timesPlayed = timesPlayed;
            return hina;
        }

        [Fact]
        public void AfterItsFreePlaysTheGameOfTheDayBadgeAsksForAnAdThatThePlayButtonShowsFirst()
        {
            OpenMap();
            // Three plays use up the free plays, so playing needs an ad.
            var hina = Hina(3);
            var popup = MinigameScene.PreGame;
            var badge = popup.gameOfTheDayBadge;
            // With no ad ready, the badge shows the no-ads image and play cannot be pressed.
            Advertisement.TestReady = false;
            popup.ShowPopup("HinaMatsuri", hina);
            Host.Frames(20);
            Assert.True(badge.noAdsImage.enabled);
            Assert.False(badge.counter.enabled);
            Assert.False(popup.playButton.interactable);

            Advertisement.TestReady = true;
            popup.ShowPopup("HinaMatsuri", hina);
            Host.Frames(20);
            Assert.True(badge.adsImage.enabled);
            Assert.True(popup.playButton.interactable);
            // A skipped ad does not start the game: the map and the popup stay.
            Advertisement.TestResult = ShowResult.Skipped;
            MinigameScene.Click(popup.playButton);
            WatchAd();
            Assert.Equal("main", ActiveScene);
            Assert.True(popup.gameObject.activeSelf);

            Advertisement.TestResult = ShowResult.Finished;
            MinigameScene.Click(popup.playButton);
            Host.Frames(20);
            // After a finished ad the game does not open at once; the scene loads over the next
            // frames.
            Assert.Equal("main", ActiveScene);
            Assert.True(Host.RunUntil(() => ActiveScene == "HinaMatsuri" && MinigameScene.Current != null, 300));
            Assert.Same(hina, IslandsManager.Instance.currentGame);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void PlayingAgainFromTheSummaryAfterTheFreePlaysTakesAWatchedAd()
        {
            OpenMap();
            // Two plays leave one free play, which the badge's counter shows.
            var hina = Hina(2);
            var popup = MinigameScene.PreGame;
            popup.ShowPopup("HinaMatsuri", hina);
            Host.Frames(20);
            Assert.Equal("1", popup.gameOfTheDayBadge.counter.text);
            if (popup.tutorialToggle.Selected) MinigameScene.Click(popup.tutorialToggle);
            MinigameScene.Click(popup.playButton);
            Assert.True(Host.RunUntil(() => ActiveScene == "HinaMatsuri" && MinigameScene.Current != null, 300));
            var game = MinigameScene.Current;
            var summary = MinigameScene.RunToSummary();
            // This play uses the last free play, so playing again from the summary needs an ad.
            Assert.Equal(3u, hina.timesPlayed);
            Assert.True(summary.gameOfTheDayBadge.HasToWatchAd);
            Assert.True(summary.playButton.interactable);

            // A failed ad leaves the summary open and the game stopped.
            Advertisement.TestResult = ShowResult.Failed;
            MinigameScene.Click(summary.playButton);
            WatchAd();
            Assert.True(summary.gameObject.activeSelf);
            Assert.False(game.isRunning);

            Advertisement.TestResult = ShowResult.Finished;
            MinigameScene.Click(summary.playButton);
            Host.Frames(5);
            // The game does not restart until the ad has played to the end.
            Assert.False(game.isRunning);
            WatchAd();
            Assert.True(Host.RunUntil(() => MinigameScene.Current != null && MinigameScene.Current.isRunning, 300));
            Assert.Empty(Host.Errors);
        }

        /// <summary>The server on this machine, the settings pointing at it: the internet time comes
        /// in its answers' Date header.</summary>
        void StartServer()
        {
            server = new GameServer.Server();
            ServerSDK.SDK.ServerAddress = InternetTimeDownloader.timeServerUrl = server.Address;
        }

        /// <summary>Runs frames until the condition holds, giving answers over the network real time to come.</summary>
        static bool Await(Func<bool> condition)
        {
            // Up to 500 frames of 10 ms each: at least 5 seconds of real time for the server's
            // answers.
            for (int i = 0; i < 500 && !condition(); i++)
            {
                Host.Frame();
                System.Threading.Thread.Sleep(10);
            }
            return condition();
        }

        static void AwaitInternetTime() { Assert.True(Await(() => PlayerManager.Instance.HasInternetTime)); }

        [Fact]
        public void TheDailyAwardMachineSpinsAgainForAWatchedAdInsteadOfItsAward()
        {
            StartServer();
            MinigameScene.Wake();
            AwaitInternetTime();
            var machine = MinigameScene.DailyAwards();
            Host.Frames(5);
            LoadDailyAward.instance.ShowDailyAward();
            Assert.True(Host.RunUntil(() => machine.state == Machine.State.Landed, 300));
            machine.goButton.Click();
            Assert.True(Host.RunUntil(() => machine.acceptButton.gameObject.activeSelf && machine.acceptButton.Interactable, 1000));
            Assert.True(machine.rejectButton.Interactable);
            // The drawn reward is kept to tell a new spin from the same draw.
            var draw = PlayerManager.Instance.dailyAwardReward.Reward;

            Advertisement.TestResult = ShowResult.Skipped;
            machine.rejectButton.Click();
            // While the ad plays, the award cannot be accepted.
            Assert.False(machine.acceptButton.Interactable);
            WatchAd();
            Assert.True(machine.acceptButton.Interactable && machine.rejectButton.Interactable && machine.closeButton.Interactable);
            // A skipped ad gives no new spin: the same reward stays.
            Assert.Same(draw, PlayerManager.Instance.dailyAwardReward.Reward);

            Advertisement.TestResult = ShowResult.Finished;
            machine.rejectButton.Click();
            WatchAd();
            // A finished ad spins the machine again, so accepting waits for it to land.
            Assert.False(machine.acceptButton.Interactable);
            Assert.False(machine.goButton.gameObject.activeSelf);
            Advertisement.TestReady = false;
            Assert.True(Host.RunUntil(() => machine.acceptButton.Interactable, 1000));
            Assert.NotSame(draw, PlayerManager.Instance.dailyAwardReward.Reward);
            Assert.False(machine.rejectButton.Interactable);
            machine.acceptButton.Click();
            Assert.False(PlayerManager.Instance.IsDailyRewardAvailable);
            Assert.Empty(Host.Errors);
        }

        static Obvodor.LocalNotification[] Scheduled { get { return Obvodor.NotificationServices.scheduledLocalNotifications; } }

        static string[] Types(Obvodor.LocalNotification[] notifications) { return notifications.Select(n => (string)n.userInfo["type"]).ToArray(); }

        [Fact]
        public void TheGamesRemindersAreDeliveredAtTheirTimeAndReadWhenItResumes()
        {
            MinigameScene.Wake();
            var player = PlayerManager.Instance;
            // Five lost lives give the lives reminder, and the used award gives the award's
            // reminders.
            for (int i = 0; i < 5; i++) player.LoseLife();
            player.SetDailyRewardUsed();
            Host.ApplicationPause(true); // the player leaves the game
            Assert.Equal(new[] { "DailyAwards", "DailyAwards", "DailyAwards", "GameOfTheDay", "GameOfTheDay", "LifesRegenerated" }, Types(Scheduled));

            // Hits are counted here, so that only those sent after the reminders are read below.
            int hits = GoogleAnalyticsV4.SentHits.Count;
            // At 99 minutes nothing is due; two minutes more, at 101, the lives reminder is
            // delivered.
            Obvodor.NotificationServices.MoveClock(TimeSpan.FromMinutes(99)); // five lives come back in 100 minutes
            Assert.Empty(Obvodor.NotificationServices.localNotifications);
            Obvodor.NotificationServices.MoveClock(TimeSpan.FromMinutes(2));
            var delivered = Obvodor.NotificationServices.localNotifications;
            Assert.Equal(new[] { "LifesRegenerated" }, Types(delivered));
            Assert.Equal("Your lives are full again. Come and play!", delivered[0].alertBody);
            // One day later the award's and the game of the day's reminders are due too.
            Obvodor.NotificationServices.MoveClock(TimeSpan.FromDays(1));
            delivered = Obvodor.NotificationServices.localNotifications;
            Assert.Equal(new[] { "LifesRegenerated", "DailyAwards", "GameOfTheDay" }, Types(delivered));
            Assert.Equal("Your daily award is waiting for you!", delivered[1].alertBody);
            var tomorrows = ((string)delivered[2].userInfo["d.1"]).Split('.'); // drawn ahead: island.game
            Assert.Equal("Today's game of the day is " + IslandsManager.Instance.GetGameData(tomorrows[0], tomorrows[1]).TranslatedName + "!", delivered[2].alertBody);
            Assert.Equal(3, Scheduled.Length); // the daily award's on days 2 and 3 (then weekly), the game of the day's on day 2

            Host.ApplicationPause(false);
            var notifications = NotificationsManager.Instance;
            // Resuming after a delivered reminder sets these flags and clears the delivered list.
            Assert.True(notifications.SkipSplashScreen && notifications.ShowDailyAward);
            Assert.Empty(Obvodor.NotificationServices.localNotifications);
            var taps = GoogleAnalyticsV4.SentHits.Skip(hits).OfType<EventHitBuilder>().Where(e => e.GetEventCategory() == "Notifications");
            // Each delivered reminder sends one event, labelled with its type, in the order they
            // were delivered.
            Assert.Equal(new[] { "LifesRegenerated", "DailyAwards", "GameOfTheDay" }, taps.Select(e => e.GetEventLabel()));
            Assert.Equal(new[] { "DailyAwards", "DailyAwards" }, Types(Scheduled)); // back in the game, the others go
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void TappingTheDailyAwardReminderOpensTheMapPastTheSplashScreenWithTheAwardShown()
        {
            MinigameScene.Wake();
            PlayerManager.Instance.ScheduleDailyAwardsNotifications(); // as yesterday's award did
            GameHost.Restart(); // the player closes the game
            // Just past a day, so the next day's award reminder is already delivered.
            Obvodor.NotificationServices.MoveClock(TimeSpan.FromDays(1.01));

            StartServer();
            Host.BuildScene = scene =>
            {
                MinigameScene.Build(scene);
                if (scene == "main") MinigameScene.DailyAwards(); // the map's daily award
            };
            // A cold start from the first scene, as when the reminder is tapped with the game
            // closed.
            Start.Scenes.BuildFirstScene();
            Host.Frames(200);
            var notifications = NotificationsManager.Instance;
            Assert.True(notifications.SkipSplashScreen && notifications.ShowDailyAward);
            Assert.Equal(SceneManager.MapSceneType.Main, notifications.TargetMapScene);
            Assert.Equal("", ActiveScene); // the install check fails here: the preloader goes no further
            Host.Errors.Clear(); // the preloader's own: the list of its expansion files is not on this device

            // Behind the check, the map that the preloader would open.
            AwaitInternetTime();
            SceneManager.Instance.GoToMap(notifications.TargetMapScene);
            Assert.True(Host.RunUntil(() => ActiveScene == "main", 300));
            Assert.True(Host.RunUntil(() => Machine.instance != null && Machine.instance.state == Machine.State.Landed, 300));
            // The flags are used once the map shows the award, so they do not act again.
            Assert.False(notifications.ShowDailyAward);
            Assert.False(notifications.SkipSplashScreen);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void RemindersSwitchedOffInTheOptionsAreNeitherKeptNorScheduled()
        {
            var map = OpenMap();
            var player = PlayerManager.Instance;
            player.SetDailyRewardUsed();
            // Lives are full here, so only the award's reminders are scheduled.
            Assert.Equal(3, Scheduled.Length);
            map.ShowOptions();
            Host.Frames(2);
            var options = map.optionsPopup;
            // The second tab holds the reminders' switches.
            MinigameScene.Click(options.tabs[1].button);
            Host.Frames(2);
            var entries = options.contentObject.GetComponentsInChildren<TranslateText>().Where(t => t.name == "label");
            Assert.Equal(new[] { "Full lives", "Daily awards", "Game of the day" }, entries.Select(t => t.GetComponent<UnityEngine.UI.Text>().text));
            var switches = options.contentObject.GetComponentsInChildren<UnityEngine.UI.Toggle>();
            Assert.True(switches.All(t => t.isOn));
            // Clicking turns each switch off, and every switch turned off takes away its own
            // scheduled reminders.
            foreach (var toggle in switches) MinigameScene.Click(toggle);
            Assert.Empty(Scheduled);

            for (int i = 0; i < 5; i++) player.LoseLife();
            player.SetDailyRewardUsed();
            Host.ApplicationPause(true);
            // Switched off, reminders are not scheduled when the game pauses either.
            Assert.Empty(Scheduled);
            Assert.Empty(Host.Errors);

            GameHost.Restart();
            MinigameScene.Wake();
            // The switches are saved, so they stay off after a restart.
            Assert.False(NotificationsManager.Instance.IsNotificationEnabled(NotificationsManager.NotificationDataType.GameOfTheDay));
        }

        static string TextOf(Component owner) { return owner.GetComponent<UnityEngine.UI.Text>().text; }

        static EventHitBuilder[] Events(int since, string category)
        {
            return GoogleAnalyticsV4.SentHits.Skip(since).OfType<EventHitBuilder>().Where(e => e.GetEventCategory() == category).ToArray();
        }

        [Fact]
        public void TheSummarysRateButtonOpensTheRateScreenAndTheGameStaysRated()
        {
            MinigameScene.Play("BLO", null);
            var summary = MinigameScene.RunToSummary();
            Assert.True(summary.rateButtonObject.activeSelf);
            MinigameScene.Click(summary.rateButtonObject.GetComponent<UnityEngine.UI.Button>());
            Host.Frame();
            var screen = summary.rateScreen;
            Assert.True(screen.gameObject.activeSelf);
            Assert.False(screen.rateButton.activeSelf);

            screen.funScrollbar.value = 1f; // the player drags the sliders
            screen.difficultyScrollbar.value = 0.25f;
            // Fun at 1 gives "Awesome"; difficulty at 0.25 gives "Easy".
            Assert.Equal("Awesome", TextOf(screen.translationsFun));
            Assert.Equal("Easy", TextOf(screen.translationsChallenge));
            Assert.True(screen.rateButton.activeSelf);
            int hits = GoogleAnalyticsV4.SentHits.Count;
            MinigameScene.Click(screen.rateButton.GetComponent<UnityEngine.UI.Button>());
            Host.Frames(2);
            Assert.False(screen.gameObject.activeSelf);
            Assert.False(summary.rateButtonObject.activeSelf);
            // Each slider is sent as a value from 0 to 10: 1 gives 10, and 0.25 gives 2.
            Assert.Equal(10, Events(hits, "Fun Rating").Single().GetEventValue());
            Assert.Equal(2, Events(hits, "Challenge Rating").Single().GetEventValue());
            Assert.Empty(Host.Errors);

            GameHost.Restart();
            MinigameScene.Wake();
            // The rating is saved, so after a restart the game is still rated.
            Assert.True(IslandsManager.Instance.GetGameData("island1", "BLO").rated);
        }

        /// <summary>The player's progress: the second island open, and minutes of play behind.</summary>
        static void Played(int minutes)
        {
            // Three stars on the first four games open the second island.
            foreach (var game in IslandsManager.Instance.firstIsland.games.Values.Take(4)) game.totalStars = 3;
            // The play time is a private field, so it is set through reflection.
            typeof(PlayerManager).GetField("totalGameTime", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(PlayerManager.Instance, TimeSpan.FromMinutes(minutes));
        }

        [Fact]
        public void TheMapAsksForARatingAfterTwentyMinutesOfPlayAndOpensTheStorePageOnYes()
        {
            OpenMap();
            MinigameScene.Click(MinigameScene.ButtonOf(UI.systemMessagesPopup, "close")); // the welcome, at the first start
            Played(19);
            MinigameScene.OpenMap();
            Host.Frames(5);
            // At 19 minutes the rate prompt does not show yet.
            Assert.False(UI.messageBox.gameObject.activeSelf);

            Played(21);
            MinigameScene.OpenMap();
            Host.Frames(5);
            var box = UI.messageBox;
            // At 21 minutes, past the twenty, it shows.
            Assert.True(box.gameObject.activeSelf);
            Assert.Equal("Do you enjoy the islands? Rate the game in the store!", box.text.text);
            Assert.Equal("Later", TextOf(MinigameScene.ButtonOf(box, "no").GetComponentInChildren<TranslateText>()));
            Assert.Equal("Rate", TextOf(MinigameScene.ButtonOf(box, "yes").GetComponentInChildren<TranslateText>()));
            MinigameScene.Click(MinigameScene.ButtonOf(box, "yes"));
            Host.Frames(2);
            Assert.False(box.gameObject.activeSelf);
            Assert.Equal("market://details?id=" + Application.bundleIdentifier, Application.lastOpenedURL);
            Assert.Empty(Host.Errors);

            GameHost.Restart();
            MinigameScene.Wake();
            Played(21);
            // Once the player has chosen to rate, the prompt does not come again, even after a
            // restart.
            Assert.False(MessagesManager.Instance.ShouldDisplayRateUs());
        }

        [Fact]
        public void TheScoresBoardsTipsForThePlatformComeFromTheTranslationsAndATapShowsAnother()
        {
            Application.platform = RuntimePlatform.WindowsPlayer; // the shop's video tip is for phones
            OpenMap();
            typeof(SocialManager).GetField("claimedFBConnectedReward", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(SocialManager.Instance, true); // connected once, signed out now: tips instead of scores
            MinigameScene.Click(MinigameScene.ButtonOfGame("BLO"));
            Host.Frames(20);
            var tips = MinigameScene.PreGame.scores.tipsObject.GetComponent<TipsRotator>();
            Assert.True(tips.gameObject.activeInHierarchy);

            var lives = TranslationManager.Instance.GetTranslation("tips", "tip_lives");
            var stars = TranslationManager.Instance.GetTranslation("tips", "tip_stars");
            var shown = TextOf(tips.targetText);
            // Each tap shows the other of the two tips, so three taps go lives, stars, lives (or
            // the other way round).
            for (int i = 0; i < 3; i++)
            {
                Assert.Contains(shown, new[] { lives, stars });
                // The icon follows the tip shown.
                Assert.Equal(shown == lives ? "lives" : "stars", tips.targetIcon.sprite.name);
                MinigameScene.Click(tips);
                Host.Frames(60); // out, the next tip, and back
                Assert.Equal(shown == lives ? stars : lives, TextOf(tips.targetText));
                shown = TextOf(tips.targetText);
            }
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void TheShopsVideoPaysItsGoldOnlyWhenWatchedToTheEnd()
        {
            var map = OpenMap();
            var player = PlayerManager.Instance;
            int gold = player.GetGold();
            map.BuyGold();
            var shop = map.shop;
            Assert.True(Await(() => shop.gameObject.activeSelf && !shop.loading.activeSelf)); // the products asked of the server
            Assert.True(shop.rewardedPrefab.activeSelf);
            Assert.Equal("Watch a video for 10 gold", shop.rewardedPrefab.GetComponentInChildren<UnityEngine.UI.Text>().text);

            MinigameScene.Click(shop.rewardedPrefab.GetComponent<UnityEngine.UI.Button>());
            // The shop is locked while the video plays.
            Assert.True(shop.lockObject.activeSelf);
            WatchAd();
            Assert.Equal(gold + 10, player.GetGold());
            Assert.True(shop.rewardPopup.activeSelf);
            Assert.Equal("You got 10 gold for watching!", shop.rewardText.GetComponent<UnityEngine.UI.Text>().text);
            MinigameScene.Click(MinigameScene.ButtonOf(shop, "ok"));
            Host.Frames(2);
            // The shop's gold text shows the new gold once the reward popup is closed.
            Assert.Equal((gold + 10).ToString(), shop.goldText.text);
            Assert.False(shop.lockObject.activeSelf);

            Advertisement.TestResult = ShowResult.Skipped;
            MinigameScene.Click(shop.rewardedPrefab.GetComponent<UnityEngine.UI.Button>());
            WatchAd();
            Assert.True(shop.messageBox.gameObject.activeSelf);
            Assert.Equal("The video did not play to the end. No reward this time.", shop.messageBox.text.text);
            MinigameScene.Click(MinigameScene.ButtonOf(shop.messageBox, "ok"));
            Host.Frames(2);
            // A skipped video pays nothing.
            Assert.Equal(gold + 10, player.GetGold());
            Assert.False(shop.rewardPopup.activeSelf);

            Advertisement.TestReady = false;
            MinigameScene.Click(MinigameScene.ButtonOf(shop, "close"));
            Host.Frames(5);
            map.BuyGold();
            Assert.True(Await(() => shop.gameObject.activeSelf && !shop.loading.activeSelf));
            // With no ad ready when the shop opens again, the video entry is hidden.
            Assert.False(shop.rewardedPrefab.activeSelf);
            Assert.Empty(Host.Errors);
        }
    }
}
