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
        readonly string serverAddress = ServerSDK.SDK.ServerAddress, timeServerUrl = InternetTimeDownloader.timeServerUrl;
        GameServer.Server server;

        public AdsNotificationsTests()
        {
            GameHost.FreshInstall();
        }

        public void Dispose()
        {
            if (server != null) server.Dispose();
            ServerSDK.SDK.ServerAddress = serverAddress;
            InternetTimeDownloader.timeServerUrl = timeServerUrl;
            Advertisement.TestReady = true;
            Advertisement.TestResult = ShowResult.Finished;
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
            var hina = (IslandsManagerTypes.AdditionalGameData)MinigameScene.GameData("HinaMatsuri");
            hina.timesPlayed = timesPlayed;
            return hina;
        }

        [Fact]
        public void AfterItsFreePlaysTheGameOfTheDayBadgeAsksForAnAdThatThePlayButtonShowsFirst()
        {
            OpenMap();
            var hina = Hina(3);
            var popup = MinigameScene.PreGame;
            var badge = popup.gameOfTheDayBadge;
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
            Advertisement.TestResult = ShowResult.Skipped;
            MinigameScene.Click(popup.playButton);
            WatchAd();
            Assert.Equal("main", ActiveScene);
            Assert.True(popup.gameObject.activeSelf);

            Advertisement.TestResult = ShowResult.Finished;
            MinigameScene.Click(popup.playButton);
            Host.Frames(20);
            Assert.Equal("main", ActiveScene);
            Assert.True(Host.RunUntil(() => ActiveScene == "HinaMatsuri" && MinigameScene.Current != null, 300));
            Assert.Same(hina, IslandsManager.Instance.currentGame);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void PlayingAgainFromTheSummaryAfterTheFreePlaysTakesAWatchedAd()
        {
            OpenMap();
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
            Assert.Equal(3u, hina.timesPlayed);
            Assert.True(summary.gameOfTheDayBadge.HasToWatchAd);
            Assert.True(summary.playButton.interactable);

            Advertisement.TestResult = ShowResult.Failed;
            MinigameScene.Click(summary.playButton);
            WatchAd();
            Assert.True(summary.gameObject.activeSelf);
            Assert.False(game.isRunning);

            Advertisement.TestResult = ShowResult.Finished;
            MinigameScene.Click(summary.playButton);
            Host.Frames(5);
            Assert.False(game.isRunning);
            WatchAd();
            Assert.True(Host.RunUntil(() => MinigameScene.Current != null && MinigameScene.Current.isRunning, 300));
            Assert.Empty(Host.Errors);
        }

        /// <summary>Wakes the game with the server on this machine (the internet time in its answers'
        /// Date header) and runs frames until the game knows the time.</summary>
        void WakeOnline()
        {
            server = new GameServer.Server();
            ServerSDK.SDK.ServerAddress = InternetTimeDownloader.timeServerUrl = server.Address;
            MinigameScene.Wake();
            for (int i = 0; i < 500 && !PlayerManager.Instance.HasInternetTime; i++)
            {
                Host.Frame();
                System.Threading.Thread.Sleep(10);
            }
            Assert.True(PlayerManager.Instance.HasInternetTime);
        }

        [Fact]
        public void TheDailyAwardMachineSpinsAgainForAWatchedAdInsteadOfItsAward()
        {
            WakeOnline();
            var machine = MinigameScene.DailyAwards();
            Host.Frames(5);
            LoadDailyAward.instance.ShowDailyAward();
            Assert.True(Host.RunUntil(() => machine.state == Machine.State.Landed, 300));
            machine.goButton.Click();
            Assert.True(Host.RunUntil(() => machine.acceptButton.gameObject.activeSelf && machine.acceptButton.Interactable, 1000));
            Assert.True(machine.rejectButton.Interactable);
            var draw = PlayerManager.Instance.dailyAwardReward.Reward;

            Advertisement.TestResult = ShowResult.Skipped;
            machine.rejectButton.Click();
            Assert.False(machine.acceptButton.Interactable);
            WatchAd();
            Assert.True(machine.acceptButton.Interactable && machine.rejectButton.Interactable && machine.closeButton.Interactable);
            Assert.Same(draw, PlayerManager.Instance.dailyAwardReward.Reward);

            Advertisement.TestResult = ShowResult.Finished;
            machine.rejectButton.Click();
            WatchAd();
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

        [Fact]
        public void TheShopsVideoPaysItsGoldOnlyWhenWatchedToTheEnd()
        {
            var map = OpenMap();
            var player = PlayerManager.Instance;
            int gold = player.GetGold();
            map.BuyGold();
            Host.Frames(10);
            var shop = map.shop;
            Assert.True(shop.rewardedPrefab.activeSelf);
            Assert.Equal("Watch a video for 10 gold", shop.rewardedPrefab.GetComponentInChildren<UnityEngine.UI.Text>().text);

            MinigameScene.Click(shop.rewardedPrefab.GetComponent<UnityEngine.UI.Button>());
            Assert.True(shop.lockObject.activeSelf);
            WatchAd();
            Assert.Equal(gold + 10, player.GetGold());
            Assert.True(shop.rewardPopup.activeSelf);
            Assert.Equal("You got 10 gold for watching!", shop.rewardText.GetComponent<UnityEngine.UI.Text>().text);
            MinigameScene.Click(MinigameScene.ButtonOf(shop, "ok"));
            Host.Frames(2);
            Assert.Equal((gold + 10).ToString(), shop.goldText.text);
            Assert.False(shop.lockObject.activeSelf);

            Advertisement.TestResult = ShowResult.Skipped;
            MinigameScene.Click(shop.rewardedPrefab.GetComponent<UnityEngine.UI.Button>());
            WatchAd();
            Assert.True(shop.messageBox.gameObject.activeSelf);
            Assert.Equal("The video did not play to the end. No reward this time.", shop.messageBox.text.text);
            MinigameScene.Click(MinigameScene.ButtonOf(shop.messageBox, "ok"));
            Host.Frames(2);
            Assert.Equal(gold + 10, player.GetGold());
            Assert.False(shop.rewardPopup.activeSelf);

            Advertisement.TestReady = false;
            MinigameScene.Click(MinigameScene.ButtonOf(shop, "close"));
            Host.Frames(5);
            map.BuyGold();
            Host.Frames(10);
            Assert.False(shop.rewardedPrefab.activeSelf);
            Assert.Empty(Host.Errors);
        }
    }
}
