// The host's part: the objects that Unity's scenes hold for the game's classes, with the inspector
// fields those classes read. Scenes themselves are not written; art is left blank. Buttons call
// what the scene's inspector wires to them.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static UnityEditor.Events.UnityEventTools;

namespace Start
{
    public static class Scenes
    {
        /// <summary>The height of one island's part of the map, a screen's height: the map's
        /// canvas is 1080 wide and MainMapCamera fits it to a portrait screen.</summary>
        public const float MapPartHeight = 1920;

        /// <summary>The first scene's managers: UberManager with its music source, back button and UI
        /// sound source (its click sound a blank clip), and the analytics tracker, achievements and
        /// main thread dispatcher objects beside it.</summary>
        public static UberManager BuildUberManager()
        {
            var go = new GameObject("UberManager");
            go.AddComponent<AudioSource>();
            go.AddComponent<BackButtonManager>();
            var ui = go.AddComponent<AudioSource>();
            var uber = go.AddComponent<UberManager>();
            uber.uiAudioSource = ui;
            uber.uiSoundsMap.Add(new GameUISoundTuple { Type = "clickDefault", Clip = new AudioClip { name = "click", length = 0.2f } });
            new GameObject("GAv4").AddComponent<GoogleAnalyticsV4>();
            new GameObject("OnlineAchievements").AddComponent<OnlineAchievements>();
            new GameObject("UnityMainThreadDispatcher").AddComponent<UnityMainThreadDispatcher>();
            return uber;
        }

        /// <summary>The first scene: the managers, and AssetBundlesPreloader's screen (progress,
        /// status and the warning dialog, whose button is the preloader's).</summary>
        public static AssetBundlesPreloader BuildFirstScene()
        {
            BuildUberManager();

            var canvas = new GameObject("Canvas", typeof(Canvas));
            var preloader = canvas.AddComponent<AssetBundlesPreloader>();
            preloader.progress = Child(canvas, "progress").AddComponent<Image>();
            preloader.status = Text<ParametrizedTranslateText>(canvas, "status", "common", "downloading");
            var warning = Child(canvas, "warning");
            preloader.warningMessageObject = warning;
            preloader.warningMessageText = Text<ParametrizedTranslateText>(warning, "message", "common", "warning");
            var button = Child(warning, "button");
            AddPersistentListener(button.AddComponent<Button>().onClick, preloader.ButtonClicked);
            preloader.buttonText = Text<TranslateText>(button, "label", "common", "ok");
            warning.SetActive(false);
            return preloader;
        }

        /// <summary>Builds the objects of a scene that the game has just opened; an island's own map
        /// part is the scene named after the island (MapPlaceholder loads it into the map).</summary>
        public static void Build(string scene)
        {
            IslandsManagerTypes.IslandData island;
            switch (scene)
            {
                case "corrupted":
                    new GameObject("CorruptedScreen").AddComponent<CurruptedScreen>();
                    break;
                case "loading":
                    BuildLoading();
                    break;
                case "main":
                    BuildMainMap();
                    break;
                case "additional":
                    BuildAdditionalMap();
                    break;
                case "splash_screen":
                    BuildSplashScreen();
                    break;
                default:
                    if (IslandsManager.Instance.TryGetIslandData(scene, out island)) BuildIslandPart(island);
                    break;
            }
        }

        static void BuildLoading()
        {
            var camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            camera.AddComponent<RenderCamera>();
            var loading = new GameObject("Loading").AddComponent<Loading>();
            loading.renderCamera = camera.GetComponent<RenderCamera>();
            loading.LoadingCircle = Child(loading.gameObject, "circle");
            loading.OrientationAnimator = Child(loading.gameObject, "orientation");
            loading.OrientationAnimator.AddComponent<Animator>();
            loading.Text = Child(loading.gameObject, "text").AddComponent<TextMesh>();
            var warning = Child(loading.gameObject, "warning");
            loading.WarningMessageObject = warning;
            loading.WarningMessage = Text<ParametrizedTranslateText>(warning, "message", "common", "warning");
            loading.AcceptButtonText = Text<TranslateText>(Button(warning, "button", loading.AcceptButtonPressed).gameObject, "label", "common", "ok");
            warning.SetActive(false);
            Button(loading.gameObject, "cancel", loading.CancelLoading);
        }

        /// <summary>The splash screen: its camera, event system, the play button, which the
        /// inspector wires to the way onto the main map, and the debug button that lowers the
        /// resolution.</summary>
        static void BuildSplashScreen()
        {
            new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            new GameObject("EventSystem", typeof(EventSystem));
            var canvas = new GameObject("SplashScreen", typeof(RectTransform), typeof(Canvas));
            canvas.AddComponent<LogScreen>().screenTitle = "Splash Screen";
            // No class of the splash screen offers the way onto the map: the host's own listener.
            var play = Button(canvas, "play");
            play.onClick.AddListener(() => SceneManager.Instance.GoToMap(SceneManager.MapSceneType.Main));
            play.gameObject.AddComponent<PerPlatformSpriteFields>();
            var debug = Button(canvas, "lowerResolution");
            AddPersistentListener(debug.onClick, debug.gameObject.AddComponent<DebugQualityControl>().LowerResolution);
            debug.gameObject.AddComponent<DisableIfDefined>();
        }

