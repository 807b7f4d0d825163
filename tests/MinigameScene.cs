// The host's part for the minigame frame: the objects that a minigame's scene (its MinigameLoader
// and the prefabs it makes: the Minigame with its popups, the shop, the message box, the scores and
// the cloud indicator) and the daily award machine hold, with the inspector fields and the children
// that their classes read and look up, beside the start example's scenes (start/Scenes.cs: the map
// with its game buttons and pre-game popup, the shop, the message box, the options popup). Buttons
// call what the scene's inspector wires to them (persistent calls, which Instantiate copies). Art is left blank.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Start.Scenes;
using static UnityEditor.Events.UnityEventTools;

namespace Game.Tests
{
    static class MinigameScene
    {
        public const string Island = "island1";

        static string ActiveScene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

        /// <summary>The game that the open minigame scene plays.</summary>
        public static Minigame Current { get { return IslandsManager.Instance.currentGameObject; } }

        /// <summary>The first scene's managers (start/Scenes.cs), then a few frames.</summary>
        public static UberManager Wake()
        {
            var uber = Start.Scenes.BuildUberManager();
            Host.BuildScene = Build;
            Host.Frames(3);
            return uber;
        }

        /// <summary>Builds the objects of a scene that the game has just opened: the start example's
        /// scenes (loading, the map and its islands' parts), and the minigame scenes, named after
        /// their games.</summary>
        public static void Build(string scene)
        {
            Start.Scenes.Build(scene);
            if (GameData(scene) != null)
                Minigame(scene);
        }

        /// <summary>The data of a game of the map's islands, by its name (its scene's name).</summary>
        public static IslandsManager.GameData GameData(string game)
        {
            foreach (var island in IslandsManager.Instance.islands.Values)
                if (island.games.ContainsKey(game)) return island.games[game];
            IslandsManagerTypes.AdditionalGameData additional;
            return IslandsManager.Instance.additionalIsland.TryGetGameData(game, out additional) ? additional : null;
        }

        /// <summary>The game's own objects in its scene, built by the game's test: under the loader's
        /// game_elementparent (which the loader moves into the minigame's) or at the scene's top.</summary>
        static Action<GameObject> gameObjects;

        /// <summary>Wakes the game, opens the map where the game's island is (reached: see Reach) and
        /// plays the game from the pre-game popup that its game button opens (tutorial off), its scene
        /// holding the objects that gameObjects builds; runs until the game is open.</summary>
        public static Minigame Play(string game, Action<GameObject> gameObjects)
        {
            Wake();
            Reach((IslandsManagerTypes.IslandData)GameData(game).island);
            OpenMap();
            MinigameScene.gameObjects = gameObjects;
            Click(ButtonOfGame(game));
            Host.Frames(20);
            if (PreGame.tutorialToggle.Selected) Click(PreGame.tutorialToggle);
            Click(PreGame.playButton);
            if (!Host.RunUntil(() => ActiveScene == game && Current != null, 300)) throw new InvalidOperationException(game + " did not open");
            Host.Frames(2);
            return Current;
        }

        /// <summary>Runs frames until the game's summary shows (at most maxFrames), declining the
        /// continue popup if the game offers one.</summary>
        public static Summary RunToSummary(int maxFrames = 4000)
        {
            var game = Current;
            if (!Host.RunUntil(() => game.summaryObject.gameObject.activeSelf || game.continuePopup.gameObject.activeSelf, maxFrames))
                throw new InvalidOperationException("neither the continue popup nor the summary showed");
            if (!game.summaryObject.gameObject.activeSelf)
            {
                Host.Frames(30); // the continue popup's buttons wait half a second
                Click(ButtonOf(game.continuePopup, "cancel"));
                Host.Frames(2);
            }
            Host.Frames(300);
            return game.summaryObject;
        }

        /// <summary>The player's progress up to an island, as the game keeps it: each island on the
        /// way unlocked (as IslandUnlock unlocks one) and its unlock already shown, and the map left
        /// at that island's part (as MapPositionSaver keeps it), so the map opens with its buttons.</summary>
        public static void Reach(IslandsManagerTypes.IslandData island)
        {
            int parts = 0;
            for (var i = island; i != null; i = i.GetParentIsland(), parts++)
            {
                if (i.GetParentIsland() != null) i.Unlock();
                i.wasUnlocked = true;
            }
            IslandsManager.Instance.mapPosition = (parts - 1) * MapPartHeight;
        }

