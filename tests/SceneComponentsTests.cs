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
        readonly int width = Screen.width, height = Screen.height;

        public SceneComponentsTests() { GameHost.FreshInstall(); }

        public void Dispose()
        {
            Screen.SetResolution(width, height, true); // the device's screen, which some tests change
            GameHost.Restart();
        }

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
            player.graphicsQuality = GameGraphicsQuality.NotSet; // a player whose quality was never measured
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

        static UnityEngine.Sprite Block(int width, int height)
        {
            return UnityEngine.Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), 1);
        }

        static T Under<T>(GameObject parent, string name, params Type[] components) where T : UnityEngine.Component
        {
            return Child(parent, name, components).AddComponent<T>();
        }

        /// <summary>A scrolling view and a runner's camera in a minigame's scene: the touch-dragged
        /// camera kept inside its world's bounds, and the camera that keeps a horizontal size, follows
        /// the runner along x and comes back on a restart, with the strip of pictures that repeats
        /// under it.</summary>
        [Fact]
        public void CamerasScrollInsideTheirBoundsAndFollowTheRunnerWithItsRepeatingStrip()
        {
            GameObject world = null, runner = null;
            TigerRepeatElement strip = null;
            var game = MinigameScene.Play("BLO", elements =>
            {
                world = Child(elements, "world");
                world.AddComponent<HierarchyBounds>();
                Under<SpriteRenderer>(world, "ground").sprite = Block(4000, 2000);
                var limited = Under<LimitedCamera>(elements, "scrollCamera", typeof(Camera), typeof(TouchCamera));
                limited.bounds = world.GetComponent<HierarchyBounds>();
                limited.enforceCamera = LimitedCamera.EnforceCameraRatio.Vertical;

                runner = Child(elements, "runner");
                var follow = Under<CameraHorizontalFollow>(elements, "runnerCamera", typeof(Camera), typeof(CameraHorizontalSize));
                follow.followObject = runner.transform;
                strip = Under<TigerRepeatElement>(elements, "strip");
                strip.camera = follow.GetComponent<Camera>();
                for (int i = 0; i < 3; i++) Under<SpriteRenderer>(strip.gameObject, "part" + i).sprite = Block(1000, 100);
            });
            var scroll = UnityEngine.Object.FindObjectOfType<TouchCamera>().transform;
            var camera = strip.camera;

            // The scroll view's height is its world's; a drag far right stops at the world's edge.
            Assert.Equal(1000, scroll.GetComponent<Camera>().orthographicSize);
            float edge = 2000 - 1000f * Screen.width / Screen.height;
            Input.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Began });
            Host.Frame();
            Input.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Moved, deltaPosition = new Vector2(-5000, 300) });
            Host.Frame();
            Assert.Equal(new Vector2(edge, -1), (Vector2)scroll.position);
            // A second finger scrolls nothing while the first one holds the view.
            Input.SetTouches(new Touch { fingerId = 1, phase = TouchPhase.Began }, new Touch { fingerId = 0, phase = TouchPhase.Ended });
            Host.Frame();
            Input.SetTouches(new Touch { fingerId = 1, phase = TouchPhase.Moved, deltaPosition = new Vector2(500, 0) });
            Host.Frame();
            Assert.Equal(edge, scroll.position.x);
            Input.SetTouches();

            // The runner's camera shows 960 either side whatever the screen, and follows along x only.
            Assert.Equal(960 * Screen.height / Screen.width, camera.orthographicSize);
            Screen.SetResolution(Screen.height, Screen.width, true);
            Host.Frame();
            Assert.Equal(960 * Screen.height / Screen.width, camera.orthographicSize);
            var start = camera.transform.position;
            runner.transform.position = new Vector3(3000, 500, 0);
            Host.Frames(3);
            Assert.Equal(start + new Vector3(3000, 0, 0), camera.transform.position);
            // The strip's parts that fell off the left are laid on after the last, one a frame.
            var parts = strip.GetComponentsInChildren<SpriteRenderer>().Select(r => r.transform.position.x).OrderBy(x => x);
            Assert.Equal(new[] { start.x + 40 + 1000, start.x + 40 + 2000, start.x + 40 + 3000 }, parts);

            game.RestartGame(); // the camera goes back at once, before the runner's own restart
            Assert.Equal(start, camera.transform.position);
            Assert.Empty(Host.Errors);
        }

        /// <summary>The pause popup's spacers show in their orientation only; the map's messages badge
        /// fits its count's text with its padding, at least its minimum size.</summary>
        [Fact]
        public void PartsShowInTheirOrientationAndTheBadgeFitsItsText()
        {
            var game = MinigameScene.Play("BLO", null); // an upright game
            MinigameScene.Click(MinigameScene.ButtonOf(game, "pauseButton"));
            Host.Frame();
            var buttons = game.pausePopup.GetComponent<PopupPauseGame>().buttonContainer.transform;
            Assert.False(buttons.Find("space1").gameObject.activeSelf);
            Assert.True(buttons.Find("space2").gameObject.activeSelf);

            GameHost.Restart();
            MinigameScene.Wake();
            MinigameScene.OpenMap();
            var fit = UnityEngine.Object.FindObjectOfType<MainMap>().messagesText.transform.parent.GetComponent<FitImageToText>();
            fit.gameObject.SetActive(true); // as the map shows it with messages
            Host.Frame();
            fit.SourceText.rectTransform.sizeDelta = new Vector2(100, 30); // the text's layout, fitted to "12"
            Host.Frame();
            var badge = fit.GetComponent<RectTransform>().rect.size;
            Assert.Equal(new Vector2(140, 60), badge); // 100 + 24 + 16 wide; 30 + 20 is under the minimum 60
            Assert.Equal(new Vector2(4, 0), (Vector2)fit.SourceText.transform.localPosition);
            Assert.Empty(Host.Errors);
        }

        /// <summary>A caught fly's trail leaves the fly and goes once its last particle dies; an
        /// explosion goes when its animator leaves the explosion's state.</summary>
        [Fact]
        public void ParticlesAndExplosionsDestroyThemselvesWhenTheyAreDone()
        {
            MinigameScene.Play("HC", MissingClassScenes.Hc);
            HC_Enemy fly = null;
            Assert.True(Host.RunUntil(() => (fly = UnityEngine.Object.FindObjectsOfType<HC_Enemy>().FirstOrDefault(e => e.gameObject.activeInHierarchy)) != null, 150));
            var trail = fly.GetComponentInChildren<ParticleSystem>();
            trail.Play(); // on awake, as the scene's system plays
            Host.Frames(20);
            Input.mousePosition = Camera.main.WorldToScreenPoint(fly.transform.position);
            UnityEngine.Object.FindObjectOfType<HC_ClickArea>().SendMessage("OnMouseDown");
            Assert.True(Host.RunUntil(() => trail.transform.parent == null, 200)); // caught by the tongue
            Assert.True(trail.particleCount > 0 && trail.emissionRate == 0);
            Assert.True(Host.RunUntil(() => trail == null, 51)); // its last particles live a second

            var explosion = new GameObject("explosion", typeof(Animator));
            explosion.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController
            {
                animationClips = new[] { new AnimationClip { name = "explode", length = 0.5f } },
                exits = { { "explode", "done" } },
                behaviours = { { "explode", new StateMachineBehaviour[] { new DestroyExplosionOnFinish() } } },
            };
            Host.Frames(20);
            Assert.True(explosion != null);
            Assert.True(Host.RunUntil(() => explosion == null, 6)); // the clip's end
            Assert.Empty(Host.Errors);
        }

        /// <summary>The map's audio submenu shows its buttons and hides them again; each button switches
        /// its own part of the audio and shows it by its icon.</summary>
        [Fact]
        public void TheAudioSubmenuShowsItsButtonsAndEachSwitchesItsPartOfTheAudio()
        {
            MinigameScene.Wake();
            MinigameScene.OpenMap();
            var submenu = UnityEngine.Object.FindObjectOfType<Submenu>();
            var music = submenu.Buttons[0].GetComponent<AudioButton>();
            var sounds = submenu.Buttons[1].GetComponent<AudioButton>();
            Assert.False(submenu.Buttons[0].activeSelf);
            MinigameScene.Click(MinigameScene.ButtonOf(submenu, "audio"));
            Host.Frames(30);
            Assert.True(submenu.Background.activeSelf && submenu.Buttons.All(b => b.activeSelf));
            Assert.Equal(Vector3.one, submenu.Buttons[1].transform.localScale);
            Assert.Equal(GameAudioSettings.SoundsAndMusic, PlayerManager.Instance.GetAudioSettings());
            Assert.Same(music.Options[0].audioIcon, music.Icon.sprite);

            MinigameScene.Click(submenu.Buttons[0].GetComponent<UnityEngine.UI.Button>());
            Assert.Equal(GameAudioSettings.Sounds, PlayerManager.Instance.GetAudioSettings());
            Assert.Same(music.Options[1].audioIcon, music.Icon.sprite);
            Assert.Same(sounds.Options[0].audioIcon, sounds.Icon.sprite);
            MinigameScene.Click(submenu.Buttons[1].GetComponent<UnityEngine.UI.Button>());
            Assert.Equal(GameAudioSettings.NoAudio, PlayerManager.Instance.GetAudioSettings());
            MinigameScene.Click(submenu.Buttons[0].GetComponent<UnityEngine.UI.Button>());
            Assert.Equal(GameAudioSettings.Music, PlayerManager.Instance.GetAudioSettings());
            Assert.Same(music.Options[0].audioIcon, music.Icon.sprite);

            MinigameScene.Click(MinigameScene.ButtonOf(submenu, "audio"));
            Host.Frames(30);
            Assert.False(submenu.Background.activeSelf || submenu.Buttons.Any(b => b.activeSelf));
            Assert.Empty(Host.Errors);
        }
    }
}