        /// <summary>The main map: the camera that MainMapCamera fits to the map's canvas, the event
        /// system, the map (a scroll view whose content holds a MapPlaceholder for each island of
        /// the chain, bottom up, one part each) and the MainUI object with the HUD and its popups.</summary>
        static void BuildMainMap()
        {
            var camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            camera.AddComponent<MainMapCamera>().enforceCamera = MainMapCamera.EnforceCameraRatio.Horizontal;
            new GameObject("EventSystem", typeof(EventSystem));

            var islands = new System.Collections.Generic.List<IslandsManagerTypes.IslandData>();
            for (var data = IslandsManager.Instance.firstIsland; data != null; data = data.GetNextIsland()) islands.Add(data);

            var map = new GameObject("Map");
            map.SetActive(false);
            var view = map.AddComponent<RectTransform>();
            view.sizeDelta = new Vector2(1080, MapPartHeight);
            map.AddComponent<Canvas>();
            var scroll = map.AddComponent<ScrollRect>();
            scroll.content = Part(map, "content", 0, islands.Count);
            for (int i = 0; i < islands.Count; i++) Placeholder(scroll.content.gameObject, islands[i], i);
            var saver = map.AddComponent<MapPositionSaver>();
            saver.partRectSize = MapPartHeight;
            saver.SkipPartsLoading = 0;
            saver.loadingAnimation = Inactive(map, "loading");
            AddPersistentListener(scroll.onValueChanged, saver.SavePosition);
            map.AddComponent<MapAnimationManager>();
            map.AddComponent<LogScreen>().screenTitle = "Main Map";
            map.AddComponent<GameMusic>().Music = new[] { new AudioClip { name = "map", length = 60 } };
            map.SetActive(true);

            BuildMainUI();
        }

        /// <summary>The additional island's map: the camera, the event system, the island (a month
        /// for each month of its games' special dates, in date order, with its games' buttons under
        /// "games"), the selected game's popup, and the HUD with its popups as on the main map.</summary>
        static void BuildAdditionalMap()
        {
            new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            new GameObject("EventSystem", typeof(EventSystem));
            var go = new GameObject("AdditionalIsland", typeof(RectTransform), typeof(Canvas));
            go.SetActive(false);
            var island = go.AddComponent<AdditionalIsland>();
            island.gameInfo = AdditionalPopup(go);
            var games = new System.Collections.Generic.List<IslandsManagerTypes.AdditionalGameData>(IslandsManager.Instance.additionalIsland.games.Values);
            games.Sort((a, b) => a.specialDate.CompareTo(b.specialDate));
            GameObject month = null;
            foreach (var game in games)
            {
                string name = game.specialDate.ToString("yyyy-MM");
                if (month == null || month.transform.parent.name != name) month = Child(Child(go, name, typeof(AdditionalGameMonth)), "games");
                AdditionalButton(month, game.name);
            }
            go.SetActive(true);
            BuildMainUI();
        }

        /// <summary>A game's button on the additional island, named after its game: its selection
        /// frame, icon, lock (with the time left till the game opens), free and new badges and its
        /// row of three stars.</summary>
        static void AdditionalButton(GameObject parent, string game)
        {
            var go = Child(parent, game, typeof(Image));
            var button = go.AddComponent<AdditionalGameButton>();
            button.sceneToLoad = game;
            button.selectionImage = Inactive(go, "selection").AddComponent<Image>();
            button.selectedSprite = Sprite();
            button.selectedWithStarsSprite = Sprite();
            button.iconObject = Child(go, "icon", typeof(Image));
            button.lockedObject = Inactive(go, "locked");
            AddPersistentListener(Child(button.lockedObject, "timer", typeof(Text)).AddComponent<TextTimer>().onTimerEnd, button.RefreshState);
            button.freeStatus = Inactive(go, "free");
            Text<TranslateText>(button.freeStatus, "label", "additional", "free");
            button.newStatus = Inactive(go, "new");
            Text<TranslateText>(button.newStatus, "label", "additional", "new");
            Children(Inactive(go, "stars"), "star", 3);
        }

        /// <summary>The selected game's popup: its title, description and icon; the buy part with the
        /// price; the play, demo and disabled play buttons; the free time's timer; who played it, or
        /// the sign-in, be-first and invite parts.</summary>
        static AdditionalGamePopup AdditionalPopup(GameObject parent)
        {
            var go = Child(parent, "gameInfo");
            var popup = go.AddComponent<AdditionalGamePopup>();
            popup.gameTitle = Label(go, "title");
            popup.gameDescription = Text<TranslateText>(go, "description", "additional", "");
            popup.iconPlace = Child(go, "icon");
            popup.buyObject = Child(go, "buy");
            popup.priceText = Label(popup.buyObject, "price");
            Text<TranslateText>(Button(popup.buyObject, "button", popup.Purchase).gameObject, "label", "additional", "buy");
            popup.playObject = Child(go, "play");
            Text<TranslateText>(Button(popup.playObject, "button", popup.Play).gameObject, "label", "additional", "play");
            popup.demoPlayObject = Button(go, "demo", popup.PlayDemo).gameObject;
            Text<TranslateText>(popup.demoPlayObject, "label", "additional", "demo");
            popup.disabledPlay = Button(go, "disabledPlay").gameObject;
            popup.disabledPlay.GetComponent<Button>().interactable = false;
            var freeTime = Inactive(go, "freeTime");
            Text<TranslateText>(freeTime, "label", "additional", "free_for");
            popup.timer = Child(freeTime, "timer", typeof(Text)).AddComponent<TextTimer>();
            AddPersistentListener(popup.timer.onTimerEnd, popup.TimerEnded);
            popup.loginObject = Child(go, "login");
            FacebookButton(popup.loginObject, go);
            popup.beFirstObject = Child(go, "beFirst");
            Text<TranslateText>(popup.beFirstObject, "label", "additional", "be_first");
            popup.inviteObject = Child(go, "invite");
            Text<TranslateText>(Button(popup.inviteObject, "button", popup.Invite).gameObject, "label", "facebook", "invite");
            popup.playersListObject = Child(go, "players");
            popup.playerPrefab = FriendEntry(Inactive(go, "prefabs"));
            popup.defaultAvatars = Sprites(3);
            return popup;
        }

        /// <summary>A part of the map's content: as wide as the map, parts high, its bottom edge at
        /// index parts above the bottom of its parent.</summary>
        static RectTransform Part(GameObject parent, string name, int index, int parts)
        {
            var part = (RectTransform)Child(parent, name, typeof(RectTransform)).transform;
            part.anchorMin = part.anchorMax = part.pivot = new Vector2(0.5f, 0);
            part.sizeDelta = new Vector2(1080, MapPartHeight * parts);
            part.anchoredPosition = new Vector2(0, MapPartHeight * index);
            return part;
        }

