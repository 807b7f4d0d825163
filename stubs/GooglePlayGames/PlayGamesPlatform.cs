// Stand-in for Google Play Games (GooglePlayGames.PlayGamesPlatform and the plugin's social classes):
// sign-in is not rebuilt. The stand-in's player (PlayGamesPlatform.player, a setting) signs in when the
// game asks, unless a test has made the sign-in fail; the account keeps the unlocked achievements, the
// best score of each leaderboard and the saved games (SavedGame.cs) as files in a folder under
// Application.dataFolder, and reads them back. Answers come a moment later on the game's thread,
// from a hidden object, as the plugin's do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        /// <summary>Not Google's: the player who signs in on this device, and whose account keeps
        /// what the game sends. Each start of the host (Host.Reset) brings a new player with an empty
        /// account; a test that plays the same player on another device sets this back.</summary>
        public static Player player = new Player();

        /// <summary>Not Google's: the seconds that each answer takes.</summary>
        public const float Latency = 0.1f;

        static PlayGamesPlatform instance;

        readonly PlayGamesLocalUser user;
        readonly SavedGameClient savedGames;
        bool authenticated;

        /// <summary>Not Google's: how often the achievements list was shown, and the last
        /// leaderboard shown.</summary>
        public int achievementsUIShown;
        public string leaderboardUIShown;

        PlayGamesPlatform()
        {
            user = new PlayGamesLocalUser(this);
            savedGames = new SavedGameClient(this);
        }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null) instance = new PlayGamesPlatform();
                return instance;
            }
        }

        /// <summary>As the plugin's: a second call keeps the platform (and its sign-in) it has.</summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (instance == null) instance = new PlayGamesPlatform();
        }

        /// <summary>Makes this platform Social.Active, as the plugin does.</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        /// <summary>Not Google's: a new start of the player (Host.Reset): nobody signed in, and a new
        /// player.</summary>
        internal static void Reset()
        {
            if (Social.Active == instance) Social.Active = null;
            instance = null;
            player = new Player();
        }

        public ILocalUser localUser { get { return user; } }

        public bool IsAuthenticated() { return authenticated; }

        public void Authenticate(Action<bool> callback, bool silent)
        {
            var signingIn = player;
            Later(() =>
            {
                authenticated = !signingIn.signInFails;
                if (callback != null) callback(authenticated);
            });
        }

        public ISavedGameClient SavedGame { get { return savedGames; } }

        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            Later(() => callback(authenticated ? userIDs.Where(id => id == player.id).Select(id => (IUserProfile)user).ToArray() : new IUserProfile[0]));
        }

        /// <summary>100% unlocks the achievement; the account keeps it.</summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Later(() =>
            {
                if (authenticated && progress >= 100 && !player.Achievements.Contains(achievementID))
                    File.AppendAllLines(player.File("achievements"), new[] { achievementID });
                if (callback != null) callback(authenticated);
            });
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            Later(() => callback(authenticated ? player.Achievements.Select(id => (IAchievement)new PlayGamesAchievement(id)).ToArray() : new IAchievement[0]));
        }

        /// <summary>The leaderboard keeps the player's best score.</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Later(() =>
            {
                if (authenticated && score > (player.Score(board) ?? long.MinValue))
                    File.WriteAllText(player.File("leaderboard-" + board), score.ToString());
                if (callback != null) callback(authenticated);
            });
        }

        public ILeaderboard CreateLeaderboard() { return new PlayGamesLeaderboard(this); }

        internal void LoadScores(PlayGamesLeaderboard board, Action<bool> callback)
        {
            Later(() =>
            {
                var best = authenticated ? player.Score(board.id) : null;
                board.scores = best.HasValue ? new IScore[] { new PlayGamesScore(player.id, best.Value) } : new IScore[0];
                if (callback != null) callback(authenticated);
            });
        }

        public void ShowAchievementsUI()
        {
            if (authenticated) achievementsUIShown++;
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            if (authenticated) leaderboardUIShown = leaderboardId;
        }

        /// <summary>Not Google's: runs an answer after Latency, on the game's thread.</summary>
        internal static void Later(Action answer)
        {
            PlayGamesHelperObject.Run(Time.unscaledTime + Latency, answer);
        }

        /// <summary>Not Google's: the stand-in's player and the folder of their account.</summary>
        public class Player
        {
            static int count;

            public readonly string id = "player" + ++count;
            public string userName = "Player";
            /// <summary>Set by a test: the player's sign-in fails (cancelled, or no connection).</summary>
            public bool signInFails;

            internal string File(string name)
            {
                var folder = Path.Combine(Application.dataFolder, "play-games", id);
                Directory.CreateDirectory(folder);
                return Path.Combine(folder, name);
            }

            internal string[] Achievements
            {
                get { return System.IO.File.Exists(File("achievements")) ? System.IO.File.ReadAllLines(File("achievements")) : new string[0]; }
            }

            internal long? Score(string board)
            {
                var file = File("leaderboard-" + board);
                return System.IO.File.Exists(file) ? long.Parse(System.IO.File.ReadAllText(file)) : (long?)null;
            }
        }
    }

    class PlayGamesLocalUser : ILocalUser
    {
        readonly PlayGamesPlatform platform;

        public PlayGamesLocalUser(PlayGamesPlatform platform) { this.platform = platform; }

        public string userName { get { return PlayGamesPlatform.player.userName; } }
        public string id { get { return PlayGamesPlatform.player.id; } }
        public Texture2D image { get { return null; } }
        public bool authenticated { get { return platform.IsAuthenticated(); } }

        public void Authenticate(Action<bool> callback) { platform.Authenticate(callback, false); }
    }

    class PlayGamesAchievement : IAchievement
    {
        public PlayGamesAchievement(string id) { this.id = id; }

        public string id { get; private set; }
        public bool completed { get { return true; } }
    }

    class PlayGamesScore : IScore
    {
        public PlayGamesScore(string userID, long value) { this.userID = userID; this.value = value; }

        public string userID { get; private set; }
        public long value { get; private set; }
        public int rank { get { return 1; } }
    }

    /// <summary>A leaderboard as the player sees it: only their own best score.</summary>
    class PlayGamesLeaderboard : ILeaderboard
    {
        readonly PlayGamesPlatform platform;

        public PlayGamesLeaderboard(PlayGamesPlatform platform)
        {
            this.platform = platform;
            scores = new IScore[0];
        }

        public string id { get; set; }
        public UserScope userScope { get; set; }
        public UnityEngine.SocialPlatforms.Range range { get; set; }
        public TimeScope timeScope { get; set; }
        public IScore[] scores { get; internal set; }
        public IScore localUserScore { get { return scores.FirstOrDefault(); } }
        public uint maxRange { get { return (uint)scores.Length; } }

        public void LoadScores(Action<bool> callback) { platform.LoadScores(this, callback); }
    }

    /// <summary>The plugin's hidden object that runs the answers on the game's thread; it goes with the
    /// player (Host.Reset), and the answers still waiting with it.</summary>
    class PlayGamesHelperObject : MonoBehaviour
    {
        static PlayGamesHelperObject helper;
        readonly List<KeyValuePair<float, Action>> answers = new List<KeyValuePair<float, Action>>();

        internal static void Run(float at, Action answer)
        {
            if (helper == null)
            {
                var go = new GameObject("PlayGamesHelperObject");
                DontDestroyOnLoad(go);
                helper = go.AddComponent<PlayGamesHelperObject>();
            }
            helper.answers.Add(new KeyValuePair<float, Action>(at, answer));
        }

        void Update()
        {
            var due = answers.Where(a => a.Key <= Time.unscaledTime).ToList();
            answers.RemoveAll(due.Contains);
            foreach (var answer in due)
            {
                try { answer.Value(); }
                catch (Exception e) { Host.Report(e); }
            }
        }
    }
}
