/*
 * Runs a three-lane jumping minigame. Update spawns one platform per frame at the x of the p1, p2
 * or p3 markers, each lower than the one before, and counts down the start, click and end timers.
 * A button click is checked against the symbol expected next: a match calls JumpOnNextPlatform,
 * and a mismatch calls SetDying, which arms timeToEnd so that Update calls EndEverything about two
 * seconds later. InitData resets all shared state and sets start only at its end. Star counts from
 * GetStars tune the symbol weights, repeat limits and platform hide time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets._2D;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;

public class JP_GameManager: MonoBehaviour
{
	//""" LISTA ZNACZEN """
	public List<GameObject> platforms = null;
	/// <summary>
	/// Expected symbol for each jump in order; OnButtonClik reads it at idNextPlatformToJump, and
	/// InitData clears it.
	/// </summary>
	public List<int> idsSymbolsPlatforms = null;
	public List<AudioClip> audioClips = null;
	public ObjectsPool platformSpawner = null;
	public GameObject hero = null;
	public GameObject stuffsRight = null;
	public GameObject stuffsLeft = null;
	public GameObject death = null;
	public GameObject lotos = null;
	public GameObject leafOnWater = null;
	public GameObject crocodillo = null;
	public GameObject centerButton = null;

	public JP_Hero heroScript = null;

	// """ PRIVATE """
	private int idPlatform = 0;
	/// <summary>
	/// Lane ids 1, 2 and 3 stand for the p1, p2 and p3 x. These helpers keep the lanes of older
	/// platforms from the last spawn, and the next spawn copies them into idPlatformSide and
	/// idPlatformSideLast before refreshing them.
	/// </summary>
	private int idLastSideHelper = 0;
	private int idLastSideHelperOlder = 0;

	/// <summary>
	/// While platform k spawns, idPlatformSide holds the lane of platform k-2 and
	/// idPlatformSideLast the lane of k-3; 0 means not known yet.
	/// </summary>
	internal int idPlatformSide = 0;
	internal int idPlatformSideLast = 0;

	private int idPlatformToJump = 0;
	internal float camHigestPosY = 0f;
	internal float timeToHidePlatform = 3f;

	private int idNextPlatformToJump = 0;

	internal bool start = false;
	internal bool firstPlatform = true;
	internal float platformHigh = 0f;
	internal float cameraWidthQuarter;

	internal float mousePosX = 0;

	internal float timeToClick = 0;
	internal float timeToEnd = 0;

	Vector2 newPosPlatform;

	Vector2 p1;
	Vector2 p2;
	Vector2 p3;
	Vector2 p4;

	float[] idPosX;
	float[] idPosX1;
	float[] idPosX2;
	float[] idPosX3;
	float[] idPosX4;

	float[] idPosX2Half;
	float[] idPosX3Half;

	/// <summary>
	/// Relative weights of symbols 0, 1 and 2 for Choose; they need not sum to 1, because Choose
	/// scales by their total.
	/// </summary>
	internal float idFirst = 0.60f;
	internal float idSecond = 0f;
	internal float idThird = 0.40f;

	internal float timeTostart = 0;

	internal float countTheSamePosX = 0;

	int maxSymbolsRepeats = 6;

	/// <summary>
	/// Starts at -10 so the first symbol is never counted as a repeat; InitData resets it to -10,
	/// which also skips repeat counting.
	/// </summary>
	int idLastSymbol = -10;
	int symbolRepeats = 0;

	internal float platformSpeed = 250;

	bool die = false;
	bool restart = false;

	float[] idSprites;

	float randomHeight = 0;

	AudioSource audioPlay;
	Tween dyingHero;

	void Start ()
	{
		restart = false;
		InitData ();
	}

	void Update ()
	{
		// Nothing advances while the game is paused or start is false; EndEverything clears start,
		// so this block stops once the game ends.
		if (IslandsManager.Instance.currentGameObject.isGamePaused == false && start == true)
		{
			//"""" WYSWIETLANIE NOWYCH POLATFORM """"
			if (platforms.Count < 20)
			{
				// One platform per frame until the list holds 20.
				SpawnPlatform ();
			}
            
			//czas do startu
			if (timeTostart >= 0)
			{
				// Counts down the one-second start delay; clicks are refused until it drops below
				// 0.
				timeTostart -= Time.deltaTime;

			}

			// Set to 0.31 s after each jump, just past the 0.3 s hero move, so a click cannot
			// start a jump while the hero is still moving.
			if (timeToClick > 0)
			{
				timeToClick -= Time.deltaTime;
			}

			if (timeToEnd > 0)
			{
				timeToEnd -= Time.deltaTime;
			} else 
			{
				// InitData leaves this at -20, so nothing happens; SetDying sets it to 2, and the
				// end then fires once, because EndEverything clears start.
				if (timeToEnd > -10f)
				{
					EndEverything ();
				}
			}
			//pokazywanie gwiazdy/kropka
			if (IslandsManager.Instance.currentGameObject.GetStars () > 0.95f && centerButton.activeSelf == false)
			{
				// The star button appears once stars pass 0.95, and activeSelf blocks a repeat; it
				// starts invisible at zero scale, then grows and fades in over one second.
				centerButton.SetActive (true);
				centerButton.GetComponent<Image> ().color = new Color (1f, 1f, 1f, 0f);
				centerButton.transform.localScale = Vector3.zero;


				centerButton.GetComponent<AudioSource> ().Play ();
				IslandsManager.Instance.currentGameObject.RegisterManagedItem (centerButton.transform.DOScale (Vector3.one, 1f), Minigame.ManagedItemBehaviour.Stop);
				IslandsManager.Instance.currentGameObject.RegisterManagedItem (centerButton.GetComponent<Image> ().DOFade (1f, 1f), Minigame.ManagedItemBehaviour.Stop);
			}
		}
	}

	/// <summary>
	/// Resets a round: hides and clears old platforms, rebuilds the lane arrays from the markers,
	/// returns the hero, camera and decorations to their start, restores difficulty, then calls
	/// StartGame and sets start with a one-second click delay.
	/// </summary>
	void InitData ()
	{
		start = false;
		if (platforms.Count > 0)
		{
			foreach (GameObject oneObj in platforms)
			{
				oneObj.SetActive (false);
			}
		}

		platforms.Clear ();
		idsSymbolsPlatforms.Clear ();
		cameraWidthQuarter = Camera.main.orthographicSize * Camera.main.aspect / 2;

		p1 = GameObject.Find ("p1").transform.position;
		p2 = GameObject.Find ("p2").transform.position;
		p3 = GameObject.Find ("p3").transform.position;

		// idPosX holds all three lanes, idPosX1 only p1 and p2, idPosX2Half only p2 and p3;
		// SpawnPlatform uses index 0 after Shuffle as its random pick.
		idPosX = new float[] {p1.x, p2.x, p3.x};
		idPosX1 = new float[] {p1.x, p2.x};
		idPosX2Half = new float[] {p2.x, p3.x};
		start = false;

		die = false;
		idPlatform = 0;
		timeToClick = -20;

		timeToEnd = -20f;

		idNextPlatformToJump = 0;
		timeToEnd = -20f;
		die = false;
		firstPlatform = true;
		timeToHidePlatform = 3f;

		death.SetActive (false);

		idFirst = 0.60f;
		idSecond = 0f;
		idThird = 0.40f;

		idLastSymbol = -10;

		countTheSamePosX = 0;

		maxSymbolsRepeats = 6;

		symbolRepeats = 0;

		idSprites = new float[] {idFirst, idSecond, idThird};

        
		idLastSideHelper = 0;
		idLastSideHelperOlder = 0;
		idLastSymbol = -10;
		idPlatform = 0;
		idPlatformSide = 0;
		idPlatformSideLast = 0;
		idPlatformToJump = 0;

		hero.transform.SetParent (this.gameObject.transform, true);
		heroScript.InitData ();
		Camera.main.GetComponent<JP_Camera2DFollow> ().InitData ();
		Camera.main.GetComponent<JP_Camera2DFollow> ().enabled = false;
		hero.transform.position = GameObject.Find ("start").transform.position;
		Camera.main.transform.position = new Vector3 (Camera.main.transform.position.x, GameObject.Find ("cameraStart").transform.position.y, Camera.main.transform.position.z);
		Camera.main.GetComponent<JP_Camera2DFollow> ().enabled = true;
		stuffsRight.transform.position = new Vector2 (Camera.main.transform.position.x + Camera.main.orthographicSize * Camera.main.aspect, Camera.main.transform.position.y + Camera.main.orthographicSize);
		stuffsLeft.transform.position = new Vector2 (Camera.main.transform.position.x - Camera.main.orthographicSize * Camera.main.aspect, Camera.main.transform.position.y + Camera.main.orthographicSize);
		GameObject.Find ("bg2").transform.position = stuffsLeft.transform.position;
		GameObject.Find ("bgz").transform.position = stuffsRight.transform.position;
		GameObject.Find ("bg_water").GetComponent<SpriteScroller> ().Speed = new Vector2 (0, 0);

		// On the first start, each decoration records its origin; after RestartGame it is restored
		// with RestartData, which needs those recorded origins.
		foreach (Transform stuff in stuffsLeft.transform)
		{
			if (restart == false)
			{
				stuff.GetComponent<JP_Stuff> ().SetOriginPos ();
			} else 
			{
				stuff.GetComponent<JP_Stuff> ().RestartData ();
			}
		}

		foreach (Transform stuff in stuffsRight.transform)
		{
			if (restart == false)
			{
				stuff.GetComponent<JP_Stuff> ().SetOriginPos ();
			} else 
			{
				stuff.GetComponent<JP_Stuff> ().RestartData ();
			}
		}

		platformSpeed = 250f;

		centerButton.SetActive (false);

		audioPlay = GetComponent<AudioSource> ();

		IslandsManager.Instance.currentGameObject.StartGame ();
		start = true;
		timeTostart = 1f;
	}

	void RestartGame ()
	{
		restart = true;
		InitData ();
	}

	/// <summary>
	/// Takes a platform from the pool and places it below the previous one, in a lane chosen from
	/// the lanes of the last three platforms, then gives it a weighted random symbol. Staying in a
	/// lane steps down by platformHigh, and changing lanes steps down by randomHeight.
	/// </summary>
	private void SpawnPlatform ()
	{
		idPosX.Shuffle ();

		platforms.Add (platformSpawner.Spawn ());
		// Uses platformHigh from earlier spawns; with platformHigh 2 the result lies between 2.4
		// and 3. The first spawn does not use it.
		randomHeight = Random.Range (platformHigh + platformHigh / 5f, platformHigh + platformHigh / 2f);

		//odpowiednie ustawienie nowych platform
		if (platforms.Count <= 1)
		{
			ResetFirstPlatformAnim (platforms [platforms.Count - 1]);
			// Measured from the first platform only; a sprite 1.2 tall gives a step of 1.8.
			platformHigh = platforms [platforms.Count - 1].GetComponent<SpriteRenderer> ().bounds.size.y * 1.5f;
			newPosPlatform = new Vector2 (idPosX [0], GameObject.Find ("start").transform.position.y);
			// Lanes are found by exact float equality with the marker x, so every platform x must
			// equal one of p1, p2 or p3.
			if (idPosX [0] == p1.x)
			{
				idLastSideHelper = 1;
			} else if (idPosX [0] == p2.x)
			{
				idLastSideHelper = 2;
			} else 
			{
				idLastSideHelper = 3;
			}

			idPlatformSide = 0;
			idPlatformSideLast = 0;
			idLastSideHelperOlder = idLastSideHelper;

			heroScript.currentPlatform = platforms [0];

			hero.transform.position = new Vector2 (newPosPlatform.x, newPosPlatform.y - platformHigh / 4f);
			SetCamera ();
		} else //dobry ustawienie dla kazdej kolejnej palformy
		{
			// Shifts the lane history one platform back; idPlatformSideLast starts shifting only
			// from the fourth platform.
			if (platforms.Count > 2)
			{
				idPlatformSide = idLastSideHelper;
			}
			if (platforms.Count > 3)
			{
				idPlatformSideLast = idLastSideHelperOlder;
				if (platforms [platforms.Count - 3].transform.position.x == p1.x)
				{
					idLastSideHelperOlder = 1;
				} else if (platforms [platforms.Count - 3].transform.position.x == p2.x)
				{
					idLastSideHelperOlder = 2;
				} else if (platforms [platforms.Count - 3].transform.position.x == p3.x)
				{
					idLastSideHelperOlder = 3;
				}
			}
            
			if (platforms [platforms.Count - 2].transform.position.x == p1.x)
			{
				idLastSideHelper = 1;
			} else if (platforms [platforms.Count - 2].transform.position.x == p2.x)
			{
				idLastSideHelper = 2;
			} else if (platforms [platforms.Count - 2].transform.position.x == p3.x)
			{
				idLastSideHelper = 3;
			}
            
			idPosX.Shuffle ();
			idPosX1.Shuffle ();
			idPosX2Half.Shuffle ();
            
			// Previous platform in p1: it stays in p1 unless the two before were also p1. In that
			// case it stays only if idPosX1 draws p1 and fewer than 6 matching spawns have run;
			// otherwise it moves to p2, one randomHeight lower.
			if (platforms [platforms.Count - 2].transform.position.x == p1.x)
			{
				if (idPlatformSide == 1)
				{
					if (idPlatformSideLast == 1)
					{
						if (idPosX1 [0] == p1.x && countTheSamePosX < 6)
						{
                            
							newPosPlatform = new Vector2 (idPosX1 [0], platforms [platforms.Count - 2].transform.position.y - platformHigh);
						} else 
						{
							newPosPlatform = new Vector2 (p2.x, (platforms [platforms.Count - 2].transform.position.y - randomHeight));
						}
					} else 
					{
						newPosPlatform = new Vector2 (p1.x, (platforms [platforms.Count - 2].transform.position.y) - platformHigh);
					}
				} else 
				{
					newPosPlatform = new Vector2 (p1.x, (platforms [platforms.Count - 2].transform.position.y) - platformHigh);
				}
			} else if (platforms [platforms.Count - 2].transform.position.x == p2.x)
			{
                
				// Previous platform in p2: the older lanes steer the choice; lanes p1 then p2
				// (idPlatformSide 1) allow only p2 or p3, while p3 or unknown allow only p2 or p1.
				if (idPlatformSide == 2)
				{
					if (idPlatformSideLast == 1)
					{
						if (idPosX2Half [0] == p2.x && countTheSamePosX < 6)
						{
							newPosPlatform = new Vector2 (idPosX2Half [0], platforms [platforms.Count - 2].transform.position.y - platformHigh);
						} else 
						{
							newPosPlatform = new Vector2 (p3.x, (platforms [platforms.Count - 2].transform.position.y - randomHeight));
						}
					} else if (idPlatformSideLast == 3)
					{
						if (idPosX1 [0] == p2.x && countTheSamePosX < 6)
						{
							newPosPlatform = new Vector2 (idPosX1 [0], platforms [platforms.Count - 2].transform.position.y - platformHigh);
						} else 
						{
							newPosPlatform = new Vector2 (p1.x, (platforms [platforms.Count - 2].transform.position.y - randomHeight));
						}
					} else if (idPosX [0] == p2.x && countTheSamePosX < 6)
					{
						newPosPlatform = new Vector2 (idPosX [0], platforms [platforms.Count - 2].transform.position.y - platformHigh);
					} else if (idPosX [0] == p3.x || idPosX [0] == p1.x)
					{
						newPosPlatform = new Vector2 (idPosX [0], (platforms [platforms.Count - 2].transform.position.y - randomHeight));
					} else 
					{
						newPosPlatform = new Vector2 (p1.x, (platforms [platforms.Count - 2].transform.position.y - randomHeight));
					}
				} else if (idPlatformSide == 1)
				{
					if (idPosX2Half [0] == p2.x && countTheSamePosX < 6)
					{
						newPosPlatform = new Vector2 (idPosX2Half [0], platforms [platforms.Count - 2].transform.position.y - platformHigh);
					} else 
					{
						newPosPlatform = new Vector2 (p3.x, (platforms [platforms.Count - 2].transform.position.y - randomHeight));
					}
				} else if (idPlatformSide == 3 || idPlatformSide == 0)
				{
                    
					if (idPosX1 [0] == p2.x && countTheSamePosX < 6)
					{
						newPosPlatform = new Vector2 (idPosX1 [0], platforms [platforms.Count - 2].transform.position.y - platformHigh);
					} else 
					{
						newPosPlatform = new Vector2 (p1.x, (platforms [platforms.Count - 2].transform.position.y - randomHeight));
					}
				}
			} else if (idPlatformSide == 3)
			{
				// Previous platform in p3: it may move to p2 only after three p3 platforms in a
				// row; otherwise it stays in p3.
				if (idPlatformSideLast == 3)
				{
					idPosX2Half.Shuffle ();
					if (idPosX2Half [0] == p3.x && countTheSamePosX < 6)
					{
						newPosPlatform = new Vector2 (idPosX2Half [0], platforms [platforms.Count - 2].transform.position.y - platformHigh);
					} else 
					{
						newPosPlatform = new Vector2 (p2.x, (platforms [platforms.Count - 2].transform.position.y - randomHeight));
					}
				} else 
				{
					newPosPlatform = new Vector2 (p3.x, (platforms [platforms.Count - 2].transform.position.y) - platformHigh);
				}
			} else 
			{
				newPosPlatform = new Vector2 (p3.x, (platforms [platforms.Count - 2].transform.position.y - platformHigh));
			}
		}

		// The first platform gets no symbol here, because the symbol block below needs Count above
		// 1.
		platforms [platforms.Count - 1].GetComponent<JP_Platform> ().InitData (newPosPlatform, this.gameObject.GetComponent<JP_GameManager> (), 0);
		if (platforms.Count > 1)
		{
			if (newPosPlatform.x == p1.x)
			{
				idPlatform = 1;
			} else if (newPosPlatform.x == p2.x)
			{
				idPlatform = 2;
			} else if (newPosPlatform.x == p3.x)
			{
				idPlatform = 3;
			}
			// More stars allow fewer repeats; 1.5 stars allows 2. At 0.30 stars or below, the last
			// value stays, which is 6 after InitData.
			if (IslandsManager.Instance.currentGameObject.GetStars () > 1.70f)
			{
				maxSymbolsRepeats = 1;
			} else if (IslandsManager.Instance.currentGameObject.GetStars () > 1.30f)
			{
				maxSymbolsRepeats = 2;
			} else if (IslandsManager.Instance.currentGameObject.GetStars () > 0.90f)
			{
				maxSymbolsRepeats = 3;
			} else if (IslandsManager.Instance.currentGameObject.GetStars () > 0.30f)
			{
				maxSymbolsRepeats = 4;
			}

			// Choose returns a whole-number index, so CeilToInt only converts it to int.
			int idTemp = Mathf.CeilToInt (Choose (idSprites));
			if (idLastSymbol >= 0)
			{
				if (idTemp == idLastSymbol)
				{
					symbolRepeats++;
				} else 
				{
					symbolRepeats = 0;
				}
                
				// With a limit of 2, the symbols 1, 1, 1 count repeats 1 and then 2, so the third
				// becomes 2 and the count resets. The rotation ignores the weights, so it can give
				// symbol 1 while idSecond is 0.
				if (symbolRepeats >= maxSymbolsRepeats)
				{
					if (idTemp == 0)
					{
						idTemp = 1;
					} else if (idTemp == 1)
					{
						idTemp = 2;
					} else 
					{
						idTemp = 0;
					}
					symbolRepeats = 0;
				}
			}
			idLastSymbol = idTemp;
			SetPlatformSpirte (idTemp);
			// Compares the two older lanes of this spawn; six matches in a row block the
			// stay-in-lane choices above.
			if (idPlatformSide == idPlatformSideLast)
			{
				countTheSamePosX++;
			} else 
			{
				countTheSamePosX = 0;
			}
		}
	}

	/// <summary>
	/// Applies the symbol to the newest platform; any id other than 0 or 1 maps to sprite 2.
	/// </summary>
	void SetPlatformSpirte (int id)
	{
		if (id == 0)
		{
			platforms [platforms.Count - 1].GetComponent<JP_Platform> ().SetProperSprite (0);
		} else if (id == 1)
		{
			platforms [platforms.Count - 1].GetComponent<JP_Platform> ().SetProperSprite (1);
		} else 
		{
			platforms [platforms.Count - 1].GetComponent<JP_Platform> ().SetProperSprite (2);
		}
	}

	/// <summary>
	/// Moves the hero over 0.3 s to the next platform in list order, squashes the old and then the
	/// new platform, tints the new symbol green, scores the jump, and adjusts the symbol weights
	/// and hide time by star count.
	/// </summary>
	void JumpOnNextPlatform ()
	{
		hero.transform.SetParent (this.gameObject.transform, true);
		if (audioPlay.isPlaying == false)
		{
			audioPlay.PlayOneShot (audioClips [0]);
		}
		// The next platform is found by list index, so the list must keep spawn order and hold a
		// platform after the current one.
		IslandsManager.Instance.currentGameObject.RegisterManagedItem (hero.transform.DOMove (platforms [platforms.IndexOf (heroScript.currentPlatform) + 1].transform.position, 0.300f), Minigame.ManagedItemBehaviour.Stop);
		heroScript.currentPlatform = platforms [platforms.IndexOf (heroScript.currentPlatform) + 1];
		IslandsManager.Instance.currentGameObject.RegisterManagedItem (platforms [platforms.IndexOf (heroScript.currentPlatform) - 1].transform.DOScale (Vector2.one * 0.6f, 0.1f).SetLoops (2, LoopType.Yoyo), Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem (platforms [platforms.IndexOf (heroScript.currentPlatform)].transform.DOScale (Vector2.one * 0.6f, 0.1f).SetLoops (2, LoopType.Yoyo).SetDelay (0.1f), Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem (platforms [platforms.IndexOf (heroScript.currentPlatform)].transform.FindChild ("symbol").GetComponent<SpriteRenderer> ().DOColor (Color.green, 1), Minigame.ManagedItemBehaviour.Stop);
		heroScript.Jump ();

		timeToClick = 0.31f;

		// Read before the move tween has run, so it uses the spot the hero jumped from. A jump
		// from below a quarter of the view height under the camera centre scores 50; a higher one
		// scores 25.
		if (hero.transform.position.y < Camera.main.transform.position.y - Camera.main.orthographicSize / 2f)
		{
			IslandsManager.Instance.currentGameObject.ChangeScore (50);
		} else 
		{
			IslandsManager.Instance.currentGameObject.ChangeScore (25);
		}
        
		platformSpeed += 1;

		// Above one star, the weights first snap to 0.45, 0.1, 0.45, then each jump moves 0.002
		// from each outer weight to the middle. After about 58 jumps idSecond reaches 0.332 and
		// the weights stop near 0.334, 0.332, 0.334.
		if (idFirst > 0.333f)
		{

			if (IslandsManager.Instance.currentGameObject.GetStars () > 1f)
			{
				if (idFirst >= 0.5f)
				{
					idFirst = 0.45f;
					idSecond = 0.1f;
					idThird = 0.45f;
				}
				if (idSecond < 0.33f)
				{
					idFirst -= 0.002f;
					idSecond += 0.004f;
					idThird -= 0.002f;
				}
			} else if (idFirst > 0.5f)
			{
				// At one star or fewer, both outer weights drop by 0.001 per jump until idFirst
				// reaches 0.5, which leaves symbol 1 at weight 0.
				idFirst -= 0.001f;
				idThird -= 0.001f;
			}
			idSprites = new float[] {idFirst, idSecond, idThird};
		}
		// Hide time shortens with more stars; at 0.90 stars or below it keeps its last value,
		// which is 3 after InitData.
		if (IslandsManager.Instance.currentGameObject.GetStars () > 2.75f)
		{
			timeToHidePlatform = 1f;
		} else if (IslandsManager.Instance.currentGameObject.GetStars () > 2.25f)
		{
			timeToHidePlatform = 2f;
		} else if (IslandsManager.Instance.currentGameObject.GetStars () > 0.90f)
		{
			timeToHidePlatform = 2.5f;
		}
		hero.transform.SetParent (heroScript.currentPlatform.transform, true);
	}

	/// <summary>
	/// Stops Update's game block, hides the death marker and reports the end to the minigame with
	/// false.
	/// </summary>
	void EndEverything ()
	{
		start = false;
		death.SetActive (false);
		IslandsManager.Instance.currentGameObject.EndGame (false);
	}

	/// <summary>
	/// Runs once per round. It kills the hero's tweens, shows the death marker and plays the sound,
	/// slides the hero for 0.3 s if it is below the view top, then arms the two-second end timer
	/// and plays the splash.
	/// </summary>
	internal void SetDying ()
	{
		if (die == false)
		{
			hero.transform.SetParent (this.gameObject.transform, true);
			die = true;
			// The lane of the platform the hero should have reached; a platform must exist after
			// the current one.
			float lastPosX = platforms [platforms.IndexOf (heroScript.currentPlatform) + 1].transform.position.x;
			hero.transform.DOKill (false);
			death.SetActive (true);
			death.transform.position = hero.transform.position;
			death.transform.GetChild (0).GetComponent<Animator> ().Play ("czacha");
			audioPlay.PlayOneShot (audioClips [1]);
			if (hero.transform.position.y < Camera.main.transform.position.y + Camera.main.orthographicSize)
			{
				if (firstPlatform == true)
				{
					IslandsManager.Instance.currentGameObject.RegisterManagedItem (hero.transform.DOMove (new Vector2 (hero.transform.position.x, hero.transform.position.y + platformHigh), 0.3f), Minigame.ManagedItemBehaviour.Stop);
				} else if (platforms [platforms.IndexOf (heroScript.currentPlatform)].transform.position.x == p1.x)
				{
					// In p1: if the next and previous platforms are also in p1, the hero slides
					// sideways to p2 at the same height. If only the next is in p1, it rises one
					// platformHigh. If the next is in another lane, it drops one platformHigh in
					// p1.
					if (lastPosX == p1.x)
					{
						if (platforms [platforms.IndexOf (heroScript.currentPlatform) - 1].transform.position.x == p1.x)
						{
							IslandsManager.Instance.currentGameObject.RegisterManagedItem (hero.transform.DOMove (new Vector2 (p2.x, platforms [platforms.IndexOf (heroScript.currentPlatform)].transform.position.y), 0.3f), Minigame.ManagedItemBehaviour.Stop);
						} else 
						{
							IslandsManager.Instance.currentGameObject.RegisterManagedItem (hero.transform.DOMove (new Vector2 (p1.x, platforms [platforms.IndexOf (heroScript.currentPlatform)].transform.position.y + platformHigh), 0.3f), Minigame.ManagedItemBehaviour.Stop);
						}
					} else 
					{
						IslandsManager.Instance.currentGameObject.RegisterManagedItem (hero.transform.DOMove (new Vector2 (p1.x, platforms [platforms.IndexOf (heroScript.currentPlatform)].transform.position.y - platformHigh), 0.3f), Minigame.ManagedItemBehaviour.Stop);
					}
				} else if (platforms [platforms.IndexOf (heroScript.currentPlatform)].transform.position.x == p2.x)
				{
					if (lastPosX == p2.x)
					{
						if (platforms [platforms.IndexOf (heroScript.currentPlatform) - 1].transform.position.x == p2.x)
						{
							IslandsManager.Instance.currentGameObject.RegisterManagedItem (hero.transform.DOMove (new Vector2 (p1.x, platforms [platforms.IndexOf (heroScript.currentPlatform)].transform.position.y), 0.3f), Minigame.ManagedItemBehaviour.Stop);
						} else 
						{
							IslandsManager.Instance.currentGameObject.RegisterManagedItem (hero.transform.DOMove (new Vector2 (p2.x, platforms [platforms.IndexOf (heroScript.currentPlatform)].transform.position.y + platformHigh), 0.3f), Minigame.ManagedItemBehaviour.Stop);
						}
					} else if (lastPosX == p1.x)
					{
						if (platforms [platforms.IndexOf (heroScript.currentPlatform) - 1].transform.position.x == p3.x)
						{
							IslandsManager.Instance.currentGameObject.RegisterManagedItem (hero.transform.DOMove (new Vector2 (p2.x, platforms [platforms.IndexOf (heroScript.currentPlatform)].transform.position.y + platformHigh), 0.3f), Minigame.ManagedItemBehaviour.Stop);
						} else 
						{
							IslandsManager.Instance.currentGameObject.RegisterManagedItem (hero.transform.DOMove (new Vector2 (p3.x, platforms [platforms.IndexOf (heroScript.currentPlatform)].transform.position.y), 0.3f), Minigame.ManagedItemBehaviour.Stop);
						}
					} else 
					{
						if (platforms [platforms.IndexOf (heroScript.currentPlatform) - 1].transform.position.x == p1.x)
						{
							IslandsManager.Instance.currentGameObject.RegisterManagedItem (hero.transform.DOMove (new Vector2 (p2.x, platforms [platforms.IndexOf (heroScript.currentPlatform)].transform.position.y + platformHigh), 0.3f), Minigame.ManagedItemBehaviour.Stop);
						} else 
						{
							IslandsManager.Instance.currentGameObject.RegisterManagedItem (hero.transform.DOMove (new Vector2 (p1.x, platforms [platforms.IndexOf (heroScript.currentPlatform)].transform.position.y), 0.3f), Minigame.ManagedItemBehaviour.Stop);
						}
					}
				} else 
				{
					if (lastPosX == p3.x)
					{
						if (platforms [platforms.IndexOf (heroScript.currentPlatform) - 1].transform.position.x == p3.x)
						{
							IslandsManager.Instance.currentGameObject.RegisterManagedItem (hero.transform.DOMove (new Vector2 (p2.x, platforms [platforms.IndexOf (heroScript.currentPlatform)].transform.position.y), 0.3f), Minigame.ManagedItemBehaviour.Stop);
						} else 
						{
							IslandsManager.Instance.currentGameObject.RegisterManagedItem (hero.transform.DOMove (new Vector2 (p3.x, platforms [platforms.IndexOf (heroScript.currentPlatform)].transform.position.y + platformHigh), 0.3f), Minigame.ManagedItemBehaviour.Stop);
						}
					} else 
					{
						IslandsManager.Instance.currentGameObject.RegisterManagedItem (hero.transform.DOMove (new Vector2 (p3.x, platforms [platforms.IndexOf (heroScript.currentPlatform)].transform.position.y - platformHigh), 0.3f), Minigame.ManagedItemBehaviour.Stop);
					}
				}
			}
			timeToEnd = 2f;
			heroScript.Die ();
		}
	}

	//metoda do ustalania warto?ci prawdopodobno?ci 
	float Choose (float[] probs)
	{            
        
		// Weighted pick returned as an index. With weights 0.6, 0, 0.4 and Random.value 0.7: 0.7
		// is not below 0.6 and drops to 0.1, is not below 0, then is below 0.4, which gives 2. A
		// zero weight is never picked.
		float total = 0;
        
		foreach (float elem in probs)
		{
			total += elem;
		}
        
		float randomPoint = Random.value * total;
        
		for (int i = 0; i < probs.Length; i++)
		{
			if (randomPoint < probs [i])
			{
				return i;
			} else 
			{
				randomPoint -= probs [i];
			}
		}
		return probs.Length - 1;
	}

	/// <summary>
	/// Snaps the camera to the hero's height and turns following on.
	/// </summary>
	void SetCamera ()
	{
		Camera.main.transform.position = new Vector3 (Camera.main.transform.position.x, hero.transform.position.y, Camera.main.transform.position.z);
		Camera.main.GetComponent<JP_Camera2DFollow>().enabled = true;
	}

	/// <summary>
	/// Restores an opaque white colour, scale 0.7 and a random z tilt between -5.1 and -2.1
	/// degrees.
	/// </summary>
	void ResetFirstPlatformAnim (GameObject obj)
	{
		obj.GetComponent<SpriteRenderer> ().color = new Color (1, 1, 1, 1);
		obj.transform.localScale = Vector3.one * 0.7f;
		obj.transform.eulerAngles = Vector3.zero;
		obj.transform.eulerAngles = new Vector3 (0, 0, Random.Range (-5.1f, -2.1f));
	}

	/// <summary>
	/// Handles a symbol button: a matching id jumps, and any other id kills the hero.
	/// </summary>
	public void OnButtonClik (int id	)
	{
		// A click counts only when the game is unpaused and started, more than 10 platforms exist,
		// the cooldown and start delay are over, and the hero is alive.
		if (IslandsManager.Instance.currentGameObject.isGamePaused == false && start == true && platforms.Count > 10 && timeToClick <= 0f && die == false && timeTostart < 0)
		{
			if (idsSymbolsPlatforms [idNextPlatformToJump] == id)
			{
				JumpOnNextPlatform ();
			} else 
			{
				SetDying ();
			}
			idNextPlatformToJump++;
			// The first accepted click starts the water scrolling downward.
			if (firstPlatform == true)
			{
				firstPlatform = false;
				GameObject.Find ("bg_water").GetComponent<SpriteScroller> ().Speed = new Vector2 (0, -0.2f);
			}
		}
	}
}