        /// <summary>An island's place on the map (named after it, as its map part's scene is): its
        /// blank picture and, over it, the lock: drifting clouds and the sign that sells the next
        /// island for gold.</summary>
        static void Placeholder(GameObject content, IslandsManagerTypes.IslandData data, int index)
        {
            var go = Part(content, data.name, index, 1).gameObject;
            go.AddComponent<Image>();
            var island = go.AddComponent<Island>();
            go.AddComponent<MapPlaceholder>();
            island.lockObject = Child(go, "lock");
            for (int i = 0; i < 2; i++)
            {
                var cloud = Child(island.lockObject, "cloud" + (i + 1));
                cloud.transform.localPosition = new Vector3(i == 0 ? -300 : 300, 200 * i, 0);
                cloud.AddComponent<SpriteRenderer>().sprite = Sprite();
                cloud.AddComponent<IslandLockCloud>();
            }
            var sign = Child(island.lockObject, "unlock", typeof(SpriteRenderer));
            var unlock = sign.AddComponent<IslandUnlock>();
            // Not a Button: Island makes its buttons uninteractable while it is locked.
            Trigger(sign, EventTriggerType.PointerClick, unlock.UnlockIsland);
            unlock.punchObject = Child(sign, "icon", typeof(SpriteRenderer)).transform;
            Child(sign, "price", typeof(TextMesh), typeof(SortingLayerExposed));
        }

        /// <summary>An island's own map part: its IslandPlaceholder with a GameButton (and MapButton)
        /// named after each of its games, each with its light and its row of three stars; on the
        /// last island of the chain, the coming-soon board.</summary>
        static void BuildIslandPart(IslandsManagerTypes.IslandData data)
        {
            var go = new GameObject(data.name, typeof(RectTransform));
            go.SetActive(false);
            go.AddComponent<IslandPlaceholder>();
            int i = 0;
            foreach (var game in data.games.Keys)
            {
                var button = Button(go, game);
                button.transform.localPosition = new Vector3(-400 + 200 * (i % 5), -600 + 300 * (i++ / 5), 0);
                button.gameObject.AddComponent<GameButton>().sceneToLoad = game;
                button.gameObject.AddComponent<MapButton>();
                Child(button.gameObject, "light", typeof(Image));
                var stars = Inactive(button.gameObject, "stars");
                Children(stars, "star", 3);
            }
            if (data.GetNextIsland() == null) ComingSoon(go);
            KingButton(go);
            go.SetActive(true);
        }

        /// <summary>The island's king button: the king's avatar (or the icons of no king and of a
        /// signed-out player) with his score and crown.</summary>
        static void KingButton(GameObject part)
        {
            var go = Button(part, "king").gameObject;
            var king = go.AddComponent<ShowKingButton>();
            king.LoggedOutIcon = Sprite();
            king.NoKingIcon = Sprite();
            king.DefaultAvatars = Sprites(3);
            king.scoreText = Label(go, "score");
            king.kingObject = Child(go, "crown");
            king.loadingObject = Inactive(go, "loading");
        }

        /// <summary>The board that tells when the next island comes: the text of the days left, the
        /// screenshots with their indicators, and what shows while no date is known (shaking now
        /// and then).</summary>
        static void ComingSoon(GameObject parent)
        {
            var go = Child(parent, "comingSoon");
            var board = go.AddComponent<ComingSoonBoard>();
            board.unknownTimeGroup = Child(go, "unknownTime", typeof(Animator));
            board.unknownTimeGroup.AddComponent<AnimatorRandomPlayer>().States = new[] { "shake" };
            board.knownTimeGroup = Child(go, "knownTime");
            var text = Child(board.knownTimeGroup, "remaining");
            text.SetActive(false);
            text.AddComponent<TextMesh>();
            board.remainingTime = text.AddComponent<ParametrizedTranslateTextMesh>();
            board.remainingTime.group = "common";
            board.remainingTime.entry = "coming_time_p";
            board.remainingTime.parameters = new[] { "0" };
            text.SetActive(true);
            board.screenshot = Child(board.knownTimeGroup, "screenshot").AddComponent<SpriteRenderer>();
            board.screenshots = Sprites(2);
            board.screenIndicator = new[] { Child(go, "indicator1").AddComponent<SpriteRenderer>(), Child(go, "indicator2").AddComponent<SpriteRenderer>() };
            board.activeScreenshot = Sprite();
            board.inactiveScreenshot = Sprite();
            AddPersistentListener(go.AddComponent<Button>().onClick, board.ButtonClicked);
        }

        /// <summary>The MainUI object (MainUI and MainMap): gold, lives, the life timer and the
        /// messages badge (fitted to its count); the buttons of the shop, messages, options and the
        /// way back; the audio submenu; the progress and download indicators; the popups (pre-game, shop,
        /// messages, options, king of the island, system messages, message box) whose close buttons
        /// take the back button while they show, the blocker and the game-of-the-day badge that game
        /// buttons copy; the buttons of the achievements and the cloud save, its status icon and its
        /// watcher, which asks through the message box.</summary>
        static void BuildMainUI()
        {
            var hud = new GameObject("MainUI") { tag = "MainUI" };
            hud.SetActive(false);
            var ui = hud.AddComponent<MainUI>();
            var map = ui.mainMap = hud.AddComponent<MainMap>();
            map.goldText = Label(hud, "gold");
            map.lifesText = Label(hud, "lifes");
            map.timeText = Label(hud, "time");
            var badge = Child(hud, "messagesBadge", typeof(RectTransform), typeof(Image));
            map.messagesText = Label(badge, "messages");
            var fit = badge.AddComponent<FitImageToText>();
            fit.SourceText = map.messagesText;
            fit.Padding = new RectOffset(24, 16, 10, 10);
            fit.MinSize = new Vector2(60, 60);
            Button(hud, "buyGold", map.BuyGold);
            Button(hud, "buyLifes", map.BuyLifes);
            Button(hud, "showMessages", map.ShowMessages);
            Button(hud, "showOptions", map.ShowOptions);
            FacebookButton(hud, hud);
            AudioSubmenu(hud);
            var back = Button(hud, "back");
            AddPersistentListener(back.onClick, back.gameObject.AddComponent<ReturnToSplashScreenButton>().ReturnToSplashScreen);
            back.gameObject.AddComponent<BackButtonHandler>();

            var progress = Child(hud, "progress");
            map.progressIndicator = progress.AddComponent<IslandProgressIndicator>();
            map.progressIndicator.progressText = Label(progress, "text");
            map.progressIndicator.progressBar = Child(progress, "bar").AddComponent<Image>();
            DownloadIndicator(hud);

            ui.preGamePopup = PreGamePopup(hud).gameObject;
            ui.messageBox = MessageBox(hud, "messageBox");
            ui.messageBox.gameObject.SetActive(false);
            ui.noLifesPopup = map.shop = Shop(hud);
            map.shop.gameObject.SetActive(false);
            map.shop.messageBox = ui.messageBox;
            ui.messages = map.messagesWindow = Messages(hud, ui);
            map.optionsPopup = Options();
            map.optionsPopup.transform.SetParent(hud.transform, false);
            map.kingOfTheIsland = King(hud);
            ui.systemMessagesPopup = SystemMessages(hud, ui);
            ui.blocker = Inactive(hud, "blocker");
            ui.blocker.AddComponent<Image>();
            ui.gameOfTheDayBadge = Badge(Inactive(hud, "prefabs")).gameObject;
            Button(hud, "achievements", map.ShowAchievementsUI);
            var cloud = Button(hud, "cloud");
            AddPersistentListener(cloud.onClick, cloud.gameObject.AddComponent<CloudButton>().Synchronize);
            CloudIndicator(hud);
            hud.AddComponent<CloudWatcher>().msgBox = ui.messageBox;
            hud.SetActive(true);
        }

