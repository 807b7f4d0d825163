using System;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Google Play Games: the cloud save (the sync icon of the map and of a game's summary,
    /// the map's cloud button and watcher), achievements and leaderboards; the stand-in's player signs
    /// in unless a test makes it fail.</summary>
    public class CloudTests : IDisposable
    {
        public CloudTests() { GameHost.FreshInstall(); }
        public void Dispose() { GameHost.Restart(); }

        static string ActiveScene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

        static MainUI UI { get { return UnityEngine.Object.FindObjectOfType<MainUI>(); } }

        static IslandsManager.GameData Blo { get { return IslandsManager.Instance.GetGameData("island1", "BLO"); } }

        /// <summary>Whether the sync icon below owner shows the sprite of the state that status picks.</summary>
        static bool Shows(Component owner, Func<SyncStatusIndicator, Sprite> status)
        {
            var indicator = owner.GetComponentInChildren<SyncStatusIndicator>();
            return indicator.GetComponent<Image>().sprite == status(indicator);
        }

        /// <summary>The same player as before starts the game on another device: a fresh install.</summary>
        static void AnotherDevice(bool signInFails = false)
        {
            var player = PlayGamesPlatform.player;
            GameHost.FreshInstall();
            PlayGamesPlatform.player = player;
            player.signInFails = signInFails;
        }

        static void OpenMap()
        {
            MinigameScene.Wake();
            MinigameScene.Reach(IslandsManager.Instance.firstIsland);
            MinigameScene.OpenMap();
        }

        /// <summary>BLO played from the map to its summary with that score, and back to the map.</summary>
        static Summary PlayBlo(int score, Action<Summary> onSummary = null)
        {
            MinigameScene.Play("BLO", null).ChangeScore(score);
            var summary = MinigameScene.RunToSummary();
            if (onSummary != null) onSummary(summary);
            MinigameScene.Click(MinigameScene.ButtonOf(summary, "close"));
            Assert.True(Host.RunUntil(() => ActiveScene == "main" && UI != null, 300));
            Host.Frames(3);
            return summary;
        }

        /// <summary>Answers the cloud watcher's question with yes, once it asks.</summary>
        static void TakeTheCloudSave()
        {
            Assert.True(Host.RunUntil(() => UI != null && UI.messageBox.gameObject.activeSelf, 100));
            Assert.StartsWith("Your cloud save holds more progress", UI.messageBox.text.text);
            MinigameScene.Click(MinigameScene.ButtonOf(UI.messageBox, "yes"));
            Host.Frames(2);
            Assert.True(Host.RunUntil(() => ActiveScene == "main" && UI != null, 300)); // the map anew
        }

        [Fact]
        public void ProgressSavedToTheCloudComesBackOnAnotherDevice()
        {
            PlayBlo(260, summary => Assert.True(Shows(summary, i => i.okStatus))); // saved as the game ended
            MinigameScene.Click(UI.transform.Find("cloud").GetComponent<Button>());
            Assert.True(Host.RunUntil(() => Shows(UI, i => i.workingStatus), 3));
            Assert.True(Host.RunUntil(() => Shows(UI, i => i.okStatus), 30));

            AnotherDevice();
            OpenMap();
            Assert.Equal(0, Blo.highScore);
            TakeTheCloudSave();
            Assert.Equal(260, Blo.highScore);
            Assert.Equal(2, Blo.totalStars);
            Assert.Empty(Host.Errors);
        }
    }
}
