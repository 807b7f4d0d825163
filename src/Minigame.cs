/*
 * Runs one minigame session as a Unity component. Awake binds the shared game data from
 * IslandsManager, sets the difficulty and locks a life. Start fits the canvas to the orientation,
 * registers scene audio and calls InitMinigame. Update adds up real play time and, while no state
 * flag is set, counts the clock down and calls EndGame when it reaches zero. EndGame either offers
 * a paid continue through the ContinueGame coroutine or settles the life, records, analytics and
 * saves, then shows the summary. Pause, resume and restart go through one registry of tweens and
 * audio sources, and game elements under objects tagged "GameRoot" are told of each event by
 * BroadcastMessage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Advertisements;
using UnityQuery;
using Managers;
using ServerSDK;

public class Minigame : MonoBehaviour
{
	public bool longTimeFormat = true;
	[IslandSelection]
	public string island;
	[GameSelection("island")]
	public string game;
	public Text pointsText;
	public GameObject templateText;
	public GameObject timeObject;
	public Summary summaryObject;
	public MessageBox messagebox;
	public PopupContinue continuePopup;
	public Shop2 shop;
	public Toggle[] starsObjects;
	public GameObject pausePopup;
	public BoxCollider2D pauseInputField;
	public MGTutorial tutorialObject;
	GameObject gameelementparent;
	IslandsManager.GameData gameData;
	float difficulty = 1.0f;
	public bool isTimed { get { return gameData.timed; } }
	public bool isRunning { get { return gameData.isRunning; } }
	/// <summary>
	/// Only the NotStarted bit is checked, so the game counts as started even while TimerPaused or
	/// PlayingTutorial is set.
	/// </summary>
	public bool isGameStarted { get { return (gameStarted & MiniGameState.NotStarted) == 0; } }
	/// <summary>
	/// Read from the pause popup's visibility, not from the flags; PauseGame by itself leaves this
	/// false.
	/// </summary>
	public bool isGamePaused { get { return pausePopup.activeSelf; } }
	public bool isTimerPaused { get { return (gameStarted & MiniGameState.TimerPaused) != 0; } }
	public bool isPlayingTutorial { get { return (gameStarted & MiniGameState.PlayingTutorial) != 0; } }
	[Flags]
    private enum MiniGameState
    {
		/// <summary>
		/// Zero means no flag is set; Update counts the clock down only when gameStarted equals
		/// exactly this value, so any set flag freezes the timer.
		/// </summary>
		Running = 0,
		NotStarted = 1 << 0,
		TimerPaused = 1 << 1,
		PlayingTutorial = 1 << 2,
	}

	Text timeText;
	Text timeBonus;
	float initTime;
	float realGameTime;
	MiniGameState gameStarted = MiniGameState.NotStarted;

	public float RemainingTime { get { return gameData.remainingTime; } }

	[Serializable]
	public enum GameOrientation
	{
		Vertical,
		Horizontal
	}

	GameObject bigText;
	float starsGlowTimer;
	/// <summary>
	/// One entry per star, indexed 0 to 2 by GlowStars and SetupStarsBgTimers.
	/// </summary>
	float[] starsBgTimer = new float[3]; //divides stars animations random scales
	
	int lossesInRow = 0;
	public int LossesInRow { get { return lossesInRow; } }

	AudioSource timeSound;
	/// <summary>
	/// Maps each registered tween to how it reacts to pause, loss and restart; RegisterManagedItem
	/// hooks OnKill so a killed tween drops out of the map.
	/// </summary>
	Dictionary<Tween,ManagedItemState> tweens = new Dictionary<Tween, ManagedItemState>();
	Dictionary<AudioSource, ManagedItemState> audiosources = new Dictionary<AudioSource, ManagedItemState>();

	InputManager inputManager;

	public void Awake()
	{
		// When registration fails, the rest of Awake is skipped and the fields below stay unset.
		if (!IslandsManager.Instance.SetCurrentGameObject(island, this))
			return;
		inputManager = GetComponent<InputManager>();
		gameData = IslandsManager.Instance.currentGame;
		// LINQ First throws if no child has this name; ShowText later parents its text object
		// here.
		gameelementparent = (from c in this.gameObject.GetChildren() where c.name == "game_elementparent" select c).First(); 
		// SetupDifficulty reads IslandsManager.currentGame, the same object just stored in
		// gameData.
		SetupDifficulty();
		SetupStarsBgTimers();
		if (GoogleAnalyticsV4.instance != null)
			GoogleAnalyticsV4.instance.LogScreen(string.Format("{0}.{1}", island, game));
		timeSound = timeObject.GetComponent<AudioSource>();
	}

	internal bool IsFreePlay
	{
		get
		{
			IslandsManager im = IslandsManager.Instance;
			// Free play applies in three cases: this is the game of the day while the manager's
			// free-play flag is set, demo plays remain for this game, or the player has infinite
			// lives.
			return (im.GameOfTheDay == gameData && im.IsFreePlay) ||
				gameData.RemainingFreePlay > 0 || PlayerManager.Instance.IsInfiniteLives;
		}
	}

	public InputManager Input { get { return inputManager; } }
	public InputManager InitInputModule()
	{
		inputManager.enabled = true;
		return inputManager;
	}

	void SetupDifficulty()
	{
		IslandsManager im = IslandsManager.Instance;
		// Example: base 0.5, game modifier 0.2 and player modifier 0.1 give 0.8, so
		// GetDifficultyLerp(10, 20) returns 18 and the inverse gives 0.2. Mathf.Lerp clamps t, so
		// a sum above 1 yields max.
		difficulty = im.baseGameDifficulty + im.currentGame.difficultyModifier + im.currentGame.playerDifficultyModifier;
		
		// A life is locked first and given back right away in free play, so no life is spent; the
		// lock stays until EndGame or QuitGame unlocks it.
		PlayerManager.Instance.LockLife();
		if (IsFreePlay)
		{
			PlayerManager.Instance.ReturnLife();

			// The game-of-the-day start is recorded only when free play comes from the daily game
			// rather than from remaining demo plays.
			if (gameData.RemainingFreePlay <= 0 && im.GameOfTheDay == gameData)
			{
				im.GameOfTheDayStarted();
			}
		}
	}


	public void Start()
	{
		CanvasScaler scaler = GetComponent<CanvasScaler>();
		// The canvas reference resolution is swapped so that the longer side matches the
		// orientation.
		if (gameData.orientation == GameOrientation.Horizontal)
			scaler.referenceResolution = new Vector2(1920,1080);
		else
			scaler.referenceResolution = new Vector2(1080,1920);

		var sources = FindObjectsOfType<AudioSource>();
		foreach (var source in sources)
		{
			// When there is no UberManager, every source is registered. Since RestartGame calls
			// Start again, each source is registered again with a fresh Stop state.
			if (!UberManager.Instance || source.gameObject != UberManager.Instance.gameObject)
				RegisterManagedItem(source, ManagedItemBehaviour.Stop);
		}
		
		if (string.IsNullOrEmpty(island) || string.IsNullOrEmpty(game))
		{
			Debug.LogError("Missing island or game name!");
		}
		else
		{
			InitMinigame();
		}
	}

	void InitMinigame()
	{
		gameData.score = 0;
		gameData.remainingTime = gameData.timeLimit;
		gameData.isRunning = true;
		// Autostart games begin in Running (no flags); the others wait in NotStarted until
		// StartGame clears it.
		gameStarted = gameData.autostart ? 0 : MiniGameState.NotStarted;
		realGameTime = 0;

		// The tutorial flag keeps the clock frozen, and EndTutorial clears it.
		if (SceneManager.Instance.MinigameTutorial)
		{
			gameStarted |= MiniGameState.PlayingTutorial;
			tutorialObject.gameObject.SetActive(true);
		}

		if (!isTimed)  
		{
			timeObject.gameObject.SetActive(false); //disable time in casual games (relax)
		}
		else
		{
			// The first Text is the clock and the second is the bonus popup, so at least two are
			// needed on the object or its children.
			Text[] texts = timeObject.GetComponents<Text>();
			if (texts.Length < 2)
				texts = timeObject.GetComponentsInChildren<Text>(); //fix for online
			timeText = texts[0];
			timeBonus = texts[1];		
			// Saved so that ResetTime can return to the starting time limit.
			initTime = gameData.remainingTime;
			SetTime();
		}
		
		// The game is paused until StartGame or EndTutorial resumes it.
		if (!gameData.autostart || SceneManager.Instance.MinigameTutorial)
			PauseGame();
		
		// A mismatch is only logged; SetScoreInternal still indexes up to three stars.
		if (starsObjects.Length != gameData.starsRequirements.Length) 
			Debug.LogError("Wrong number of stars!");
		for (int i = 0; i < starsObjects.Length; i++) 
		{
			starsObjects[i].graphic.GetComponent<Animator>().SetBool("isFilled", false);
		}
		
		SetScoreInternal();
		
	}

	public void EndTutorial()
	{
		SceneManager.Instance.MinigameTutorial = false;
		tutorialObject.Hide();
		// Started by name; the tutorial flag is already cleared, so the re-run of InitMinigame in
		// the coroutine does not show the tutorial again.
		StartCoroutine("EndTutorialInternal");
	}

	IEnumerator EndTutorialInternal()
	{
		// Waits for the end of this frame, then for the hide animation to finish, before resetting
		// score and time; ResumeGame returns early if the game has not been started.
		yield return new WaitForEndOfFrame();
		while (tutorialObject.IsOnAnim)
			yield return null;
		tutorialObject.gameObject.SetActive(false);
		InitMinigame();
		ResumeGame();
	}

	//---------------gamedata management
	public void ChangeScore (int dScore)
	{
		gameData.score += dScore;
		SetScoreInternal();
	}

	public void SetScore(int dScore)
	{
		gameData.score = dScore;
		SetScoreInternal();
	}
	
	public int GetScore ()
	{
		return gameData.score;
	}

	public void ResetTime(bool show = false)
	{
		if (show)
		{
			// Example: 12.3 s left and a 30 s limit give deltaTime -17.7, so the popup shows
			// "+18", because the "+#;-#" format keeps no decimals.
			float deltaTime = gameData.remainingTime - initTime;
			timeBonus.text = System.Math.Round(-deltaTime, 1).ToString("+#;-#");
			timeBonus.enabled = true;
			timeBonus.GetComponent<Animator>().Play("fadeinout");
		}
		gameData.remainingTime = initTime;
		SetTime();
	}

	public void ChangeRemainingTime (float dTime, bool show = false, int digits = 1)
	{
		// A positive dTime removes time and a negative one adds it; the result is clamped at 0,
		// and Update ends the game on a later frame if the clock is running.
		gameData.remainingTime = Mathf.Max(0, gameData.remainingTime - dTime);
		SetTime();
		if (show)
		{
			var animTime = 0.25f;
			timeText.DOKill(false);
			timeText.transform.localScale = Vector3.one;
			timeText.transform.DOPunchScale(0.3f*Vector3.one, animTime, 10, 1);
			// Green when time is added (dTime < 0), red when removed. Autokill is off so the tween
			// stays alive, and its OnComplete resets the color and scale.
			var addSecondsAnim = timeText.DOColor(dTime<0?Color.green:Color.red, 1.1f*animTime).SetAutoKill(false);
			addSecondsAnim.OnComplete(()=>
			{
				timeText.color = Color.white;
				timeText.transform.localScale = Vector3.one;
			});
			// After rounding to the given digits, the format drops the decimals; a value that
			// formats as a bare "+" or "-" shows no popup.
			timeBonus.text = System.Math.Round(-dTime, digits).ToString("+#;-#");
			if(timeBonus.text != "+" && timeBonus.text != "-")
			{
				timeBonus.enabled = true;
				timeBonus.GetComponent<Animator>().Play("fadeinout");
			}
		}
	}

	public float GetStars ()
	{
		// Returns fractional stars, which SetScoreInternal uses for the partial fill.
		return gameData.GetStarsWithProgress(gameData.score);
	}

	public float GetDifficulty()
	{
		return difficulty;
	}
	
	public float GetDifficultyLerp(float min, float max)
	{
		return Mathf.Lerp(min, max, GetDifficulty());
	}
	
	public float GetDifficultyInversed()
	{
		return 1 - difficulty;
	}
	
	public float GetDifficultyInversedLerp(float min, float max)
	{
		return Mathf.Lerp(min, max, GetDifficultyInversed());
	}

	public void StartGame()
	{
		// Blocked while the pause popup is open; clearing NotStarted is what lets ResumeGame and
		// the countdown proceed.
		if (!isGameStarted && !isGamePaused)
		{
			gameStarted &= ~MiniGameState.NotStarted;
			ResumeGame();
		}
	}

	public void EndGameByUser()
	{
		// The score is set to zero first, so the game scores no stars and counts as a loss;
		// finished=true skips the continue offer.
		gameData.score = 0;
		BroadcastGameMessage("ForcedEndGame");
		EndGame(true);
	}

	public void EndGame(bool finished = false)
	{
		// EndGame does nothing while any overlay is open, so repeated calls, such as one from each
		// Update at zero time, do not run it twice.
		if (summaryObject.gameObject.activeSelf)
			return;
		if (messagebox.gameObject.activeSelf)
			return;
		if (shop.gameObject.activeSelf)
			return;
		if (continuePopup.gameObject.activeSelf)
			return;

		gameData.isRunning = false;

		int stars = gameData.GetStars(gameData.score);
		int rankFloor = Mathf.FloorToInt(gameData.RankProgess);
		IslandsManager im = IslandsManager.Instance;
		// A continue is offered only for continuable games ended by the clock or game logic, below
		// the manager's continue limit, and at or above the required rank.
		if (gameData.canContinue && !finished && gameData.timesContinued < im.maxContinueLimit && rankFloor >= gameData.RankRequiredToContinue())
		{
			// isRunning is already false, so Update stops calling EndGame while the popup
			// coroutine runs.
			PauseGame();
			StartCoroutine(ContinueGame());
		}
		else
		{
			ManagedItemsStop();

			gameData.stars = stars;
			bool lifeWasLocked = false;
			// Counts this game ahead of time for analytics; example: two earlier losses and zero
			// stars give 3.
			int prevLossesInRow = (gameData.stars > 0) ? lossesInRow : lossesInRow + 1;
			// A life is settled only if SetupDifficulty locked one: a win returns it and a loss
			// keeps it spent. The UnlockLife result becomes the summary's lifeLost flag.
			if (PlayerManager.Instance.IsLifeLocked())
			{
				if (gameData.stars > 0)
				{
					lossesInRow = 0;
					PlayerManager.Instance.ReturnLife();
				}
				else
				{
					lossesInRow++;
				}
				lifeWasLocked = PlayerManager.Instance.UnlockLife();
			}
			if (gameData.score > 10000)
			{
				OnlineAchievements.Instance.UnlockAchievement((int)OnlineAchievements.Achievement.Get10000points);
			}

			gameData.timesContinued = 0;

			// Captured before the records below change; the old totalStars is needed for the
			// progress event and the unlock check.
			bool isFreePlay = IsFreePlay;
			int currentFreePlays = gameData.RemainingFreePlay;

			int totalStars = gameData.totalStars;

			// The summary gets the previous best values before they are overwritten.
			summaryObject.oldHighScore = gameData.highScore;
			summaryObject.oldRankProgress = gameData.RankProgess;
			
			gameData.highScore = Mathf.Max(gameData.score, gameData.highScore);
			gameData.totalStars = Mathf.Max(gameData.stars, gameData.totalStars);
			gameData.totalPlayedTime += realGameTime;
			gameData.timesPlayed++;

			gameData.UpdateExperience();

			OnlineAchievements.Instance.ReportHighscore(gameData);

			// The callback reloads king scores only after a successful submit that changed scores,
			// on islands with more than one game, for normal games.
			bool? queued = SocialManager.Instance.SendAllHighScores(response =>
			{
				if (response.ErrorCode == ErrorCodes.Ok && response.TotalModifiedScores > 0 && 
					gameData.island.GamesCount > 1 && gameData.Type == IslandsManager.GameType.Normal)
				{
					SocialManager.Instance.LoadKingScores(null, new List<string>{island});
				}
			});
			// A null or false result means nothing was queued, so the fallback load runs instead.
			if (!queued.HasValue || !queued.Value)
			{
				SocialManager.Instance.LoadKingScoresIfNecessary(island, null);
			}

			GoogleAnalyticsV4 instance = GoogleAnalyticsV4.instance;
			if(instance != null)
			{
				string gameMode = "Normal";
				// Demo takes priority when free plays remain; otherwise free play is labelled as
				// game of the day or infinite lives.
				if (currentFreePlays > 0)
					gameMode = "Demo";
				else if (isFreePlay)
				{
					if (gameData == im.GameOfTheDay)
						gameMode = "Game of the Day";
					else
						gameMode = "Inf. Lives";
				}

				string minigameName = string.Format("{0}.{1}", island, game);
				instance.LogTiming(new TimingHitBuilder()
				                   .SetTimingCategory("Minigames")
				                   .SetTimingName(minigameName)
				                   .SetTimingLabel((gameData.stars>0)?string.Format("{0} stars", gameData.stars):"Lost")
				                   .SetTimingInterval((long)(realGameTime*1000))
				                   .SetCustomDimension(1, prevLossesInRow.ToString())
				                   .SetCustomDimension(2, gameMode)
				                   .SetCustomMetric(1, gameData.score.ToString()));

				// Logged only when this game's best star count went up; the event value is the
				// number of plays before this one.
				if (totalStars < gameData.totalStars)
				{
					instance.LogEvent(new EventHitBuilder()
					                  .SetEventCategory("Minigames Progress")
					                  .SetEventAction(minigameName)
					                  .SetEventLabel(string.Format("{0}->{1}", totalStars, gameData.totalStars))
					                  .SetEventValue(gameData.timesPlayed - 1)
					                  .SetCustomMetric(2, gameData.totalPlayedTime.ToString()));

					IslandsManagerTypes.IslandDataBase islandData = gameData.island;
					instance.LogTiming("Islands Progress", (long)(islandData.TotalPlayedTime() * 1000), island, islandData.GetTotalStars().ToString());
				}
			}

			IslandsManagerTypes.IslandData currentIsland = gameData.island as IslandsManagerTypes.IslandData;
			if (currentIsland != null)
			{
				// Checks whether this game's stars crossed the returned island's starsToUnlock.
				// Example: a threshold of 20 with 19 stars before and 20 after triggers the redraw
				// and the bundle download.
				IslandsManagerTypes.IslandData prevIsland = currentIsland.GetNextIsland();
				if (prevIsland != null && totalStars < prevIsland.starsToUnlock && gameData.totalStars >= prevIsland.starsToUnlock)
				{
					im.RedrawGamesOfTheDay();
					AssetBundlesPreloader.DownloadBundlesInBackground();
                }
            }
			// Local data is saved before the cloud save and the achievement evaluation, so both
			// see the updated records.
			im.SaveData();

			CloudSaveManager.Instance.SaveCloudIfSafe();

			im.EvaluateAchievements();

			BroadcastGameMessage("EndGame");
			
			summaryObject.lifeLost = lifeWasLocked;
			summaryObject.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// With delayTillNextframe, the call is repeated at the end of the frame without the delay.
	/// </summary>
	public void TryRestartGame(bool delayTillNextframe = false)
	{
		if(!delayTillNextframe)
		{
			var gameoverGOTD = summaryObject.GetComponent<Summary>().gameOfTheDayBadge;
			// The game-of-the-day badge can block the restart entirely.
			if (!gameoverGOTD.CanPlayGame)
				return;
			if (!PlayerManager.Instance.HasLifesToStartGame(gameData))
			{
				// Without lives the map is left unless the first zero-lives award has been given,
				// and the shop's no-lives flow is still started.
				if (!PlayerManager.Instance.firstZeroLifesAwarded)
					QuitGame(false);
				StartCoroutine(NoMoreLifes());
			}
			else if (gameoverGOTD.HasToWatchAd)
			{
				// The restart happens only if the reward video was watched to the end.
				AdManager.Instance.ShowRewardVideo(result =>
				{
					if (result == ShowResult.Finished)
					{
						if (GoogleAnalyticsV4.instance)
							GoogleAnalyticsV4.instance.LogScreen(string.Format("{0}.{1}", island, game));
						RestartGame();
					}
				});
			}
			else
			{
				if (GoogleAnalyticsV4.instance)
					GoogleAnalyticsV4.instance.LogScreen(string.Format("{0}.{1}", island, game));
				RestartGame();
			}
		}
		else
		{
			StartCoroutine(DelayTillNextFrame(()=>
			{
				TryRestartGame();
			}));
		}
	}

	IEnumerator NoMoreLifes()
	{
		// Steps the shop enumerator one MoveNext per frame, then restarts only if the flow left
		// the player enough lives.
		var shopEnumerator = shop.NoMoreLifes();
		while (shopEnumerator.MoveNext())
			yield return null;
		if (PlayerManager.Instance.HasLifesToStartGame(gameData))
		{
			RestartGame();
		}
	}

	public class ContinueGameParam
	{
		/// <summary>
		/// Receivers of the ContinueGame message can change TimeBonus before ContinueGame adds it
		/// to the clock.
		/// </summary>
		public ContinueGameParam(float timeModifier)
		{
			this.TimeBonus = timeModifier;
		}

		public ContinueGameParam() : this(IslandsManager.Instance.defaultAddedTime) {}

		public float TimeBonus;
	}

	IEnumerator ContinueGame()
	{
		ShopManager shop = ShopManager.Instance;
		var continuePrice = shop.continueGameProduct.price;
		
		// The price doubles for each rank step above one; example: a multiplier of 3 gives four
		// times the base price.
		var priceMultiplier = gameData.RankRequiredToContinue();
		for (var i = 0; i < priceMultiplier - 1; i++)
			continuePrice *= 2; //2 times more for each extra continue
        
		continuePopup.showTime = DateTime.UtcNow;
		var msgbox = continuePopup.ShowPopup(continuePrice);
		// Any button other than Yes ends the game for good; other yielded values wait a frame, and
		// the loop ends when the popup's enumerator finishes.
		while (msgbox.MoveNext())
		{
			var curObj = msgbox.Current;
			if (curObj is MessageBox.Buttons)
			{
				var btn = (MessageBox.Buttons)curObj;
				if (btn != MessageBox.Buttons.Yes)
				{
					EndGame(true);
					yield break;
				}
			}
			else
			{
				yield return null;
			}
		}
		
		// If there is too little gold, the gold shop runs and ContinueGame starts over as a new
		// coroutine, showing the popup again.
		if(!PlayerManager.Instance.BuyForGold(continuePrice))
		{
			var shopFlow = this.shop.BuyGold();
			while (shopFlow.MoveNext())
			{
				yield return null;
			}
			StartCoroutine(ContinueGame());
			yield break;
		}
		var analytics = GoogleAnalyticsV4.instance;
		if(analytics != null)
		{
			var minigameName = string.Format("{0}.{1}", island, game);
			analytics.LogEvent("In-Game Store", "Gold Purchases", "continue", continuePrice);
			analytics.LogEvent(new EventHitBuilder()
			                   .SetEventCategory("Minigames")
			                   .SetEventAction("Continue")
			                   .SetEventLabel(minigameName)
			                   .SetEventValue(priceMultiplier)
			                   .SetCustomDimension(1, priceMultiplier.ToString()));
		}
		
		// Resumes the items paused by PauseGame in EndGame.
		ManagedItemsResume();
		gameData.isRunning = true;
		gameData.timesContinued++;
		// add time remaining for continuing
		if (gameData.timed) {
			var continueParam = new ContinueGameParam();
			BroadcastGameMessage("ContinueGame", continueParam);
			// The time is added after the broadcast so that any change a receiver makes to
			// TimeBonus counts.
			gameData.remainingTime += continueParam.TimeBonus;
		} else {
			BroadcastGameMessage("ContinueGame", null);
		}
	}
	
	public void PauseGame()
	{
		// Hiding or showing the pause popup is left to the caller.
		gameData.isRunning = false;
		ManagedtemsPause();
		BroadcastGameMessage("PauseGame");
	}

	public void ResumeGame(bool delayTillNextframe = false)
	{
		// Does nothing before StartGame, so a game that has not started stays frozen.
		if (!isGameStarted)
			return;
		if(!delayTillNextframe)
		{
			ManagedItemsResume();
			gameData.isRunning = true;
			BroadcastGameMessage("ResumeGame");
		}
		else
		{
			StartCoroutine(DelayTillNextFrame(()=>
			{
				ResumeGame();
			}));
		}
	}

	IEnumerator DelayTillNextFrame(Action action)
	{
		yield return new WaitForEndOfFrame();
		action();
	}

	public void RestartGame()
	{
		// On restart, SetupDifficulty locks a new life and Start resets the canvas, audio
		// registration and session data.
		if (PlayerManager.Instance.HasLifesToStartGame(gameData))
		{
			//coming out of summary
			gameData.timesContinued = 0;
			ManagedItemsResume();

			SetupDifficulty();
			
			Start();

			if (bigText != null)
				bigText.SetActive(false);
			
			BroadcastGameMessage("RestartGame");

			summaryObject.gameObject.SetActive(false);
			// The achievement triggers only when the losses in a row equal exactly three.
			if (lossesInRow == 3)
			{
				OnlineAchievements.Instance.UnlockAchievement((int)OnlineAchievements.Achievement.TryAgain3times);
			}
		}
		else
		{
			Debug.Log("No More Lifes!!!");
		}
	}

	public void QuitGame(bool reportEvent)
	{
		// The life is returned only if the game never started, so quitting before playing costs
		// nothing; either way the lock is released.
		if (PlayerManager.Instance.IsLifeLocked())
		{
			if (!isGameStarted)
				PlayerManager.Instance.ReturnLife();
			PlayerManager.Instance.UnlockLife();
		}
		lossesInRow = 0;
		
		gameData.isRunning = false;

		if (reportEvent && GoogleAnalyticsV4.instance != null)
		{
			IslandsManager.GameData g = IslandsManager.Instance.currentGame;
			GoogleAnalyticsV4.instance.LogEvent(
				new EventHitBuilder()
				.SetEventCategory("Minigames")
				.SetEventAction("Quit")
				.SetEventLabel(string.Format("{0}.{1}", g.island.name, g.name))
				.SetCustomDimension(1, lossesInRow.ToString()));
		}

		SceneManager.Instance.ReturnToMap();
	}
	
	/// <summary>
	/// Example: 1.6 stars fill the first star, set the second to 0.9 × 0.6 = 0.54 and switch off
	/// the third. The 0.9 factor keeps a partial star below 1, which GlowStars tests for.
	/// </summary>
	void SetScoreInternal ()
	{
		pointsText.text = gameData.score.ToString();
		
		float stars = GetStars();
		int i = 0;
		for (; i < (int)stars; i++) 
		{
			Toggle star = starsObjects[i];
			star.isOn = true;
			((Image)star.graphic).fillAmount = 1;
			star.graphic.GetComponent<Animator>().SetBool("isFilled", true);
		}
		if (i < 3)
		{
			Toggle star = starsObjects[i];
			star.isOn = true;
			((Image)star.graphic).fillAmount = 0.9f*(stars - (int)stars);
			i++;
		}
		for (; i < 3; i++) 
		{
			starsObjects[i].isOn = false;
		}	
	}

	public void Update ()
	{
		if (gameData.isRunning)
		{
			GlowStars();

			realGameTime += Time.deltaTime;
		}

		// The clock runs only while the game is running and no flag is set, so a not-started game,
		// the tutorial or PauseTimer each stop it.
		if (isTimed && gameData.isRunning && gameStarted == MiniGameState.Running)
		{
			gameData.remainingTime = Mathf.Max(0, gameData.remainingTime - Time.deltaTime);

			SetTime();
			if (gameData.remainingTime <= 0)
			{
				EndGame();
			}
		}
	}

	public void PauseTimer()
	{
		gameStarted |= MiniGameState.TimerPaused;
	}
	
	public void ResumeTimer()
	{
		gameStarted &= ~MiniGameState.TimerPaused;
	}

	void SetTime ()
	{
		int minutes, seconds;
		// The long format is minutes and seconds: 75.9 shows "01:15". The short format is seconds
		// and hundredths: 7.45 shows "07:45".
		if (longTimeFormat)
		{
			minutes = (int)(gameData.remainingTime/60f);
			seconds = (int)(gameData.remainingTime - minutes * 60f);
		}
		else
		{
			minutes = Mathf.FloorToInt(gameData.remainingTime);
			seconds = Mathf.FloorToInt((gameData.remainingTime - minutes) * 100);
		}
		timeText.text = string.Format("{0:D2}:{1:D2}", minutes, seconds);

		// The warning sound plays in the last 6 seconds with t = (6 − remaining) × 0.3; example: 4
		// s left gives t 0.6. It stops if time is raised above 6.
		float lastSecondsThreshold = 6;
		if (timeSound.isPlaying)
		{
			timeSound.volume = Utils.Interpolate(0f, 1f, (lastSecondsThreshold - gameData.remainingTime)*0.3f, Utils.InterpolationFunction.Cubic);
			if (gameData.remainingTime > lastSecondsThreshold)
				timeSound.Stop();
		}
		else if (gameData.remainingTime <= lastSecondsThreshold)
		{
			timeSound.volume = 0;
			timeSound.Play();
		}
	}

	void BroadcastGameMessage(string message)
	{
		// Only objects under roots tagged "GameRoot" receive the message, and those with no
		// matching method are skipped.
		GameObject[] rootObjects = GameObject.FindGameObjectsWithTag("GameRoot");
		foreach (GameObject rootObject in rootObjects)
		{
			rootObject.BroadcastMessage(message, SendMessageOptions.DontRequireReceiver);
		}
	}

	void BroadcastGameMessage(string message, object parameter)
	{
		GameObject[] rootObjects = GameObject.FindGameObjectsWithTag("GameRoot");
		foreach (GameObject rootObject in rootObjects)
		{
			rootObject.BroadcastMessage(message, parameter, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void Debug_AddLife()
	{
		// Adding a life does nothing outside debug builds.
		if (Debug.isDebugBuild)
		{
			PlayerManager.Instance.AcceptLife();
		}
	}

	public void ShowText(string group, string entry, Vector3 position, float duration = 2) {
		ShowText(TranslationManager.Instance.GetTranslation(group, entry), position, duration);
	}

	public void ShowText(string text, Vector3 position, float duration = 2) {
		ShowText(text, position, duration, Color.white, 3*Vector3.one, TextAnimType.Scale, TextAnimType.Fade);
	}

	internal Vector2 textAnimTime = new Vector2(0.75f, 0.25f);
	[Flags]
	public enum TextAnimType { Scale, Fade }
	public void ShowText(string text, Vector3 position, float duration, Color color, Vector3 scale, TextAnimType inAnim = TextAnimType.Scale, TextAnimType outAnim = TextAnimType.Fade, Action onEnd = null)
	{
		if (bigText == null)
		{
			// Created once from the template and reused for later calls.
			bigText = Instantiate(templateText);
			bigText.transform.SetParent(gameelementparent.transform, false);
			bigText.GetComponent<Image>().enabled = false; //hide the background
			bigText.name = "bigText";
		}
		bigText.SetActive(true);
		var textComponent = bigText.GetComponentInChildren<Text>();

		// The list copy is needed because killing a tween fires OnKill, which removes it from the
		// dictionary being searched.
		var tweensToKill = tweens.Keys.ToList().FindAll(t=>t.target == bigText.transform || t.target == textComponent);
		foreach (var t in tweensToKill)
			t.Kill();

		textComponent.text = text;
		textComponent.color = color;

		bigText.transform.localPosition = position.SetZ(0);
		bigText.transform.localScale = Vector3.zero;
		// Example: scale 3 gives font size 150 and a 4-unit outline, then the scale is divided by
		// its largest component to (1,1,1), so the size comes from the font.
		textComponent.fontSize = Mathf.RoundToInt(50 * scale.x); //font size 50 fits both default scales 1 & 3
		bigText.GetComponentInChildren<Outline8>().effectDistance = Vector2.one * (scale.x + 1);
		
		scale /= Mathf.Max(scale.x, scale.y);
		
		Tween anim;
		if (inAnim == TextAnimType.Scale)
		{
			anim = bigText.transform.DOScale(scale, textAnimTime.x);
		}
		else
		{
			bigText.transform.localScale = scale;
			textComponent.color = new Color(color.r, color.g, color.b, 0);
			anim = textComponent.DOFade(1, textAnimTime.x);
		}
		RegisterManagedItem(anim, ManagedItemBehaviour.Stop);
		
		Tween outanim;
		if (outAnim == TextAnimType.Scale)
		{
			// Delayed by the intro time plus duration, so it starts after the text has been shown
			// for that long.
			outanim = bigText.transform.DOScale(scale, textAnimTime.y).SetDelay(textAnimTime.x + duration);
		}
		else
		{
			outanim = textComponent.DOFade(0, textAnimTime.y).SetDelay(textAnimTime.x + duration);
		}
		
		// ManagedItemsStop clears OnComplete before killing, so on a loss neither the hide nor
		// onEnd runs from here.
		RegisterManagedItem(outanim, ManagedItemBehaviour.Stop).OnComplete(()=>
		{
			bigText.SetActive(false);
			if (onEnd != null)
				onEnd();
		});
	}

	public enum ManagedItemBehaviour { Restart, Stop, Resume, Nothing }
	private class ManagedItemState
	{
		/// <summary>
		/// onResumeBehaviour is written by ManagedtemsPause and ManagedItemsStop and read by
		/// ManagedItemsResume.
		/// </summary>
		public ManagedItemState(ManagedItemBehaviour onRestart)
		{
			this.onRestart = onRestart;
			onResumeBehaviour = ManagedItemBehaviour.Nothing;
		}
		//OnRestart is the behaviour that will occur upon minigame restart (stop, resume or restart the animation)
		//The behaviour has to be 'Nothing' and is only to be changed internally after the next event
		//A next event is always 'minigame_pause' & 'minigame-resume'
		//The actual occurence of these events (player pausing, exiting the minigame, etc.) is irrelevant
		internal ManagedItemBehaviour onRestart, onResumeBehaviour;
	}

	public Tween RegisterManagedItem(Tween tween, ManagedItemBehaviour onrestart = ManagedItemBehaviour.Stop)
	{
		// Registering the same tween again replaces its state.
		tweens[tween] = new ManagedItemState(onrestart);
		tween.OnKill(()=>
		{
			RemoveManagedItem(tween);
		});
		return tween;
	}
	
	public void RemoveManagedItem(Tween tween)
	{
		tweens.Remove(tween);
	}

	// firstShot: only the first registration of the source counts; a later one keeps its state.
	public AudioSource RegisterManagedItem(AudioSource audio, ManagedItemBehaviour onrestart = ManagedItemBehaviour.Stop, bool firstShot = false)
	{
		// With firstShot, an already registered source keeps its existing state.
		if (audio == null || (firstShot && audiosources.ContainsKey(audio)))
			return audio;
		audiosources[audio] = new ManagedItemState(onrestart);
		// Mute follows the sound setting at registration; AudioSettingsChanged updates it later.
		audio.mute = !PlayerManager.Instance.ShouldPlaySounds;
		return audio;
	}
	
	void ChangeManagedItemBehaviour(AudioSource audio, ManagedItemBehaviour onrestart)
	{
		ManagedItemState state;
		if (audiosources.TryGetValue(audio, out state))
		{
			state.onRestart = onrestart;
		}
	}
	
	void RemoveManagedItem(AudioSource audio)
	{
		audiosources.Remove(audio);
	}
	
	void ManagedItemsStop() //when player loses
	{
		// Keys are copied because Kill fires OnKill, which removes entries. Kill(true) completes
		// the tween after its OnComplete has been cleared.
		foreach (var key in tweens.Keys.ToArray())
		{
			var t = tweens[key];
			t.onResumeBehaviour = ManagedItemBehaviour.Nothing;
			if (key.IsPlaying())
			{
				switch(t.onRestart)
				{
				case ManagedItemBehaviour.Resume:
				case ManagedItemBehaviour.Restart:
					key.Pause();
					t.onResumeBehaviour = t.onRestart;
					break;
				case ManagedItemBehaviour.Stop:
					key.OnComplete(null);
					key.Kill(true);
					break;
				}
			}
		}
		
		foreach (var a in audiosources)
		{
			a.Value.onResumeBehaviour = ManagedItemBehaviour.Nothing;
			if (a.Key.isPlaying)
			{
				switch(a.Value.onRestart)
				{
				case ManagedItemBehaviour.Restart:
					a.Key.Stop();
					a.Value.onResumeBehaviour = ManagedItemBehaviour.Restart;
					break;
				case ManagedItemBehaviour.Resume:
					a.Key.Pause();
					a.Value.onResumeBehaviour = ManagedItemBehaviour.Resume;
					break;
				case ManagedItemBehaviour.Stop:
					a.Key.Stop();
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// onResumeBehaviour is not cleared here; the next pause or stop sets it again.
	/// </summary>
	void ManagedItemsResume() //when restarting game
	{ 
		foreach (var t in tweens)
		{
			if (t.Value.onResumeBehaviour == ManagedItemBehaviour.Resume)
			{
				t.Key.Play();
			}
			else if (t.Value.onResumeBehaviour == ManagedItemBehaviour.Restart)
			{
				t.Key.Restart(true);
			}
		}

		foreach (var a in audiosources)
		{
			if (a.Value.onResumeBehaviour == ManagedItemBehaviour.Resume)
			{
				a.Key.UnPause();
			}
			else if (a.Value.onResumeBehaviour == ManagedItemBehaviour.Restart)
			{
				a.Key.Play();
			}
		}
	}

	void ManagedtemsPause() //when player pause a game
	{ 
		//pause events are not handled within ManagedItemBehaviour, events are always generated new
		foreach (var t in tweens) 
		{
			// Pausing marks every playing item to resume, whatever its onRestart setting.
			t.Value.onResumeBehaviour = ManagedItemBehaviour.Nothing;
			if (t.Key.IsPlaying())
			{
				t.Value.onResumeBehaviour = ManagedItemBehaviour.Resume;
				t.Key.Pause();
			}
		}
		
		foreach (var a in audiosources)
		{
			a.Value.onResumeBehaviour = ManagedItemBehaviour.Nothing;
			if (a.Key.isPlaying)
			{
				a.Value.onResumeBehaviour = ManagedItemBehaviour.Resume;
				a.Key.Pause();
			}
		}
	}

	public void AudioSettingsChanged()
	{
		foreach (var a in audiosources)
		{
			a.Key.mute = !PlayerManager.Instance.ShouldPlaySounds;
		}
	}

	public static ScreenOrientation GameToScreenOrientation(GameOrientation gameorientation)
	{
		if (gameorientation == GameOrientation.Horizontal)
			return ScreenOrientation.LandscapeLeft;
		return ScreenOrientation.Portrait;
	}

	void GlowStars()
	{
		// After the countdown, partially filled stars replay their glow, and the next interval is
		// drawn.
		if (starsGlowTimer > 0)
			starsGlowTimer -= Time.deltaTime;
		else
		{
			//Handle Stars Animations
			for (int i = 0; i < starsObjects.Length; i++) //handle center star glowing
			{
				Toggle star = starsObjects [i];

				if (((Image)star.graphic).fillAmount != 1) //checks for specific stars
					star.transform.FindChild ("bg").FindChild ("checked").GetComponent<Animator>().Play ("center_star_normal", 0, 0.0f);
			}
			
			// The integer Random.Range excludes its maximum, so the interval is 2 to 6 whole
			// seconds.
			starsGlowTimer = UnityEngine.Random.Range(2, 7); //manages agitation
		}

		for (int i = 0; i < 3; i++) 
		{
			
			// A partially filled star counts its timer down, then replays the background animation
			// and draws a new interval.
			if(starsBgTimer[i] > 0 && ((Image)starsObjects [i].graphic).fillAmount != 1) //handle star background agitation
				starsBgTimer[i] -= Time.deltaTime;
			else
			{
				GameObject star = starsObjects [i].transform.FindChild("bg").gameObject;
				star.GetComponent<Animator>().Play ("center_bg", 0, 0.0f);
				starsBgTimer [i] = UnityEngine.Random.Range(2, 7); //manages agitation
			}
		}
		
	}

	void SetupStarsBgTimers()
	{
		for (int i = 0; i < 3; i++) 
		{
			starsBgTimer[i] = UnityEngine.Random.Range(2, 7);
		}
	}
	
	public bool IsOverPauseButton()
	{
		var touches = TouchCreator.GetMultiplatformTouches();
		foreach (var touch in touches)
		{
			Vector3 position = touch.position;
			// For camera or world-space canvases the touch is converted to world space before
			// testing the collider.
			RenderMode render = GetComponent<Canvas>().renderMode;
			if (render != RenderMode.ScreenSpaceOverlay)
			{	
				position = Camera.main.ScreenToWorldPoint(position);
			}
			var col = pauseInputField as Collider2D; //works on minigames only, for now
			if (col.OverlapPoint(position))
				return true;
		}
		return false;
	}
	
	public static bool IsOverInterface()
	{
		EventSystem es = EventSystem.current;
		// True only when the pointer is over UI and the selected object has a Button.
		if(es.IsPointerOverGameObject() && es.currentSelectedGameObject != null && es.currentSelectedGameObject.GetComponent<Button>() != null)
		{
			return true;
		}
		return false;
	}

	public bool CanStartGame()
	{
		return !isGameStarted && !isPlayingTutorial && !isGamePaused;
	}

	public void OnApplicationPause(bool pause)
	{
		// The pause popup is shown, so isGamePaused becomes true and StartGame stays blocked until
		// the popup closes.
		if (pause && isRunning)
		{
			PauseGame();
			pausePopup.SetActive(true);
		}
	}
}