        /// <summary>The cloud save's status icon (the map's, and a minigame summary's prefab): a
        /// button with a sprite for each state, the spinner shown while it works and the hint popup
        /// (hidden) with its action button.</summary>
        public static SyncStatusIndicator CloudIndicator(GameObject parent)
        {
            var go = Inactive(parent, "cloudSync");
            go.AddComponent<RectTransform>();
            go.AddComponent<Image>();
            var indicator = go.AddComponent<SyncStatusIndicator>();
            AddPersistentListener(go.AddComponent<Button>().onClick, indicator.OnClicked);
            indicator.disconnectedStatus = Sprite();
            indicator.workingStatus = Sprite();
            indicator.errorStatus = Sprite();
            indicator.warningStatus = Sprite();
            indicator.okStatus = Sprite();
            indicator.workIndicator = Child(go, "working");
            var hint = Inactive(go, "hint").AddComponent<HintPopup>();
            hint.message = Text<TranslateText>(hint.gameObject, "message", "cloud", "error_info");
            hint.actionObject = Button(hint.gameObject, "action", hint.DoAction).gameObject;
            hint.actionText = Text<TranslateText>(hint.actionObject, "label", "cloud", "retry_action");
            indicator.hintPopup = hint;
            go.SetActive(true);
            return indicator;
        }

        /// <summary>A Facebook sign-in button (its icons blank), which tells notifyObject when the
        /// status changes.</summary>
        public static FBButton FacebookButton(GameObject parent, GameObject notifyObject)
        {
            var button = Button(parent, "facebook");
            var facebook = button.gameObject.AddComponent<FBButton>();
            facebook.notifyObject = notifyObject;
            facebook.LoginIco = Sprite();
            facebook.LogoutIco = Sprite();
            AddPersistentListener(button.onClick, facebook.Click);
            return facebook;
        }

        /// <summary>The background downloads' icon, a button that toggles its hint popup (the text
        /// and the action button, which the hint's DoAction runs).</summary>
        static void DownloadIndicator(GameObject parent)
        {
            var button = Button(parent, "download");
            var indicator = button.gameObject.AddComponent<DownloadIndicator>();
            AddPersistentListener(button.onClick, indicator.OnClicked);
            indicator.workingImage = Sprite();
            indicator.errorImage = Sprite();
            indicator.workIndicator = Child(button.gameObject, "working");
            var hint = indicator.hintPopup = Inactive(parent, "downloadHint").AddComponent<HintPopup>();
            hint.message = Text<ParametrizedTranslateText>(hint.gameObject, "message", "common", "downloading");
            hint.actionObject = Button(hint.gameObject, "action", hint.DoAction).gameObject;
            hint.actionText = Text<TranslateText>(hint.actionObject, "label", "common", "ok");
        }

        /// <summary>A popup's close button, which also takes the back button while the popup shows
        /// (before the map's own; a message box before the popup that it shows over).</summary>
        static Button Close(GameObject popup, UnityAction close, int priority = 1)
        {
            var button = Button(popup, "close", close);
            button.gameObject.AddComponent<BackButtonHandler>().Priority = priority;
            return button;
        }

        /// <summary>The HUD's audio submenu: its button shows or hides the background and the music and
        /// sounds buttons, each switching its part of the audio on or off, its icon telling which.</summary>
        static void AudioSubmenu(GameObject parent)
        {
            var go = Child(parent, "audioSubmenu");
            var submenu = go.AddComponent<Submenu>();
            submenu.Background = Child(go, "background", typeof(Image));
            submenu.Buttons = new[] { AudioButton(go, "music", GameAudioSettings.Music), AudioButton(go, "sounds", GameAudioSettings.Sounds) };
            submenu.Background.SetActive(false);
            foreach (var button in submenu.Buttons) button.SetActive(false);
            AddBoolPersistentListener(Button(go, "audio").onClick, submenu.SwitchState, true);
        }

        static GameObject AudioButton(GameObject parent, string name, GameAudioSettings settings)
        {
            var button = Button(parent, name);
            var audio = button.gameObject.AddComponent<AudioButton>();
            audio.SingleMode = true;
            audio.Icon = button.GetComponent<Image>();
            audio.Options = new[] { new AudioButtonElement { audioSettings = settings, audioIcon = Sprite() }, new AudioButtonElement { audioIcon = Sprite() } };
            AddPersistentListener(button.onClick, audio.AudioSettingsOnOff);
            return button.gameObject;
        }

