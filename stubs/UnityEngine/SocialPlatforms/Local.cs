// Stand-in for Unity's UnityEngine.SocialPlatforms.Local and the Impl classes: a platform where no one signs in; every request answers "failed" or "nothing".
using System;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>The platform Social.Active holds until another (Google Play Games) is activated.</summary>
    public class Local : ISocialPlatform
    {
        readonly LocalUser user = new LocalUser();

        public ILocalUser localUser { get { return user; } }

        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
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

        public void ShowAchievementsUI() { Debug.Log("Social: no achievements UI, not signed in"); }
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    /// <summary>A local user that never signs in: Authenticate answers false.</summary>
    public class LocalUser : ILocalUser
    {
        public string userName { get { return "Uninitialized"; } }
        public string id { get { return "0"; } }
        public Texture2D image { get { return null; } }
        public bool authenticated { get { return false; } }

        public void Authenticate(Action<bool> callback)
        {
            if (callback != null) callback(false);
        }
    }

    /// <summary>A leaderboard whose scores never load: LoadScores answers false and it stays empty.</summary>
    public class Leaderboard : ILeaderboard
    {
        public Leaderboard()
        {
            id = "Invalid";
            range = new Range(1, 10);
            userScope = UserScope.Global;
            timeScope = TimeScope.AllTime;
        }

        public string id { get; set; }
        public UserScope userScope { get; set; }
        public Range range { get; set; }
        public TimeScope timeScope { get; set; }
        public IScore localUserScore { get { return null; } }
        public uint maxRange { get { return 0; } }
        public IScore[] scores { get { return new IScore[0]; } }

        public void LoadScores(Action<bool> callback)
        {
            if (callback != null) callback(false);
        }
    }
}
