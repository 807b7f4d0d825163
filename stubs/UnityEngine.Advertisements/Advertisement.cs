// Stand-in for Unity Ads (UnityEngine.Advertisements): initialization is recorded, no ad is ever ready, and Show reports Failed at once as the SDK does when no ad is ready.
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
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId)
        {
            Initialize(gameId, false);
        }

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
        }

        /// <summary>No ad is ever loaded.</summary>
        public static bool IsReady()
        {
            return false;
        }

        public static bool IsReady(string placementId)
        {
            return false;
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

        /// <summary>Nothing is shown: the callback hears Failed, as when the placement is not ready.</summary>
        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.LogWarning(string.Format("Advertisement: placement '{0}' is not ready", placementId ?? "default"));
            if (showOptions != null && showOptions.resultCallback != null)
                showOptions.resultCallback(ShowResult.Failed);
        }
    }
}
