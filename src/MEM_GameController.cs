/*
 * Runs a memory pair-matching minigame of up to six rounds, driven from Update only while the
 * current minigame reports isRunning. LoadNextLevel advances the round, deals a shuffled three-row
 * board from the card pool and extends a move limit that carries over between rounds. CoverCards
 * then turns the face-up cards down after a short reveal. Each frame counts the face-up cards;
 * when two are up, CheckForPairs chooses between Destroy, which scores and removes them, and
 * TurnBack, which flips them back and costs a move. Shared timers and flags (destroying, turnBack,
 * starting, fading, showText) carry these steps across frames.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MEM_GameController : MonoBehaviour {	
	public ObjectsPool cardsPool;
	public Minigame minigame;
	public Text movesText;
	public Text comboText;
	public Text bonusText;
	public Text toShuffleText;
	public Text nextRoundText;
    public Image errors;
	public Image shuffle;

	/// <summary>
	/// Recomputed every frame by CountTurnedCards; the value 2 is what triggers a pair check in
	/// Update.
	/// </summary>
	public int turnedCards;
	/// <summary>
	/// Extra score per consecutive match after the first, capped at 250 in Destroy.
	/// </summary>
	public int InRowBonus = 25;

	public AudioSource turnOverSound;
	public AudioSource shuffleSound;
	public AudioSource fadeOutSound;
	public AudioSource loseSound;
    
	/// <summary>
	/// Cards currently on the board; Destroy removes matched cards, so an empty list means the
	/// round is cleared.
	/// </summary>
	private List<GameObject> currentCards;
	/// <summary>
	/// Pool of pair ids filled by AvailableCards and drained as GenerateBoard deals each card.
	/// </summary>
	private List<int> availableCards;

	/// <summary>
	/// Face-up cards whose front and symbol are hidden while the minigame is not running.
	/// </summary>
	private List<GameObject> showedCards;

	/// <summary>
	/// Column and row spacing, both recomputed by GenerateBoard for each board size.
	/// </summary>
	private float offsetY = 300;
	private float offsetX = 220;

	/// <summary>
	/// The exact value 1.5 marks the first frame of a match; Destroy scores only on that frame and
	/// resets the timer to 1.5 afterwards.
	/// </summary>
	private float destroyTimer = 1.5f;
	private float turnBackTimer = 1f;
    private float startFadeTimer = 0;
	private float scaleFactor = 1.25f;
	/// <summary>
	/// Length of the opening reveal before CoverCards turns all cards face down.
	/// </summary>
	private float startTimer = 3f;
	private float endTimer = 2f;
	private float textTimer = 0;

	private Vector2 firstPos;

	private bool isPair;
	private bool destroying = false;
	private bool turnBack = false;
    private bool fading = false;
    private bool showText = false;
	private bool showRoundText = false;
	private bool textFading = false;
	/// <summary>
	/// True from LoadNextLevel until the opening reveal is covered; while set, no pair checks run
	/// and TurnBack does not count a move.
	/// </summary>
	private bool starting = false;
    public bool endGame = false;
	public bool cheater = false;

	private int currentLevel;
	private int moveCounter;
	/// <summary>
	/// moveCounter at the start of the round, used to measure moves spent in it.
	/// </summary>
	private int prev_moveCounter;
    private int round_moveBonus;
    /// <summary>
    /// Grows by each round's round_moveBonus and is never reset between rounds, just as moveCounter
    /// is not.
    /// </summary>
    private int movesLimit;
	private int currentCorrect;
	/// <summary>
	/// Cards flagged checkedOut by their controller during this round, compared with cardToCheckOut
	/// to set cheater.
	/// </summary>
	private int checkedOutCards = 0;
	private int cardToCheckOut = 6;
	private int MaxRound = 7;

	private string nextRoundString;
	private string comboString;

	/// <summary>
	/// Fetches the localized strings before Start fills the HUD texts.
	/// </summary>
	void Awake() {
		nextRoundString = TranslationManager.Instance.GetTranslation("memory", "round");
		comboString = TranslationManager.Instance.GetTranslation("memory", "in_a_row");
		comboText.text = comboString;
	}

	void Start () {
		// Registers the four sounds with the current minigame using the Stop behaviour.
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(shuffleSound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(turnOverSound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(fadeOutSound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(loseSound, Minigame.ManagedItemBehaviour.Stop);

		cardToCheckOut = 6;
		currentCorrect = 0;
		currentLevel = 0;
		moveCounter = 0;
        prev_moveCounter = 0;
        round_moveBonus = 0;
		checkedOutCards = 0;

		currentCards = new List<GameObject>();
		showedCards = new List<GameObject>();
		availableCards = new List<int>();
		
        // movesLimit is still 0 here, so this shows "0 / 0" until the first LoadNextLevel sets it.
        movesText.text = moveCounter + " / " + movesLimit;
		bonusText.text = string.Format("+{0}", InRowBonus);
		toShuffleText.text = ((cardToCheckOut - checkedOutCards) - 2).ToString();
		// The combo, bonus and round texts start fully transparent; ShowText fades them in when
		// needed.
		comboText.color = new Color(255, 255, 255, 0);
        bonusText.color = new Color(255, 255, 255, 0);
		nextRoundText.color = new Color(255, 255, 255, 0);
	}
	
	/// <summary>
	/// Copied from isRunning in LateUpdate, so during Update it holds last frame's state and Update
	/// can tell running, resumed and paused frames apart.
	/// </summary>
	private bool previousRunning = false;
	
	void Update () {
		if(IslandsManager.Instance.currentGameObject.isRunning && previousRunning) {
			// Gameplay runs while cards remain, and also after the last round, when currentLevel
			// equals MaxRound so that the endGame countdown can finish.
			if(currentCards.Count > 0 || currentLevel == MaxRound) {
				// Running out of moves starts the end countdown once; the endGame flag stops the
				// sound and the punch from repeating.
				if(moveCounter >= movesLimit && endGame == false) {
					endGame = true;
					loseSound.Play();
					
					errors.transform.DOPunchScale(new Vector3(0.5f, 0.5f, 0.5f), 1.5f, 1, 0.5f);
				}
				if(endGame) {
					if(endTimer > 0) {
						endTimer -= Time.deltaTime;	
					}
					else {
						// The end delay is 2 s after running out of moves, but only 0.5 s after
						// the last round, which sets endTimer itself.
						endTimer = 2f;
						endGame = false;
						IslandsManager.Instance.currentGameObject.EndGame(false);
					}
				}
				
				CoverCards();
				FadeCards();
				
				CountTurnedCards();
				ShowText();
				
				// Reaching the round's checkout count sets cheater once; LoadNextLevel clears it
				// again.
				if(checkedOutCards >= cardToCheckOut && cheater == false) {
					cheater = true;
				}
	            
				// Both cards stay face up across several frames, so Destroy or TurnBack is called
				// every frame until its timer finishes and the cards are no longer counted.
				// Turning is locked meanwhile so that no third card can be picked.
				if(turnedCards == 2 && starting == false) {
					foreach (GameObject cardObject in currentCards) {
						cardObject.GetComponent<MEM_CardController>().canTurn = false;
					}
					isPair = CheckForPairs();
					if(isPair) {
						destroying = true;
						Destroy();
					}
					else {
						turnBack = true;
						TurnBack();
					}
				}
				else if(starting == false) {
					// With fewer than two cards up, turning is unlocked again. Each card's
					// checkedOut flag is consumed once: it is counted, the combo is reset and the
					// flag is cleared.
					foreach (GameObject cardObject in currentCards) {
						cardObject.GetComponent<MEM_CardController>().canTurn = true;
						if(cardObject.GetComponent<MEM_CardController>().checkedOut == true){
							checkedOutCards += 1;
							toShuffleText.text = (cardToCheckOut - checkedOutCards).ToString();
							currentCorrect = 0;
							cardObject.GetComponent<MEM_CardController>().checkedOut = false;
						}
					}
				}
			}
			else {
				// Level 0 is the very first frame, before any board exists, so there is no round
				// to score.
				if(currentLevel > 0) {
					// Unspent bonus moves earn 50 each. For example, round 2 gives a bonus of 4;
					// if 3 moves were used, max(0, -3 + 4) = 1, which scores 50.
					int moves = Mathf.Max(0, prev_moveCounter - moveCounter + round_moveBonus);
					IslandsManager.Instance.currentGameObject.ChangeScore(moves*50);
				}

                // After round 6 no further board is loaded: currentLevel becomes 7, so the first
                // branch keeps running the endGame countdown.
                if (currentLevel + 1 == MaxRound)
                {
                    currentLevel += 1;
                    endTimer = 0.5f;
                    endGame = true;
                }
                else
                {
                    int round = currentLevel + 1;
                    nextRoundText.text = TranslationManager.Instance.GetTranslationFormat("memory", "round", round);

                    showRoundText = true;
                    // fading is set after LoadNextLevel so that the fresh board's backs fade in
                    // from transparent.
                    LoadNextLevel();
                    fading = true;
                }
			}
		}
		else if(IslandsManager.Instance.currentGameObject.isRunning && !previousRunning) {
			// On resume, the faces hidden at pause time are shown again and the list is emptied.
			foreach(GameObject cardObject in showedCards) {
				cardObject.transform.FindChild("front_side").GetComponent<SpriteRenderer>().enabled = true;
				cardObject.transform.FindChild("symbol").GetComponent<SpriteRenderer>().enabled = true;
			}
			showedCards.Clear();
		}
		else if(!IslandsManager.Instance.currentGameObject.isRunning && previousRunning) {
			// On pause, face-up cards are remembered and their front and symbol sprites are
			// hidden.
			foreach(GameObject cardObject in currentCards) {
				if(cardObject.GetComponent<MEM_CardController>().turned) {
					showedCards.Add(cardObject);
				}
			}
			foreach(GameObject cardObject in showedCards) {
				cardObject.transform.FindChild("front_side").GetComponent<SpriteRenderer>().enabled = false;
				cardObject.transform.FindChild("symbol").GetComponent<SpriteRenderer>().enabled = false;
			}
		}
	}

	void LateUpdate() {
		previousRunning = IslandsManager.Instance.currentGameObject.isRunning;
	}

	/// <summary>
	/// Resets counters and cards, returns every pooled card, then deals round 1 again through
	/// LoadNextLevel.
	/// </summary>
	private void RestartGame() {
		destroying = false;
		cheater = false;
		destroyTimer = 1.5f;
		cardToCheckOut = 6;
		currentCorrect = 0;
		currentLevel = 0;
		moveCounter = 0;
		checkedOutCards = 0;

		foreach(GameObject cardObject in currentCards) {
			cardObject.GetComponent<MEM_CardController>().ResetCard();
		}

		comboText.color = new Color(255, 255, 255, 0);
		bonusText.color = new Color(255, 255, 255, 0);

		currentCards.Clear();
		showedCards.Clear();
		cardsPool.KillAll();
		currentLevel = 0;
		LoadNextLevel();

	}

	/// <summary>
	/// Adds each id twice: 12 cards give 0,0,1,1,…,5,5, so every dealt id has exactly one partner.
	/// </summary>
	private void AvailableCards(int numberOfCards) {
		for(int i = 0; i < numberOfCards; i++) {
			availableCards.Add(i/2);
		} 
	}
	
	private void GenerateBoard(int numberOfCards) {
		if(numberOfCards == 12) {
			// An aspect ratio of about 4:3 (between 1.32 and 1.34) gets a larger scale than other
			// screens.
			if(Camera.main.aspect < 1.34f && Camera.main.aspect > 1.32f) {
				scaleFactor = 0.6f;
			}
			else {
				scaleFactor = 0.5f;
			}
			// For example, at aspect 1.778 with scale 0.5, offsetX ≈ 195.6, offsetY ≈ 266.7 and
			// firstPos ≈ (-266.7, -257.8).
			offsetX = 220f * Camera.main.aspect * scaleFactor;
			offsetY = 300f * Camera.main.aspect * scaleFactor;
			firstPos = new Vector2(-300, -290) * Camera.main.aspect * scaleFactor;
		}
		else if(numberOfCards == 18) {
			if(Camera.main.aspect < 1.34f && Camera.main.aspect > 1.32f) {
				scaleFactor = 0.6f;
			}
			else {
				scaleFactor = 0.5f;
			}
			offsetX = 220f * Camera.main.aspect * scaleFactor;
			offsetY = 300f * Camera.main.aspect * scaleFactor;
			firstPos = new Vector2(-500, -290) * Camera.main.aspect * scaleFactor;
		}
		else if(numberOfCards == 24) {
			if(Camera.main.aspect < 1.34f && Camera.main.aspect > 1.32f) {
				scaleFactor = 0.55f;
			}
			else {
				scaleFactor = 0.5f;
			}
			offsetX = 220f * Camera.main.aspect * scaleFactor;
			offsetY = 300f * Camera.main.aspect * scaleFactor;
			firstPos = new Vector2(-750, -290) * Camera.main.aspect * scaleFactor;
		}

		AvailableCards(numberOfCards);

		// Three rows of numberOfCards/3 columns, laid out from firstPos: 4, 6 or 8 columns.
		for(int a = 0; a < 3; a++) {
			for(int i = 0; i < numberOfCards/3; i++) {
				// Draws a random remaining id and removes it after placing the card, so the pairs
				// end up shuffled across the grid.
				int currentIndex = UnityEngine.Random.Range(0, availableCards.Count);
				
				var newTile = cardsPool.Spawn();
				newTile.transform.SetParent(transform);
				newTile.transform.localPosition = new Vector2(firstPos.x + (i) * offsetX, firstPos.y + a * offsetY);
				// The id sets the start point in the "symbol" animation, for example id 5 starts
				// at normalized time 0.45.
				newTile.transform.FindChild("symbol").GetComponent<Animator>().Play("symbol", 0, availableCards[currentIndex] * 0.09f);
				newTile.transform.localScale = Vector3.one * Camera.main.aspect * scaleFactor;
				newTile.GetComponent<MEM_CardController>().id = availableCards[currentIndex];
				// Cards are dealt face up and locked for the opening reveal that CoverCards ends.
				newTile.GetComponent<MEM_CardController>().turned = true;
				newTile.GetComponent<MEM_CardController>().canTurn = false;
				newTile.GetComponent<MEM_CardController>().checkedOut = false;
				currentCards.Add(newTile);
				availableCards.RemoveAt(currentIndex);
			}
		}

		foreach(GameObject cardObject in currentCards) {
			cardObject.GetComponent<MEM_CardController>().currentScale = Camera.main.aspect * scaleFactor;
		}
	}

	public void CountTurnedCards() {
		turnedCards = 0;
		foreach(GameObject cardObject in currentCards) {
			if(cardObject.GetComponent<MEM_CardController>().turned == true) {
				turnedCards += 1;
				
			}
		}
	}

	/// <summary>
	/// Compares the ids of the first two face-up cards in list order. It returns false while
	/// starting, or when fewer than two cards are up.
	/// </summary>
	private bool CheckForPairs() {
		int id = -1;
		if(starting == false) {
			foreach(GameObject cardObject in currentCards) {
				if(cardObject.GetComponent<MEM_CardController>().turned == true) {
					if(id == -1) {
						id = cardObject.GetComponent<MEM_CardController>().id;
					}
					else {
						if(cardObject.GetComponent<MEM_CardController>().id == id) {
							return true;
						}
						else {
							return false;
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Runs over several frames. On the first frame it awards 75 points plus any combo bonus, then
	/// it waits until 0.5 s remain and fades the pair out. Finally it deactivates the pair, removes
	/// it from currentCards and resets the timer.
	/// </summary>
	private void Destroy() {
		if(destroying) {
			if(destroyTimer == 1.5f) {
				IslandsManager.Instance.currentGameObject.ChangeScore(75);
				currentCorrect += 1;
				if(currentCorrect != 1) {
					comboText.text = TranslationManager.Instance.GetTranslationFormat("memory", "in_a_row", currentCorrect);
					// The combo bonus starts with the second match in a row: the 3rd gives
					// (3-1)*25 = 50, and from the 11th on it stays at 250.
					int getScore = Mathf.Min((currentCorrect - 1) * InRowBonus, 250);
					bonusText.text = "+" + getScore;
					IslandsManager.Instance.currentGameObject.ChangeScore(getScore);
                    showText = true;
				}
				destroyTimer -= Time.deltaTime;
			}
			else if(destroyTimer > 0.5f){
				destroyTimer -= Time.deltaTime;
			}
			else if(destroyTimer <= 0.5f && destroyTimer > 0) {
				if(!fadeOutSound.isPlaying) {
					fadeOutSound.Play ();
				}
				foreach(GameObject cardObject in currentCards) {
					if(cardObject.GetComponent<MEM_CardController>().turned == true) {
						// Alpha runs from 1 down to 0 as destroyTimer goes from 0.5 to 0.
						cardObject.transform.FindChild("back_side").GetComponent<SpriteRenderer>().color = new Color(255, 255, 255, destroyTimer * 2);
						cardObject.transform.FindChild("front_side").GetComponent<SpriteRenderer>().color = new Color(255, 255, 255, destroyTimer * 2);
						cardObject.transform.FindChild("shadow").GetComponent<SpriteRenderer>().color = new Color(255, 255, 255, destroyTimer * 2);
						cardObject.transform.FindChild("symbol").GetComponent<SpriteRenderer>().color = new Color(255, 255, 255, destroyTimer * 2);
					}
				}
				destroyTimer -= Time.deltaTime;
			}
			else {
				foreach(GameObject cardObject in currentCards) {
					if(cardObject.GetComponent<MEM_CardController>().turned == true) {
						cardObject.SetActive(false);
					}
				}
				// Each loop removes one inactive card and breaks, because removing from a list
				// during foreach would throw; two loops remove the two matched cards.
				foreach(GameObject cardObject in currentCards) {
					if(cardObject.activeSelf == false){
						currentCards.Remove(cardObject);
						break;
					}
				}
				foreach(GameObject cardObject in currentCards) {
					if(cardObject.activeSelf == false){
						currentCards.Remove(cardObject);
						break;
					}
				}
				destroying = false;
				destroyTimer = 1.5f;
				movesText.text = moveCounter + " / " + movesLimit;
			}
		}
	}

	/// <summary>
	/// Waits turnBackTimer and then flips every face-up card. At the end of the opening reveal this
	/// uncovers nothing new and clears starting; otherwise it counts one move and breaks the combo.
	/// </summary>
	private void TurnBack() {
        if(turnBack) {
			if(turnBackTimer > 0) {
				turnBackTimer -= Time.deltaTime;
			}
			else {
				foreach(GameObject cardObject in currentCards) {
					if(cardObject.GetComponent<MEM_CardController>().turned == true) {
						cardObject.GetComponent<MEM_CardController>().turning = true;
						// Squashes the card's width to 0 as the flip; turning marks the card as
						// mid-flip for its controller.
						cardObject.transform.DOScaleX(0, 0.2f).SetEase(Ease.InSine);
						cardObject.GetComponent<MEM_CardController>().turned = !cardObject.GetComponent<MEM_CardController>().turned;
					}
				}
				turnBackTimer = 1f;
				turnBack = false;
				if(starting == false) {
					moveCounter += 1;
				}
				else {
					starting = false;
				}
				movesText.text = moveCounter + " / " + movesLimit;
				currentCorrect = 0;
			}
		}
	}

	/// <summary>
	/// Rounds 1–2 use 12 cards, 3–4 use 18 and 5–6 use 24. The move limit starts at 10 and grows by
	/// 4, 8, 8, 8 and 4, giving 14, 22, 30, 38 and 42.
	/// </summary>
	private void LoadNextLevel() {
		checkedOutCards = 0;
		currentCorrect = 0;
		turnedCards = 0;
		currentLevel += 1;
		round_moveBonus = 0;
        if (currentLevel < 3) {
			GenerateBoard(12);
			cardToCheckOut = 8;
			if(currentLevel == 1) {
				movesLimit = 10;
			}
			else if(currentLevel == 2) {
				round_moveBonus = 4;
			}
		}
		else if(currentLevel < 5) { 
			GenerateBoard(18);
			cardToCheckOut = 11;
			if(currentLevel == 3) {
				round_moveBonus = 8;
			}
			else if(currentLevel == 4) {
				round_moveBonus = 8;
			}
		}
		else { 
			GenerateBoard(24);
			cardToCheckOut = 15;
			if(currentLevel == 5) {
				round_moveBonus = 8;
			}
			else if(currentLevel == 6) {
				round_moveBonus = 4;
			}
		}
		
		// Records the starting move count that Update uses to work out the unspent moves when the
		// round is cleared.
		prev_moveCounter = moveCounter;
		movesLimit += round_moveBonus;
		// Only the first round rewrites the moves text here; later rounds show the new limit after
		// the next Destroy or TurnBack.
		if(moveCounter <= 0) {
			movesText.text = 0 + " / " + movesLimit;
		}
		toShuffleText.text = (cardToCheckOut - checkedOutCards).ToString();

		// Restores full opacity for pooled cards that Destroy faded out earlier.
		foreach(GameObject cardObject in currentCards) {
			cardObject.transform.FindChild("back_side").GetComponent<SpriteRenderer>().color = Color.white;
			cardObject.transform.FindChild("shadow").GetComponent<SpriteRenderer>().color = Color.white;
			cardObject.transform.FindChild("front_side").GetComponent<SpriteRenderer>().color = Color.white;
			cardObject.transform.FindChild("symbol").GetComponent<SpriteRenderer>().color = Color.white;
		}

		starting = true;
		cheater = false;
	}

	/// <summary>
	/// Fades the new board's backs and shadows in over about one second and keeps the cards locked
	/// until the fade ends.
	/// </summary>
	private void FadeCards() {
		if(fading) {
            if(startFadeTimer < 1) {
				foreach(GameObject cardObject in currentCards) {
					cardObject.transform.FindChild("back_side").GetComponent<SpriteRenderer>().color = new Color(255, 255, 255, startFadeTimer);
					cardObject.transform.FindChild("shadow").GetComponent<SpriteRenderer>().color = new Color(255, 255, 255, startFadeTimer);
					cardObject.GetComponent<MEM_CardController>().canTurn = false;
				}
                startFadeTimer += Time.deltaTime;
            }
            else {
                fading = false;
                startFadeTimer = 0;
                // If the reveal is still running, the cards stay locked; Update unlocks them once
                // starting is cleared.
                if(!starting) {
                    foreach(GameObject cardObject in currentCards) {
                        cardObject.GetComponent<MEM_CardController>().canTurn = true;
                    }
                }
            }
        }
	}

	/// <summary>
	/// Fades the combo texts, or otherwise the round text, in over one second and then out again.
	/// Both share textTimer and textFading, so the combo text takes priority and the round text
	/// waits.
	/// </summary>
	private void ShowText() {
        if(showText) {
			if(textTimer < 1f && !textFading) {
				textTimer += Time.deltaTime;
				comboText.color = new Color (255, 255, 255, textTimer);
				bonusText.color = new Color (255, 255, 255, textTimer);
				// The HUD fades four times faster, so it is fully hidden once textTimer reaches
				// 0.25 and returns only near the end of the fade-out.
				movesText.color = new Color (255, 255, 255, 1 - textTimer * 4);
				toShuffleText.color = new Color (255, 255, 255, 1 - textTimer * 4);
				errors.color = new Color (255, 255, 255, 1 - textTimer * 4);
				shuffle.color = new Color (255, 255, 255, 1 - textTimer * 4);
			}
			else if(textTimer >= 1f && !textFading) {
				textTimer -= Time.deltaTime;
				textFading = true;
			}
			else if(textTimer > 0f && textFading) {
				textTimer -= Time.deltaTime;
				comboText.color = new Color (255, 255, 255, textTimer);
				bonusText.color = new Color (255, 255, 255, textTimer);
				movesText.color = new Color (255, 255, 255, 1 - textTimer * 4);
				toShuffleText.color = new Color (255, 255, 255, 1 - textTimer * 4);
				errors.color = new Color (255, 255, 255, 1 - textTimer * 4);
				shuffle.color = new Color (255, 255, 255, 1 - textTimer * 4);
			}
			else if(textTimer <= 0f && textFading) {
				textFading = false;
				textTimer = 0;
                showText = false;
			}
        }
		else if(showRoundText) {
			if(textTimer < 1f && !textFading) {
				textTimer += Time.deltaTime;
				nextRoundText.color = new Color (255, 255, 255, textTimer);
				movesText.color = new Color (255, 255, 255, 1 - textTimer * 4);
				toShuffleText.color = new Color (255, 255, 255, 1 - textTimer * 4);
				errors.color = new Color (255, 255, 255, 1 - textTimer * 4);
				shuffle.color = new Color (255, 255, 255, 1 - textTimer * 4);
			}
			else if(textTimer >= 1f && !textFading) {
				textTimer -= Time.deltaTime;
				textFading = true;
			}
			else if(textTimer > 0f && textFading) {
				textTimer -= Time.deltaTime;
				nextRoundText.color = new Color (255, 255, 255, textTimer);
				movesText.color = new Color (255, 255, 255, 1 - textTimer * 4);
				toShuffleText.color = new Color (255, 255, 255, 1 - textTimer * 4);
				errors.color = new Color (255, 255, 255, 1 - textTimer * 4);
				shuffle.color = new Color (255, 255, 255, 1 - textTimer * 4);
			}
			else if(textTimer <= 0f && textFading) {
				textFading = false;
				textTimer = 0;
				showRoundText = false;
			}
        }
	}

	/// <summary>
	/// Counts down the opening reveal, then forces an immediate TurnBack by zeroing its timer; the
	/// !turnBack check stops this from firing again while a flip is pending.
	/// </summary>
	private void CoverCards() {
        if(starting && !turnBack) {
            if(startTimer > 0) {
				startTimer -= Time.fixedDeltaTime;
			}
			else {
				startTimer = 3f;
				turnBack = true;
				turnBackTimer = 0;
				TurnBack();
			}
        }  
	}
}
