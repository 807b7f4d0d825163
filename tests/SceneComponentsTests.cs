using System;
using System.ComponentModel;
using System.Linq;
using SRDebugger.UI.Controls.Data;
using UnityEngine;
using Xunit;
using static Start.Scenes;

namespace Game.Tests
{
    /// <summary>The components that the scenes place on their objects: the screens' views logged to
    /// analytics, the graphics quality that a play measures, the debug controls, and the small
    /// components of the map, the minigame frame and the popups, run in their scenes' frames.</summary>
    public class SceneComponentsTests : IDisposable
    {
        public SceneComponentsTests() { GameHost.FreshInstall(); }
        public void Dispose() { GameHost.Restart(); }

        static string ActiveScene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

        [Fact]
        public void OpeningTheMapAndAMinigameLogsTheirViewsInOrder()
        {
            GoogleAnalyticsV4.SentHits.Clear();
            MinigameScene.Play("BLO", null);
            var screens = GoogleAnalyticsV4.SentHits.OfType<AppViewHitBuilder>().Select(h => h.GetScreenName());
            Assert.Equal(new[] { "Main Map", "island1.BLO" }, screens);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void APlayLongerThanTheQueryTimeSetsTheGraphicsQualityFromTheFrameRateAndTheResolutionFollows()
        {
            var player = PlayerManager.Instance;
            player.graphicsQuality = GameGraphicsQuality.NotSet; // never measured
            Host.frameTime = 0.05f; // 20 frames a second on the 60 Hz screen: a third, under 0.8
            try
            {
                MinigameScene.Play("BLO", null);
                var full = SceneManager.Instance.DefaultResolution; // BLO is played upright
                Assert.Equal(full.width, Screen.width);
                MinigameScene.RunToSummary();
                Assert.Equal(GameGraphicsQuality.SD, player.graphicsQuality);
                Assert.Equal((int)(full.width * 0.75f), Screen.width);
                Assert.Equal((int)(full.height * 0.75f), Screen.height);
            }
            finally { Host.frameTime = 0.02f; }
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void AShortPlayLeavesTheGraphicsQualityUnset()
        {
            PlayerManager.Instance.graphicsQuality = GameGraphicsQuality.NotSet;
            var game = MinigameScene.Play("BLO", null);
            Host.Frames(100);
            game.EndGame(); // lost after two seconds
            MinigameScene.RunToSummary();
            Assert.Equal(GameGraphicsQuality.NotSet, PlayerManager.Instance.graphicsQuality);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void TheSplashScreensDebugButtonLowersTheResolutionByAQuarterEachTime()
        {
            MinigameScene.Wake();
            SceneManager.Instance.ReturnToSplashScreen();
            Assert.True(Host.RunUntil(() => ActiveScene == "splash_screen", 300));
            Screen.SetResolution(1080, 1920, true);
            var button = UnityEngine.Object.FindObjectOfType<DebugQualityControl>().GetComponent<UnityEngine.UI.Button>();
            MinigameScene.Click(button);
            Assert.Equal(new[] { 810, 1440 }, new[] { Screen.width, Screen.height });
            MinigameScene.Click(button);
            Assert.Equal(new[] { 607, 1080 }, new[] { Screen.width, Screen.height });
            Assert.Empty(Host.Errors);
        }

        /// <summary>A debug panel's read-only text, which tells when it changes.</summary>
        sealed class Status : INotifyPropertyChanged
        {
            string text = "ready";
            public event PropertyChangedEventHandler PropertyChanged;
            public string Text { get { return text; } }
            public void Set(string value) { text = value; PropertyChanged(this, new PropertyChangedEventArgs("Text")); }
        }

        [Fact]
        public void AReadOnlyControlShowsItsPropertysValueAndItsUpdate()
        {
            var go = new GameObject("control");
            var control = go.AddComponent<ReadOnlyControl>();
            control.Title = Label(go, "title");
            control.ValueText = Label(go, "value");
            var status = new Status();
            var property = typeof(Status).GetProperty("Text");
            Assert.True(control.CanBind(property.PropertyType, !property.CanWrite));
            control.Bind("Status", status, property);
            Host.Frame();
            Assert.Equal("Status", control.Title.text);
            Assert.Equal("ready", control.ValueText.text);
            status.Set("busy");
            Assert.Equal("busy", control.ValueText.text);
        }
    }
}