        /// <summary>The map's pre-game popup (MainUI's preGamePopup), hidden until a game button shows
        /// it. Its play button starts the game.</summary>
        static PreGamePopup PreGamePopup(GameObject parent)
        {
            var go = Inactive(parent, "PreGamePopup");
            go.AddComponent<Image>();
            go.AddComponent<PopupBackground>();
            var popup = go.AddComponent<PreGamePopup>();
            var content = Child(go, "content");
            popup.HighScoreText = Label(content, "highscore");
            popup.GameName = BestFit(content, "name");
            popup.Stars = Array.ConvertAll(Children(Child(content, "stars"), "star", 3), s => s.GetComponent<Image>());
            popup.playButton = Button(content, "play", popup.StartGame);
            Close(content, popup.ClosePopup);
            var particles = Child(content, "particles");
            popup.StarsParticles = particles.AddComponent<ParticleSystem>();
            particles.AddComponent<Animator>();
            popup.rankProgress = Rank(content);
            var bundle = Child(content, "bundle");
            popup.bundleStatus = bundle.AddComponent<BundleStatusDisplay>();
            popup.bundleStatus.statusIcons = Sprites(3);
            popup.bundleStatus.targetImage = bundle.AddComponent<Image>();
            var toggle = Child(content, "tutorial");
            popup.tutorialToggle = toggle.AddComponent<ToggleObject>();
            popup.tutorialToggle.selectedObject = Child(toggle, "on");
            popup.tutorialToggle.deselectedObject = Child(toggle, "off");
            popup.gameOfTheDayBadge = Badge(content);
            var goal = Child(content, "goal");
            popup.goalText = Text<ParametrizedTranslateText>(goal, "text", "pregame", "goal");
            popup.goalStars = Children(goal, "star", 3);
            popup.scores = Scores(go, "scores");
            return popup;
        }

        /// <summary>The shop (the map's and a minigame's): its gold and lives tabs (the lives' with the
        /// button that asks friends for lives) with the entries' prefabs (each with its promotion tag),
        /// the gold tab's promo code, the headers, the reward popup and the gold display.</summary>
        public static Shop2 Shop(GameObject parent)
        {
            var go = Child(parent, "shop");
            var shop = go.AddComponent<Shop2>();
            go.AddComponent<LogScreen>().screenTitle = "Shop";
            shop.tabs = new[] { Tab(go, "gold"), Tab(go, "lifes") };
            Button(shop.tabs[1].content[0], "askFriends", shop.BegForLifes);
            shop.timerText = Label(go, "timer");
            shop.noMoreLifeHeader = Child(go, "noMoreLifesHeader");
            shop.normalHeader = Child(go, "header");
            shop.entriesContainer = (RectTransform)Child(Child(go, "viewport", typeof(RectTransform)), "entries", typeof(RectTransform)).transform;
            var prefabs = Inactive(go, "prefabs");
            shop.goldEntryPrefab = ShopEntry(prefabs, "goldEntry");
            shop.lifeEntryPrefab = ShopEntry(prefabs, "lifeEntry");
            shop.rewardedPrefab = Button(go, "rewarded", shop.ShowRewardVideo).gameObject;
            Text<ParametrizedTranslateText>(shop.rewardedPrefab, "text", "shop", "watch");
            shop.loading = Child(go, "loading");
            shop.lockObject = Child(go, "lock");
            shop.rewardPopup = Inactive(go, "rewardPopup");
            shop.rewardText = Text<ParametrizedTranslateText>(shop.rewardPopup, "text", "shop", "reward");
            AddBoolPersistentListener(Button(shop.rewardPopup, "ok").onClick, shop.rewardPopup.SetActive, false);
            var gold = Child(go, "gold");
            gold.AddComponent<Animator>();
            shop.goldText = Label(gold, "text");
            shop.icons = Sprites(2);
            PromoCode(shop.tabs[0].content[0]);
            Close(go, shop.Close);
            return shop;
        }

        /// <summary>The gold tab's promo code: its input, its redeem button and the message.</summary>
        static void PromoCode(GameObject parent)
        {
            var go = Child(parent, "promoCode");
            var promo = go.AddComponent<PromoCodeInput>();
            promo.input = Child(go, "input", typeof(Image)).AddComponent<InputField>();
            promo.submitButton = Button(go, "redeem", promo.RedeemCode);
            promo.redeemOverlay = Inactive(go, "overlay");
            promo.messagePlace = Label(go, "message");
        }

        static GameObject ShopEntry(GameObject parent, string name)
        {
            var go = Child(parent, name);
            var entry = go.AddComponent<Shop2Entry>();
            entry.icon = Child(go, "icon").AddComponent<Image>();
            entry.description = Text<ParametrizedTranslateText>(go, "description", "shop", name);
            entry.price = Label(go, "price");
            entry.buy = Button(go, "buy");
            var tag = Inactive(go, "promotion");
            entry.promotionTag = tag.AddComponent<ShopPromotionTag>();
            entry.promotionTag.normalPriceObject = entry.price.gameObject;
            entry.promotionTag.discountText = Text<ParametrizedTranslateText>(tag, "discount", "shop", "system_discount");
            entry.promotionTag.oldPrice = Label(tag, "oldPrice");
            entry.promotionTag.newPrice = Label(tag, "newPrice");
            return go;
        }

        public static TabbedPopup.TabDefinition Tab(GameObject popup, string name)
        {
            return new TabbedPopup.TabDefinition
            {
                content = new[] { Child(popup, name + "Content") },
                button = Button(popup, name + "Tab"),
                onClickDefaults = new UnityEngine.Events.UnityEvent(),
            };
        }

        /// <summary>A message box: its text, its yes/no/ok buttons and its close button (dismiss).</summary>
        public static MessageBox MessageBox(GameObject parent, string name)
        {
            var go = Child(parent, name);
            var box = go.AddComponent<MessageBox>();
            box.text = Label(go, "text");
            var buttons = Child(go, "buttons");
            foreach (var button in new[] { "yes", "no", "ok" })
                Text<TranslateText>(Button(buttons, button).gameObject, "label", "common", button);
            box.buttonsParent = buttons.transform;
            box.closeButton = Close(go, box.Dissmiss, 2);
            return box;
        }

