// Stand-in for Unity's UnityEngine.Application: the data folders live in a folder under the
// system's temp folder (Application.dataFolder may point elsewhere); platform, reachability,
// language, the other apps installed and the calls to the device (OpenURL, Quit) are plain settings
// and records.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }

    public static class Application
    {
        /// <summary>Not Unity's: the folder that holds persistentDataPath and temporaryCachePath.</summary>
        public static string dataFolder = Path.Combine(Path.GetTempPath(), "islands-game");

        static string Folder(string name)
        {
            var path = Path.Combine(dataFolder, name);
            Directory.CreateDirectory(path);
            return path;
        }

        public static string persistentDataPath { get { return Folder("persistent"); } }
        public static string temporaryCachePath { get { return Folder("cache"); } }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static bool isEditor { get { return false; } }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static string bundleIdentifier { get; set; } = "com.example.islands";

        /// <summary>Not Unity's: the other apps installed on the device, by package name (none at first).</summary>
        public static readonly System.Collections.Generic.HashSet<string> installedPackages = new System.Collections.Generic.HashSet<string>();

        /// <summary>Not Unity's: the last address that the game asked the device to open.</summary>
        public static string lastOpenedURL { get; private set; }

        /// <summary>Not Unity's: set once the game has asked to quit.</summary>
        public static bool quitRequested { get; private set; }

        public static void OpenURL(string url) { lastOpenedURL = url; Debug.Log("OpenURL " + url); }
        public static void Quit() { quitRequested = true; }

        /// <summary>A new start of the player: it has not quit or opened anything yet.</summary>
        internal static void Reset() { quitRequested = false; lastOpenedURL = null; }
    }
}
