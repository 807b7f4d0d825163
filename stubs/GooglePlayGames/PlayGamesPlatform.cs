// Stand-in for Google Play Games (GooglePlayGames.PlayGamesPlatform): a platform where sign-in always fails, so nothing is ever reported, loaded or saved.
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        static PlayGamesPlatform instance;

        readonly SavedGameClient savedGames = new SavedGameClient();

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null) instance = new PlayGamesPlatform();
                return instance;
            }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            instance = new PlayGamesPlatform();
        }

        /// <summary>Makes this platform Social.Active, as the plugin does.</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public bool IsAuthenticated() { return false; }

        public void Authenticate(Action<bool> callback, bool silent)
        {
            if (callback != null) callback(false);
        }

        public ISavedGameClient SavedGame { get { return savedGames; } }

        public void ShowLeaderboardUI(string leaderboardId) { Debug.Log("Play Games: not signed in, no leaderboard UI for " + leaderboardId); }
    }
}
