/*
 * Keeps one persistent object that signs the player in to Google Play Games and sends achievement
 * unlocks and leaderboard scores through Unity's Social API. Start keeps the surviving instance,
 * builds the enum-to-ID and game-name-to-leaderboard tables, then activates the platform once and
 * tries to sign in through TryAuth. The shared authenticationCompleted flag gates every report and
 * UI call, and public calls retry sign-in only while it is still 0. A successful sign-in
 * reconnects cloud saving and a failed one disconnects it.
 */
using System.Collections.Generic;
using LorsaNex;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class OnlineAchievements : MonoBehaviour
{
	/// <summary>
	/// Sign-in state: 0 means not yet resolved, 1 means signed in, and -1 means the last attempt
	/// failed. At -1 the public calls stop retrying, and only ReInit, while the player is signed
	/// out, puts it back to 0.
	/// </summary>
	private int authenticationCompleted;
	/// <summary>
	/// Set while a sign-in is pending, so TryAuth does not start a second one.
	/// </summary>
	private bool authenticationInProgress;
	/// <summary>
	/// Guards the one-time platform configuration and activation in Init, and ReInit clears it when
	/// signed out.
	/// </summary>
	private bool activated = false;

	private Dictionary<string, string> leaderboardsMapping;
	/// <summary>
	/// Keyed by Achievement enum values as ints. CreateMapping replaces this empty table in Start,
	/// so lookups made before then find nothing.
	/// </summary>
	private Dictionary<int, string> achievementMapping = new Dictionary<int, string>();

	/// <summary>
	/// isSynched and synching are cleared by each successful sign-in. LoadAchievements then sets
	/// synching while its load is pending and isSynched once it returns.
	/// </summary>
	public bool isSynched = false;
	public bool synching = false;

	public enum Achievement
	{
		FirstIslandClear,
		OneGame3Stars,
		FiveGames3Stars,
		TwentyGames3Stars,
		TryAgain3times,
		MaxStarIsland,
		Play15minutes,
		Play30minutes,
		Play90minutes,
		Get10000points,
		DailyAward,
		LifesBought,
		FbLogin,
		ThroneCaptured,
		ThroneTakeOver,
		MinigameRate,
		GiftReceived,
	}

	/// <summary>
	/// The achievements under the names that IslandsManager unlocks them by.
	/// </summary>
	public static class Achievements
	{
		public const int ISLAND_OPEN_SECOND = (int)Achievement.FirstIslandClear;
		public const int ISLAND_COMPLETE_STARS = (int)Achievement.MaxStarIsland;
		public const int GAME_3_STARS_FIRST = (int)Achievement.OneGame3Stars;
		public const int GAME_3_STARS_5 = (int)Achievement.FiveGames3Stars;
		public const int GAME_3_STARS_20 = (int)Achievement.TwentyGames3Stars;
		public const int PLAY_TIME_15_MIN = (int)Achievement.Play15minutes;
		public const int PLAY_TIME_30_MIN = (int)Achievement.Play30minutes;
		public const int PLAY_TIME_90_MIN = (int)Achievement.Play90minutes;
	}

	public static OnlineAchievements Instance
	{
		get;
		private set;
	}

	/// <summary>
	/// The first instance becomes the singleton, survives scene loads and runs setup. Any later
	/// copy destroys its own GameObject, so mapping and platform init happen once.
	/// </summary>
	private void Start()
	{
		if (Instance == null)
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
			CreateMapping();
			Init();
		}
		else if (Instance != this)
		{
			Destroy(gameObject);
		}
	}

	public Dictionary<int, string> currentMapping
	{
		get
		{
			return achievementMapping;
		}
	}

	/// <summary>
	/// An enum value missing from achievementMapping makes UnlockAchievement(int) log an error
	/// instead of reporting.
	/// </summary>
	private void CreateMapping()
	{
		leaderboardsMapping = BetterGooglePlayConstants.leaderboards;

		achievementMapping = new Dictionary<int, string> {
      { (int)Achievement.FirstIslandClear, "ACHIEVEMENT_ID_FIRST_ISLAND_CLEAR" },
      { (int)Achievement.OneGame3Stars, "ACHIEVEMENT_ID_ONE_GAME_3_STARS" },
      { (int)Achievement.FiveGames3Stars, "ACHIEVEMENT_ID_FIVE_GAMES_3_STARS" },
      { (int)Achievement.TwentyGames3Stars, "ACHIEVEMENT_ID_TWENTY_GAMES_3_STARS" },
      { (int)Achievement.TryAgain3times, "ACHIEVEMENT_ID_TRY_AGAIN_3_TIMES" },
      { (int)Achievement.MaxStarIsland, "ACHIEVEMENT_ID_MAX_STAR_ISLAND" },
      { (int)Achievement.Play15minutes, "ACHIEVEMENT_ID_PLAY_15_MINUTES" },
      { (int)Achievement.Play30minutes, "ACHIEVEMENT_ID_PLAY_30_MINUTES" },
      { (int)Achievement.Play90minutes, "ACHIEVEMENT_ID_PLAY_90_MINUTES" },
      { (int)Achievement.Get10000points, "ACHIEVEMENT_ID_GET_10000_POINTS" },
      { (int)Achievement.DailyAward, "ACHIEVEMENT_ID_DAILY_AWARD" },
      { (int)Achievement.LifesBought, "ACHIEVEMENT_ID_LIFES_BOUGHT" },
      { (int)Achievement.FbLogin, "ACHIEVEMENT_ID_FB_LOGIN" },
      { (int)Achievement.ThroneCaptured, "ACHIEVEMENT_ID_THRONE_CAPTURED" },
      { (int)Achievement.ThroneTakeOver, "ACHIEVEMENT_ID_THRONE_TAKE_OVER" },
      { (int)Achievement.MinigameRate, "ACHIEVEMENT_ID_MINIGAME_RATE" },
      { (int)Achievement.GiftReceived, "ACHIEVEMENT_ID_GIFT_RECEIVED" },
    };

	}

	private void Init(System.Action<bool> successCallback = null)
	{
		if (!activated)
		{
			PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
				.EnableSavedGames()
				.Build();

			PlayGamesPlatform.InitializeInstance(config);

			PlayGamesPlatform.Activate();

			activated = true;
		}
		// Runs on every call, so a repeated Init still reaches TryAuth, which reconnects the cloud
		// and reports success when already signed in.
		TryAuth(null, successCallback);
	}

	public void ReInit(System.Action<bool> successCallback = null)
	{
		// State is reset only when signed out; if signed in, Init reconnects the cloud and
		// reports success through TryAuth.
		if (!PlayGamesPlatform.Instance.IsAuthenticated())
		{
			activated = false;
			authenticationCompleted = 0;
			authenticationInProgress = false;
		}

		Init(successCallback);

	}

	//authentication using Social.localUser library, not Play API
	private void TryAuth(object param, System.Action<bool> successCallback = null)
	{
		// Prevents overlapping sign-in calls; once signed in, later calls only make sure the cloud
		// is connected and report success.
		if (!authenticationInProgress && authenticationCompleted == 0)
		{
			authenticationInProgress = true;
			try
			{
				// A session that is already signed in is accepted without calling Authenticate,
				// and success is reported synchronously.
				if (PlayGamesPlatform.Instance.IsAuthenticated())
				{
					authenticationCompleted = 1;
					isSynched = synching = false;
					ReconnectCloud();
					if (successCallback != null)
					{
						successCallback(true);
					}
				}
				else
				{
					// Authenticate answers asynchronously, so authenticationCompleted stays 0
					// until this callback runs.
					Social.localUser.Authenticate((bool success) =>
						{
							Debug.LogFormat("Auth end: {0}", success);
							if (success)
							{
								authenticationCompleted = 1;
								isSynched = synching = false;
								ReconnectCloud();
							}
							else
							{
								// -1 stops UnlockAchievement, ReportScore and ShowAchievementsUI
								// from retrying sign-in.
								authenticationCompleted = -1;
								DisconnectCloud();
							}
							authenticationInProgress = false;
							if (successCallback != null)
							{
								successCallback(success);
							}
						});
				}
			}
			catch
			{
			}
		}
		else if (authenticationCompleted > 0)
		{
			// Already signed in, so only the cloud connection is restored and success reported. A
			// call made while a sign-in is pending or after a failure does nothing and never
			// invokes its callback.
			ReconnectCloud();
			if (successCallback != null)
			{
				successCallback(true);
			}
		}
	}

	/// <summary>
	/// Both cloud helpers check IsCloudAvaible first, so repeated sign-in results do not disconnect
	/// or reconnect twice.
	/// </summary>
	private void DisconnectCloud()
	{
		var cloudService = CloudSaveManager.Instance;
		if (cloudService.IsCloudAvaible)
		{
			cloudService.Disconnect();
		}
	}

	private void ReconnectCloud()
	{
		var cloudService = CloudSaveManager.Instance;
		if (!cloudService.IsCloudAvaible)
		{
			cloudService.Reconnect();
		}

	}

	public bool isLoggedIn
	{
		get
		{
			// Reads the live Social state, not authenticationCompleted, and is false when no
			// platform is active.
			return Social.Active != null && Social.localUser != null && Social.localUser.authenticated;
		}
	}

	//unlock achievements
	//section that id parameter based on the enum constants
	public void UnlockAchievement(int id)
	{
		// The int is an Achievement value, for example 6 (Play15minutes). It is looked up to its
		// ID string and passed on to the string overload.
		var achievements = currentMapping;
		if (achievements.ContainsKey(id))
		{
			Debug.Log("Unlock achievement " + (Achievement)id);
			Debug.Log(PlayerManager.Instance.TotalGameTime);

			UnlockAchievement(achievements[id]);
		}
		else
		{
			Debug.LogError(string.Format("Achievement per platform mapping does not contain the id {0}", id));
		}
	}

	//unlock achievement by id
	public void UnlockAchievement(string id, double progress = 100f)
	{
		// Only an untried state triggers sign-in. If sign-in has to wait for Authenticate, the
		// flag is still 0 at the next test and this call reports nothing.
		if (authenticationCompleted == 0)
		{
			TryAuth(null);
		}

		if (!string.IsNullOrEmpty(id) && authenticationCompleted > 0)
		{
			// progress defaults to 100, which the Social API treats as fully unlocked, and the
			// result is only logged.
			Social.ReportProgress(id, progress, (bool success) =>
				{
					if (success)
					{
						Debug.LogFormat("Achievement unlocked: {0}", id);
					}
					else
					{
						Debug.LogErrorFormat("Achievement fail :( {0}", id);
					}
				});
		}

	}

	//pass current game score to leaderboard using connected user identity
	//score is propagated to leaderboard defined in the game's google play admin panel
	public void ReportHighscore(IslandsManager.GameData gameData)
	{
		string name;
		// Leaderboards are looked up by the game's name. A game with no entry is logged and its
		// score is not sent.
		if (leaderboardsMapping.TryGetValue(gameData.name, out name))
		{
			ReportScore(name, gameData.highScore);
		}
		else
		{
			Debug.LogErrorFormat("Can not find leaderboard for game: {0}", gameData.name);
		}

	}

	private void ReportScore(string id, int score)
	{
		if (authenticationCompleted == 0)
		{
			TryAuth(null);
		}

		// Scores of zero or below are never submitted.
		if (!string.IsNullOrEmpty(id) && score > 0 && authenticationCompleted > 0)
		{
			Social.ReportScore(score, id, (bool success) =>
				{
				});
		}

	}

	//show achievement screen .. go directly to unity 5.5 API
	public void ShowAchievementsUI()
	{
		// Same gating as UnlockAchievement: the screen opens only if sign-in has already
		// succeeded.
		if (authenticationCompleted == 0)
		{
			TryAuth(null);
		}

		if (authenticationCompleted > 0)
		{
			Social.ShowAchievementsUI();
		}
	}

	//show connected user's leaderboard - custom leaderboard screen not used in this sample
	public void ShowLeaderbaordsUI(IslandsManager.GameData gameData)
	{
		string name;
		if (leaderboardsMapping.TryGetValue(gameData.name, out name))
		{
			// Unlike the other calls, this one is not gated on authenticationCompleted.
			PlayGamesPlatform.Instance.ShowLeaderboardUI(name);
		}
		else
		{
			Debug.LogErrorFormat("Can not find leaderboard for game: {0}", gameData.name);
		}

	}

	//load achievements, covering offline scenario
	//not used in this game but usefull in more complex long running projects
	public void LoadAchievements()
	{

		if (authenticationCompleted > 0)
		{
			// synching stays true until the callback runs. When not signed in, neither flag
			// changes.
			synching = true;
			Social.Active.LoadAchievements((IAchievement[] achievements) =>
				{
					if (achievements.Length > 0)
					{
						List<string> list = new List<string>();
						foreach (var item in achievements)
						{
							if (item.completed)
							{
								list.Add(item.id);
							}
						}
					}
					isSynched = true;
					synching = false;
				});
		}
	}

	//create the leaderboard proxy object
	public ILeaderboard CreateLeaderboardForGame(IslandsManager.GameData gameData)
	{
		string leaderboardId;
		// Returns null when the game has no leaderboard, so callers have to check before loading
		// scores.
		if (leaderboardsMapping.TryGetValue(gameData.name, out leaderboardId))
		{
			ILeaderboard leaderboard = Social.CreateLeaderboard();
			leaderboard.id = leaderboardId;
			// Asks for a 10-entry range starting at 0, over all time and all players.
			leaderboard.range = new Range(0, 10);
			leaderboard.timeScope = TimeScope.AllTime;
			leaderboard.userScope = UserScope.Global;
			return leaderboard;
		}
		else
		{
			return null;
		}
	}

}
