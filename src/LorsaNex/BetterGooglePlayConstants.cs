/*
 * Holds one lookup table from minigame name to leaderboard id string. The static initializer
 * builds it the first time the class is used, and the class has no methods, so every read goes
 * straight through Dictionary's indexer or TryGetValue.
 */
using System.Collections.Generic;

namespace LorsaNex
{
	/// <summary>
	/// The Google Play Games ids of the game's leaderboards, by minigame name (IslandsManager.GameData
	/// name): one leaderboard for each game of the map. The ids are the Play console's, named as the
	/// achievements' are (OnlineAchievements).
	/// </summary>
	public static class BetterGooglePlayConstants
	{
		/// <summary>
		/// Every value is "LEADERBOARD_ID_" followed by the key in upper case: "TowerBuilder2"
		/// gives "LEADERBOARD_ID_TOWERBUILDER2" and "kf" gives "LEADERBOARD_ID_KF". Keys use the
		/// default ordinal, case-sensitive comparer, so "kf" is found only in lower case and "Cell"
		/// only as written. A duplicate key here throws ArgumentException from the type
		/// initializer, and then every use of the class fails. Readonly fixes only the reference;
		/// any code can still add or remove entries.
		/// </summary>
		public static readonly Dictionary<string, string> leaderboards = new Dictionary<string, string>
		{
			{ "BLO", "LEADERBOARD_ID_BLO" },
			{ "BOU", "LEADERBOARD_ID_BOU" },
			{ "BR", "LEADERBOARD_ID_BR" },
			{ "BRN", "LEADERBOARD_ID_BRN" },
			{ "BUB", "LEADERBOARD_ID_BUB" },
			{ "BUB2", "LEADERBOARD_ID_BUB2" },
			{ "CAR", "LEADERBOARD_ID_CAR" },
			{ "CAT", "LEADERBOARD_ID_CAT" },
			{ "CD", "LEADERBOARD_ID_CD" },
			{ "CF", "LEADERBOARD_ID_CF" },
			{ "CON", "LEADERBOARD_ID_CON" },
			{ "CS", "LEADERBOARD_ID_CS" },
			{ "DODO", "LEADERBOARD_ID_DODO" },
			{ "DP", "LEADERBOARD_ID_DP" },
			{ "DU", "LEADERBOARD_ID_DU" },
			{ "EAS", "LEADERBOARD_ID_EAS" },
			{ "EC", "LEADERBOARD_ID_EC" },
			{ "EGG", "LEADERBOARD_ID_EGG" },
			{ "FIST", "LEADERBOARD_ID_FIST" },
			{ "FLA", "LEADERBOARD_ID_FLA" },
			{ "FPD", "LEADERBOARD_ID_FPD" },
			{ "GOLF", "LEADERBOARD_ID_GOLF" },
			{ "HC", "LEADERBOARD_ID_HC" },
			{ "HH", "LEADERBOARD_ID_HH" },
			{ "HY", "LEADERBOARD_ID_HY" },
			{ "ICY", "LEADERBOARD_ID_ICY" },
			{ "INV", "LEADERBOARD_ID_INV" },
			{ "JOT", "LEADERBOARD_ID_JOT" },
			{ "JP", "LEADERBOARD_ID_JP" },
			{ "LJ", "LEADERBOARD_ID_LJ" },
			{ "LW", "LEADERBOARD_ID_LW" },
			{ "M3", "LEADERBOARD_ID_M3" },
			{ "MEM", "LEADERBOARD_ID_MEM" },
			{ "MMM", "LEADERBOARD_ID_MMM" },
			{ "MT", "LEADERBOARD_ID_MT" },
			{ "PEN", "LEADERBOARD_ID_PEN" },
			{ "PM", "LEADERBOARD_ID_PM" },
			{ "RS", "LEADERBOARD_ID_RS" },
			{ "RUN", "LEADERBOARD_ID_RUN" },
			{ "SAV", "LEADERBOARD_ID_SAV" },
			{ "SH", "LEADERBOARD_ID_SH" },
			{ "SPI", "LEADERBOARD_ID_SPI" },
			{ "SPL", "LEADERBOARD_ID_SPL" },
			{ "SRU", "LEADERBOARD_ID_SRU" },
			{ "SS", "LEADERBOARD_ID_SS" },
			{ "TTH", "LEADERBOARD_ID_TTH" },
			{ "UMAN", "LEADERBOARD_ID_UMAN" },
			{ "WAT", "LEADERBOARD_ID_WAT" },
			{ "WM", "LEADERBOARD_ID_WM" },
			{ "WTC", "LEADERBOARD_ID_WTC" },
			{ "kf", "LEADERBOARD_ID_KF" },
			{ "ARK", "LEADERBOARD_ID_ARK" },
			{ "BC", "LEADERBOARD_ID_BC" },
			{ "BF", "LEADERBOARD_ID_BF" },
			{ "Cell", "LEADERBOARD_ID_CELL" },
			{ "FruitSnake", "LEADERBOARD_ID_FRUITSNAKE" },
			{ "Zuma", "LEADERBOARD_ID_ZUMA" },
			{ "TPuzzle", "LEADERBOARD_ID_TPUZZLE" },
			{ "TowerBuilder", "LEADERBOARD_ID_TOWERBUILDER" },
			{ "TowerBuilder2", "LEADERBOARD_ID_TOWERBUILDER2" },
			{ "SpaceJourney", "LEADERBOARD_ID_SPACEJOURNEY" },
			{ "HinaMatsuri", "LEADERBOARD_ID_HINAMATSURI" },
		};
	}
}
