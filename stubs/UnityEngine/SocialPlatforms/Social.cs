// Stand-in for Unity's UnityEngine.Social: the static front of the active social platform (Local unless another is activated).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform active;

        public static ISocialPlatform Active
        {
            get
            {
                // Here the default is Local on every platform, unlike Unity, whose default on iOS
                // is Game Center.
                if (active == null) active = new Local();
                return active;
            }
            set { active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { Active.LoadUsers(userIDs, callback); }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }

        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }

        public static ILeaderboard CreateLeaderboard() { return Active.CreateLeaderboard(); }

        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
    }
}