        /// <summary>The game's button on the open map, once its island's part is on the map (runs
        /// frames until it is).</summary>
        public static GameButton ButtonOfGame(string game)
        {
            GameButton found = null;
            if (!Host.RunUntil(() => (found = UnityEngine.Object.FindObjectsOfType<GameButton>().FirstOrDefault(b => b.name == game && b.GameData != null && b.GetComponentInParent<Island>() != null)) != null, 300))
                throw new InvalidOperationException("no button of " + game + " on the map");
            return found;
        }

        /// <summary>Opens the main map through the loading scene, as the game does.</summary>
        public static void OpenMap()
        {
            SceneManager.Instance.GoToMap(SceneManager.MapSceneType.Main);
            if (!Host.RunUntil(() => ActiveScene == "main", 300)) throw new InvalidOperationException("the map did not open");
            Host.Frames(3);
        }

        public static void Click(Button button) { button.OnPointerClick(new PointerEventData(EventSystem.current)); }

        public static void Click(IPointerClickHandler target) { target.OnPointerClick(new PointerEventData(EventSystem.current)); }

        /// <summary>A tap: the mouse button goes down for a frame and up again.</summary>
        public static void Tap()
        {
            Input.SetMouseButton(0, true);
            Host.Frame();
            Input.SetMouseButton(0, false);
            Host.Frame();
        }

        /// <summary>The open map's pre-game popup.</summary>
        public static PreGamePopup PreGame { get { return UnityEngine.Object.FindObjectOfType<MainUI>().preGamePopup.GetComponent<PreGamePopup>(); } }

        /// <summary>A minigame scene: its MinigameLoader with the prefabs it makes and, in its
        /// game_elementparent, the game's tap-to-start object (GameStarterMain and its worker, its
        /// hint pulsing while the game runs).</summary>
        static void Minigame(string game)
        {
            var prefabs = new GameObject("prefabs");
            prefabs.SetActive(false);

            var go = new GameObject("MinigameLoader");
            go.SetActive(false);
            var loader = go.AddComponent<MinigameLoader>();
            loader.island = GameData(game).island.name;
            loader.game = game;
            loader.minigamePrefab = MinigamePrefab(prefabs);
            loader.shopPrefab = Shop(prefabs).gameObject;
            loader.messageBoxPrefab = MessageBox(prefabs, "messageBox").gameObject;
            loader.scoresPrefab = Scores(prefabs, "scores").gameObject;
            loader.scoresPrefab.SetActive(true);
            loader.cloudSyncPrefab = CloudIndicator(prefabs).gameObject;

            var elements = Child(go, "game_elementparent");
            var starter = Child(elements, "starter");
            var worker = starter.AddComponent<GameStarterWorker>();
            worker.enabled = false;
            starter.AddComponent<GameStarterMain>().worker = worker;
            Child(starter, "hint").AddComponent<WaveScale>().amplitude = new Vector3(0.1f, 0.1f, 0);
            if (gameObjects != null) gameObjects(elements);
            gameObjects = null;
            go.SetActive(true);
        }

        /// <summary>The button of that name below owner, shown or hidden.</summary>
        public static Button ButtonOf(Component owner, string name)
        {
            foreach (var button in owner.GetComponentsInChildren<Button>(true))
                if (button.name == name) return button;
            throw new InvalidOperationException("no button " + name + " in " + owner.name);
        }