        /// <summary>The options popup (hidden): the options tab with the music, sounds and hd switches and
        /// the language with its arrows, and the notifications tab (from an entry prefab with its label and switch).</summary>
        public static OptionsPopup Options()
        {
            var go = new GameObject("OptionsPopup");
            go.SetActive(false);
            var options = go.AddComponent<OptionsPopup>();
            go.AddComponent<LogScreen>().screenTitle = "Options";
            var content = Child(go, "content");
            var fixedOptions = Child(content, "options");
            options.tabs = new[] { Tab(go, "options"), Tab(go, "notifications") };
            options.tabs[0].content = new[] { fixedOptions };
            options.contentObject = content;
            var entry = Child(Inactive(go, "prefabs"), "notificationEntry");
            Text<TranslateText>(entry, "label", "common", "DailyAwards");
            Child(entry, "toggle").AddComponent<Toggle>();
            options.notificationEntryPrefab = entry;
            options.languageName = Label(fixedOptions, "language");
            AddIntPersistentListener(Button(fixedOptions, "previousLanguage").onClick, options.OnLanguageChange, -1);
            AddIntPersistentListener(Button(fixedOptions, "nextLanguage").onClick, options.OnLanguageChange, 1);
            Switch(fixedOptions, "music", options.OnMusicChanged);
            Switch(fixedOptions, "sounds", options.OnSoundsChanged);
            Switch(fixedOptions, "hd"); // OnStart wires OnHDChanged itself, after it shows the saved quality
            var stayInTouch = Button(fixedOptions, "stayInTouch").gameObject.AddComponent<FBStayInTouch>();
            AddStringPersistentListener(stayInTouch.GetComponent<Button>().onClick, stayInTouch.OpenURL, "https://www.facebook.com/");
            Close(go, options.Close);
            return options;
        }

        static void Switch(GameObject parent, string name, UnityAction<bool> onChange = null)
        {
            var go = Child(Child(parent, name), "switch");
            go.SetActive(false);
            var button = go.AddComponent<SwitchButton>();
            button.backgroundImage = go.AddComponent<Image>();
            button.onBackground = Sprite();
            button.offBackground = Sprite();
            button.handle = (RectTransform)Child(go, "handle", typeof(RectTransform)).transform;
            button.onValueChanged = new SwitchButton.SwitchEvent();
            if (onChange != null) AddPersistentListener(button.onValueChanged, onChange);
            go.SetActive(true);
        }

        /// <summary>The messages window (a child of the map): the friends' requests tab, with its
        /// accept button, and the system messages tab, over one list of entries.</summary>
        static Messages Messages(GameObject parent, MainUI ui)
        {
            var go = Inactive(parent, "messagesWindow");
            var messages = go.AddComponent<Messages>();
            messages.mainUI = ui;
            messages.tabs = new[] { Tab(go, "fbItems"), Tab(go, "messages") };
            messages.acceptButton = Button(Child(go, "accept"), "button", messages.AcceptItems);
            messages.entriesContainer = (RectTransform)Child(go, "entries", typeof(RectTransform)).transform;
            var prefabs = Inactive(go, "prefabs");
            messages.begEntryPrefab = RequestEntry(prefabs, "begEntry", "beg_entry");
            messages.lifeEntryPrefab = RequestEntry(prefabs, "lifeEntry", "life_entry");
            var entry = Child(prefabs, "message").AddComponent<SystemMessageEntry>();
            entry.icon = Child(entry.gameObject, "icon").AddComponent<Image>();
            entry.title = Label(entry.gameObject, "title");
            entry.description = Label(entry.gameObject, "description");
            entry.timerObject = Child(entry.gameObject, "timer");
            entry.timerText = Label(entry.timerObject, "text");
            entry.actionButton = Button(entry.gameObject, "action", entry.Action);
            entry.actionText = Text<TranslateText>(entry.actionButton.gameObject, "label", "messages", "action_info");
            messages.messagePrefab = entry.gameObject;
            Close(go, messages.Close);
            return messages;
        }

        /// <summary>A friend's request in the messages window: the sender's avatar, the text naming
        /// him and the toggle that selects it (on).</summary>
        static GameObject RequestEntry(GameObject prefabs, string name, string entry)
        {
            var go = Child(prefabs, name);
            var item = go.AddComponent<FBItemEntry>();
            item.avatarImage = Child(go, "avatar").AddComponent<Image>();
            item.text = Text<ParametrizedTranslateText>(go, "text", "messages", entry);
            item.toggle = Child(go, "toggle").AddComponent<Toggle>();
            item.toggle.isOn = true;
            item.loading = Inactive(go, "loading");
            return go;
        }

