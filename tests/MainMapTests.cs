/*
 * These tests build the main map on a fresh install, open it through MinigameScene, act through
 * clicks, key presses and drags, and run frames until the UI settles. Most of them end by checking
 * that Host.Errors stayed empty. The constructor leaves no save, and Dispose restarts the host so
 * the game's singletons are made anew.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The main map as its scene holds it (start/Scenes.cs): the HUD, the islands and their
    /// game buttons, the map's position, the back button, and the splash screen's way onto the map.</summary>
    public class MainMapTests : IDisposable
    {
        /// <summary>
        /// With no save, first-start state holds: five lives, the welcome popup, and island2
        /// locked.
        /// </summary>
        public MainMapTests() { GameHost.FreshInstall(); }
        public void Dispose() { GameHost.Restart(); }

        static string ActiveScene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

        /// <summary>
        /// MainUI is found anew on each call, because reopening the map or restarting replaces the
        /// object.
        /// </summary>
        static MainUI UI { get { return UnityEngine.Object.FindObjectOfType<MainUI>(); } }

        /// <summary>
        /// First throws if no island of that name is on the map.
        /// </summary>
        static Island IslandOnMap(string name) { return UnityEngine.Object.FindObjectsOfType<Island>().First(i => i.name == name); }

        static ScrollRect Scroll { get { return UnityEngine.Object.FindObjectOfType<MapPositionSaver>().GetComponent<ScrollRect>(); } }

        /// <summary>Wakes the game and opens the map, the player having seen the first island open
        /// already (its unlock plays once, at the very first start).</summary>
        static MainMap OpenMap()
        {
            // Reaching the first island before opening the map keeps its one-time unlock from
            // playing in these tests.
            MinigameScene.Wake();
            MinigameScene.Reach(IslandsManager.Instance.firstIsland);
            MinigameScene.OpenMap();
            return UI.mainMap;
        }

        /// <summary>The device's back key pressed and let go.</summary>
        static void Escape()
        {
            // The key is held for one frame and then released. Two more frames let the press be
            // handled.
            Input.SetKey(KeyCode.Escape, true);
            Host.Frame();
            Input.SetKey(KeyCode.Escape, false);
            Host.Frames(2);
        }

        /// <summary>The player drags the map by dy (upward shows the islands below).</summary>
        static void Drag(float dy)
        {
            // A single delta goes through begin, drag and end. The method then waits up to 100
            // frames for the position saver to finish.
            var data = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { delta = new Vector2(0, dy) };
            Scroll.OnBeginDrag(data);
            Scroll.OnDrag(data);
            Scroll.OnEndDrag(data);
            Host.Frame();
            Assert.True(Host.RunUntil(() => !UnityEngine.Object.FindObjectOfType<MapPositionSaver>().isLoading, 100));
        }

        [Fact]
        public void TheHudShowsGoldLivesAndTheLifeTimerAndFollowsThem()
        {
            var map = OpenMap();
            var player = PlayerManager.Instance;
            // A two-second regeneration keeps the wait for a life within the test.
            player.lifeRegenerationTime = 2;
            string full = TranslationManager.Instance.GetTranslation("lifes", "full_lifes");
            Assert.Equal(player.GetGold().ToString(), map.goldText.text);
            Assert.Equal("5", map.lifesText.text);
            Assert.Equal(full, map.timeText.text);

            player.LoseLife(); // as a lost game does
            var lost = DateTime.UtcNow;
            MinigameScene.OpenMap();
            map = UI.mainMap;
            Assert.Equal("4", map.lifesText.text);
            // With two seconds to regenerate, the timer can only read 00:00 to 00:02.
            Assert.Matches("^00:0[012]$", map.timeText.text);
            while ((DateTime.UtcNow - lost).TotalSeconds < 2.05) System.Threading.Thread.Sleep(10); // lives run on the clock
            // One frame after 2.05 s of real time, the lost life is back and the timer shows full
            // again.
            Host.Frame();
            Assert.Equal("5", map.lifesText.text);
            Assert.Equal(full, map.timeText.text);

            player.AddGold(30);
            // The buy-gold button opens the shop. After it closes, the HUD must show the gold
            // added while it was open.
            MinigameScene.Click(MinigameScene.ButtonOf(map, "buyGold"));
            Host.Frames(2);
            Assert.True(map.shop.gameObject.activeSelf);
            MinigameScene.Click(MinigameScene.ButtonOf(map.shop, "close"));
            Host.Frames(2);
            Assert.Equal(player.GetGold().ToString(), map.goldText.text);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void AGameButtonOpensThePreGamePopupOfItsGameWhosePlayButtonOpensTheGame()
        {
            OpenMap();
            MinigameScene.Click(MinigameScene.ButtonOfGame("CAT"));
            Host.Frames(20);
            var popup = MinigameScene.PreGame;
            Assert.True(popup.gameObject.activeSelf);
            // The popup's title is the "games_names" translation of the game's key.
            Assert.Equal(TranslationManager.Instance.GetTranslation("games_names", "CAT"), popup.GameName.text);

            MinigameScene.Click(popup.playButton);
            // Waits until the CAT scene is active and its minigame exists.
            Assert.True(Host.RunUntil(() => ActiveScene == "CAT" && MinigameScene.Current != null, 300));
            Assert.Equal("CAT", IslandsManager.Instance.currentGame.name);
        }

        [Fact]
        public void AnIslandOpensWhenTheStarsOfTheIslandBeforeItReachItsPrice()
        {
            var map = OpenMap();
            var island2 = IslandOnMap("island2");
            Assert.True(island2.lockObject.activeSelf);
            Assert.False(MinigameScene.ButtonOfGame("CF").GetComponent<Button>().interactable);
            Assert.Equal("0 / 10", map.progressIndicator.progressText.text);

            var games = IslandsManager.Instance.firstIsland.games.Values.ToArray();
            // The first island's first four games get 3+3+3+1 = 10 stars, exactly the "0 / 10"
            // price shown before.
            for (int i = 0; i < 4; i++) games[i].totalStars = i < 3 ? 3 : 1;
            MinigameScene.OpenMap();
            map = UI.mainMap;
            island2 = IslandOnMap("island2");
            Assert.True(MinigameScene.ButtonOfGame("CF").GetComponent<Button>().interactable);
            Assert.True(Host.RunUntil(() => map.progressIndicator.progressText.text == "10 / 10", 20)); // the island's own, while it opens
            Assert.True(Host.RunUntil(() => !island2.lockObject.activeSelf, 400)); // the clouds part
            Assert.True(Host.RunUntil(() => map.progressIndicator.progressText.text == "0 / 10", 100)); // the next island's
            Assert.Equal(0, map.progressIndicator.progressBar.fillAmount);
            Assert.True(IslandOnMap("island3").lockObject.activeSelf);
            Assert.True(IslandsManager.Instance.GetIslandData("island2").wasUnlocked);

            // The last island's part, at the top of the map, holds the coming-soon board: no date is known.
            for (int i = 0; i < 6; i++) Drag(-Start.Scenes.MapPartHeight);
            // Six drags of one map part's height each bring the top part into view.
            var board = UnityEngine.Object.FindObjectOfType<ComingSoonBoard>();
            Assert.True(board.unknownTimeGroup.activeSelf);
            Assert.False(board.knownTimeGroup.activeSelf);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void TheNextIslandsSignSellsItForGoldAfterTheMessageBoxsYes()
        {
            var map = OpenMap();
            var player = PlayerManager.Instance;
            player.AddGold(100);
            int gold = player.GetGold();
            var island2 = IslandOnMap("island2");
            MinigameScene.Click(island2.lockObject.GetComponentInChildren<UnityEngine.EventSystems.EventTrigger>()); // a tap on the sign
            Host.Frame();
            var box = UI.messageBox;
            Assert.True(box.gameObject.activeSelf);
            MinigameScene.Click(MinigameScene.ButtonOf(box, "yes"));
            Host.Frames(2);
            // The price comes from the player's gold, checked against the amount read just before
            // the tap.
            Assert.Equal(gold - 25, player.GetGold()); // 25 with no stars toward it
            Assert.True(MinigameScene.ButtonOfGame("CF").GetComponent<Button>().interactable);
            Assert.True(Host.RunUntil(() => !island2.lockObject.activeSelf, 400));
            Assert.Empty(Host.Errors);

            // A restart keeps the save files, so the reopened map must still show island2 bought.
            GameHost.Restart(); // the island stays bought
            OpenMap();
            Assert.Equal(gold - 25, PlayerManager.Instance.GetGold());
            Assert.True(MinigameScene.ButtonOfGame("CF").GetComponent<Button>().interactable);
            Assert.False(IslandOnMap("island2").lockObject.activeSelf);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void AfterAMinigameTheMapOpensWhereThePlayerLeftIt()
        {
            OpenMap();
            Drag(-1152);
            // The map's position after the drag, read back later to prove it was restored.
            Assert.Equal(0.1f, Scroll.verticalNormalizedPosition, 3);

            MinigameScene.Click(MinigameScene.ButtonOfGame("BLO"));
            Host.Frames(20);
            MinigameScene.Click(MinigameScene.PreGame.playButton);
            Assert.True(Host.RunUntil(() => ActiveScene == "BLO" && MinigameScene.Current != null, 300));
            var game = MinigameScene.Current;
            Host.Frames(5);
            MinigameScene.Click(MinigameScene.ButtonOf(game, "pauseButton"));
            // Pause, then the pause popup's map button. Thirty frames let its confirmation appear
            // before "yes".
            MinigameScene.Click(MinigameScene.ButtonOf(game.pausePopup.transform, "map"));
            Host.Frames(30);
            MinigameScene.Click(MinigameScene.ButtonOf(game.pausePopup.transform, "yes"));
            Assert.True(Host.RunUntil(() => ActiveScene == "main", 300));
            Host.Frames(3);
            Assert.Equal(0.1f, Scroll.verticalNormalizedPosition, 3);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void WithNoLivesAGameButtonOpensTheShopsLivesAndPlaysOnceALifeIsBack()
        {
            var map = OpenMap();
            var player = PlayerManager.Instance;
            // Five losses use up the five lives a fresh install has.
            for (int i = 0; i < 5; i++) player.LoseLife();
            MinigameScene.Click(MinigameScene.ButtonOfGame("BLO"));
            Host.Frames(5);
            Assert.True(map.shop.gameObject.activeSelf);
            Assert.True(map.shop.noMoreLifeHeader.activeSelf);
            // ActiveTab is an int, so the tab is compared through its cast.
            Assert.Equal((int)Shop2.ShopTab.Lifes, map.shop.ActiveTab);
            Assert.False(MinigameScene.PreGame.gameObject.activeSelf);

            // Lives come back while the shop is open. Closing it then opens the pre-game popup the
            // tapped game was waiting for.
            player.RegenerateAllLifes();
            MinigameScene.Click(MinigameScene.ButtonOf(map.shop, "close"));
            Host.Frames(5);
            Assert.False(map.shop.gameObject.activeSelf);
            Assert.True(MinigameScene.PreGame.gameObject.activeSelf);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void TheBackButtonClosesTheOpenPopupsFirstThenLeavesTheMapForTheSplashScreen()
        {
            OpenMap();
            var ui = UI;
            // The first Escape only closes the welcome popup.
            Assert.True(ui.systemMessagesPopup.gameObject.activeSelf); // the welcome, at the first start
            Escape();
            Assert.False(ui.systemMessagesPopup.gameObject.activeSelf);

            MinigameScene.Click(MinigameScene.ButtonOfGame("BLO"));
            Host.Frames(20);
            // The second Escape closes the pre-game popup while staying on "main".
            Escape();
            Host.Frames(20);
            Assert.False(MinigameScene.PreGame.gameObject.activeSelf);
            Assert.Equal("main", ActiveScene);

            var scenes = new List<string>();
            // The handler is added only after the popups are closed, so it records just the loads
            // caused by leaving the map.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => scenes.Add(scene.name);
            Escape();
            Assert.True(Host.RunUntil(() => ActiveScene == "splash_screen", 300));
            Assert.Equal(new[] { "loading", "splash_screen" }, scenes);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void TheSplashScreensButtonOpensTheMainMapThroughTheLoadingScene()
        {
            MinigameScene.Wake();
            // The test goes to the splash screen directly, without using the back key.
            SceneManager.Instance.ReturnToSplashScreen();
            Assert.True(Host.RunUntil(() => ActiveScene == "splash_screen", 300));
            var scenes = new List<string>();
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => scenes.Add(scene.name);
            // Single also proves the splash screen has exactly one button named "play".
            MinigameScene.Click(UnityEngine.Object.FindObjectsOfType<Button>().Single(b => b.name == "play"));
            Assert.True(Host.RunUntil(() => ActiveScene == "main", 300));
            // The first scene loaded on the way to the map is "loading".
            Assert.Equal("loading", scenes[0]);
            Host.Frames(3);
            Assert.NotNull(UI);
            Assert.Empty(Host.Errors);
        }
    }
}
