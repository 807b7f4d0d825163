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
        public AdsNotificationsTests()
        {
            GameHost.FreshInstall();
        }

        public void Dispose()
        {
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
