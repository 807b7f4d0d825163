// Stand-in for Unity Ads (UnityEngine.Advertisements): the engine initializes the SDK as the player starts (Unity's built-in Ads service: no script calls Initialize), and from then on an ad is ready; Show plays it for a few seconds of the stand-in's clock (Time.unscaledTime, which the frame loop advances) and then answers Finished. A test can make it answer Skipped or Failed (TestResult) or have none ready (TestReady).
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        /// <summary>Called once with the outcome of Show.</summary>
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>Seconds of the stand-in's clock that an ad plays.</summary>
        public const float AdLength = 3f;

        /// <summary>Not Unity's: whether the network has an ad to show (a test sets it).</summary>
        public static bool TestReady { get; set; } = true;

        /// <summary>Not Unity's: how a shown ad ends (a test sets it).</summary>
        public static ShowResult TestResult { get; set; } = ShowResult.Finished;

        public static bool isInitialized { get; private set; } = true;

        public static bool isShowing { get { return player != null && player.callback != null; } }

        static AdPlayer player;

        public static void Initialize(string gameId)
        {
            Initialize(gameId, false);
        }

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
        }

        public static bool IsReady()
        {
            return IsReady(null);
        }

        public static bool IsReady(string placementId)
        {
            return isInitialized && TestReady && !isShowing;
        }

        public static void Show()
        {
            Show(null, null);
        }

        public static void Show(string placementId)
        {
            Show(placementId, null);
        }

        public static void Show(ShowOptions showOptions)
        {
            Show(null, showOptions);
        }

        /// <summary>Plays the ad for AdLength seconds, then tells the callback how it ended; a placement
        /// that is not ready answers Failed at once, as the SDK does.</summary>
        public static void Show(string placementId, ShowOptions showOptions)
        {
            Action<ShowResult> callback = showOptions != null && showOptions.resultCallback != null ? showOptions.resultCallback : r => { };
            if (!IsReady(placementId))
            {
                Debug.LogWarning(string.Format("Advertisement: placement '{0}' is not ready", placementId ?? "default"));
                callback(ShowResult.Failed);
                return;
            }
            if (player == null)
            {
                var go = new GameObject("[Advertisement]");
                Object.DontDestroyOnLoad(go);
                player = go.AddComponent<AdPlayer>();
            }
            player.endsAt = Time.unscaledTime + AdLength;
            player.callback = callback;
        }

        /// <summary>The ad on the screen: ends it once its time is up.</summary>
        internal sealed class AdPlayer : MonoBehaviour
        {
            internal float endsAt;
            internal Action<ShowResult> callback;

            void Update()
            {
                if (callback == null || Time.unscaledTime < endsAt) return;
                var done = callback;
                callback = null;
                done(TestResult);
            }
        }
    }
}
