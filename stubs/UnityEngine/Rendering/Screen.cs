// Stand-in for Unity's UnityEngine.Screen: the screen's size (1280x720 unless the host or
// SetResolution sets another), orientation and sleep setting, held as plain values.
namespace UnityEngine
{
    public enum ScreenOrientation { Portrait = 1, LandscapeLeft = 3 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>Settable by the host (Unity's is read-only): the screen's width in pixels.</summary>
        public static int width { get; set; } = 1280;
        /// <summary>Settable by the host (Unity's is read-only): the screen's height in pixels.</summary>
        public static int height { get; set; } = 720;

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        /// <summary>The display's mode: the screen's size, at 60 Hz.</summary>
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }

        /// <summary>A fresh start of the player: the device's own screen again.</summary>
        internal static void Reset()
        {
            width = 1280;
            height = 720;
            orientation = ScreenOrientation.LandscapeLeft;
            sleepTimeout = SleepTimeout.SystemSetting;
        }
    }
}
