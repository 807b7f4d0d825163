// The additional island's map (start/Scenes.cs, "additional"), which no file of the game opens:
// the tests open it as SceneManager.GoToMap(MapSceneType.Additional) does. Its buttons and popup
// follow the internet time of the server's stand-in (stubs/GameServer, on a free loopback port);
// its HinaMatsuri plays from the popup, and a game out of its free days asks for an ad or its
// purchase (the ads' and billing's stand-ins).
using System;
using System.Linq;
using System.Threading;
using Assets.Minigames.Additional.HinaMatsuri.Scripts;
using IslandsManagerTypes;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static Start.Scenes;

namespace Game.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts from a fresh install.
    /// Dispose then puts back the server settings and restarts the host, so one test's server and
    /// dates do not reach the next.
    /// </summary>
    public class AdditionalIslandTests : IDisposable
    {
        /// <summary>
        /// Read when the instance is built, before StartServer overwrites both static settings, so
        /// that Dispose can restore them.
        /// </summary>
        readonly string serverAddress = ServerSDK.SDK.ServerAddress, timeServerUrl = InternetTimeDownloader.timeServerUrl;
        GameServer.Server server;

        public AdditionalIslandTests() { GameHost.FreshInstall(); }

        public void Dispose()
        {
            // Null when a test never started a server, or disposed of it and cleared the field, as
            // the test without internet time does before it starts one again.
            if (server != null) server.Dispose();
            ServerSDK.SDK.ServerAddress = serverAddress;
            InternetTimeDownloader.timeServerUrl = timeServerUrl;
            GameHost.Restart();
        }

        static string ActiveScene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

        static AdditionalGamePopup Popup { get { return UnityEngine.Object.FindObjectOfType<AdditionalGamePopup>(); } }

        static AdditionalGameData Hina { get { return IslandsManager.Instance.GetAdditonalGameData("HinaMatsuri"); } }

        /// <summary>
        /// Single throws unless exactly one AdditionalGameButton carries the game's name, so a
        /// missing or doubled button fails the test here.
        /// </summary>
        static AdditionalGameButton ButtonOf(string game) { return UnityEngine.Object.FindObjectsOfType<AdditionalGameButton>().Single(b => b.name == game); }

        /// <summary>The server on that port (a free one for 0), the settings pointing at it.</summary>
        void StartServer(int port = 0)
        {
            // Port 0 lets the server pick a free port. The server address and the internet time
            // URL are both set to the same address, so login and time answers come from one
            // server.
            server = new GameServer.Server(port);
            ServerSDK.SDK.ServerAddress = InternetTimeDownloader.timeServerUrl = server.Address;
        }

        /// <summary>Runs frames until the condition holds, giving the server's answers real time to come.</summary>
        static bool Await(Func<bool> condition)
        {
            // Each frame first sleeps 5 ms, so answers from the server's own thread can arrive
            // between frames; the condition is checked after the sleep.
            return Host.RunUntil(() => { Thread.Sleep(5); return condition(); }, 1000);
        }

        /// <summary>Wakes the game with the server's internet time.</summary>
        DateTime WakeOnline()
        {
            // The server must be up before the game wakes, so that the wake's request for internet
            // time finds it.
            StartServer();
            MinigameScene.Wake();
            // Waits until the game holds the server's time. The returned UtcNow is what the tests
            // set the free dates against.
            Assert.True(Await(() => PlayerManager.Instance.HasInternetTime));
            return PlayerManager.Instance.UtcNow;
        }

        /// <summary>Opens the additional island's map through the loading scene, the first start's
        /// welcome dismissed.</summary>
        static void OpenIsland()
        {
            // Goes through the loading scene as the game's own map change does, which is why up to
            // 300 frames are allowed for "additional" to become active.
            SceneManager.Instance.GoToMap(SceneManager.MapSceneType.Additional);
            Assert.True(Host.RunUntil(() => ActiveScene == "additional", 300));
            // A few frames let the new scene's objects start before the test reads them.
            Host.Frames(3);
            // The first start's welcome is hidden directly rather than closed through its buttons.
            UnityEngine.Object.FindObjectOfType<MainUI>().systemMessagesPopup.gameObject.SetActive(false);
        }

        static void Press(MessageBox box, string button)
        {
            // The box may open only after a server answer, hence Await rather than a fixed frame
            // count; the two frames after the click let its handler's effects show.
            Assert.True(Await(() => box.gameObject.activeSelf));
            MinigameScene.Click(MinigameScene.ButtonOf(box, button));
            Host.Frames(2);
        }

        /// <summary>The pre-game popup's play, the tutorial off, after the additional popup's button.</summary>
        static PreGamePopup ToPreGame(GameObject button)
        {
            // Twenty frames give the pre-game popup time to open after the click.
            MinigameScene.Click(button.GetComponentInChildren<Button>());
            Host.Frames(20);
            var preGame = MinigameScene.PreGame;
            // Clicked only while selected: an unconditional click would turn the tutorial on
            // whenever it starts off.
            if (preGame.tutorialToggle.Selected) MinigameScene.Click(preGame.tutorialToggle);
            return preGame;
        }

        /// <summary>
        /// Requires a current minigame as well as the scene's name, since callers go on to use
        /// MinigameScene.Current.
        /// </summary>
        static bool HinaOpen() { return ActiveScene == "HinaMatsuri" && MinigameScene.Current != null; }

        [Fact]
        public void TheIslandSelectsTheNewestActiveGameAndItsButtonsShowWhatTheInternetTimeMakesThem()
        {
            // Free dates are set from the server's time: Hina's free days began a day ago and end
            // in 90.5 minutes.
            var now = WakeOnline();
            var hina = Hina;
            hina.freeFrom = now.AddDays(-1);
            hina.freeUntil = now.AddMinutes(90.5);
            // An earlier month's game, played for two stars, its free days over; and one still to come.
            var games = IslandsManager.Instance.additionalIsland.games;
            // Setsubun's date is a month before Hina's, its free days ended 20 days ago, and it
            // was played once for two stars.
            games.Add("Setsubun", new AdditionalGameData { name = "Setsubun", specialDate = hina.specialDate.AddMonths(-1), freeFrom = now.AddDays(-30), freeUntil = now.AddDays(-20), timesPlayed = 1, totalStars = 2 });
            // Four months after Hina's date and free only from ten days ahead, so the island hides
            // it, as asserted below.
            games.Add("Tanabata", new AdditionalGameData { name = "Tanabata", specialDate = hina.specialDate.AddMonths(4), freeFrom = now.AddDays(10), freeUntil = now.AddDays(20) });
            OpenIsland();

            var hinaButton = ButtonOf("HinaMatsuri");
            var older = ButtonOf("Setsubun");
            // Hina, the newest game shown, is selected over Setsubun, a month older.
            Assert.True(hinaButton.IsSelected && !older.IsSelected);
            // In its free days Hina shows the free badge, with neither the new badge nor the lock.
            Assert.True(hinaButton.IsGameActive && hinaButton.freeStatus.activeSelf && !hinaButton.newStatus.activeSelf && !hinaButton.lockedObject.activeSelf);
            Assert.False(hinaButton.transform.Find("stars").gameObject.activeSelf);
            Assert.True(older.IsGameActive && !older.freeStatus.activeSelf && !older.newStatus.activeSelf);
            // Two stars of three: the first star image stays off and the other two are on.
            Assert.Equal(new[] { false, true, true }, older.transform.Find("stars").GetComponentsInChildren<Image>().Select(i => i.enabled));
            Assert.Null(GameObject.Find("Tanabata")); // the month of a game still to come hides

            var popup = Popup;
            Assert.EndsWith(" - Hina Matsuri", popup.gameTitle.text);
            Assert.StartsWith("Hina Matsuri, the dolls' festival", popup.gameDescription.GetComponent<Text>().text);
            // Not bought and in its free days, the popup offers buying and the demo play but not
            // the full play.
            Assert.True(popup.buyObject.activeSelf && popup.demoPlayObject.activeSelf && !popup.playObject.activeSelf);
            Assert.Equal("100", popup.priceText.text);
            // The 90.5 minutes left show as whole hours, then whole minutes: 1h 30m.
            Assert.Equal("1h 30m", popup.timer.GetComponent<Text>().text);
            // A fresh install has no login, so the login prompt shows.
            Assert.True(popup.loginObject.activeSelf);

            MinigameScene.Click(older);
            Assert.True(older.IsSelected && !hinaButton.IsSelected);
            // Selecting Setsubun, whose free days are over, hides the timer's row.
            Assert.False(popup.timer.transform.parent.gameObject.activeSelf);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void WithNoInternetTimeTheButtonsWaitForItAndRefreshWhenItComes()
        {
            StartServer();
            // A free port is taken and its server closed, so the game wakes pointing at an address
            // that does not answer.
            int port = new Uri(server.Address).Port;
            server.Dispose(); // nothing answers there yet
            server = null;
            MinigameScene.Wake();
            OpenIsland();
            var button = ButtonOf("HinaMatsuri");
            // After fifty frames with no answer, the button stays locked, inactive and unselected.
            Host.Frames(50);
            Assert.False(PlayerManager.Instance.HasInternetTime);
            Assert.True(button.lockedObject.activeSelf && !button.IsGameActive && !button.IsSelected);

            // The same port again, so the address the game already holds starts answering without
            // any change to the settings.
            StartServer(port);
            Assert.True(Await(() => button.IsGameActive));
            Assert.False(button.lockedObject.activeSelf);
            // Hina's free dates are not set in this test. With the server's time its state is
            // FreeEnded, so the popup offers the demo play.
            Assert.Equal(AdditionalGameData.State.FreeEnded, Hina.LastState);
            MinigameScene.Click(button);
            Assert.True(button.IsSelected);
            Assert.True(Popup.demoPlayObject.activeSelf);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void AFreeGamePlaysThroughItsRoundsToTheSummaryAndItsStarsShowOnItsButton()
        {
            var now = WakeOnline();
            var hina = Hina;
            // Three plays use up the free plays. With free days running from yesterday to
            // tomorrow, the badge still asks for no ad.
            hina.timesPlayed = 3; // its free plays are used up: its free days let it play without an ad
            hina.freeFrom = now.AddDays(-1);
            hina.freeUntil = now.AddDays(1);
            // The scene builder is replaced before the island opens, so loading HinaMatsuri also
            // builds its game under game_elementparent; other scenes build as usual.
            Host.BuildScene = scene =>
            {
                MinigameScene.Build(scene);
                if (scene == "HinaMatsuri") HinaMatsuri(MinigameScene.Current.transform.Find("game_elementparent").gameObject);
            };
            OpenIsland();
            var preGame = ToPreGame(Popup.demoPlayObject);
            Assert.False(preGame.gameOfTheDayBadge.HasToWatchAd);
            MinigameScene.Click(preGame.playButton);
            Assert.True(Host.RunUntil(HinaOpen, 300));
            Assert.True(Host.RunUntil(() => MinigameScene.Current.isRunning, 300));

            var controller = UnityEngine.Object.FindObjectOfType<MinigameController>();
            int expected = 0;
            // Two rounds, with two portraits to find and then three: the same counts the
            // controller's rounds are given in HinaMatsuri below.
            foreach (int portraits in new[] { 2, 3 })
                for (int i = 0; i < portraits; i++)
                {
                    Host.Frames(60); // the hint fades to the next portrait; a new round's portraits show
                    // The portraits on show are those whose colliders are on. Exactly one of them
                    // must match the hint's sprite, or Single throws.
                    var shown = UnityEngine.Object.FindObjectsOfType<PortraitsContainer>().Where(c => c.GetComponent<Collider2D>().enabled).ToArray();
                    var target = shown.Single(c => c.ActivePortrait == controller.SelectedPortrait.sprite);
                    if (portraits == 2 && i == 0)
                    {
                        // Only the first pick of the first round clicks a wrong portrait first,
                        // and the time left must fall by exactly one second, checked to three
                        // decimals.
                        float left = controller.TimeLeft;
                        shown.First(c => c != target).SendMessage("OnMouseDown"); // a wrong portrait costs a second
                        Assert.Equal(left - 1, controller.TimeLeft, 3);
                    }
                    // Read before the round's last good click, which ends the round: whole seconds
                    // left times the bonus per second, so 6.7 s left adds 6 times that bonus.
                    if (i == portraits - 1) expected += Mathf.FloorToInt(controller.TimeLeft) * controller.BonusScorePerSecondsLeft;
                    target.SendMessage("OnMouseDown");
                    // Each good click, the last one included, adds the single-click bonus.
                    expected += controller.SingleClickScoreBonus;
                }
            Assert.Equal(expected, MinigameScene.Current.GetScore());

            var summary = MinigameScene.RunToSummary(); // the third round's time runs out
            // The run's score becomes the high score, and the game's stars reach 3.
            Assert.Equal(expected, hina.highScore);
            Assert.Equal(3, hina.totalStars);
            MinigameScene.Click(MinigameScene.ButtonOf(summary, "close"));
            // Closing the summary returns to the island, whose Hina button then shows all three
            // stars.
            Assert.True(Host.RunUntil(() => ActiveScene == "additional", 300));
            Host.Frames(3);
            Assert.True(ButtonOf("HinaMatsuri").transform.Find("stars").GetComponentsInChildren<Image>().All(i => i.enabled));
            Assert.Empty(Host.Errors);
        }

        /// <summary>HinaMatsuri's objects: the controller with two rounds (two portraits in ten seconds,
        /// then three), the hint's portrait, the time bar, the hint's particles, the score's text and
        /// the sounds; two rows (LineShuffler) of three portraits, each with its own two pictures and
        /// its good click's animation (half a second).</summary>
        static void HinaMatsuri(GameObject parent)
        {
            // Everything is built under this object, which is activated only at the end, so the
            // components' start-up messages run after every reference is set.
            var go = Inactive(parent, "hina");
            var controller = go.AddComponent<MinigameController>();
            // Ten seconds per round: two portraits to find, then three, matching the test's loop.
            controller.Rounds = new[] { new Round { PortraitsToClick = 2, RoundTime = 10 }, new Round { PortraitsToClick = 3, RoundTime = 10 } };
            controller.SelectedPortrait = Child(go, "hint").AddComponent<Image>();
            controller.ProgressBar = Child(go, "time").AddComponent<Image>();
            var particles = Inactive(go, "particles").AddComponent<ParticleSystem>();
            particles.duration = 0.4f;
            controller.PortraitSwapParticles = new[] { particles };
            controller.ScoreChangeText = Inactive(go, "scoreChange").AddComponent<Text>();
            // The four sounds, each on its own child, are assigned below in this order.
            var sounds = Array.ConvertAll(new[] { "good", "bad", "timer", "round" }, name => Child(go, name).AddComponent<AudioSource>());
            controller.GoodClickSound = sounds[0];
            controller.BadClickSound = sounds[1];
            controller.TimerSound = sounds[2];
            controller.RoundFinishSound = sounds[3];
            for (int row = 0; row < 2; row++)
            {
                var line = Child(go, "row" + row);
                for (int i = 0; i < 3; i++)
                {
                    var portrait = Child(line, "portrait" + i, typeof(SpriteRenderer), typeof(BoxCollider2D));
                    portrait.transform.localPosition = new Vector3(200 * i, 300 * row, 0);
                    var container = portrait.AddComponent<PortraitsContainer>();
                    // Each portrait gets two sprites of its own to pick from.
                    container.PossibleSprites = Sprites(2);
                    container.ClickAnimationColor = Color.red;
                    var animator = Inactive(portrait, "goodClick").AddComponent<Animator>();
                    animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = "NewAnimation", length = 0.5f } } };
                }
                // The shuffler is added only after its row's three portraits exist.
                line.AddComponent<LineShuffler>();
            }
            go.SetActive(true);
        }

        [Fact]
        public void AGameOutOfItsFreeDaysAsksForAnAdBeforeItPlays()
        {
            // Hina's free dates stay as the install gives them, and three plays use up the free
            // plays, so the game needs an ad.
            WakeOnline();
            Hina.timesPlayed = 3;
            OpenIsland();
            // With no free days, the timer's row is hidden.
            Assert.False(Popup.timer.transform.parent.gameObject.activeSelf);
            var preGame = ToPreGame(Popup.demoPlayObject);
            Assert.True(preGame.gameOfTheDayBadge.adsImage.enabled);
            MinigameScene.Click(preGame.playButton);
            // Ten frames short of the ad's length in frames: a 3 s ad at 0.02 s a frame gives 150
            // - 10 = 140 frames, and the scene must still be the island.
            Host.Frames((int)(Advertisement.AdLength / Host.frameTime) - 10);
            Assert.Equal("additional", ActiveScene); // the ad is still playing
            // Once the ad ends, the game opens within 400 frames.
            Assert.True(Host.RunUntil(HinaOpen, 400));
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void AGameIsBoughtForGoldAndTooLittleGoldOpensTheGoldShopWhosePackTheStoreSellsWhenPaid()
        {
            WakeOnline();
            Hina.timesPlayed = 3;
            OpenIsland();
            var ui = UnityEngine.Object.FindObjectOfType<MainUI>();
            var popup = Popup;
            var player = PlayerManager.Instance;
            int gold = player.GetGold();
            // The price is 100, so the test needs less gold than that for buying to open the gold
            // shop first.
            Assert.True(gold < 100);
            MinigameScene.Click(popup.buyObject.GetComponentInChildren<Button>());
            Host.Frames(2);
            Assert.Equal("Buy this game for gold?", ui.messageBox.text.text);
            Press(ui.messageBox, "yes");

            var shop = ui.mainMap.shop; // 50 gold is not enough: the gold shop opens
            // The shop's entries arrive after loading; the test waits until the shop shows and its
            // loading object is gone.
            Assert.True(Await(() => shop.gameObject.activeSelf && !shop.loading.activeSelf));
            Host.Frame();
            // The pack picked is the one whose description's second parameter is "100".
            var pack = shop.entriesContainer.GetComponentsInChildren<Shop2Entry>().Single(e => e.description.parameters[1] == "100");
            // The approval is set before the buy is clicked, so the store accepts the "gold_small"
            // purchase.
            UnityPurchasing.TestApprovePurchase("gold_small");
            MinigameScene.Click(pack.buy);
            Press(shop.messageBox, "ok");
            // The pack adds 100 gold, so 50 becomes 150.
            Assert.Equal(gold + 100, player.GetGold());
            MinigameScene.Click(MinigameScene.ButtonOf(shop, "close"));
            Host.Frames(30);

            Assert.Equal("Buy this game for gold?", ui.messageBox.text.text); // asked again, now with the gold
            Press(ui.messageBox, "yes");
            Assert.Equal("Thank you for your purchase!", ui.messageBox.text.text);
            Press(ui.messageBox, "ok");
            // The 100-gold price is taken, leaving the starting amount: 50 + 100 - 100 = 50.
            Assert.Equal(gold, player.GetGold());
            Assert.True(Hina.IsBought);
            // Once the game is bought, only the full play shows.
            Assert.True(popup.playObject.activeSelf && !popup.buyObject.activeSelf && !popup.demoPlayObject.activeSelf);

            var preGame = ToPreGame(popup.playObject);
            // A bought game asks for no ad, even with its free plays used up.
            Assert.False(preGame.gameOfTheDayBadge.HasToWatchAd);
            MinigameScene.Click(preGame.playButton);
            Assert.True(Host.RunUntil(HinaOpen, 300));
            Assert.Empty(Host.Errors);
        }
    }
}