        /// <summary>The king of the island popup: its content (the first child) with one part for
        /// each state (signed out, with the Facebook button; the player is king, with the reward;
        /// another king; no king; downloading), the others hidden at first, and the friends' scores
        /// of the island.</summary>
        static KingOfTheIsland King(GameObject parent)
        {
            var go = Inactive(parent, "kingOfTheIsland");
            go.AddComponent<Image>();
            go.AddComponent<PopupBackground>();
            var king = go.AddComponent<KingOfTheIsland>();
            var content = Child(go, "content");
            king.popupContents = Children(content, "state", 5);
            for (int i = 1; i < 5; i++) king.popupContents[i].SetActive(false);
            king.notLoggedObjects = king.kingObjects = king.otherKingObjects = king.noKingObjects = king.downloadingKingObjets = new GameObject[0];
            FacebookButton(king.popupContents[0], go);

            var part = king.popupContents[1];
            king.rewardText = Label(Child(part, "reward"), "text");
            king.competitorsText = Text<ParametrizedTranslateText>(part, "competitors", "king", "competitors");
            king.totalKingTime = Text<ParametrizedTranslateText>(part, "days", "king", "days");
            king.kingRewardText = Text<TranslateText>(part, "rewardInfo", "king", "morefriends");
            king.kingRewardButton = Button(part, "collect");
            king.PlayerNameText = Label(part, "name");
            king.PlayerAvatar = Child(part, "avatar").AddComponent<Image>();
            king.CollectObject = Child(part, "collectPart");
            king.SyncObject = Child(part, "syncPart");
            king.SyncButtonKing = Button(king.SyncObject, "sync", king.Sync);
            king.KingSyncIndicator = Child(king.SyncObject, "indicator").AddComponent<Animator>();

            part = king.popupContents[2];
            king.OtherKingNameText = Label(part, "king");
            king.OtherKingAvatar = Child(part, "kingAvatar").AddComponent<Image>();
            king.OtherKingPlayerAvatar = Child(part, "playerAvatar").AddComponent<Image>();
            king.OtherKingRankText = Label(part, "rank");
            king.otherKingPlayerRanked = Child(part, "ranked");
            king.OtherKingPlayerNameText = Label(king.otherKingPlayerRanked, "name");
            king.OtherKingScoreDiffText = Label(king.otherKingPlayerRanked, "diff");
            king.otherKingPlayerNotRanked = Child(part, "notRanked");
            king.OtherKingPlayerNotRankedText = Text<ParametrizedTranslateText>(king.otherKingPlayerNotRanked, "games", "king", "games_to_play");
            king.OtherKingSyncContent = Child(king.otherKingPlayerNotRanked, "sync");
            king.OtherKingSyncButton = Button(king.OtherKingSyncContent, "button", king.Sync);
            king.OtherKingSyncIndicator = Child(king.OtherKingSyncContent, "indicator").AddComponent<Animator>();

            part = king.popupContents[3];
            king.NoKingProgressText = Text<ParametrizedTranslateText>(part, "games", "king", "games_to_play");
            king.NoKingSyncContent = Child(part, "sync");
            king.NoKingSyncButton = Button(king.NoKingSyncContent, "button", king.Sync);
            king.NoKingSyncIdicator = Child(king.NoKingSyncContent, "indicator").AddComponent<Animator>();

            king.defaultAvatars = Sprites(3);
            king.infoText = Child(content, "info");
            Button(content, "infoButton", king.ToggleInfo);
            Button(content, "inviteFriends", king.InviteFriends);
            king.friendsScores = Scores(go, "scores");
            Close(content, king.ClosePopup);
            return king;
        }

        static SystemMessagesPopup SystemMessages(GameObject parent, MainUI ui)
        {
            var go = Inactive(parent, "systemMessagesPopup");
            var popup = go.AddComponent<SystemMessagesPopup>();
            popup.mainUI = ui;
            popup.title = Label(go, "title");
            popup.description = Label(go, "description");
            popup.image = Child(go, "image").AddComponent<Image>();
            popup.actionObject = Button(go, "action", popup.Action).gameObject;
            popup.actionText = Text<TranslateText>(popup.actionObject, "label", "messages", "action_close");
            Close(go, popup.Close);
            return popup;
        }

        /// <summary>The game-of-the-day badge: free plays left, or the ad to watch.</summary>
        public static GameOfTheDay Badge(GameObject parent)
        {
            var go = Child(parent, "gameOfTheDay");
            var badge = go.AddComponent<GameOfTheDay>();
            badge.counter = Label(go, "counter");
            badge.counterBg = Child(go, "counterBg").AddComponent<Image>();
            badge.adsImage = Child(go, "ads").AddComponent<Image>();
            badge.noAdsImage = Child(go, "noAds").AddComponent<Image>();
            return badge;
        }

        /// <summary>The scores board's tips (hidden until the board shows them instead of scores): a tip
        /// from the translations' "tips" group with its icon; a tap shows another.</summary>
        static GameObject Tips(GameObject parent)
        {
            var go = Inactive(parent, "tips");
            var tips = go.AddComponent<TipsRotator>();
            tips.tipsGroup = "tips";
            tips.icons = Array.ConvertAll(new[] { "lives", "stars", "gold" }, name => { var icon = Sprite(); icon.name = name; return icon; });
            tips.targetIcon = Child(go, "icon").AddComponent<Image>();
            tips.targetText = Text<TranslateText>(go, "text", "tips", "");
            tips.allowUserChange = true;
            tips.animationOffset = new Vector3(0, -200, 0);
            return go;
        }

        public static RankProgress Rank(GameObject parent)
        {
            var go = Child(parent, "rank");
            var rank = go.AddComponent<RankProgress>();
            rank.ranks = Sprites(11);
            rank.rankIcon = Child(go, "icon").AddComponent<Image>();
            rank.progressBar = Child(go, "bar").AddComponent<Image>();
            return rank;
        }

        /// <summary>The friends' scores board (a child of the pre-game popup, and the summary's
        /// prefab): hidden until its owner gives it a game.</summary>
        public static FriendsScores Scores(GameObject parent, string name)
        {
            var go = Inactive(parent, name);
            go.AddComponent<RectTransform>().sizeDelta = new Vector2(600, 400);
            var scroll = go.AddComponent<ScrollRect>();
            var scores = go.AddComponent<FriendsScores>();
            var prefabs = Inactive(go, "prefabs");
            scores.entryPrefab = FriendEntry(prefabs);
            scores.dividePrefab = Child(prefabs, "divide");
            scores.entriesContainer = Child(go, "entries", typeof(RectTransform));
            // The rows' container, which the scroll moves: no layout pass here, so it is given its height, its top at the view's.
            scroll.content = (RectTransform)scores.entriesContainer.transform;
            scroll.content.anchorMin = scroll.content.anchorMax = scroll.content.pivot = new Vector2(0.5f, 1);
            scroll.content.sizeDelta = new Vector2(600, 1200);
            scores.buttonsObject = Child(go, "buttons");
            Button(scores.buttonsObject, "goToFirst", scores.GoToFirstEntry);
            Button(scores.buttonsObject, "goToPlayer", scores.GoToPlayerEntry);
            scores.scoreButtonsObject = Child(go, "scoreButtons");
            Button(scores.scoreButtonsObject, "global", scores.ShowGlobalScores);
            Button(scores.scoreButtonsObject, "local", scores.ShowLocalScores);
            scores.loading = Child(go, "loading");
            scores.facebookObject = Child(go, "facebook");
            Text<ParametrizedTranslateText>(scores.facebookObject, "reward", "facebook", "fb_connect");
            FacebookButton(scores.facebookObject, go);
            scores.tipsObject = Tips(go);
            scores.firstObject = Child(go, "first");
            scores.avatars = Sprites(3);
            scores.facebookInvite = Child(go, "invite");
            scores.facebookInvite.AddComponent<LayoutElement>();
            var invite = Button(scores.facebookInvite, "button");
            AddPersistentListener(invite.onClick, invite.gameObject.AddComponent<FBInviteButton>().InviteFriends);
            return scores;
        }

