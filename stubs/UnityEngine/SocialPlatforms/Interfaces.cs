// Stand-in for Unity's UnityEngine.SocialPlatforms: the platform, user, score, achievement and leaderboard interfaces (called members only).
using System;

namespace UnityEngine.SocialPlatforms
{
    public enum TimeScope { Today, Week, AllTime }

    public enum UserScope { Global, FriendsOnly }

    /// <summary>Which rows of a leaderboard to load: count rows from row from (1 is the top).</summary>
    public struct Range
    {
        public int from;
        public int count;

        public Range(int fromValue, int valueCount)
        {
            from = fromValue;
            count = valueCount;
        }
    }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface IScore
    {
        string userID { get; }
        long value { get; }
        int rank { get; }
    }

    public interface IAchievement
    {
        string id { get; }
        bool completed { get; }
    }

    /// <summary>
    /// Unity's ILeaderboard also has SetUserFilter, loading and title, which this stub leaves out.
    /// </summary>
    public interface ILeaderboard
    {
        string id { get; set; }
        UserScope userScope { get; set; }
        Range range { get; set; }
        TimeScope timeScope { get; set; }
        void LoadScores(Action<bool> callback);
        IScore localUserScore { get; }
        uint maxRange { get; }
        IScore[] scores { get; }
    }

    /// <summary>
    /// This stub declares fewer members than Unity's ISocialPlatform, which also has
    /// LoadAchievementDescriptions, LoadScores and ShowLeaderboardUI, among others.
    /// </summary>
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        ILeaderboard CreateLeaderboard();
        void ShowAchievementsUI();
    }
}