        /// <summary>The Minigame prefab: a canvas with the game's score, clock, star bar, pause button
        /// and input field, its tutorial, pause, continue and summary popups (hidden), and in its game
        /// root the QueryPerformance that measures a play's frame rate.</summary>
        static GameObject MinigamePrefab(GameObject prefabs)
        {
            var go = Child(prefabs, "Minigame", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
            go.AddComponent<InputManager>().enabled = false;
            var minigame = go.AddComponent<Minigame>();
            var root = Child(go, "game_elementparent");
            root.tag = "GameRoot";
            Child(root, "queryPerformance").AddComponent<QueryPerformance>();
            minigame.pointsText = Label(go, "points");

            var template = Inactive(go, "templateText");
            template.AddComponent<Image>();
            var templateLabel = Child(template, "text");
            templateLabel.AddComponent<Text>();
            templateLabel.AddComponent<Outline8>();
            minigame.templateText = template;

            var time = Child(go, "time");
            time.AddComponent<AudioSource>().clip = new AudioClip { name = "lastSeconds", length = 6 };
            Label(time, "clock");
            Label(time, "bonus").gameObject.AddComponent<Animator>();
            minigame.timeObject = time;

            var stars = Child(go, "stars");
            minigame.starsObjects = new Toggle[3];
            for (int i = 0; i < 3; i++)
            {
                var star = Child(stars, "star" + (i + 1));
                var toggle = star.AddComponent<Toggle>();
                var fill = Child(star, "fill");
                toggle.graphic = fill.AddComponent<Image>();
                fill.AddComponent<Animator>();
                var bg = Child(star, "bg");
                bg.AddComponent<Animator>();
                Child(bg, "checked").AddComponent<Animator>();
                minigame.starsObjects[i] = toggle;
            }

            var pauseButton = Button(go, "pauseButton", minigame.PauseGame);
            minigame.pauseInputField = Child(go, "pauseInput").AddComponent<BoxCollider2D>();
            minigame.tutorialObject = Tutorial(go, minigame);
            minigame.pausePopup = Pause(go);
            AddBoolPersistentListener(pauseButton.onClick, minigame.pausePopup.SetActive, true);
            minigame.continuePopup = Continue(go);
            minigame.summaryObject = Summary(go, minigame);
            return go;
        }

        /// <summary>The tutorial: its message, scroll bar and close button; the HideTutorial clip's event
        /// calls AnimationEnd.</summary>
        static MGTutorial Tutorial(GameObject parent, Minigame minigame)
        {
            var go = Inactive(parent, "tutorial");
            go.AddComponent<Animator>();
            var tutorial = go.AddComponent<MGTutorial>();
            tutorial.Text = Start.Scenes.Text<ParametrizedTranslateText>(go, "message", "tutorial", "game");
            Child(go, "scroll").AddComponent<Scrollbar>();
            Button(go, "close", minigame.EndTutorial);
            return tutorial;
        }

        static GameObject Pause(GameObject parent)
        {
            var go = Inactive(parent, "pause");
            var pause = go.AddComponent<PopupPauseGame>();
            var buttons = Child(go, "buttons");
            Button(buttons, "resume", pause.ResumeGame);
            pause.RetryButton = Button(buttons, "retry", pause.RestartGame);
            Child(buttons, "space1").AddComponent<VisibleInOrientation>().orientation = VisibleInOrientation.Orientation.Horizontal;
            Child(buttons, "space2").AddComponent<VisibleInOrientation>().orientation = VisibleInOrientation.Orientation.Vertical;
            pause.BackToMapButton = Button(buttons, "map", pause.ExitToMap);
            Start.Scenes.Label(go, "time").gameObject.AddComponent<TimeUpdate>();
            var question = Child(buttons, "question");
            var layout = question.AddComponent<LayoutElement>();
            layout.minWidth = 400;
            layout.minHeight = 200;
            var box = Child(question, "box");
            pause.questionBoxYesImage = Button(box, "yes", pause.QuestionBoxYes).GetComponent<Image>();
            Button(box, "no", pause.QuestionBoxNo);
            pause.buttonContainer = buttons;
            pause.questionBox = question;
            pause.YesIcon = Sprites(2);
            return go;
        }

        static PopupContinue Continue(GameObject parent)
        {
            var go = Inactive(parent, "continue");
            var popup = go.AddComponent<PopupContinue>();
            Button(go, "background", popup.Dissmiss);
            popup.countdownDisplay = Label(go, "countdown");
            popup.priceDisplay = Label(go, "price");
            popup.continueButton = Button(go, "continue", popup.Continue);
            Button(go, "cancel", popup.Cancel);
            return popup;
        }

        static Summary Summary(GameObject parent, Minigame minigame)
        {
            var go = Inactive(parent, "summary");
            go.AddComponent<Animator>();
            go.AddComponent<UberManagerWrapper>();
            var summary = go.AddComponent<Summary>();
            summary.scoreText = Label(go, "score");
            summary.gameNameText = BestFit(go, "name");
            var badge = Child(go, "highscoreBadge");
            summary.newHighscoreBadge = badge.AddComponent<Image>();
            summary.newHighscoreText = Label(badge, "text");
            var goal = Child(go, "goal");
            summary.nextGoalText = Start.Scenes.Text<ParametrizedTranslateText>(goal, "text", "summary", "goal");
            summary.goalStars = Children(goal, "star", 3);
            summary.lostObjects = new[] { LoseLife(go) };
            summary.wonObjects = new[] { Child(go, "won") };
            summary.playButton = Button(go, "play");
            AddBoolPersistentListener(summary.playButton.onClick, minigame.TryRestartGame, false);
            summary.CloseButton = Button(go, "close");
            AddBoolPersistentListener(summary.CloseButton.onClick, minigame.QuitGame, true);
            summary.starsFill = Array.ConvertAll(Children(Child(go, "stars"), "fill", 3), s => s.transform);
            summary.rateButtonObject = Button(go, "rate", summary.RateGame).gameObject;
            summary.rateScreen = RateScreen(parent);
            summary.rankProgress = Rank(go);
            summary.gameOfTheDayBadge = Badge(go);
            return summary;
        }

        /// <summary>The rate screen (hidden): the challenge and fun sliders (five steps) with their
        /// labels, the shade over the rate button until a slider moves, and the close button.</summary>
        static RateScreen RateScreen(GameObject parent)
        {
            var go = Inactive(parent, "rateScreen");
            var screen = go.AddComponent<RateScreen>();
            screen.audioName = "clickDefault";
            screen.difficultyScrollbar = Child(go, "challenge").AddComponent<Scrollbar>();
            screen.funScrollbar = Child(go, "fun").AddComponent<Scrollbar>();
            for (int i = 0; i < 2; i++)
            {
                var bar = i == 0 ? screen.difficultyScrollbar : screen.funScrollbar;
                bar.numberOfSteps = 5;
                bar.value = 0.5f;
                AddIntPersistentListener(bar.onValueChanged, screen.RatingCheckerHandle, i);
                AddVoidPersistentListener(bar.onValueChanged, screen.RatingChanged);
            }
            screen.translationsChallenge = Start.Scenes.Text<TranslateText>(go, "challengeText", "rateUs", "difficulty2");
            screen.translationsFun = Start.Scenes.Text<TranslateText>(go, "funText", "rateUs", "fun2");
            screen.disabledObject = Child(go, "disabled");
            screen.rateButton = Button(go, "rate", screen.Rate).gameObject;
            Button(go, "close", screen.Close);
            return screen;
        }

        /// <summary>The summary's lost life: the heart that splits in two parts, with its particles and
        /// its sound, played each time it shows.</summary>
        static GameObject LoseLife(GameObject parent)
        {
            var go = Child(parent, "lost");
            var heart = go.AddComponent<LoseLifeAnimation>();
            heart.leftPart = HeartPart(go, "left");
            heart.rightPart = HeartPart(go, "right");
            heart.leftPartMoveDistance = -100;
            heart.rightPartMoveDistance = 100;
            heart.rotationTime = heart.particlesEmissionTime = heart.particleLifeTime = 0.5f;
            heart.system = Child(go, "particles").AddComponent<ParticleSystem>();
            heart.particleObject = heart.system.gameObject;
            heart.particleImage = Child(go, "particleImage", typeof(Image));
            heart.soundToPlay = go.AddComponent<AudioSource>();
            return go;
        }

        static GridBlendObject HeartPart(GameObject parent, string name)
        {
            var image = Child(parent, name, typeof(RectTransform)).AddComponent<Image>();
            image.material = new Material();
            return image.gameObject.AddComponent<GridBlendObject>();
        }

        /// <summary>The options popup (hidden), as the map holds it.</summary>
        public static OptionsPopup Options() { return Start.Scenes.Options(); }

        public static SwitchButton SwitchOf(OptionsPopup options, string name)
        {
            return options.transform.Find("content").Find("options").Find(name).Find("switch").GetComponent<SwitchButton>();
        }

        /// <summary>The map's daily award: the chain (LoadDailyAward with the screen's shade and its
        /// handle, whose EventTrigger the player presses, lets go of and taps) and the machine's master object (its canvas, camera, reels, lights and buttons).
        /// The go button spins, accept and close dismiss the machine.</summary>
        public static Machine DailyAwards()
        {
            if (Camera.main == null)
                new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" }.GetComponent<Camera>().orthographicSize = 960;

            var master = new GameObject("DailyAwardsMasterObject");
            master.SetActive(false);
            Child(master, "canvas", typeof(RectTransform), typeof(Canvas));
            Child(master, "camera", typeof(Camera));
            var awards = Child(master, "awards");
            foreach (var icon in new[] { "icon", "icon2", "icon3" })
            {
                var go = Child(awards, icon);
                for (int i = 0; i < 4; i++) Child(go, i.ToString(), typeof(SpriteRenderer));
            }
            Child(awards, "center", typeof(AudioSource)).GetComponent<AudioSource>().clip = new AudioClip { name = "roll", length = 4 };
            for (int i = 1; i <= 3; i++) Child(awards, "nagroda" + i, typeof(SpriteRenderer), typeof(SpriteScroller));
            Child(awards, "hearts_ico", typeof(RectTransform));
            Child(awards, "lightsDown", typeof(Animation));
            Child(awards, "reflektory", typeof(Animation));
            var lightsUp = Child(awards, "lightsUp", typeof(Animation));
            Child(lightsUp, "light1", typeof(SpriteRenderer));
            Child(lightsUp, "light2", typeof(SpriteRenderer));

            var machineObject = Child(master, "machine");
            var machine = machineObject.AddComponent<Machine>();
            machine.goButton = AwardButton(machineObject, "go", machine.LetsGo);
            machine.closeButton = AwardButton(machineObject, "close", machine.DismissMachine);
            var back = machine.closeButton.gameObject.AddComponent<BackButtonHandlerEx>();
            back.CallResult = BackButtonHandler.BackButtonHandlerResult.Custom;
            back.Handler = new UnityEngine.Events.UnityEvent();
            AddPersistentListener(back.Handler, machine.closeButton.Click);
            machine.acceptButton = AwardButton(machineObject, "accept", machine.DismissMachine);
            machine.rejectButton = AwardButton(machineObject, "reject", machine.RejectReward);
            machine.displayTommorrow = Child(machineObject, "tomorrow");
            machine.displayNoInternet = Child(machineObject, "noInternet");
            machine.connectionProgress = Child(machineObject, "connecting");
            machine.displayMultiplier = Label(machineObject, "multiplier");
            machine.infiniteLivesObject = Child(machineObject, "infiniteLives");
            machine.bonusLifeObject = Child(machineObject, "bonusLife");
            machine.bonusGoldObject = Child(machineObject, "bonusGold");
            machine.rainbow = Child(machineObject, "rainbow");
            machine.bottomLightsAnim = Child(machineObject, "bottomLights").AddComponent<Animation>();
            machine.bottomLight1 = Child(machineObject, "bottomLight1").AddComponent<SpriteRenderer>();
            machine.bottomLight2 = Child(machineObject, "bottomLight2").AddComponent<SpriteRenderer>();

            var blocker = new GameObject("uiBlocker", typeof(RectTransform), typeof(Image));
            blocker.SetActive(false);
            machine.uiBlocker = blocker;

            var chainParent = new GameObject("dailyAwards");
            var chain = Child(chainParent, "chain");
            chain.SetActive(false);
            chain.AddComponent<AudioSource>().clip = new AudioClip { name = "chain", length = 1 };
            var handle = Child(chain, "Button", typeof(SpriteRenderer), typeof(Rigidbody2D));
            var award = chain.AddComponent<LoadDailyAward>();
            award.uiBlocker = blocker;
            Trigger(handle, EventTriggerType.PointerDown, award.PointerDown);
            Trigger(handle, EventTriggerType.PointerUp, award.PointerUp);
            Trigger(handle, EventTriggerType.PointerClick, award.OnClick);

            master.SetActive(true);
            chain.SetActive(true);
            return machine;
        }

        static ButtonDailyAwards AwardButton(GameObject parent, string name, UnityEngine.Events.UnityAction onClick)
        {
            var go = Child(parent, name, typeof(BoxCollider2D), typeof(SpriteRenderer));
            var button = go.AddComponent<ButtonDailyAwards>();
            button.onClick = new Button.ButtonClickedEvent();
            AddPersistentListener(button.onClick, onClick);
            return button;
        }
    }
}
