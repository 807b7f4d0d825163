// The host's part: the objects that Unity's scenes hold for the game's classes, with the inspector
// fields those classes read. Scenes themselves are not written; art is left blank.
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static class Scenes
    {
        /// <summary>The first scene's managers: UberManager with its music source, back button and UI
        /// sound source (its click sound a blank clip), and the analytics tracker and achievements
        /// objects beside it.</summary>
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
            return uber;
        }

        /// <summary>The first scene: the managers, and AssetBundlesPreloader's screen (progress,
        /// status and the warning dialog).</summary>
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
            button.AddComponent<Button>();
            preloader.buttonText = Text<TranslateText>(button, "label", "common", "ok");
            warning.SetActive(false);
            return preloader;
        }

        /// <summary>Builds the objects of a scene that the game has just opened.</summary>
        public static void Build(string scene)
        {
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
            loading.AcceptButtonText = Text<TranslateText>(Child(warning, "button"), "label", "common", "ok");
            warning.SetActive(false);
        }

        static void BuildMainMap()
        {
            var camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            camera.AddComponent<MainMapCamera>();
            var hud = new GameObject("MainMap");
            hud.SetActive(false);
            var map = hud.AddComponent<MainMap>();
            map.goldText = Child(hud, "gold").AddComponent<Text>();
            map.lifesText = Child(hud, "lifes").AddComponent<Text>();
            map.timeText = Child(hud, "time").AddComponent<Text>();
            map.messagesText = Child(Child(hud, "messagesBadge"), "messages").AddComponent<Text>();
            hud.SetActive(true);
        }

        static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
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
