/*
 * Drives the minigame frame end to end through the host, with frames counted at about fifty per
 * second of game clock. Play wakes the game, opens the map, clicks BLO's button and sets the
 * pre-game popup's tutorial toggle. It presses play and runs frames until the BLO scene's Minigame
 * is current. Tests then tap, change the score and press buttons by name to check the clock,
 * stars, pause, the paid continue, the shop's gold offer and the summary. They restart the host to
 * check what was saved. The last test answers time requests from a loopback HTTP server and pulls
 * the daily award chain twice. Dispose puts the time server URL back, closes the server and
 * restarts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    /// <summary>The minigame frame: from the map's pre-game popup through a session (tutorial, tap to
    /// start, score and clock, pause, continue, summary) and back to the map; the options popup and the
    /// daily award machine.</summary>
    public class MinigameFrameTests : IDisposable
    {
        /// <summary>
        /// Dispose writes this back into the static timeServerUrl, so a test's own server port does
        /// not carry over to the next test.
        /// </summary>
        const string DefaultTimeServer = "http://127.0.0.1:47080/";
        /// <summary>
        /// Set only by StartTimeServer; it stays null in tests that start no server, and Dispose
        /// checks for that.
        /// </summary>
        HttpListener timeServer;

        public MinigameFrameTests() { GameHost.FreshInstall(); }

        public void Dispose()
        {
            InternetTimeDownloader.timeServerUrl = DefaultTimeServer;
            if (timeServer != null) timeServer.Close();
            GameHost.Restart();
        }

        static string ActiveScene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

        /// <summary>
        /// Looked up on each use, so after a restart it reads the reloaded data.
        /// </summary>
        static IslandsManager.GameData Blo { get { return IslandsManager.Instance.GetGameData("island1", "BLO"); } }

        /// <summary>Wakes the game, opens the map and plays BLO from the pre-game popup that BLO's game
        /// button opens, with the tutorial box ticked or not.</summary>
        static Minigame Play(bool tutorial, bool tapToStart = false)
        {
            MinigameScene.Wake();
            MinigameScene.OpenMap();
            // Played as one of the tap-to-start games, whose scene holds GameStarterMain.
            if (tapToStart) Blo.autostart = false;
            MinigameScene.Click(MinigameScene.ButtonOfGame("BLO"));
            var popup = MinigameScene.PreGame;
            Host.Frames(20);
            Assert.True(popup.tutorialToggle.Selected); // a game not played yet offers its tutorial
            Assert.Equal("100", popup.goalText.parameters[0]);
            // The box starts ticked, so one click unticks it and the game starts without its
            // tutorial.
            if (!tutorial) MinigameScene.Click(popup.tutorialToggle);
            MinigameScene.Click(popup.playButton);
            // Waits up to 300 frames for both the BLO scene to be active and the game's Minigame
            // to be set.
            Assert.True(Host.RunUntil(() => ActiveScene == "BLO" && MinigameScene.Current != null, 300));
            Host.Frames(2);
            return MinigameScene.Current;
        }

        static void Press(Component owner, string button) { MinigameScene.Click(MinigameScene.ButtonOf(owner, button)); }

        static void Lose(Minigame game)
        {
            // With no score the 60-second clock runs out: at fifty frames a second that takes 3000
            // frames, and the limit is 3100.
            Assert.True(Host.RunUntil(() => game.continuePopup.gameObject.activeSelf, 3100));
            Assert.False(game.isRunning);
            // Thirty frames is 0.6 seconds at fifty a second, just past that wait.
            Host.Frames(30); // the continue button waits half a second
        }

        [Fact]
        public void ASessionFromThePreGamePopupEndsWithTheStarsOfItsScoreAndKeepsTheHighScore()
        {
            var game = Play(tutorial: true, tapToStart: true);
            Assert.True(game.isPlayingTutorial);
            Press(game.tutorialObject, "close");
            Host.Frames(25);
            game.tutorialObject.AnimationEnd(); // the event at the end of the HideTutorial clip
            // The tutorial hides within five frames of its clip's end event.
            Assert.True(Host.RunUntil(() => !game.tutorialObject.gameObject.activeSelf, 5));

            Host.Frames(50);
            Assert.False(game.isGameStarted);
            // Before the tap the clock stays at its full 60 seconds.
            Assert.Equal(60f, game.RemainingTime);
            MinigameScene.Tap();
            Assert.True(game.isGameStarted && game.isRunning);
            Host.Frames(50);
            // Fifty frames after the tap take one second off: 59 ± 0.1.
            Assert.InRange(game.RemainingTime, 58.9f, 59.1f);

            // 150 + 110 makes the 260 shown on the next line.
            game.ChangeScore(150);
            game.ChangeScore(110);
            Assert.Equal("260", game.pointsText.text);
            Assert.True(game.starsObjects[1].isOn);
            Assert.InRange(((UnityEngine.UI.Image)game.starsObjects[2].graphic).fillAmount, 0.03f, 0.04f);

            // About 59 seconds are left, roughly 2950 frames, so 3000 is enough.
            Assert.True(Host.RunUntil(() => game.summaryObject.gameObject.activeSelf, 3000));
            Assert.Equal(0f, game.RemainingTime);
            Host.Frames(300);
            var summary = game.summaryObject;
            Assert.Equal(2, summary.starsCount);
            Assert.Equal(260, summary.score);
            Assert.Equal(Vector3.one, summary.starsFill[1].localScale);
            Assert.Equal(Vector3.zero, summary.starsFill[2].localScale);
            Assert.True(summary.newHighscoreBadge.gameObject.activeSelf);
            Assert.Equal(0.31f, summary.rankProgress.progressBar.fillAmount, 2); // 31 of rank 2's 100
            Assert.Empty(Host.Errors);

            Assert.Equal(31u, Blo.gameExperience); // 10 + 20 for two stars, 10 points past 250 at 30/250
            Assert.NotEqual(260, Blo.sentHighScore); // passed to SocialManager, unsent: nobody is logged in
            // The restart and wake check that the score, stars, experience and play count came
            // from the save.
            GameHost.Restart();
            GameHost.Wake();
            Assert.Equal(260, Blo.highScore);
            Assert.Equal(2, Blo.totalStars);
            Assert.Equal(31u, Blo.gameExperience);
            Assert.Equal(1u, Blo.timesPlayed);
        }

        [Fact]
        public void PauseStopsTheClockResumeGoesOnAndLeavingReturnsToTheMap()
        {
            var game = Play(tutorial: false);
            // About two seconds of play before the pause.
            Host.Frames(100);
            Assert.True(game.isRunning);

            Press(game, "pauseButton");
            Assert.True(game.isGamePaused);
            float paused = game.RemainingTime;
            Host.Frames(100);
            // A hundred paused frames leave the clock exactly where it stopped.
            Assert.Equal(paused, game.RemainingTime);
            // The pause popup shows whole seconds after "0:", truncated: 57.6 seconds shows
            // "0:57".
            Assert.Equal("0:" + (int)paused, game.pausePopup.transform.Find("time").GetComponent<UnityEngine.UI.Text>().text);

            Press(game.pausePopup.transform, "resume");
            Host.Frames(50);
            Assert.False(game.isGamePaused);
            // Fifty frames after resuming take one second off, within 0.02.
            Assert.InRange(game.RemainingTime, paused - 1.02f, paused - 0.98f);

            var scenes = new List<string>();
            // Records each scene loaded from here on, to check the way back to the map.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => scenes.Add(scene.name);
            Press(game, "pauseButton");
            Press(game.pausePopup.transform, "map");
            Host.Frames(30);
            // Leaving asks a question first; its buttons get thirty frames before "yes" is
            // pressed.
            Press(game.pausePopup.transform, "yes");
            Assert.True(Host.RunUntil(() => ActiveScene == "main", 300));
            // Leaving goes through the loading scene, then main.
            Assert.Equal(new[] { "loading", "main" }, scenes);
            // Once the map is open, no minigame is current any more.
            Assert.Null(IslandsManager.Instance.currentGameObject);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void AfterALossTheContinuePopupSellsAddedTimeForGoldOrEndsTheGame()
        {
            var game = Play(tutorial: false);
            // Gold is read before any purchase, to measure what the continue costs.
            int gold = PlayerManager.Instance.GetGold();
            game.ChangeScore(20);

            Lose(game);
            // The price shown on the popup must be the shop's continue product price.
            int price = int.Parse(game.continuePopup.priceDisplay.text);
            Assert.Equal(ShopManager.Instance.continueGameProduct.price, price);
            Press(game.continuePopup, "continue");
            Host.Frames(2);
            Assert.Equal(gold - price, PlayerManager.Instance.GetGold());
            Assert.True(game.isRunning);
            // The bought time is defaultAddedTime, less what the two frames since used (under 0.1
            // s).
            Assert.InRange(game.RemainingTime, IslandsManager.Instance.defaultAddedTime - 0.1f, IslandsManager.Instance.defaultAddedTime);

            Lose(game);
            // The second loss is declined, which opens the summary: no stars for 20 points, and no
            // gold spent beyond the first continue.
            Press(game.continuePopup, "cancel");
            Host.Frames(2);
            Assert.True(game.summaryObject.gameObject.activeSelf);
            Assert.Equal(0, game.summaryObject.starsCount);
            Assert.Equal(gold - price, PlayerManager.Instance.GetGold());
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void WithTooLittleGoldGoingOnOpensTheShopsGoldOfferFirst()
        {
            var game = Play(tutorial: false);
            // This leaves exactly one gold, as checked below, which is too little to pay for the
            // continue.
            Assert.True(PlayerManager.Instance.BuyForGold(PlayerManager.Instance.GetGold() - 1));

            Lose(game);
            Press(game.continuePopup, "continue");
            Host.Frames(2);
            // Going on without enough gold opens the shop on its gold tab and hides the continue
            // popup.
            Assert.True(game.shop.gameObject.activeSelf);
            Assert.Equal((int)Shop2.ShopTab.Gold, game.shop.ActiveTab);
            Assert.False(game.continuePopup.gameObject.activeSelf);

            Press(game.shop, "close");
            // Closing the shop brings the continue popup back within ten frames, with the clock
            // still at zero and nothing bought.
            Assert.True(Host.RunUntil(() => game.continuePopup.gameObject.activeSelf, 10));
            Assert.False(game.shop.gameObject.activeSelf);
            Assert.Equal(0f, game.RemainingTime);
            Assert.Equal(1, PlayerManager.Instance.GetGold());
            Host.Frames(30);
            Press(game.continuePopup, "cancel");
            Host.Frames(2);
            Assert.True(game.summaryObject.gameObject.activeSelf);
            Assert.Empty(Host.Errors);
        }

        /// <summary>A time server on this machine: a free loopback port answering each request with the
        /// time in its Date header, until Dispose closes it.</summary>
        string StartTimeServer()
        {
            // Port 0 makes the system pick a free loopback port. Stopping the probe frees the port
            // for the HttpListener, whose prefix needs a fixed port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://127.0.0.1:" + port + "/";
            var server = timeServer = new HttpListener();
            server.Prefixes.Add(url);
            server.Start();
            // A background loop answers each request with an empty response that carries only the
            // Date header.
            Task.Run(async () =>
            {
                while (server.IsListening)
                {
                    HttpListenerContext context;
                    // Closing the listener in Dispose makes GetContextAsync throw, which ends the
                    // loop.
                    try { context = await server.GetContextAsync(); }
                    catch (Exception) { return; }
                    // "r" writes the RFC 1123 form that HTTP Date headers use.
                    context.Response.Headers["Date"] = DateTime.UtcNow.ToString("r");
                    context.Response.Close();
                }
            });
            return url;
        }

        /// <summary>Runs frames while a request to this machine is answered (at most ten seconds).</summary>
        static bool RunUntilAnswered(Func<bool> condition)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            // The limit is wall-clock time rather than frames, because the answer comes from the
            // server's thread. The 5 ms sleep gives it time to reply.
            while (!condition() && clock.Elapsed < TimeSpan.FromSeconds(10))
            {
                Host.Frame();
                System.Threading.Thread.Sleep(5);
            }
            // Checked once more, so a condition met at the last moment still counts.
            return condition();
        }

        /// <summary>The player presses the daily award chain's handle, pulls it half the screen down and lets it go.</summary>
        static void PullChain()
        {
            var handle = LoadDailyAward.instance.transform.Find("Button").GetComponent<EventTrigger>();
            // Screen y counts from the bottom, so three quarters of the height is near the top.
            Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height * 0.75f, 0);
            handle.OnPointerDown(new PointerEventData(EventSystem.current));
            // One frame at the start point, so the press registers there before the pointer moves.
            Host.Frame();
            // Moving to a quarter of the height pulls the handle down by half the screen.
            Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height * 0.25f, 0);
            Host.Frames(2);
            handle.OnPointerUp(new PointerEventData(EventSystem.current));
        }

        [Fact]
        public void OptionsSwitchMusicAndSoundsAndTheDailyAwardMachinePaysOnceADay()
        {
            InternetTimeDownloader.timeServerUrl = StartTimeServer();
            var uber = MinigameScene.Wake();
            var options = MinigameScene.Options();
            // Show is an enumerator, stepped once here to open the popup. After Close, the
            // MoveNext check below shows it has run to its end.
            var open = options.Show();
            open.MoveNext();
            Host.Frames(2);
            var music = MinigameScene.SwitchOf(options, "music");
            var sounds = MinigameScene.SwitchOf(options, "sounds");
            Assert.True(music.IsOn && sounds.IsOn);
            MinigameScene.Click(music);
            // Switching music off mutes the music source.
            Assert.True(uber.musicAudioSource.mute);
            MinigameScene.Click(sounds);
            uber.PlayUISound("clickDefault");
            // With sounds off a UI sound does not play; switched back on, the same sound plays.
            Assert.False(uber.uiAudioSource.isPlaying);
            MinigameScene.Click(sounds);
            uber.PlayUISound("clickDefault");
            Assert.True(uber.uiAudioSource.isPlaying);
            options.Close();
            Host.Frames(2);
            Assert.False(open.MoveNext());

            Assert.True(RunUntilAnswered(() => PlayerManager.Instance.HasInternetTime));
            var machine = MinigameScene.DailyAwards();
            Host.Frames(5);
            PullChain();
            // A pull lands the machine within 300 frames.
            Assert.True(Host.RunUntil(() => machine.state == Machine.State.Landed, 300));
            machine.goButton.Click();
            Assert.True(Host.RunUntil(() => machine.acceptButton.gameObject.activeSelf && machine.acceptButton.Interactable, 1000));
            // The multiplier text's first character is skipped and the rest parsed as the number.
            int multiplier = int.Parse(machine.displayMultiplier.text.Substring(1));
            machine.acceptButton.Click();
            // A first draw is always the first award: infinite lives, 5 minutes for each multiple.
            var left = PlayerManager.Instance.InfiniteLivesTimeLeft;
            Assert.InRange(left.TotalMinutes, 5 * multiplier - 0.1, 5 * multiplier);
            // Leaving the app and coming back dismisses the machine again, and pays nothing more.
            int payouts = GoogleAnalyticsV4.SentHits.OfType<EventHitBuilder>().Count(e => e.GetEventCategory() == "Daily Reward");
            // Pausing and resuming the app must not send another "Daily Reward" analytics event.
            Host.ApplicationPause(true);
            Host.ApplicationPause(false);
            Assert.Equal(payouts, GoogleAnalyticsV4.SentHits.OfType<EventHitBuilder>().Count(e => e.GetEventCategory() == "Daily Reward"));

            Host.Frames(60);
            // A second pull on the same day shows the come-back-tomorrow display, and a spin
            // offers no accept.
            PullChain();
            Assert.True(Host.RunUntil(() => machine.displayTommorrow.activeSelf, 300));
            machine.goButton.Click();
            Host.Frames(300);
            Assert.False(machine.acceptButton.gameObject.activeSelf);
            // The lives' time can only have run down, never been topped up.
            Assert.True(PlayerManager.Instance.InfiniteLivesTimeLeft <= left);
            Assert.Empty(Host.Errors);

            GameHost.Restart();
            MinigameScene.Wake();
            // After the restart the music stays off, today's award stays taken and the infinite
            // lives are still on.
            Assert.False(PlayerManager.Instance.ShouldPlayMusic);
            Assert.True(RunUntilAnswered(() => PlayerManager.Instance.HasInternetTime));
            Assert.False(PlayerManager.Instance.IsDailyRewardAvailable);
            Assert.True(PlayerManager.Instance.IsInfiniteLives);
        }
    }
}
