using System.Collections.Generic;

namespace LorsaNex
{
	/// <summary>
	/// The Google Play Games ids of the game's leaderboards, by minigame name (IslandsManager.GameData
	/// name). The ids come from the Play console: no leaderboard has been set up there for this build,
	/// so the table is empty and OnlineAchievements reports no minigame to a leaderboard.
	/// </summary>
	public static class BetterGooglePlayConstants
	{
		public static readonly Dictionary<string, string> leaderboards = new Dictionary<string, string>();
	}
}
