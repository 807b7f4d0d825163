using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The first scene as the start example builds it, and the way to the main map behind the install check.</summary>
    public class StartTests : System.IDisposable
    {
        public StartTests() { GameHost.FreshInstall(); Host.BuildScene = Start.Scenes.Build; }
        public void Dispose() { GameHost.Restart(); }

        static string ActiveScene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

        [Fact]
        public void TheFirstSceneWakesTheGameButTheFailedInstallCheckOpensNoMap()
        {
            Start.Scenes.BuildFirstScene();
            Host.Frames(200);

            Assert.True(File.Exists(GameHost.SaveFile("IslandsManager")));
            Assert.Equal("", ActiveScene);
            Assert.False(Application.quitRequested);
        }

        static void OpenMainMap()
        {
            SceneManager.Instance.GoToMap(SceneManager.MapSceneType.Main);
            Assert.True(Host.RunUntil(() => ActiveScene == "main", 300));
            Host.Frames(3);
        }

        [Fact]
        public void BehindTheCheckTheLoadingSceneOpensTheMainMapAndASecondStartReadsTheSave()
        {
            GameHost.Wake();
            OpenMainMap();
            Assert.NotNull(Object.FindObjectOfType<MainMap>());
            IslandsManager.Instance.GetGameData("island1", "CAT").highScore = 777;
            IslandsManager.Instance.SaveData();

            GameHost.Restart();
            Host.BuildScene = Start.Scenes.Build;
            GameHost.Wake();
            OpenMainMap();
            Assert.Equal(777, IslandsManager.Instance.GetGameData("island1", "CAT").highScore);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void WithoutBundledDataTheCorruptedSceneMarksTheGameCorrupted()
        {
            Resources.folder = Path.Combine(GameHost.DataFolder, "no-resources");

            var uber = GameHost.Wake();

            Assert.Equal("corrupted", ActiveScene);
            Assert.True(uber.Corrupted);
        }

        static TranslateText LoadingText()
        {
            var go = new GameObject("label");
            go.SetActive(false);
            go.AddComponent<UnityEngine.UI.Text>();
            var text = go.AddComponent<TranslateText>();
            text.group = "common";
            text.entry = "loading";
            go.SetActive(true);
            return text;
        }

        [Fact]
        public void TheOptionsLanguageArrowsChangeTheTextsAndTheLanguageOutlivesARestart()
        {
            GameHost.Wake();
            OpenMainMap();
            var options = Object.FindObjectOfType<MainMap>().optionsPopup;
            MinigameScene.Click(MinigameScene.ButtonOf(Object.FindObjectOfType<MainMap>(), "showOptions"));
            Host.Frames(2);
            var text = LoadingText();
            Assert.Equal("Loading...", text.GetComponent<UnityEngine.UI.Text>().text);

            MinigameScene.Click(MinigameScene.ButtonOf(options, "nextLanguage"));
            Assert.Equal("Polish", options.languageName.text);
            Assert.Equal("Ładowanie...", text.GetComponent<UnityEngine.UI.Text>().text);
            MinigameScene.Click(MinigameScene.ButtonOf(options, "previousLanguage"));
            Assert.Equal("English", options.languageName.text);
            MinigameScene.Click(MinigameScene.ButtonOf(options, "previousLanguage")); // round to the last
            Assert.Equal("Polish", options.languageName.text);

            GameHost.Restart();
            GameHost.Wake();
            Assert.Equal("polish", TranslationManager.Instance.GetCurrentLanguage());
            Assert.Equal("Ładowanie...", LoadingText().GetComponent<UnityEngine.UI.Text>().text);
        }
    }
}