        /// <summary>A minigame scene's share camera: the picture of a score that it renders (the game's
        /// icon, which loads as the picture is taken, the rank, the score and the game's name over
        /// its background), hidden but while it takes it.</summary>
        public static ShareCamera ShareCamera()
        {
            var go = new GameObject("shareCamera", typeof(Camera));
            go.GetComponent<Camera>().enabled = false;
            var camera = go.AddComponent<ShareCamera>();
            camera.screenshotWidth = 600;
            camera.screenshotHeight = 315;
            camera.targetObject = Inactive(go, "background").AddComponent<SpriteRenderer>();
            ((SpriteRenderer)camera.targetObject).sprite = Sprite();
            var icon = Inactive(go, "icon");
            icon.AddComponent<SpriteRenderer>();
            camera.icon = icon.AddComponent<ShareGameIcon>();
            camera.icon.pixelsPerUnit = 100;
            camera.rankIcon = Inactive(go, "rank").AddComponent<SpriteRenderer>();
            camera.ranks = Sprites(11);
            camera.score = Inactive(go, "score").AddComponent<TextMesh>();
            var name = Inactive(go, "name");
            name.AddComponent<TextMesh>();
            camera.gameName = name.AddComponent<TranslateTextMesh>();
            camera.gameName.group = "games_names";
            camera.onTakeScreenshot = new Button.ButtonClickedEvent();
            AddPersistentListener(camera.onTakeScreenshot, camera.icon.LoadImage);
            return camera;
        }

        /// <summary>The summary's share button, on its new high score's badge: its share is the summary's,
        /// the share camera's picture of the game's score.</summary>
        public static ShareButton ShareButton(Summary summary, ShareCamera camera)
        {
            var go = Inactive(summary.newHighscoreBadge.gameObject, "share");
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            var share = go.AddComponent<ShareButton>();
            share.canShare = true;
            share.buttonText = Text<TranslateText>(go, "label", "facebook", "share");
            share.onShare = new Button.ButtonClickedEvent();
            AddPersistentListener(share.onShare, summary.ShareScore);
            summary.shareCamera = camera;
            go.SetActive(true);
            return share;
        }

        /// <summary>A row of the friends' scores: the place and name, the score, the avatar, the king's
        /// crown and the button that sends the friend a life (or the one that shows it was sent).</summary>
        static GameObject FriendEntry(GameObject prefabs)
        {
            var go = Child(prefabs, "entry_vert");
            var entry = go.AddComponent<FriendEntry>();
            entry.nameText = Label(go, "name");
            entry.scoreText = Label(go, "score");
            entry.avatar = Child(go, "avatar").AddComponent<Image>();
            entry.sendButton = Button(go, "send", entry.SendLife);
            entry.disabledButton = Child(go, "sent");
            entry.kingCrown = Child(go, "crown");
            entry.loading = Inactive(go, "loading");
            entry.avatarLoading = Inactive(go, "avatarLoading");
            return go;
        }

        public static Sprite Sprite() { return UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero, 100); }

        public static Sprite[] Sprites(int n)
        {
            var sprites = new Sprite[n];
            for (int i = 0; i < n; i++) sprites[i] = Sprite();
            return sprites;
        }

        /// <summary>A child of parent (or a top object when parent is null) with those components, woken
        /// where they stand.</summary>
        public static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            var child = new GameObject(name);
            if (parent != null) child.transform.SetParent(parent.transform, false);
            foreach (var component in components) child.AddComponent(component);
            return child;
        }

        public static GameObject Inactive(GameObject parent, string name)
        {
            var child = Child(parent, name);
            child.SetActive(false);
            return child;
        }

        public static Text Label(GameObject parent, string name) { return Child(parent, name).AddComponent<Text>(); }

        /// <summary>A button, with the call that the inspector wires to it (if any).</summary>
        public static Button Button(GameObject parent, string name, UnityAction onClick = null)
        {
            var button = Child(parent, name, typeof(Image)).AddComponent<Button>();
            if (onClick != null) AddPersistentListener(button.onClick, onClick);
            return button;
        }

        /// <summary>An entry of the object's EventTrigger (added with the first one), its persistent call
        /// wired as the editor does.</summary>
        public static void Trigger(GameObject go, EventTriggerType type, UnityAction call)
        {
            var trigger = go.GetComponent<EventTrigger>() ?? go.AddComponent<EventTrigger>();
            var entry = new EventTrigger.Entry { eventID = type };
            AddVoidPersistentListener(entry.callback, call);
            trigger.triggers.Add(entry);
        }

        public static GameObject[] Children(GameObject parent, string name, int n)
        {
            var children = new GameObject[n];
            for (int i = 0; i < n; i++) children[i] = Child(parent, name + (i + 1), typeof(Image));
            return children;
        }

        public static Text BestFit(GameObject parent, string name)
        {
            var go = Child(parent, name, typeof(RectTransform));
            var text = go.AddComponent<Text>();
            go.AddComponent<CustomBestFit>().text = text;
            return text;
        }

        /// <summary>A translated text child, its parameters (if any) set before it first shows.</summary>
        public static T Text<T>(GameObject parent, string name, string group, string entry) where T : TranslateText
        {
            var go = Child(parent, name);
            go.SetActive(false);
            go.AddComponent<Text>();
            var text = go.AddComponent<T>();
            text.group = group;
            text.entry = entry;
            var parametrized = text as ParametrizedTranslateText;
            if (parametrized != null) parametrized.parameters = new[] { "0" };
            go.SetActive(true);
            return text;
        }
    }
}
