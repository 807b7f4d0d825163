/*
 * Runs a bubble-shooter board on a 12-row, 9-column staggered grid. It fills the top five rows and
 * keeps two unplayed balls in beforeShoot, one loaded and one waiting. When the shot ball reports
 * stopping, it is snapped to the nearest free cell and its neighbors bounce. Three or more
 * connected balls of one color are then removed, along with every ball no longer linked to row 0.
 * A shot that clears nothing costs a move; at zero moves the board slides down a row and nine new
 * top balls fade in. Flags such as spawn, fading, spawnedNext and ending decide which steps run in
 * a frame.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class BUB_GameController : MonoBehaviour
{

	public ObjectsPool ballsPool;				//pool for full ball objects
	public ObjectsPool plusPointsPool;			//pool for plus points objects
	public BUB_Slingshot slingshot;				//slingshot object

	public List<GameObject> currentBalls;		//list of currently spawned balls
	public Text movesText;						//text presenting moves value

	public Text comboText;						//text presenting combo

	public bool fading;							//whether group of balls is fading
	public bool ending;							//whether to end game

	public bool spawn;							//whether to spawn new chance

	public GameObject oil;						//oil gameobject

	public GameObject minigameCanvas;			//minigame canvas

	public AudioSource slingshotSound;
	public AudioSource hitWallSound;
	public AudioSource hitBallSound;
	public AudioSource destroySound;
	public AudioSource pointsSound;
	public AudioSource slideDownSound;

	public AudioClip shotSound;
	public AudioClip pullSound;

	/// <summary>
	/// availablePositions mirrors positions, but an occupied cell holds Vector2.zero, so a nonzero
	/// entry means free. No real cell sits at (0,0): x steps by 100 from -425 or -380, with a 45
	/// shift on odd rows, and y steps down by 85 from 545.
	/// </summary>
	private Vector2 [,] positions;				//array of ball positions
	private Vector2 [,] availablePositions;		//array of available ball positions
	private List<GameObject> ballsToDestroy;	//list of balls to destroy
	private List<GameObject> fadedBalls;		//list of faded balls
	/// <summary>
	/// Top-row balls created by SlideDown that Spawn fades in; cleared when the fade ends.
	/// </summary>
	private List<GameObject> spawnedBalls;
	/// <summary>
	/// The entry at Count-2 sits in the slingshot and is steered by it; the entry at Count-1 waits
	/// to be loaded next.
	/// </summary>
	private List<GameObject> beforeShoot;		//list of spawned balls

	public Sprite rubberStatic;					//regular rubber

	/// <summary>
	/// Set by SpawnBall and cleared when the shot ball lands; while it is true, Update loads no
	/// further ball.
	/// </summary>
	private bool spawnedNext;					//whether new ball was already spawned
	private bool checking;						//whether balls are being checked
	private bool comboVisible;					//whether to display combo
	private bool oilAnimating;					//whether oil is animating

	private float oilTimer = 3;					//oil timer
	/// <summary>
	/// FadeBalls treats exactly 0.5 as the first fading frame, so resets must use exactly 0.5.
	/// </summary>
	private float destroyTimer = 0.5f;			//destruction timer
	private float spawnTimer = 0.5f;
	private float comboTimer = 1;
	private float endTimer = 1;

	private Vector2 firstPos;					//first ball position [0, 0]

	public int movesLeft;						//moves left
	private int points;							//points per ball
	/// <summary>
	/// Refill bookkeeping for Spawn: previousMoves drops by one per refill, and maxMoves, chosen
	/// from stars, takes over when it reaches zero.
	/// </summary>
	private int maxMoves;
	private int previousMoves;
	private int comboCounter;

	private float stars;						//star count

	private float offsetX;						//horizontal distance between balls
	private float offsetY;						//vertical distance between balls

	private string comboString;

	// Use this for initialization
	private void Start ()
	{
		comboString = TranslationManager.Instance.GetTranslation ("bubbleshooter", "combo");
		IslandsManager.Instance.currentGameObject.RegisterManagedItem (destroySound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem (hitBallSound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem (hitWallSound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem (pointsSound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem (slideDownSound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem (slingshotSound, Minigame.ManagedItemBehaviour.Stop);
		// Keeps the rubber's idle sprite so SpawnBall can put it back.
		rubberStatic = slingshot.transform.FindChild ("rubber").GetComponent<SpriteRenderer> ().sprite;
		oil.SetActive (false);
		firstPos = new Vector2 (-425, 545);
		// The first round gives 10 moves; with previousMoves at 6, the first refill in Spawn gives
		// 5.
		movesLeft = 10;
		maxMoves = 5;
		previousMoves = 6;
		movesText.text = movesLeft.ToString ();
		points = 30;
		offsetX = 100f;
		offsetY = 85f;
		comboCounter = 0;
		availablePositions = new Vector2[12, 9];
		positions = new Vector2[12, 9];
		currentBalls = new List<GameObject> ();
		ballsToDestroy = new List<GameObject> ();
		fadedBalls = new List<GameObject> ();
		spawnedBalls = new List<GameObject> ();
		beforeShoot = new List<GameObject> ();
		// The grid must be computed before GenerateStartingBoard reads it. SpawnBall, MoveBall,
		// SpawnBall leaves the first ball in the slingshot and the second waiting.
		CalculatePositions (firstPos);
		GenerateStartingBoard ();
		SpawnBall ();
		MoveBall ();
		SpawnBall ();
	}

	private void Update() 
	{
		if (IslandsManager.Instance.currentGameObject.isRunning && slingshot.previousRunning) 
		{
			stars = IslandsManager.Instance.currentGameObject.GetStars ();
			//do not run at start
			#region Start
			if (currentBalls.Count > 0) 
			{
				#region EndGame
				//end game if balls are still on the end line after a delay
				if (ending) 
				{
					// The one-second delay rechecks the rows, so the game ends only if some ball
					// is still in the last row after the wait.
					if (endTimer > 0) 
					{
						endTimer -= Time.deltaTime;
					} 
					else 
					{
						ending = false;
						endTimer = 1f;
						//before ending, check whether there are some balls on the end line
						foreach (GameObject ball in currentBalls) 
						{
							if (ball.GetComponent<BUB_Ball> ().row > 10) 
							{
								ending = true;
								break;
							}
						}
						//if so, end game
						if (ending) 
						{
							IslandsManager.Instance.currentGameObject.EndGame (false);
						}
					}
				}
				#endregion EndGame
				#region Animations
				OilAnimation ();
				ShowCombo ();
				#endregion Animations
				//balls are fading
				FadeBalls ();
				//spawn new chance for player
				Spawn ();
				#region Update
				//spawn new ball
				if (!spawnedNext && !fading && movesLeft > 0 && !spawn) 
				{
					MoveBall ();
					SpawnBall ();
					CheckPositions ();
					slingshot.ResetSlingshot ();
				}
				//if this ball isn't in air
				if (beforeShoot.Count > 1 && beforeShoot [beforeShoot.Count - 2].GetComponent<BUB_Ball> ().stopping) 
				{
					// Clearing sameColor first means that only the new ball's color group is
					// flagged; DestroyBalls uses that flag to choose fading over falling.
					foreach (GameObject ball in currentBalls) 
					{
						ball.GetComponent<BUB_Ball> ().sameColor = false;
					}
					currentBalls.Add (beforeShoot [beforeShoot.Count - 2]);
					beforeShoot.RemoveAt (beforeShoot.Count - 2);
					if (!spawn) {
						CheckPositions ();
					}
					spawnedNext = false;
					// The ball must be snapped to its cell before the neighbor searches, because
					// FindNeighbors measures distances from actual positions.
					FindNearestEmptyPosition (currentBalls [currentBalls.Count - 1].GetComponent<BUB_Ball> ());
					BounceBalls (currentBalls [currentBalls.Count - 1]);
					FindSameColorGroup (currentBalls [currentBalls.Count - 1].GetComponent<BUB_Ball> ());
					EndThisGame ();
					FindNeighbors (currentBalls [currentBalls.Count - 1]);
					CheckNeighbors (currentBalls [currentBalls.Count - 1].GetComponent<BUB_Ball> ());
					//destroy balls
					if (ballsToDestroy.Count > 2 && !checking) 
					{
						comboCounter++;
						// The bonus starts at the third clearing shot in a row: at a counter of 3,
						// the text appears over the first matched ball and 100 points are added.
						if (comboCounter > 2) 
						{
							comboText.text = TranslationManager.Instance.GetTranslationFormat ("bubbleshooter", "combo", comboCounter + "\n+100");
							comboText.transform.position = Camera.main.WorldToScreenPoint (ballsToDestroy [0].transform.position);
							comboVisible = true;
							IslandsManager.Instance.currentGameObject.ChangeScore (100);
						}
						//uncheck all balls
						foreach (GameObject ball in currentBalls) 
						{
							ball.GetComponent<BUB_Ball> ().isChecked = false;
						}
						//check all groups connected to the top row
						foreach (GameObject ball in currentBalls) 
						{
							if (ball.GetComponent<BUB_Ball> ().row == 0 && !ballsToDestroy.Contains (ball)) 
							{
								CheckGroup (ball.GetComponent<BUB_Ball> ());
							}
						}
						//add not-checked balls to destroy
						foreach (GameObject ball in currentBalls) 
						{
							if (!ball.GetComponent<BUB_Ball> ().isChecked) 
							{
								ballsToDestroy.Add (ball);
							}
						}
						//destroy balls
						StartCoroutine ("Destroy");
					}
					//try again
					else if (!spawn)
					{
						// A miss resets the combo, costs a move, and releases the partial match by
						// clearing its destroyed flags.
						comboCounter = 0;
						movesLeft--;
						foreach (GameObject ball in ballsToDestroy) 
						{
							ball.GetComponent<BUB_Ball> ().destroyed = false;
						}
						ballsToDestroy.Clear ();
						//slide all balls down
						if (movesLeft == 0) 
						{
							StartCoroutine ("Slide");
						}
						movesText.text = movesLeft.ToString ();
					}
				} 
				#endregion
			}
			#endregion Start
			//update the ball position before it's moving
			if (beforeShoot.Count > 1) 
			{
				// Lets the slingshot steer the loaded ball every running frame.
				slingshot.ControllBall (beforeShoot [beforeShoot.Count - 2]);
			}
		}
	}

	/// <summary>
	/// Rebuilds the board as Start does, after KillAll on the pool. firstPos returns to -425, while
	/// comboCounter and the other timers keep their values.
	/// </summary>
	private void RestartGame()
	{
		currentBalls.Clear ();
		ballsToDestroy.Clear ();
		fadedBalls.Clear ();
		spawnedBalls.Clear ();
		beforeShoot.Clear ();
		ballsPool.KillAll (null);
		firstPos = new Vector2 (-425, 545);
		movesLeft = 10;
		maxMoves = 5;
		previousMoves = 6;
		movesText.text = movesLeft.ToString ();
		CalculatePositions (firstPos);
		GenerateStartingBoard ();
		SpawnBall ();
		MoveBall ();
		SpawnBall ();
		comboText.color = Color.white;
		slingshot.ResetSlingshot ();
		endTimer = 1f;

	}

	//spawn new object
	private void SpawnBall()
	{
		// Disabling the rubber Animator keeps it from overwriting the restored idle sprite.
		slingshot.animating = false;
		slingshot.transform.FindChild ("rubber").GetComponent<Animator> ().enabled = false;
		slingshot.transform.FindChild ("rubber").GetComponent<SpriteRenderer> ().sprite = rubberStatic;
		spawnedNext = true;
		int newID = Random.Range (0, 6);
		GameObject obj = ballsPool.Spawn ();
		obj.transform.SetParent (GameObject.Find ("balls").transform);
		obj.transform.position = new Vector3 (260, -605, 0);
		// The color id picks the start point of the clip: id 3 starts at normalized time 0.6.
		obj.GetComponent<Animator> ().Play ("ball", 0, newID * 0.2f);
		obj.GetComponent<BUB_Ball> ().id = newID;
		obj.GetComponent<BUB_Ball> ().bouncing = false;
		// id is set before ResetBall, which leaves id, row and column alone but clears every state
		// flag and the neighbor list.
		obj.GetComponent<BUB_Ball> ().ResetBall ();
		obj.transform.FindChild ("trail").gameObject.SetActive (false);
		beforeShoot.Add (obj);
	}

	//move ball to slingshot
	private void MoveBall()
	{
		// Loads the newest ball; after the next SpawnBall it becomes the Count-2 entry that the
		// slingshot steers.
		beforeShoot [beforeShoot.Count - 1].transform.SetParent (slingshot.transform);
		beforeShoot [beforeShoot.Count - 1].transform.localPosition = new Vector3(4.5f, -70, 0);
		DeactivateTrails ();
	}

	//calculate ball positions
	private void CalculatePositions(Vector2 firstPosition)
	{
		// Rows go down 85 and columns step 100, with odd rows shifted 45 one way or the other
		// depending on firstPos. With -425, cell [1,0] is (-380, 460); with -380 it is (-425,
		// 460). Every cell is marked free again here.
		for (int i = 0; i < 12; i++) 
		{
			for (int j = 0; j < 9; j++) 
			{
				if (firstPos.x == -425) 
				{
					if (i % 2 == 0) 
					{
						availablePositions [i, j] = new Vector2 (firstPosition.x + j * offsetX, firstPosition.y - i * offsetY);
						positions [i, j] = new Vector2 (firstPosition.x + j * offsetX, firstPosition.y - i * offsetY);
					} 
					else 
					{
						availablePositions [i, j] = new Vector2 (firstPosition.x + 45 + j * offsetX, firstPosition.y - i * offsetY);
						positions [i, j] = new Vector2 (firstPosition.x + 45 + j * offsetX, firstPosition.y - i * offsetY);
					}
				} 
				else if (firstPos.x == -380) 
				{
					if (i % 2 == 0) 
					{
						availablePositions [i, j] = new Vector2 (firstPosition.x + j * offsetX, firstPosition.y - i * offsetY);
						positions [i, j] = new Vector2 (firstPosition.x + j * offsetX, firstPosition.y - i * offsetY);
					} 
					else 
					{
						availablePositions [i, j] = new Vector2 (firstPosition.x - 45 + j * offsetX, firstPosition.y - i * offsetY);
						positions [i, j] = new Vector2 (firstPosition.x - 45 + j * offsetX, firstPosition.y - i * offsetY);
					}
				}
			}
		}
	}

	//generate balls at the start of the game
	private void GenerateStartingBoard()
	{
		// Fills rows 0 to 4, 45 balls in all, and marks each cell taken.
		for (int i = 0; i < 5; i++) 
		{
			for (int j = 0; j < 9; j++) 
			{
				int newID = Random.Range (0, 6);
				GameObject obj = ballsPool.Spawn ();
				obj.GetComponent<BUB_Ball> ().ResetBall ();
				obj.transform.SetParent (GameObject.Find ("balls").transform);
				obj.transform.localPosition = positions [i, j];
				availablePositions [i, j] = Vector2.zero;
				obj.GetComponent<Animator> ().Play ("ball", 0, newID * 0.2f);
				obj.GetComponent<BUB_Ball> ().pos = positions [i, j];
				obj.GetComponent<BUB_Ball> ().id = newID;
				obj.GetComponent<BUB_Ball> ().column = j;
				obj.GetComponent<BUB_Ball> ().row = i;
				obj.GetComponent<BUB_Ball> ().bouncing = false;
				obj.transform.FindChild ("trail").gameObject.SetActive (false);
				currentBalls.Add (obj);
			}
		}
	}

	//find nearest available position
	private void FindNearestEmptyPosition(BUB_Ball ball)
	{
		// Acts only once per landing: it scans all 108 cells for the free one nearest the ball's
		// local position, snaps the ball there, takes the cell and marks the ball stopped.
		float distance = 10000;
		Vector2 pos = Vector2.zero;
		int col = 0;
		int row = 0;
		if (ball.stopping && !ball.stopped) 
		{
			for (int i = 0; i < 12; i++) 
			{
				for (int j = 0; j < 9; j++) 
				{
					if (availablePositions [i, j] != Vector2.zero && Vector2.Distance (ball.transform.localPosition, availablePositions[i, j]) < distance) 
					{
						distance = Vector2.Distance (ball.transform.localPosition, availablePositions[i, j]);
						pos = availablePositions [i, j];
						col = j;
						row = i;
					}
				}
			}
			ball.column = col;
			ball.row = row;
			ball.transform.localPosition = pos;
			ball.pos = pos;
			availablePositions [row, col] = Vector2.zero;
			ball.stopped = true;
			ball.stopping = false;
		}
	}

	//method to find a ball neighbors
	private void FindNeighbors(GameObject ball)
	{
		// A ball counts when it is 10 to 110 units away and not destroyed; the lower bound leaves
		// out the ball itself. On the grid, adjacent cells lie 100 apart in a row and about 96 or
		// 101 apart between rows, while the next ring is about 168 or more away.
		ball.GetComponent<BUB_Ball> ().neighbors.Clear ();
		foreach (GameObject curBall in currentBalls) 
		{
			if (Vector2.Distance (curBall.transform.position, ball.transform.position) < 110 && Vector2.Distance (curBall.transform.position, ball.transform.position) > 10
				&& !curBall.GetComponent<BUB_Ball> ().destroyed) 
			{
				ball.GetComponent<BUB_Ball> ().neighbors.Add (curBall.GetComponent<BUB_Ball> ());
			}
		}

	}

	//method to check neighbors
	private void CheckNeighbors(BUB_Ball ball)
	{
		// Depth-first fill over neighbors of the same id. Each ball is flagged destroyed before it
		// is recursed into, so it is appended once. Every call sets checking, and a call that
		// finds no new match clears it. The last call to start is always such a call, so checking
		// ends false.
		checking = true;
		int ballCount = 0;
		if (!ball.destroyed) 
		{
			ball.destroyed = true;
			ballsToDestroy.Add (ball.gameObject);
		}
		foreach (BUB_Ball curBall in ball.neighbors) 
		{
			if (curBall.id == ball.id && !curBall.destroyed) 
			{
				curBall.destroyed = true;
				ballsToDestroy.Add (curBall.gameObject);

				FindNeighbors (curBall.gameObject);

				CheckNeighbors (curBall);
				ballCount++;
			}
		}
		if (ballCount == 0) 
		{
			checking = false;
		}
	}

	//method to fade balls
	private void FadeBalls()
	{
		// On the first frame it plays the sound and each color's destroy clip. After 0.5 s each
		// ball scores points (30), is hidden and removed, and fading clears so the next shot can
		// load.
		fadedBalls.Clear ();
		foreach (GameObject obj in currentBalls) 
		{
			if (obj.GetComponent<BUB_Ball> ().fading) 
			{
				fadedBalls.Add (obj);
			}
		}
		if (fadedBalls.Count > 0) 
		{
			if (destroyTimer == 0.5f) 
			{
				destroySound.Play ();
				foreach (GameObject obj in fadedBalls) 
				{
					if (obj.GetComponent<BUB_Ball> ().id == 0) 
					{
						obj.GetComponent<Animator> ().Play ("destroy_black", 0, 0);
					} 
					else if (obj.GetComponent<BUB_Ball> ().id == 1) 
					{
						obj.GetComponent<Animator> ().Play ("destroy_blue", 0, 0);
					} 
					else if (obj.GetComponent<BUB_Ball>().id == 2) 
					{
						obj.GetComponent<Animator> ().Play ("destroy_green", 0, 0);
					} 
					else if (obj.GetComponent<BUB_Ball>().id == 3) 
					{
						obj.GetComponent<Animator> ().Play ("destroy_purple", 0, 0);
					} 
					else if (obj.GetComponent<BUB_Ball>().id == 4) 
					{
						obj.GetComponent<Animator> ().Play ("destroy_red", 0, 0);
					} 
					else if (obj.GetComponent<BUB_Ball>().id == 5) 
					{
						obj.GetComponent<Animator> ().Play ("destroy_yellow", 0, 0);
					}
				}
				destroyTimer -= Time.deltaTime;
			} 
			else if (destroyTimer > 0) 
			{
				destroyTimer -= Time.deltaTime;
			} 
			else 
			{
				destroyTimer = 0.5f;
				fading = false;
				foreach (GameObject ball in fadedBalls) 
				{
					IslandsManager.Instance.currentGameObject.ChangeScore (points);
					ball.GetComponent<BUB_Ball> ().fading = false;
					ball.SetActive (false);
					currentBalls.Remove (ball);
				}
			}
		}
	}

	//destroy all the balls in the list 
	private void DestroyBalls()
	{
		// Frees each cell by copying its coordinates back from positions. Balls in the landed
		// ball's color group fade through FadeBalls. The rest fall: BUB_Ball moves them down 35
		// per step until below y -1000, then hides them and shows plus points.
		foreach (GameObject ball in ballsToDestroy) 
		{
			int row = ball.GetComponent<BUB_Ball> ().row;
			int column = ball.GetComponent<BUB_Ball> ().column;
			availablePositions [row, column] = positions [row, column];
			ball.GetComponent<BUB_Ball> ().moving = false;
			ball.GetComponent<BUB_Ball> ().stopped = false;
			ball.GetComponent<BUB_Ball> ().stopping = false;
			ball.GetComponent<BUB_Ball> ().destroyed = false;
			if (ball.GetComponent<BUB_Ball> ().sameColor) 
			{
				ball.GetComponent<BUB_Ball> ().fading = true;
			} 
			else 
			{
				ball.GetComponent<BUB_Ball> ().falling = true;
			}
			ball.GetComponent<BUB_Ball> ().neighbors.Clear ();
		}
		ballsToDestroy.Clear ();
	}	

	//check group of balls, helpful to find unconnected balls
	private void CheckGroup(BUB_Ball ball)
	{
		// Marks every ball reachable through non-destroyed neighbors. The caller clears the flags
		// and seeds this from row 0, so any unchecked ball is detached from the top.
		FindNeighbors (ball.gameObject);
		if (!ball.isChecked) 
		{
			ball.isChecked = true;
		}
		foreach (BUB_Ball curBall in ball.neighbors) 
		{
			if (!curBall.isChecked) 
			{
				curBall.isChecked = true;
				CheckGroup (curBall);
			}
		}
	}

	//slide all balls when out of moves
	private void SlideDown()
	{
		slideDownSound.Play ();
		DeactivateTrails ();
		// Flipping firstPos flips which rows are shifted, so each ball keeps its x and drops one
		// row. A row-0 ball at (-425, 545) becomes cell [1,0] at (-425, 460). CalculatePositions
		// frees every cell, and the loop below takes the new cells again.
		if (firstPos.x == -425) 
		{
			firstPos = new Vector2 (-380, 545);
		} 
		else if (firstPos.x == -380) 
		{
			firstPos = new Vector2 (-425, 545);
		}
		CalculatePositions (firstPos);
		for (int i = currentBalls.Count - 1; i >= 0; i--) 
		{
			if (currentBalls [i].GetComponent<BUB_Ball> ().row < 12) 
			{
				currentBalls [i].transform.DOMoveY (currentBalls [i].transform.position.y - 85, 0.25f);
				currentBalls [i].GetComponent<BUB_Ball> ().pos = positions [currentBalls [i].GetComponent<BUB_Ball> ().row + 1, currentBalls [i].GetComponent<BUB_Ball> ().column];
				currentBalls [i].GetComponent<BUB_Ball> ().row += 1;
				availablePositions [currentBalls [i].GetComponent<BUB_Ball> ().row, currentBalls [i].GetComponent<BUB_Ball> ().column] = Vector2.zero;
			}
		}
		// While spawn is set, Update neither loads shots nor handles misses.
		spawn = true;
		//spawn 9 new top balls
		for (int i = 0; i < 9; i++) 
		{
			int newID = Random.Range (0, 6);
			GameObject obj = ballsPool.Spawn ();
			obj.transform.SetParent (GameObject.Find ("balls").transform);
			obj.transform.localPosition = positions [0, i];
			availablePositions [0, i] = Vector2.zero;
			obj.GetComponent<Animator> ().Play ("ball", 0, newID * 0.2f);
			obj.GetComponent<BUB_Ball> ().id = newID;
			obj.GetComponent<BUB_Ball> ().column = i;
			obj.GetComponent<BUB_Ball> ().row = 0;
			obj.GetComponent<BUB_Ball> ().ResetBall ();
			obj.GetComponent<BUB_Ball> ().pos = positions [0, i];
			obj.GetComponent<BUB_Ball> ().bouncing = false;
			// Starts fully transparent so that Spawn can fade it in.
			obj.GetComponent<SpriteRenderer> ().color = new Color (255, 255, 255, 0);
			currentBalls.Add (obj);
			spawnedBalls.Add (obj);
		}
		//on level clear check whether to end game
		EndThisGame ();
	}

	//destroy coroutine
	public IEnumerator Destroy()
	{
		// Setting fading stops Update from loading the next shot; FadeBalls clears it when the
		// faded balls are removed.
		fading = true;
		yield return new WaitForSeconds (0.25f);
		DestroyBalls ();
	}

	//slide coroutine
	public IEnumerator Slide()
	{
		fading = false;
		yield return new WaitForSeconds (0.25f);
		SlideDown ();
	}

	//spawn new object
	private void Spawn()
	{
		//spawn has begun - fade new balls in
		if (spawn)
		{
			// The alpha is (0.5 - spawnTimer) * 2, so 0.5 when spawnTimer is 0.25. The last frame
			// uses the overshot timer, which gives at least 1.
			if (spawnTimer > 0) 
			{
				foreach (GameObject ball in spawnedBalls) 
				{
					ball.GetComponent<SpriteRenderer> ().color = new Color (255, 255, 255, (0.5f - spawnTimer) * 2);
				}
				spawnTimer -= Time.deltaTime;
			}
			//spawn balls
			else 
			{
				foreach (GameObject ball in spawnedBalls) 
				{
					ball.GetComponent<SpriteRenderer> ().color = new Color (255, 255, 255, (0.5f - spawnTimer) * 2);
				}
				spawnTimer = 0.5f;
				spawn = false;
				// Under half a star gives 5; each further half star gives one fewer, and 2 or more
				// gives 1.
				if (stars < 0.5f ) 
				{
					maxMoves = 5;
				}
				else if (stars >= 0.5f && stars < 1f) 
				{
					maxMoves = 4;
				}
				else if (stars >= 1f && stars < 1.5f) 
				{
					maxMoves = 3;
				}
				else if (stars >= 1.5f && stars < 2f) 
				{
					maxMoves = 2;
				}
				else if (stars >= 2)
				{
					maxMoves = 1;
				}
				// Refills count down from previousMoves 6 to 5, 4, 3, 2 and 1. When the next
				// refill would be 0, it uses maxMoves and the countdown restarts from there.
				movesLeft = previousMoves - 1;
				previousMoves = movesLeft; 
				if (previousMoves < 1) 
				{
					movesLeft = maxMoves;
					previousMoves = movesLeft;
				}
				movesText.text = movesLeft.ToString (); 
				spawnedBalls.Clear ();
				slingshot.ResetSlingshot ();
			}
		}
	}

	//check whether to end game
	//used when top end line has moved
	private void EndThisGame()
	{
		// Any ball in row 11, the last grid row, starts the ending delay in Update.
		foreach (GameObject ball in currentBalls) 
		{
			if (ball.GetComponent<BUB_Ball> ().row > 10) 
			{
				ending = true;
				break;
			}
		}
	}

	//correct ball position - situation when last ball is under the others and didn't move
	public void CheckPositions()
	{
		// Returns balls to their stored pos, leaving out the last list entry and any falling or
		// fading ball. Stopping or non-bouncing balls tween over 0.1 s, and bouncing ones jump.
		// BUB_Ball calls this when its 0.33 s bounce ends.
		for (int i = 0; i < currentBalls.Count - 1; i++) 
		{
			if (!currentBalls[i].GetComponent<BUB_Ball>().falling && !currentBalls[i].GetComponent<BUB_Ball>().fading)
			{
				//move to position if it's not bouncing
				if (currentBalls[i].GetComponent<BUB_Ball>().stopping || !currentBalls[i].GetComponent<BUB_Ball>().bouncing) 
				{
					currentBalls [i].transform.DOMove (currentBalls [i].GetComponent<BUB_Ball> ().pos, 0.1f);
				} 
				else 
				{
					currentBalls [i].transform.position = currentBalls [i].GetComponent<BUB_Ball> ().pos;
				}
			}
		}
	}

	//show combo text
	private void ShowCombo()
	{
		if (comboVisible) 
		{
			// Alpha follows comboTimer from 1 down to 0 over one second.
			comboText.color = new Color (255, 255, 255, comboTimer);
			if (comboTimer > 0) 
			{
				comboTimer -= Time.deltaTime;
			} 
			else 
			{
				comboTimer = 1f;
				comboVisible = false;
			}
		} 
		else 
		{
			comboText.color = new Color (255, 255, 255, 0);
		}
	}

	//add bouncing effect
	private void BounceBalls(GameObject ball)
	{
		//restart all bouncing tweens
		foreach (GameObject obj in currentBalls)
		{
			obj.GetComponent<BUB_Ball> ().punchTween.Restart ();
		}
		// Neighbors are punched away from the landed ball by 15% of their offset, and their own
		// neighbors by 5%, both over 0.3 s. A neighbor 100 units to the right moves up to 15 units
		// further.
		FindNeighbors (ball);
		//first layer
		foreach (BUB_Ball curBall in ball.GetComponent<BUB_Ball>().neighbors)
		{
			//set ball object to bounce
			curBall.bouncing = true;
			//add punch tween
			curBall.punchTween = curBall.transform.DOPunchPosition ((curBall.transform.position - ball.transform.position) * 0.15f, 0.3f, 0, 0);
			//find second layer
			FindNeighbors (curBall.gameObject);
			foreach (BUB_Ball otherBall in curBall.neighbors)
			{
				otherBall.bouncing = true;
				otherBall.punchTween = otherBall.transform.DOPunchPosition ((otherBall.transform.position - ball.transform.position) * 0.05f, 0.3f, 0, 0);
			}
		}
	}

	//check balls with the same color
	private void FindSameColorGroup(BUB_Ball ball)
	{
		// Flags sameColor across every ball joined to the start through neighbors of the same id,
		// whatever the group's size.
		FindNeighbors (ball.gameObject);
		if (!ball.sameColor) 
		{
			ball.sameColor = true;
		}
		foreach (BUB_Ball curBall in ball.neighbors) 
		{
			if (!curBall.sameColor && curBall.id == ball.id) 
			{
				curBall.sameColor = true;
				FindSameColorGroup (curBall);
			}
		}
	}

	//animation of oil on balls
	private void OilAnimation()
	{
		// After 3 s at first, then a whole 2 to 5 s (the int Random.Range leaves out 6), shows the
		// oil clip for 0.5 s, then hides it.
		if (!oilAnimating) 
		{
			if (oilTimer > 0) 
			{
				oilTimer -= Time.deltaTime;
			} 
			else 
			{
				oilAnimating = true;
				oil.SetActive (true);
				oil.GetComponent<Animator> ().Play ("oil", 0, 0);
				oilTimer = 0.5f;
			}
		} 
		else 
		{
			if (oilTimer > 0) 
			{
				oilTimer -= Time.deltaTime;
			} 
			else 
			{
				oilTimer = Random.Range (2, 6);
				oil.SetActive (false);
				oilAnimating = false;
			}
		}
	}

	//deactivate all ball trails
	private void DeactivateTrails()
	{
		if (currentBalls.Count > 0) 
		{
			// Leaves out the last entry of currentBalls.
			for (int i = 0; i < currentBalls.Count - 1; i++) 
			{
				if (currentBalls [i].transform.FindChild ("trail").gameObject.activeSelf) 
				{
					currentBalls [i].transform.FindChild ("trail").gameObject.SetActive (false);
				}
			}
		}
	}
}
