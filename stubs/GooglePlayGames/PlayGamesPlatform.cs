// Stand-in for Google Play Games (GooglePlayGames.PlayGamesPlatform): a platform where sign-in always fails, so nothing is ever reported, loaded or saved.
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;

        readonly LocalUser user = new LocalUser();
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

        public ILocalUser localUser { get { return user; } }

        public void LoadUsers(string[] userIds, Action<IUserProfile[]> callback)
        {
            if (callback != null) callback(new IUserProfile[0]);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (callback != null) callback(false);
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            if (callback != null) callback(new IAchievement[0]);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (callback != null) callback(false);
        }

        public ILeaderboard CreateLeaderboard() { return new Leaderboard(); }

        public void ShowAchievementsUI() { Debug.Log("Play Games: not signed in, no achievements UI"); }
    }
}
