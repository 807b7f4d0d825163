/*
 * Fills a scroll list with score rows for one island, from either friends' scores held by
 * SocialManager (local) or a platform leaderboard (global). The caller sets gameData, or only
 * islandName for king scores, before enabling, and OnEnable opens the local view. ShowLocalScores
 * and ShowGlobalScores hide the list and start a loader coroutine. scoreType and loadingScores
 * stop a view from being reopened, or a load from starting while another runs. Each loader clears
 * the container, puts the player's row in score order, numbers tied scores alike and stores
 * playerPosition for GoToPlayerEntry.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using System.Linq;

[RequireComponent(typeof(ScrollRect))]
[DisallowMultipleComponent]
public class FriendsScores : MonoBehaviour {

	public GameObject entryPrefab;
	public GameObject dividePrefab;
	public GameObject entriesContainer;
	public GameObject buttonsObject;
	public GameObject scoreButtonsObject;
	public GameObject loading;
	public GameObject facebookObject;
	public GameObject tipsObject;
    public GameObject firstObject;
    public Sprite[] avatars;
    public GameObject facebookInvite;
	
	/// <summary>
	/// When this is null, only islandName's king scores can be shown, and the global button is
	/// disabled.
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public IslandsManager.GameData gameData;

	[System.NonSerialized]
	[HideInInspector]
	public string islandName;

	private ScrollRect scroll;
	/// <summary>
	/// Holds the index of the player's row during a load, then a 0 to 1 fraction of the list for
	/// GoToPlayerEntry. It is set to 1 when the player's row is appended at the end.
	/// </summary>
	private float playerPosition;
	private ScoresTypes scoreType;
	/// <summary>
	/// True while a loader coroutine runs. ShowLocalScores and ShowGlobalScores ignore calls while
	/// it is set.
	/// </summary>
	private bool loadingScores;

	private enum ScoresTypes {
		None,
		Local,
		Global
	}

	public void Awake() {
		scroll = GetComponent<ScrollRect>();
	}

	public void OnEnable() {
		// With neither gameData nor islandName set, nothing is shown. The global view needs
		// gameData to build its leaderboard.
		if (gameData == null) {
			if (string.IsNullOrEmpty(islandName)) {
				return;
			}
			scoreButtonsObject.transform.FindChild("global").GetComponent<Button>().interactable =
				false;
		} else {
			scoreButtonsObject.transform.FindChild("global").GetComponent<Button>().interactable = true;
		}
		ShowLocalScores();
	}

	public void OnDisable() {
		StopAllCoroutines();
		tipsObject.SetActive(false);
		// Cleared because the coroutines were stopped, so that the next OnEnable is not blocked by
		// a stale view type or load flag.
		scoreType = ScoresTypes.None;
		loadingScores = false;
		gameData = null;
		islandName = null;
	}

	public void FBStatusChanged() {
		// Reloads only when the local view is not already open, because ShowLocalScores skips when
		// scoreType is Local.
		OnEnable();
	}

	public IEnumerator LoadScores() {
		loadingScores = true;
        SocialManager socialManager = SocialManager.Instance;

		// The invite is detached so that the child-destroying loop below cannot remove it. It is
		// reattached after the rows.
		facebookInvite.GetComponentInChildren<Button>(true).interactable = false;
		facebookInvite.SetActive(false);
		facebookInvite.transform.SetParent(null, false);
		
		List<SocialManager.Score> scores = null;
		float totalTime = 0;
		SocialUser currentKing = null;
		if (gameData != null) {
			// Cached scores are used first. On a miss, an error or a null response yields an empty
			// list, so the loop below adds no friend rows.
			scores = socialManager.GetGameScores(gameData, false);
			if (scores == null) {
				bool loading = true;
				socialManager.LoadGameScores(gameData, 
				(response, error) => {
						loading = false;
						if (response != null && error == 0) {
							scores = response;
						} else {
							scores = new List<SocialManager.Score>();
						}
					});
				// totalTime counts the waiting so the list can be held back until half a second
				// has passed in total.
				while (loading) {
					yield return null;
					totalTime += Time.deltaTime;
				}
			}
			while (socialManager.IsKingScoresDownloading) {
				totalTime += Time.deltaTime;
				yield return null;
			}
			SocialManager.KingScores king = 
				socialManager.GetIslandKingScores(gameData.island.name);
			// The first king score's user gets the crown.
			if (king != null && king.scores.Count > 0) {
				currentKing = king.scores[0].user;
			}
		} else {
			while (socialManager.IsKingScoresDownloading) {
				totalTime += Time.deltaTime;
				yield return null;
			}
			SocialManager.KingScores king = socialManager.GetIslandKingScores(islandName);
			// Without king data for the island, tips are shown instead and the list stays hidden.
			if (king == null) {
				tipsObject.SetActive(true);
				loading.SetActive(false);
				yield break;
			}
			scores = king.scores;
			if (scores.Count > 0) {
				currentKing = scores[0].user;
			}
		}
		
		// On a tie, position is stepped back and positionIncrement counts the repeats, which are
		// added back once the score changes. For scores 50, 40, 40, 30 this gives 1, 2, 2, 4.
		int position = 1;
		int positionIncrement = 0;
		int lastScore = -1;
		bool playerAdded = false;
		SocialUser player = socialManager.CurrentUser;
		int playerScore = 0;
		// playerScore is 0 in island-only mode, so the player appears only through their own
		// listed row, if they have one.
		if (gameData != null) {
			playerScore = gameData.highScore;
		}

        Transform containerTransform = entriesContainer.transform;
        // Destroy takes effect at the end of the frame, so childCount stays the same while this
        // loop runs.
        for (int i = 0; i < containerTransform.childCount; i++) {
            Destroy(containerTransform.GetChild(i).gameObject);
        }

        for (int i = 0; i < scores.Count; i++) {
			SocialManager.Score score = scores[i];
			bool isPlayer = player == score.user;
			// Inserts the player's local high score above the first lower score, numbered with the
			// same tie rules.
			if (gameData != null && !playerAdded && playerScore > score.score) {
				if (lastScore == playerScore) {
					position--;
					positionIncrement++;
				} else if (positionIncrement > 0) {
					position += positionIncrement;
					positionIncrement = 0;
				}
				// When the last row's own rank is beyond the list length, numbering jumps to that
				// rank. A separator is added first when the jump is more than one.
				if (score.rank > scores.Count && i == (scores.Count - 1)) {
					if (Mathf.Abs(position - score.rank) > 1) {
						AddSeparator();
					}
					position = score.rank;
				}
                AddScore(position++, new SocialManager.Score(player, playerScore), currentKing, true);
                playerAdded = true;
				lastScore = playerScore;
				playerPosition = i;
			}
			if (lastScore == score.score) {
				position--;
				positionIncrement++;
			} else if (positionIncrement > 0) {
				position += positionIncrement;
				positionIncrement = 0;
			}
			// The player's listed row is skipped when their local score was already inserted, so
			// the player appears only once.
			if (isPlayer) {
				if (playerAdded) {
					continue;
				}
				playerAdded = true;
				if (score.rank > scores.Count && i == (scores.Count - 1)) {
					if (Mathf.Abs(position - score.rank) > 1) {
						AddSeparator();
					}
					position = score.rank;
				}
				playerPosition = i;
            }
			AddScore(position++, score, currentKing, isPlayer);
			lastScore = score.score;
		}

        firstObject.SetActive(playerPosition >= 1);
		// Converts the index to a fraction, for example index 3 of 10 gives 0.3.
		playerPosition = playerPosition / scores.Count;
		// A player scoring below every row is appended at the bottom and shares the last position
		// on an equal score.
		if (!playerAdded && playerScore > 0) {
			if (playerScore == lastScore) {
				position--;
			}
			AddScore(position, new SocialManager.Score(player, playerScore), currentKing, true);
			playerPosition = 1;
			if (gameData != null && gameData.sentHighScore > 0) {
				gameData.sentHighScore = 0;
				IslandsManager.Instance.SaveData();
			}
		}

		int entriesCount = scores.Count + (playerScore > 0 ? 1 : 0);
		LayoutElement layout = facebookInvite.GetComponent<LayoutElement>();
		if (entryPrefab.name == "entry_vert") {
			// The invite shrinks as rows are added, down to a floor. For a vertical list, 1 row
			// gives 990 - 292 = 698, and 3 rows would give 114, which is raised to 300.
			layout.preferredHeight = Mathf.Max(300, 990 - entriesCount * 292);
		} else {
			layout.preferredWidth = Mathf.Max(250, 920 - entriesCount * 350);
		}

		facebookInvite.transform.SetParent(entriesContainer.transform, false);
		facebookInvite.SetActive(true);
		
		// Waits for the end of the frame so the layout is applied before scrolling to the top.
		yield return new WaitForEndOfFrame();
		loading.SetActive(false);
		GoToFirstEntry();
		// For example, a totalTime of 0.2 waits another 0.3 seconds before the list appears.
		if (totalTime < 0.5f) {
			yield return new WaitForSeconds(0.5f - totalTime);
		}
		
		facebookInvite.GetComponentInChildren<Button>(true).interactable = true;
		entriesContainer.SetActive(true);
		buttonsObject.SetActive(true);
		yield return null;
		loadingScores = false;
	}

    void AddSeparator() {
        GameObject separator = GameObject.Instantiate(dividePrefab);
        separator.transform.SetParent(entriesContainer.transform, false);
    }

    void AddScore(int position, SocialManager.Score score, SocialUser kingUser, bool player) {
        // The crown shows only when a king exists and its id matches the score's userId.
        AddScore().Setup(position, score, kingUser != null ? kingUser.id == score.userId ? true : false : false, avatars, player);
    }

    void AddScore(int position, int score, UnityEngine.SocialPlatforms.IUserProfile profile) {
        AddScore().Setup(position, score, profile, avatars);
    }

	FriendEntry AddScore() {
		// Parented with worldPositionStays false, so the row takes the container's layout.
		GameObject entry = GameObject.Instantiate(entryPrefab);
		FriendEntry entryScript = entry.GetComponent<FriendEntry>();
		entry.transform.SetParent(entriesContainer.transform, false);
		return entryScript;
	}

	public void GoToFirstEntry() {
		scroll.normalizedPosition = new Vector2(0, 1);
	}

	public void GoToPlayerEntry() {
		// The y value is inverted because a vertical normalized position of 1 is the top. For
		// example, 0.3 gives (0.3, 0.7).
		scroll.normalizedPosition = new Vector2(playerPosition, 1 - playerPosition);
	}

	public void ShowGlobalScores() {
		if (scoreType != ScoresTypes.Global && !loadingScores) {
            // When not logged in, it calls ReInit and retries on success. A failure leaves the
            // view unchanged.
            if (OnlineAchievements.Instance.isLoggedIn) {
				scoreType = ScoresTypes.Global;
				entriesContainer.SetActive(false);
				buttonsObject.SetActive(false);
				facebookInvite.SetActive(false);
				facebookInvite.transform.SetParent(null, false);
				loading.SetActive(true);
				facebookObject.SetActive(false);
				tipsObject.SetActive(false);
                StartCoroutine(LoadGlobalScores());
			} else {
				OnlineAchievements.Instance.ReInit((result) => {
					if (result) {
						ShowGlobalScores();
					}
				});
			}
		}
	}

    private IEnumerator LoadGlobalScores() {
        loadingScores = true;
        
        // When there is no leaderboard, the code goes straight to hiding the spinner.
        ILeaderboard leaderbaord = OnlineAchievements.Instance.CreateLeaderboardForGame(gameData);
		if (leaderbaord != null) {
            bool loadingLeader = true;
            // The callback's result is ignored, and the loop only waits for the callback to run.
            leaderbaord.LoadScores((result) => {
				loadingLeader = false;
				Debug.Log("Scores loaded!");
			});
			while (loadingLeader) {
				yield return null;
			}
			
			Transform containerTransform = entriesContainer.transform;
			for (int i = 0; i < containerTransform.childCount; i++) {
				Destroy(containerTransform.GetChild(i).gameObject);
			}

			// When maxRange is 0, the container is only cleared.
			if (leaderbaord.maxRange > 0) {
				bool loadingUsers = true;
				IUserProfile[] userProfiles = null;
				
				Social.LoadUsers(
					(leaderbaord.scores.Select((score) => score.userID)).ToArray(),
					(users) => {
						loadingUsers = false;
						userProfiles = users;
						Debug.Log("User loaded!");
						
					}
				);
				while (loadingUsers) {
					yield return null;
				}
				
				if (userProfiles != null) {
					ILocalUser playerProfile = Social.localUser;
					string playerID = playerProfile.id;
					// Uses the larger of the local high score and the leaderboard's own score for
					// the player.
					int playerScore = (int)System.Math.Max(gameData.highScore, 
													(leaderbaord.localUserScore != null ? leaderbaord.localUserScore.value : 0));

					bool playerAdded = false;
					int rankShift = 0;
					int lastRank = 0;
					int lastScore = -1;
					
					int scores = 0;
					playerPosition = 0;

					for (int i = 0; i < leaderbaord.scores.Length; i++) {
						IScore score = leaderbaord.scores[i];
						
						bool isPlayer = score.userID == playerID;
						// rankShift counts the tied rows of the current run, keeping ranks after a tie in
						// step, for example 1, 2, 2, 4.
						int rank = lastRank + rankShift + 1;
						// Uses >=, so the player is placed above rows with an equal score. The
						// rank of the current row is then computed again after the insertion.
						if (!playerAdded && playerScore >= score.value && !isPlayer) {
							if (lastScore == playerScore) {
								rank = lastRank;
								rankShift++;
							} else {
								rankShift = 0;
							}
							scores++;
							AddScore(rank, playerScore, playerProfile);
							playerAdded = true;
							playerPosition = i;
							lastScore = playerScore;
							lastRank = rank;
							rank = lastRank + rankShift + 1;
						}
						
						IUserProfile userProfile;
						if (isPlayer) {
							if (playerAdded) {
								continue;
							}
							playerAdded = true;
							userProfile = playerProfile;
							playerPosition = i;
						} else {
							userProfile = userProfiles.FirstOrDefault((usr) => usr.id == score.userID);
						}
						
						int scoreValue = (int)score.value;
						if (lastScore == scoreValue) {
							rank = lastRank;
							rankShift++;
						} else {
							rankShift = 0;
						}

						scores++;
						AddScore(rank, scoreValue, userProfile);
						
						lastScore = scoreValue;
						lastRank = rank;
					}
                    
                    firstObject.SetActive(playerPosition >= 1);
                    playerPosition = playerPosition / scores;
					// Appends a player who is not listed. The player shares the last rank on a
					// tie, or takes the leaderboard's own rank when the values match. For example,
					// last rank 10 and own rank 57 add a separator, then 57.
					if (!playerAdded && playerScore > 0) {
						IScore leaderboardScore = leaderbaord.localUserScore;
                        int rank = lastRank + rankShift + 1;
						if (lastScore == playerScore) {
							rank = lastRank;
						} else if (leaderboardScore != null && leaderboardScore.value == playerScore && leaderboardScore.rank > 0) {
							rank = leaderboardScore.rank;
							if (rank - lastRank > 1) {
								AddSeparator();
							}
						}
						AddScore(rank, playerScore, playerProfile);
						lastRank = rank;
						playerPosition = 1;
					}

					// The list is shown only when user profiles were loaded.
					entriesContainer.SetActive(true);
					buttonsObject.SetActive(true);
					yield return null;
					GoToFirstEntry();
				}
			}
			
		}
		loading.SetActive(false);
		loadingScores = false;
		yield break;
	}

    public void ShowLocalScores() {
		if (scoreType != ScoresTypes.Local && !loadingScores) {
			entriesContainer.SetActive(false);
			buttonsObject.SetActive(false);
			facebookInvite.SetActive(false);
			loading.SetActive(false);
			// Any status other than NotLoggedIn loads the scores. Otherwise the connect prompt
			// shows until the reward is claimed, and tips show after that.
			if (SocialManager.Instance.CurrentLoginStatus != SocialManager.LoginStatus.NotLoggedIn) {
				loading.SetActive(true);
				facebookObject.SetActive(false);
				tipsObject.SetActive(false);
				StartCoroutine(LoadScores());
				scoreType = ScoresTypes.Local;
			} else {
				bool sharedFB = SocialManager.Instance.ClaimedFBConnectReward;
				facebookObject.SetActive(!sharedFB);
				// Found even while hidden (once the reward is claimed), so the text is ready if it shows again.
				ParametrizedTranslateText text = facebookObject.GetComponentInChildren<ParametrizedTranslateText>(true);
				text.parameters = new string[] {SocialManager.Instance.FBConnectReward.ToString()};
				text.TranslationChanged();
				tipsObject.SetActive(sharedFB);
				loading.SetActive(false);
				// Kept as None so that a later call, for example through FBStatusChanged, tries
				// again.
				scoreType = ScoresTypes.None;
			}
		}
	}
}
