/*
 * Runs an 8x8 match-three board: Start fills the grid from pooled blocks, and each Update while
 * the game runs handles a mouse drag and release that swaps two adjacent blocks, finds runs of
 * three or more of one colour through CheckBlocks, destroys them, and lets columns fall and refill
 * from the top through RefillDestroyedTiles. Shared flags (checking, moving, fixing,
 * moveToDestroy, checkAgain) and timers that count down each frame spread the swap tween, the
 * destruction, the settling and the re-scan for cascades over several frames. Runs of four or five
 * set spawnBomb or spawnHourglass, so the next refill drops a bomb, which clears its neighbours,
 * or an hourglass, which freezes countdown blocks. Countdown blocks lose one move per successful
 * swap, and when one reaches zero CheckIfEnd starts an ending sequence that clears the board
 * outward in rings and then ends the game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;

public class M3_BoardControll : MonoBehaviour {
	public ObjectsPool blocksPool;
	public ObjectsPool bombsPool;
	public ObjectsPool hourglassesPool;

	/// <summary>
	/// Indexed as [row y, column x], and each block's M3_BlockControll x and y are kept equal to
	/// its cell. A null entry marks a cell emptied by DestroyBlock that is waiting for
	/// RefillDestroyedTiles.
	/// </summary>
	public GameObject[,] board;
	public GameObject explosion;

	public AudioSource bombSound;
	public AudioSource destroySound;
	public AudioSource swapSound;
	public AudioSource slideDownSound;
	public AudioSource hourglassSound;
	public AudioSource tickingSound;
	public AudioSource finalExplosionSound;
    public AudioSource fireSound;

	/// <summary>
	/// Collects the blocks matched by the current swap or re-scan. Callers add a block only when no
	/// entry already has the same cell, so a block lying in both a vertical and a horizontal run is
	/// stored once.
	/// </summary>
	List<GameObject> blocksToDestroy;
	/// <summary>
	/// Holds the blocks whose countdown reached zero, and later each ring of the ending sequence.
	/// EndEffect fills tempEndingList with the next ring, and EndDelay swaps that list in after
	/// each step.
	/// </summary>
	List<GameObject> endingBlocks;
	List<GameObject> tempEndingList;
	GameObject firstBlock;
	GameObject secondBlock;
	GameObject endingBlock;
	/// <summary>
	/// Start positions of the dragged block and of the chosen neighbour, in world space, captured
	/// when the drag begins or the neighbour is picked. DragBlock moves both relative to these.
	/// </summary>
	Vector3 firstStartPos;
	Vector3 secondStartPos;
	/// <summary>
	/// Board-local centre of cell (0,0). Cell (x,y) sits at firstPos + offset*(x,y); for example,
	/// cell (2,3) is at (-455+260, -530+390) = (-195, -140).
	/// </summary>
	Vector3 firstPos;
	/// <summary>
	/// World point under the pointer at the moment of the press. DragBlock measures how far the
	/// pointer has moved from it.
	/// </summary>
	Vector3 firstScreenPos;
	float offset;
	/// <summary>
	/// Distances from the dragged block to the centres of its four neighbour cells along one axis
	/// each. They are set to infinity at the board edge, so a missing neighbour is never the
	/// nearest.
	/// </summary>
	float leftBlockDistance;
	float rightBlockDistance;
	float aboveBlockDistance;
	float underBlockDistance;

	/// <summary>
	/// canMove is true while the drag axis is still unlocked. moveX and moveY record which axis
	/// DragBlock locked the drag to.
	/// </summary>
	bool canMove = true;
	bool moving;
	/// <summary>
	/// Set by CheckBlocks and CheckPossibleMove when a run is long enough, and consumed (reset) by
	/// RefillDestroyedTiles when it spawns the special block.
	/// </summary>
	bool spawnBomb;
	bool spawnHourglass;
	bool checkAgain;
	bool fixing;
	bool previousTimed;
	bool checking;
	bool moveToDestroy;
	bool ending;
	bool firstDestroyed;
	bool moveX, moveY;

	/// <summary>
	/// Frame timers: downTime and fixTime stage the settling after a destroy, swapTime is the tween
	/// length, and moveDestroyTime delays destruction until the swap tween has finished. Each is
	/// reset to its starting value once it runs out.
	/// </summary>
	float downTime = (0.25f);
	float destroyTime = (0.75f);
	float fixTime = (0.5f);
	float swapTime = (0.25f);
	float moveDestroyTime = (0.25f);
	/// <summary>
	/// Set to 0.5 while more than five blocks have been destroyed in the current cascade.
	/// ShowComboText awards the combo bonus on the first frame after the count drops.
	/// </summary>
	float comboTimer;

	float endDelay = 0.2f;
	float endGameDelay = 0.5f;

	/// <summary>
	/// Seconds until ShowRandomGlow next tries to light a block, and seconds of idling before
	/// ShowPossibleMove hints at a move.
	/// </summary>
	float toGlowTimer = 5;
	float showPossibleMovesTimer = 5;
	/// <summary>
	/// Base score for a three-block match. AddPointsAndTime and the bomb bonus in DestroyBlock
	/// scale it.
	/// </summary>
	int points = 20;

	int previousSpawnColorID = -1;
	int firstX, firstY, secondX, secondY;
	/// <summary>
	/// Counts the entries in blocksToDestroy whose cell differs from a candidate's. It equals Count
	/// only when the candidate's cell is not yet in the list.
	/// </summary>
	int add;
	/// <summary>
	/// Number of countdown blocks currently on the board. It rises when a refill creates one
	/// (capped at three) and falls when one is destroyed.
	/// </summary>
	int timedCount;
	/// <summary>
	/// DestroyBlock calls during the current cascade, including repeat calls on blocks that are
	/// already dead. It is reset only when a re-scan finds no match.
	/// </summary>
	int destroyed;
	int previousDestroyed;
	/// <summary>
	/// Ring distance used by EndEffect. It is 0 before the first ending step and 1 after it.
	/// </summary>
	int endingOffset;

	/// <summary>
	/// Star rating read from the minigame each frame. RefillDestroyedTiles uses it to pick how
	/// often countdown blocks appear and how many moves they get.
	/// </summary>
	float stars;
	/// <summary>
	/// Colour name of the last block passed to DestroyBlock. The bomb or hourglass spawned by the
	/// next refill takes this colour.
	/// </summary>
	string destroyedColor;
	string good;
	string great;
	string awesome;

	void Awake()
	{
		// Caches the three localised combo captions once, so ShowComboText does no lookup per
		// frame.
		good = TranslationManager.Instance.GetTranslation("match3", "good");
		great = TranslationManager.Instance.GetTranslation("match3", "great");
		awesome = TranslationManager.Instance.GetTranslation("match3", "awesome");
	}
	// Use this for initialization
	void Start () {
		// Registers every sound with the current minigame, marked with the Stop behaviour.
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(bombSound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(destroySound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(finalExplosionSound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(hourglassSound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(slideDownSound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(swapSound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(tickingSound, Minigame.ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(fireSound, Minigame.ManagedItemBehaviour.Stop);
        // The lists must exist before GenerateBoard runs here and before ResetBoard or
        // ContinueGame clear them.
        tempEndingList = new List<GameObject>();

		endingBlocks = new List<GameObject>();
		blocksToDestroy = new List<GameObject>();
		// The 8x8 grid, spaced 130 units apart from (-455,-530). Cell centres therefore span x
		// from -455 to 455 and y from -530 to 380.
		board = new GameObject[8, 8];
		offset = 130f;
		firstPos = new Vector2 (-455, -530);
		GenerateBoard();
	}

	void Update() {
		// All board logic runs only while the minigame reports it is running. The ending effects,
		// the ticking sound and the glow run even during the ending; input and cascades run only
		// outside it.
		if (IslandsManager.Instance.currentGame.isRunning) {
			EndDelay();
			PlayTickingSound();
			ShowRandomGlow();
			if(!ending)
			{
			stars = IslandsManager.Instance.currentGameObject.GetStars();
			ShowPossibleMove();
			// A press picks a block only when the board is full and no cascade is being resolved.
			// A raycast with a zero direction returns the collider under the pointer, and
			// sortingOrder 1 draws the dragged block above the others.
			if(Input.GetMouseButtonDown(0) && IsFull() && !checking)
			{
				RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
				if(hit.collider!=null)
				{
					
					firstBlock = hit.collider.gameObject;
					firstStartPos = firstBlock.transform.position;
					firstBlock.GetComponent<SpriteRenderer>().sortingOrder = 1;
					firstScreenPos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
				}
			}

			// While the button is held over some collider and not over the pause button, DragBlock
			// moves the picked block and its chosen neighbour toward each other.
			if(!IslandsManager.Instance.currentGameObject.IsOverPauseButton() && Input.GetMouseButton(0) && IsFull() && firstBlock!=null)
			{
				RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
				if(hit.collider!=null)
				{
					DragBlock();
				}
			}

			// On release, MoveBlock commits the swap in the board array, or sets secondX to -1
			// when no neighbour was chosen.
			if(!IslandsManager.Instance.currentGameObject.IsOverPauseButton() && Input.GetMouseButtonUp(0) && IsFull() && firstBlock!=null)
			{
				blocksToDestroy.Clear();
				MoveBlock();

               
				// A non-negative secondX means a swap took place. Both swapped cells are then
				// checked against the already updated array, so the new positions count.
				if(secondX >= 0 && secondY >= 0)
				{

					// The add loop skips any candidate whose cell is already listed. For example,
					// with three blocks listed and a candidate sharing one of their cells, add
					// ends at 2, not 3, so it is not added twice.
					foreach(GameObject block in CheckBlocks(firstY, firstX))
					{								
						add = 0;
						foreach(GameObject bl in blocksToDestroy)
						{
							if(block.GetComponent<M3_BlockControll>().x!=bl.GetComponent<M3_BlockControll>().x || block.GetComponent<M3_BlockControll>().y!=bl.GetComponent<M3_BlockControll>().y)
							{
								add++;
							}
						}

						if(add==blocksToDestroy.Count)
						{
							moving=true;
							checking = true;
							blocksToDestroy.Add(block);
						}
					}

					foreach(GameObject block in CheckBlocks(secondY, secondX))
					{
						add = 0;
						foreach(GameObject bl in blocksToDestroy)
						{
							if(block.GetComponent<M3_BlockControll>().x!=bl.GetComponent<M3_BlockControll>().x || block.GetComponent<M3_BlockControll>().y!=bl.GetComponent<M3_BlockControll>().y)
							{
								add++;
							}
						}
						
						if(add==blocksToDestroy.Count)
						{
							moving=true;
							checking = true;
							blocksToDestroy.Add(block);
						}
					}
                    
					// No match: calling Swap again with the same cells tweens both blocks back and
					// restores the array.
					if(blocksToDestroy.Count == 0)
					{
						Swap (firstX, firstY, secondX, secondY);
					}
					else
					{ 
						// A scoring move ticks every unfrozen countdown block (movesLeft below 10;
						// normal blocks hold infinity) down by one. Frozen blocks spend a frozen
						// move instead.
						foreach(GameObject b in board)
						{
							if(b.GetComponent<M3_BlockControll>().movesLeft < 10 && !b.GetComponent<M3_BlockControll>().frozen)
							{
								b.GetComponent<M3_BlockControll>().movesLeft --;
							}
							else if(b.GetComponent<M3_BlockControll>().frozen)
							{
								b.GetComponent<M3_BlockControll>().frozenMoves --;
							}
						}
						// Destruction waits for the moveToDestroy stage below, so the swap tween
						// can play first.
						moveToDestroy = true;
					}
                    
				}
				else
				{
					// Released without a neighbour: the block snaps straight back to the centre of
					// its own cell.
					firstBlock.transform.localPosition = new Vector3(firstPos.x + offset * firstBlock.GetComponent<M3_BlockControll>().x, 
					                                                 firstPos.y + offset * firstBlock.GetComponent<M3_BlockControll>().y, 0);
				}
                
				firstBlock = null;
				secondBlock = null;
			}

			// The minigame timer stops while a cascade is being resolved. CheckIfEnd runs only
			// once the board is full and quiet, so a countdown reaching zero is seen between
			// moves.
			if(checking)
            {
                IslandsManager.Instance.currentGameObject.PauseTimer();
            }
			else

			{
					IslandsManager.Instance.currentGameObject.ResumeTimer(); 
					if(IsFull())
					{
						CheckIfEnd();
					}
				}


			// On the first frame, which is recognised by the exact starting value 0.25, both
			// swapped blocks are re-tweened to their cells. Once 0.25 s have passed,
			// DestroyMatched scores and removes the match, and the hint timer restarts.
			if(moveToDestroy)
			{
				if(moveDestroyTime == 0.25f)
				{
					moveDestroyTime -= Time.deltaTime;
					board[firstY, firstX].transform.DOLocalMove(new Vector3(firstPos.x + offset * firstX, 
					                                                        firstPos.y + offset * firstY, 0), swapTime, false);
					board[secondY, secondX].transform.DOLocalMove(new Vector3(firstPos.x + offset * secondX, 
					                                                          firstPos.y + offset * secondY, 0), swapTime, false);

				}
				else
				{

					if(moveDestroyTime > 0)
					{
						moveDestroyTime -= Time.deltaTime;
					}
					else
					{
						DestroyMatched ();
						showPossibleMovesTimer = 5;
						moveToDestroy = false;
						moveDestroyTime = 0.25f;
					}
				}
			}

			// Settling: once moving has lasted downTime, fixing starts. After fixTime more,
			// FixPosition tweens any block not yet at its cell and the stage ends.
			if(moving)
			{
				if(downTime > 0)
				{
					downTime -= Time.deltaTime;
				}
				else
				{

					fixing = true;
					downTime = 0.25f;
				}
			}

			if(fixing)
			{
				if(fixTime > 0)
				{
					fixTime -= Time.deltaTime;
				}
				else
				{
					
					FixPosition ();
					fixing = false;
					fixTime = 0.5f;
					moving = false;
					downTime = 0.25f;
				}
			}

			// Re-scanning is allowed only when every block lies within 1 unit of its cell centre,
			// that is, once falls and swaps have finished animating.
			if(IsFull() && CheckPositions())
			{
				checkAgain = true;
			}
			else
			{
				checkAgain = false;
			}

			// A full-board re-scan finds cascade matches left by falling blocks. They are
			// destroyed at once without AddPointsAndTime, and the refill below fills their cells.
			if(checkAgain && IsFull() && !moveToDestroy)
			{
				for(int i=0; i<8; i++)
				{
					for(int j=0; j<8; j++)
					{
						foreach(GameObject block in CheckBlocks(i, j))
						{
							add = 0;
							foreach(GameObject bl in blocksToDestroy)
							{
								if(block.GetComponent<M3_BlockControll>().x!=bl.GetComponent<M3_BlockControll>().x || block.GetComponent<M3_BlockControll>().y!=bl.GetComponent<M3_BlockControll>().y)
								{
									add++;
								}
							}
							
							if(add==blocksToDestroy.Count)
							{
								checking = true;
								moving=true;
								blocksToDestroy.Add(block);
							}
						}
					}
				}

				if(blocksToDestroy.Count>0)
					{
						foreach(GameObject block in blocksToDestroy)
						{
							DestroyBlock(block);
					}
					blocksToDestroy.Clear();
				}
				else
				{
					destroyed = 0;
					checking = false;
				}
				checkAgain = false;
			}

			// Any emptied cells are refilled, one call per frame, until the board is full again.
			if(!IsFull())
			{
				RefillDestroyedTiles();
			}

			ShowComboText();
			}
		}
	}

	/// <summary>
	/// Cancels any drag in progress and snaps every block on the board to the centre of its cell.
	/// </summary>
	void PauseGame()
	{
		moveX = false;
		moveY = false;
		firstBlock = null;
		secondBlock = null;
		canMove = false;
		foreach(GameObject b in board)
		{
			if(b != null)
			b.transform.localPosition = new Vector3(firstPos.x + offset * b.GetComponent<M3_BlockControll>().x, 
			                                        firstPos.y + offset * b.GetComponent<M3_BlockControll>().y, 0);
		}
	}

	void RestartGame()
	{
		ResetBoard();
		showPossibleMovesTimer = 5;
	}
	/// <summary>
	/// With a full board this clears the ending state, removes every countdown by setting movesLeft
	/// to infinity, and restarts the timer with 20 more units. With an unfilled board it rebuilds
	/// the board instead.
	/// </summary>
	void ContinueGame()
	{
		if(IsFull()){
			// A new empty object takes the endingBlock slot, so no board block equals it in
			// DestroyBlock.
			endingBlock = new GameObject();
		endGameDelay = 0.5f;
		ending = false;
		timedCount = 0;
		
		endingBlocks.Clear();
		tempEndingList.Clear();
			foreach(GameObject b in board)
			{
				b.transform.FindChild("moves").gameObject.SetActive(false);
				b.GetComponent<M3_BlockControll>().movesLeft = float.PositiveInfinity;
			}
			IslandsManager.Instance.currentGameObject.ResetTime(false);
			IslandsManager.Instance.currentGameObject.ChangeRemainingTime(20,false, 1);
		}
		else
		{
			ResetBoard();
		}
		showPossibleMovesTimer = 5;
	}

	/// <summary>
	/// Combo bonus: while a cascade has destroyed more than five blocks, the count is kept in
	/// previousDestroyed and comboTimer is held at 0.5. On the first frame after destroyed resets,
	/// the player gets 5 points per block and a caption. For example, 12 blocks give 60 points and
	/// "great"; 6 to 10 give "good", and 16 or more give "awesome".
	/// </summary>
	void ShowComboText()
	{
		if(destroyed<6)
		{
			if(comboTimer == 0.5f)
			{
				if(previousDestroyed>5)
				{		
					IslandsManager.Instance.currentGameObject.ChangeScore(5*previousDestroyed);
					if(previousDestroyed < 11)
					{

						IslandsManager.Instance.currentGameObject.ShowText(good, new Vector3(0,600,0), 1, Color.white, new Vector3(1.75f,1.75f,1.75f), Minigame.TextAnimType.Scale, Minigame.TextAnimType.Fade);
					}
					else if(previousDestroyed > 10 && previousDestroyed < 16)
					{
						IslandsManager.Instance.currentGameObject.ShowText(great, new Vector3(0,600,0), 1, Color.white, new Vector3(1.75f,1.75f,1.75f), Minigame.TextAnimType.Scale, Minigame.TextAnimType.Fade);


					}
					else if(previousDestroyed > 15)
					{
						IslandsManager.Instance.currentGameObject.ShowText(awesome, new Vector3(0,600,0), 1, Color.white, new Vector3(1.75f,1.75f,1.75f), Minigame.TextAnimType.Scale, Minigame.TextAnimType.Fade);

					}
				}
				// Stepping comboTimer off exactly 0.5 makes the bonus pay once. It then runs down,
				// and previousDestroyed is cleared when it expires.
				comboTimer -= Time.deltaTime;
			}
			if(comboTimer > 0)
			{
				comboTimer -= Time.deltaTime;
			}
			else
			{
				previousDestroyed = 0;
			}
		}
		else if(destroyed>5)
		{
			comboTimer = 0.5f;
			previousDestroyed = destroyed;
		}
	}

	/// <summary>
	/// Scores the current match by its size: 3 blocks give 20, 4 give 40, 5 give 60, and n above 5
	/// give 20*(n-1), for example 7 blocks give 120. Fewer than three score nothing here.
	/// </summary>
	void AddPointsAndTime(float timeFactor)
	{
		if(blocksToDestroy.Count == 3)
		{


			IslandsManager.Instance.currentGameObject.ChangeScore(points);
			
			
		}
		else if(blocksToDestroy.Count == 4)
		{

			IslandsManager.Instance.currentGameObject.ChangeScore(points*2);
		


		}
		else if(blocksToDestroy.Count == 5)
		{

			IslandsManager.Instance.currentGameObject.ChangeScore(points*3);
			

		}
		else if(blocksToDestroy.Count > 5)
		{
			IslandsManager.Instance.currentGameObject.ChangeScore(points*(blocksToDestroy.Count-1));
			

		}
	}

	/// <summary>
	/// Counts occupied cells through Unity's implicit bool on GameObject and is true only when all
	/// 64 are filled. Many other methods read neighbours without null checks and call this first.
	/// </summary>
	bool IsFull()
	{

		int full = 0;
		for(int i = 0; i<8; i++)
		{
			for(int j = 0; j<8; j++)
			{
				if(board[i,j])
				{
					full++;
				}
			}
		}
		if(full<64)
		{
			return false;
		}
		else
			return true;
	}

	/// <summary>
	/// Sets the cascade flags, scores and destroys the listed blocks, and then calls
	/// RefillDestroyedTiles until the board is full, all within one frame. New blocks start one row
	/// above their cell and reach it through the FixPosition tweens.
	/// </summary>
	void DestroyMatched()
	{
		checking = true;
		moving = true;

		AddPointsAndTime(1f);
		
		
		foreach(GameObject block in blocksToDestroy)
		{
			
			DestroyBlock(block);
		}
		blocksToDestroy.Clear();

		while(!IsFull())
		{
			RefillDestroyedTiles();
			checkAgain=false;
		}
	}

	/// <summary>
	/// mousePos is the pointer offset from the press point, and mousePosition is the pointer
	/// relative to the block's start position. The neighbour nearest the dragged block is chosen,
	/// the drag is locked to the pointer's dominant axis, and both blocks are moved so they trade
	/// places by at most one cell.
	/// </summary>
	void DragBlock()
	{
		Vector3 screenPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		screenPos = new Vector3(screenPos.x, screenPos.y, 0);
		
		Vector3 mousePos = screenPos - firstScreenPos;
		Vector3 mousePosition = screenPos - firstStartPos;
		
		firstX = firstBlock.GetComponent<M3_BlockControll>().x;
		firstY = firstBlock.GetComponent<M3_BlockControll>().y;
		Vector3 localBlockPosition = new Vector3(firstBlock.transform.position.x, firstBlock.transform.position.y, 0) - firstStartPos;

		// Within 30 units of its start the drag axis may be chosen again. Within 5 units the
		// chosen neighbour is returned home and cleared, so the player can change direction.
		if(localBlockPosition.y < 30f && localBlockPosition.y > -30f && localBlockPosition.x < 30f && localBlockPosition.x > -30f)
		{
			canMove = true;

			if(localBlockPosition.y < 5f && localBlockPosition.y > -5f && localBlockPosition.x < 5f && localBlockPosition.x > -5f)
			{
				if(secondBlock != null)
				{
					secondBlock.transform.position = secondStartPos;
				}

				secondBlock = null;
			}
		}
		
		if(firstX > 0)
		{

			leftBlockDistance = (Mathf.Abs(firstBlock.transform.localPosition.x - (firstPos.x + offset * (firstX-1))));
		}
		else
		{
			leftBlockDistance = float.PositiveInfinity;
		}
		
		if(firstX < 7)
		{
			rightBlockDistance = (Mathf.Abs(firstBlock.transform.localPosition.x - (firstPos.x + offset * (firstX+1))));
		}
		else
		{
			rightBlockDistance = float.PositiveInfinity;
		}
		
		if(firstY > 0)
		{
			
			underBlockDistance = (Mathf.Abs(firstBlock.transform.localPosition.y - (firstPos.y + offset * (firstY-1))));
		}
		else
		{
			underBlockDistance = float.PositiveInfinity;
		}
		
		if(firstY < 7)
		{
			aboveBlockDistance = (Mathf.Abs(firstBlock.transform.localPosition.y - (firstPos.y + offset * (firstY+1))));
		}
		else
		{
			aboveBlockDistance = float.PositiveInfinity;
		}
        
		   
		// Each of these four tests picks a neighbour only when its distance is strictly the
		// smallest. A previously chosen neighbour is first put back at its start. The new one is
		// aligned on the shared axis, and secondStartPos is set to its cell, one offset away from
		// firstStartPos.
		if(firstY != 0 && underBlockDistance < aboveBlockDistance && underBlockDistance < leftBlockDistance && underBlockDistance < rightBlockDistance)
		   {
			if(secondBlock != null)
			{
				secondBlock.transform.position = secondStartPos;
			}
			
			secondBlock = board[firstY-1,firstX];
			secondBlock.transform.position = new Vector3 (firstStartPos.x, secondBlock.transform.position.y, 0);
			secondStartPos = new Vector3(firstStartPos.x, firstStartPos.y - offset, 0);
		}
        
		if(firstY != 7 && aboveBlockDistance < underBlockDistance && aboveBlockDistance < leftBlockDistance && aboveBlockDistance < rightBlockDistance)
		   {
			if(secondBlock != null)
			{
				secondBlock.transform.position = secondStartPos;
			}
			
			secondBlock = board[firstY+1,firstX];
			secondBlock.transform.position = new Vector3 (firstStartPos.x, secondBlock.transform.position.y, 0);
			secondStartPos = new Vector3(firstStartPos.x, firstStartPos.y + offset, 0);
		}
		
		if(firstX != 0 && leftBlockDistance < rightBlockDistance &&  leftBlockDistance < aboveBlockDistance && leftBlockDistance < underBlockDistance)
		{
			if(secondBlock != null)
			{
				secondBlock.transform.position = secondStartPos;
			}
			
			secondBlock = board[firstY,firstX-1];
			secondBlock.transform.position = new Vector3 (secondBlock.transform.position.x, firstStartPos.y, 0);
			secondStartPos = new Vector3(firstStartPos.x - offset, firstStartPos.y, 0);
		}
		
		if(firstX != 7 && rightBlockDistance < leftBlockDistance &&  rightBlockDistance < underBlockDistance && rightBlockDistance < aboveBlockDistance)
		{
			if(secondBlock != null)
			{
				secondBlock.transform.position = secondStartPos;
			}
			
			secondBlock = board[firstY,firstX+1];
			secondBlock.transform.position = new Vector3 (secondBlock.transform.position.x, firstStartPos.y, 0);
			secondStartPos = new Vector3(firstStartPos.x + offset, firstStartPos.y, 0);
		}

		// The first movement once unlocked decides the axis by which pointer component is larger.
		// All blocks snap to their cells at that moment, and canMove stays false until the pointer
		// comes back near the start.
		if(Mathf.Abs(mousePos.x) > Mathf.Abs(mousePos.y) && canMove)
		{
			foreach(GameObject block in board)
			{
				block.transform.localPosition = new Vector3(firstPos.x + offset * block.GetComponent<M3_BlockControll>().x, 
				                                            firstPos.y + offset * block.GetComponent<M3_BlockControll>().y, 0);
			}
		    moveX = true;
			moveY = false;
			canMove = false;
		}
		else if(Mathf.Abs(mousePos.x) < Mathf.Abs(mousePos.y) && canMove)
		{
			foreach(GameObject block in board)
			{
				block.transform.localPosition = new Vector3(firstPos.x + offset * block.GetComponent<M3_BlockControll>().x, 
				                                            firstPos.y + offset * block.GetComponent<M3_BlockControll>().y, 0);
			}
		
			moveY = true;
			moveX = false;
			canMove = false;
		}

		if(moveX)
		{ 
		
			// Horizontal drag toward a neighbour on the right: past one offset from the block's
			// start, both blocks sit fully swapped. Within ±offset the block follows the pointer,
			// except that it does not move left from column 0.
			if(secondStartPos.x > firstStartPos.x)
			    {
	
				if(mousePosition.x > offset)
				    {
					firstBlock.transform.position = new Vector3(firstStartPos.x+offset, firstStartPos.y, 
				                    			                    0);

					if(secondBlock!=null)
					{
						secondBlock.transform.position = new Vector3(firstStartPos.x, firstStartPos.y, 
						                                             0);
					}
				    }

				else if((mousePos.x <= offset && mousePos.x >= -offset))
				    {	
						if(firstBlock.GetComponent<M3_BlockControll>().x > 0 || mousePos.x > 0)	
						firstBlock.transform.position = new Vector3(firstStartPos.x+mousePos.x, firstStartPos.y,
						                    			                     0);
						else if(mousePos.x < 0)
						{
							firstBlock.transform.position = new Vector3(firstStartPos.x, firstStartPos.y,
							                                                0);
						}	
						// The neighbour stays home for the first 10 units, sits at the dragged
						// block's start from 120 on, and otherwise moves opposite to the pointer.
						// For example, at +60 the block is 60 right and the neighbour 60 left,
						// halfway through the exchange.
						if(mousePos.x <= 10 && secondBlock!=null)
						{
							secondBlock.transform.position = new Vector3(secondStartPos.x, secondStartPos.y, 
					                                                 0);
						}
						else if(mousePos.x >= 120 && secondBlock!=null)
						{
							secondBlock.transform.position = new Vector3(firstStartPos.x, firstStartPos.y, 
							                                             0);
						}
						else if( secondBlock!=null)
						{
						secondBlock.transform.position = new Vector3(secondStartPos.x - mousePos.x, secondStartPos.y, 
					                                                 0);
						}
				    }
					
				else
				    {
					firstBlock.transform.position = new Vector3(secondStartPos.x, secondStartPos.y, 
					                            		                    0);
					secondBlock.transform.position = new Vector3(firstStartPos.x, firstStartPos.y, 
					                            		                   0);
				    }
                
			    }
        
		    else
				{
					// Mirror of the branch above for a neighbour on the left. The limits are
					// negated, and the block does not follow rightward from column 7.
					if(mousePosition.x < -offset)
					{
						firstBlock.transform.position = new Vector3(firstStartPos.x-offset, firstStartPos.y, 
					                                		                    0);

						if(secondBlock!=null)
						{
							secondBlock.transform.position = new Vector3(firstStartPos.x, firstStartPos.y, 
							                                             0);
						}
					}

				else if((mousePos.x <= offset && mousePos.x >= -offset))
					{
						if(firstBlock.GetComponent<M3_BlockControll>().x < 7 || mousePos.x < 0)
							firstBlock.transform.position = new Vector3(firstStartPos.x+mousePos.x, firstStartPos.y, 
						                    			                     0);
						else if(mousePos.x > 0)
						{
							firstBlock.transform.position = new Vector3(firstStartPos.x, firstStartPos.y,
							                                                0);
						}

						if(mousePos.x >= -10 && secondBlock!=null)
						{
							secondBlock.transform.position = new Vector3(secondStartPos.x, secondStartPos.y, 
					                                                 0);
						}
						else if(mousePos.x <= -120 && secondBlock!=null)
						{
							secondBlock.transform.position = new Vector3(firstStartPos.x, firstStartPos.y, 
							                                             0);
						}
						else if( secondBlock!=null)
						{
							secondBlock.transform.position = new Vector3(secondStartPos.x - mousePos.x, secondStartPos.y, 
					                                                 0);
						}
					}
				else
					{
						firstBlock.transform.position = new Vector3(secondStartPos.x, secondStartPos.y, 
						                            		                     0);
						secondBlock.transform.position = new Vector3(firstStartPos.x, firstStartPos.y, 
						                            		                    0);
					}
				}
		}
		else if(moveY)
		{
			// Vertical versions of the horizontal branches: the neighbour above is handled first,
			// then the neighbour below. The same 10 and 120 unit limits govern where the neighbour
			// sits.
			if(secondStartPos.y > firstStartPos.y)
			    {
				if(mousePosition.y > offset)
				    {
					firstBlock.transform.position = new Vector3(firstStartPos.x, firstStartPos.y+ offset, 
				                    			                    0);
					
					if(secondBlock!=null)
					{
						secondBlock.transform.position = new Vector3(firstStartPos.x, firstStartPos.y, 
						                                             0);
					}
				    }
					
					else if((mousePos.y <= offset && mousePos.y >= -offset))
				    {	
						if(firstBlock.GetComponent<M3_BlockControll>().y > 0 || mousePos.y > 0)	
						firstBlock.transform.position = new Vector3(firstStartPos.x, firstStartPos.y+mousePos.y, 
						                    			                     0);
						else if(mousePos.y < 0)
						{
							firstBlock.transform.position = new Vector3(firstStartPos.x, firstStartPos.y,
							                                                0);
						}
						
						if(mousePos.y <= 10 && secondBlock!=null)
						{
							secondBlock.transform.position = new Vector3(secondStartPos.x, secondStartPos.y, 
					                                                 0);
						}
						else if(mousePos.y >= 120 && secondBlock!=null)
						{
							secondBlock.transform.position = new Vector3(firstStartPos.x, firstStartPos.y, 
							                                             0);
						}
						else if( secondBlock!=null)
						{
							secondBlock.transform.position = new Vector3(secondStartPos.x, secondStartPos.y - mousePos.y, 
							                                             0);
						}
				    }
					
					else
				    {
						firstBlock.transform.position = new Vector3(secondStartPos.x, secondStartPos.y, 
						                            		                    0);
						secondBlock.transform.position = new Vector3(firstStartPos.x, firstStartPos.y, 
						                            		                    0);
				    }
                
			    }
        
		    else
				{
					if(mousePosition.y < -offset)
					{
						firstBlock.transform.position = new Vector3(firstStartPos.x, firstStartPos.y - offset,
					                                		                    0);

						if(secondBlock!=null)
						{
							secondBlock.transform.position = new Vector3(firstStartPos.x, firstStartPos.y, 
							                                             0);
						}
					}
					
					else if((mousePos.y <= offset && mousePos.y >= -offset))
				    {
						if(firstBlock.GetComponent<M3_BlockControll>().y < 7 ||  mousePos.y < 0)	
						firstBlock.transform.position = new Vector3(firstStartPos.x, firstStartPos.y+mousePos.y, 
						                    			                     0);
						else if(firstBlock.GetComponent<M3_BlockControll>().y == 7 && mousePos.y > 0)
						{
							firstBlock.transform.position = new Vector3(firstStartPos.x, firstStartPos.y,
							                                               0);
						}
						
						if(mousePos.y >= -10 && secondBlock!=null)
						{
							secondBlock.transform.position = new Vector3(secondStartPos.x, secondStartPos.y, 
					                                                 0);
						}
						else if(mousePos.y <= -120 && secondBlock!=null)
						{
							secondBlock.transform.position = new Vector3(firstStartPos.x, firstStartPos.y, 
							                                             0);
						}
						else  if (secondBlock!=null)
						{
						secondBlock.transform.position = new Vector3(secondStartPos.x, secondStartPos.y - mousePos.y, 
					                                                 0);
						}
				    }
					
					else
				    {
						firstBlock.transform.position = new Vector3(secondStartPos.x, secondStartPos.y, 
						                            		                    0);
						secondBlock.transform.position = new Vector3(firstStartPos.x, firstStartPos.y, 
						                            		                    0);
				    }
				}
		}
	}

	/// <summary>
	/// Restores the normal draw order and commits the exchange through Swap. When no neighbour was
	/// chosen, secondX and secondY are set to -1, which Update reads as "no swap".
	/// </summary>
	void MoveBlock()
	{
		firstBlock.GetComponent<SpriteRenderer>().sortingOrder = 0;
		if(secondBlock != null)
		{
			secondX = secondBlock.GetComponent<M3_BlockControll>().x;
			secondY = secondBlock.GetComponent<M3_BlockControll>().y;
			Swap(firstX, firstY, secondX, secondY);
		}
		else
		{
			secondX = -1;
			secondY = -1;
		}
	}

	/// <summary>
	/// True only when all 64 blocks lie within ±1 unit of their cell centre on both axes. It reads
	/// every cell without null checks, so Update calls it only after IsFull succeeds.
	/// </summary>
	bool CheckPositions()
	{
		int full = 0;
		for(int i = 0; i < 8; i++)
		{
			for(int j=0; j<8; j++)
			{
				if(board[i,j].transform.localPosition.x <= firstPos.x + j * offset + 1 && board[i,j].transform.localPosition.x >= firstPos.x + j * offset - 1)
				{
					if(board[i,j].transform.localPosition.y <= firstPos.y + i * offset + 1 && board[i,j].transform.localPosition.y >= firstPos.y + i * offset - 1)
					{
						full ++;
					}
				}
			}
		}
		if(full < 64)
		{
			return false;
		}
		else
			return true;
	}

	/// <summary>
	/// Tweens each block that is not exactly at its cell centre back there over 0.25 s, playing the
	/// slide sound once per such block. Refilled blocks spawn on the "Background" layer and are
	/// moved to "Default" here, and countdown blocks get their moves label shown.
	/// </summary>
	void FixPosition()
	{
		for(int i = 0; i<8; i++)
		{
			for(int j=0; j<8; j++)
			{
				if(IsFull() && board[i,j].transform.localPosition != new Vector3(firstPos.x + j * offset, firstPos.y + i * offset))
				{
					if(board[i,j].GetComponent<M3_BlockControll>().isBomb)
					{
						board[i,j].transform.FindChild("sparkle").GetComponent<SpriteRenderer>().sortingLayerName = "Default";
					}
					else if(!board[i,j].GetComponent<M3_BlockControll>().isBomb && !board[i,j].GetComponent<M3_BlockControll>().isHourglass && 
				       board[i,j].GetComponent<M3_BlockControll>().movesLeft < 10)
					{
						board[i,j].transform.FindChild("moves").gameObject.SetActive(true);
					}

					board[i,j].GetComponent<SpriteRenderer>().sortingLayerName = "Default";
					board[i,j].transform.DOLocalMove(new Vector3(firstPos.x + j * offset, firstPos.y + i * offset, 0f), 0.25f, false);
					slideDownSound.Play();
				}
			}
		}
	}

	/// <summary>
	/// Fills the grid row by row from the bottom, using colours 0 to 4. A colour is rolled again
	/// while it would make a third in a row with the two cells below or the two cells to the left.
	/// For example, if board[i-1,j] and board[i-2,j] are both colour 3, another 3 is rolled again.
	/// Only earlier cells are checked, since later ones are not placed yet.
	/// </summary>
	void GenerateBoard()
	{

		for(int i =0; i<8; i++)
		{
			for(int j = 0; j<8; j++)
			{
				int random = Random.Range (0,5);

				if(i>1 && j>1)
				{
					while((random == board[i-1,j].GetComponent<M3_BlockControll>().colorID 
					       && random == board[i-2,j].GetComponent<M3_BlockControll>().colorID)
					      || (random == board[i,j-1].GetComponent<M3_BlockControll>().colorID 
					          && random == board[i,j-2].GetComponent<M3_BlockControll>().colorID)
					      )
					{
						random = Random.Range(0,5);
					}
				}
				else if(i > 1 && j<=1)
				{
					while(random == board[i-1,j].GetComponent<M3_BlockControll>().colorID 
					      && random == board[i-2,j].GetComponent<M3_BlockControll>().colorID)
					{
						random = Random.Range (0,5);
					}
				}
				else if(j > 1 && i<=1)
				{
					while(random == board[i,j-1].GetComponent<M3_BlockControll>().colorID &&
					      random == board[i,j-2].GetComponent<M3_BlockControll>().colorID)
					{
						random = Random.Range (0,5);
					}
				}
				GameObject block = blocksPool.Spawn ();

				block.transform.FindChild("moves").gameObject.SetActive(false);
				block.GetComponent<M3_BlockControll>().dead = false;
				block.GetComponent<M3_BlockControll>().movesLeft = float.PositiveInfinity;

				block.transform.SetParent(transform);
				block.transform.localPosition = new Vector2(firstPos.x + j*offset, firstPos.y + i * offset);
				// The animation's start point is the colour ID times 0.2. The hourglass and bomb
				// spawns use the same steps of 0.2 for colours 0 to 4.
				block.GetComponent<Animator> ().Play ("block", -1, random * 0.2f);
				block.GetComponent<M3_BlockControll>().SetColor(random);
				block.GetComponent<M3_BlockControll>().x = j;
				block.GetComponent<M3_BlockControll>().y = i;
				block.GetComponent<SpriteRenderer>().sortingOrder = 0;

				board[i,j] = block;
			}
		}
	}

	/// <summary>
	/// The parameters hide the fields of the same names, so the board origin is read through
	/// this.firstPos. Each block is tweened to the other's cell, the array entries are exchanged,
	/// and their x and y are rewritten. A second call with the same cells undoes the first.
	/// </summary>
	void Swap(int firstX, int firstY, int secondX, int secondY)
	{
		Vector3 firstPos = new Vector3(this.firstPos.x + offset * firstX, 
		                               this.firstPos.y + offset * firstY,0);
		GameObject firstBlock = board[firstY, firstX];
		board[firstY, firstX].transform.DOLocalMove(new Vector3(this.firstPos.x + offset *secondX, 
		                                                        this.firstPos.y + offset * secondY, 0), 
		                                            swapTime, false);
		board[firstY, firstX] = board[secondY, secondX];
		board[firstY, firstX].GetComponent<M3_BlockControll>().x = firstX;
		board[firstY, firstX].GetComponent<M3_BlockControll>().y = firstY;
		
		board[secondY, secondX].transform.DOLocalMove(firstPos, swapTime, false);
		board[secondY, secondX] = firstBlock;
		board[secondY, secondX].GetComponent<M3_BlockControll>().x = secondX;
		board[secondY, secondX].GetComponent<M3_BlockControll>().y = secondY;
        
		swapSound.Play();
	}

	/// <summary>
	/// Measures the run through cell (y,x) by comparing colour names up to five cells each way,
	/// vertically and then horizontally. yUp and xUp include the cell itself. A run shorter than
	/// three is dropped, a run of 4 sets spawnBomb, and a run of 5 sets both flags.
	/// </summary>
	List<GameObject> CheckBlocks(int y, int x)
	{
		int xUp = 1;
		int yUp = 1;
		bool verticalDone = false;

		List<GameObject> blocks = new List<GameObject>();
		blocks.Add(board[y,x]);

		if(y>0 && IsFull())
		{
			if(board[y,x].GetComponent<M3_BlockControll>().color == board[y-1,x].GetComponent<M3_BlockControll>().color)
			{
				yUp++;
				blocks.Add(board[y-1,x]);

				if(y>1 && board[y,x].GetComponent<M3_BlockControll>().color == board[y-2,x].GetComponent<M3_BlockControll>().color)
				{
					yUp++;
					blocks.Add(board[y-2,x]);

					if(y>2 && board[y,x].GetComponent<M3_BlockControll>().color == board[y-3,x].GetComponent<M3_BlockControll>().color)
					{
						yUp++;
						blocks.Add(board[y-3,x]);

						if(y>3 && board[y,x].GetComponent<M3_BlockControll>().color == board[y-4,x].GetComponent<M3_BlockControll>().color)
						{
							yUp++;
							blocks.Add(board[y-4,x]);

							if(y>4 && board[y,x].GetComponent<M3_BlockControll>().color == board[y-5,x].GetComponent<M3_BlockControll>().color)
							{
								yUp++;
								blocks.Add(board[y-5,x]);
							}
						}
					}
				}
			}
		}
		
		if(y<7 && IsFull())
		{
			if(board[y,x].GetComponent<M3_BlockControll>().color == board[y+1,x].GetComponent<M3_BlockControll>().color)
			{
				yUp++;
				blocks.Add(board[y+1,x]);
				if(y<6 && board[y,x].GetComponent<M3_BlockControll>().color == board[y+2,x].GetComponent<M3_BlockControll>().color)
				{
					yUp++;
					blocks.Add(board[y+2,x]);
					if(y<5 && board[y,x].GetComponent<M3_BlockControll>().color == board[y+3,x].GetComponent<M3_BlockControll>().color)
					{
						yUp++;
						blocks.Add(board[y+3,x]);
						if(y<4 && board[y,x].GetComponent<M3_BlockControll>().color == board[y+4,x].GetComponent<M3_BlockControll>().color)
						{
							yUp++;
							blocks.Add(board[y+4,x]);
							if(y<3 && board[y,x].GetComponent<M3_BlockControll>().color == board[y+5,x].GetComponent<M3_BlockControll>().color)
							{
								yUp++;
								blocks.Add(board[y+5,x]);
							}
						}
					}
				}
			}
		}

		if(yUp < 3)
		{
			blocks.Clear();
			yUp = 0;
		}
		else
		{
			if(yUp == 4)
			{
				spawnBomb = true;
			}
			else if(yUp == 5)
			{
				spawnBomb = true;
				spawnHourglass = true;
			}

			// When the vertical run counts, the cell itself is already in blocks, so the
			// horizontal list leaves it out to avoid a duplicate.
			verticalDone = true;
		}

		List<GameObject> blocksX = new List<GameObject> ();

		if(!verticalDone)
		{
		blocksX.Add (board[y,x]);
		}
		
		if(x>0 && IsFull())
		{
			if(board[y,x].GetComponent<M3_BlockControll>().color == board[y,x-1].GetComponent<M3_BlockControll>().color)
			{
				xUp++;
				blocksX.Add(board[y,x-1]);
				if(x>1 && board[y,x].GetComponent<M3_BlockControll>().color == board[y,x-2].GetComponent<M3_BlockControll>().color)
				{
					xUp++;
					blocksX.Add(board[y,x-2]);
					if(x>2 && board[y,x].GetComponent<M3_BlockControll>().color == board[y,x-3].GetComponent<M3_BlockControll>().color)
					{
						xUp++;
						blocksX.Add(board[y,x-3]);
						if(x>3 && board[y,x].GetComponent<M3_BlockControll>().color == board[y,x-4].GetComponent<M3_BlockControll>().color)
						{
							xUp++;
							blocksX.Add(board[y,x-4]);
							if(x>4 && board[y,x].GetComponent<M3_BlockControll>().color == board[y,x-5].GetComponent<M3_BlockControll>().color)
							{
								xUp++;
								blocksX.Add(board[y,x-5]);
							}
						}
					}
				}
			}
		}

		if(x<7 && IsFull())
		{
			if(board[y,x].GetComponent<M3_BlockControll>().color == board[y,x+1].GetComponent<M3_BlockControll>().color)
			{
				xUp++;blocksX.Add(board[y,x+1]);
				if(x<6 && board[y,x].GetComponent<M3_BlockControll>().color == board[y,x+2].GetComponent<M3_BlockControll>().color)
				{
					xUp++;
					blocksX.Add(board[y,x+2]);
					if(x<5 && board[y,x].GetComponent<M3_BlockControll>().color == board[y,x+3].GetComponent<M3_BlockControll>().color)
					{
						xUp++;
						blocksX.Add(board[y,x+3]);
						if(x<4 && board[y,x].GetComponent<M3_BlockControll>().color == board[y,x+4].GetComponent<M3_BlockControll>().color)
						{
							xUp++;
							blocksX.Add(board[y,x+4]);
							if(x<3 && board[y,x].GetComponent<M3_BlockControll>().color == board[y,x+5].GetComponent<M3_BlockControll>().color)
							{
								xUp++;
								blocksX.Add(board[y,x+5]);
							}
						}
					}
				}
			}
		}
		
		if(xUp < 3)
		{
			blocksX.Clear();
			xUp = 0;
		}
		else if(xUp == 4)
		{
			spawnBomb = true;
		}
		else if(xUp == 5)
		{
			spawnBomb = true;
			spawnHourglass = true;
		}


		foreach(GameObject b in blocksX)
		{
			blocks.Add(b);
		}

		// A cross or L of 3+3 blocks gives xUp+yUp = 6 and sets spawnHourglass. So does a straight
		// run of six or more, because the other axis was reset to 0.
		if(xUp+yUp >= 6)
		{
			spawnHourglass = true;
		}
		return blocks;
	}

	/// <summary>
	/// Same scan as CheckBlocks, but it tests the colour of (y,x) against the cells around the
	/// target cell (nextY,nextX), as if the block had moved there. The neighbour of the target on
	/// the side facing the origin adds to the count but is left out of the list when it lies back
	/// toward the origin. It also sets the spawn flags, which ShowPossibleMove saves and restores.
	/// </summary>
	List<GameObject> CheckPossibleMove(int y, int x, int nextY, int nextX)
	{
		int xUp = 1;
		int yUp = 1;
		bool verticalDone = false;
		
		List<GameObject> blocks = new List<GameObject>();
		blocks.Add(board[y,x]);
		
		if(nextY>0 && IsFull())
		{
			if(board[y,x].GetComponent<M3_BlockControll>().color == board[nextY-1,nextX].GetComponent<M3_BlockControll>().color)
			{
				yUp++;
				if(nextY <= y)
				{
					blocks.Add(board[nextY-1,nextX]);
				}
				
				if(nextY>1 && board[y,x].GetComponent<M3_BlockControll>().color == board[nextY-2,nextX].GetComponent<M3_BlockControll>().color)
				{
					yUp++;
					blocks.Add(board[nextY-2,nextX]);
					
					if(nextY>2 && board[y,x].GetComponent<M3_BlockControll>().color == board[nextY-3,nextX].GetComponent<M3_BlockControll>().color)
					{
						yUp++;
						blocks.Add(board[nextY-3,nextX]);
						
						if(nextY>3 && board[y,x].GetComponent<M3_BlockControll>().color == board[nextY-4,nextX].GetComponent<M3_BlockControll>().color)
						{
							yUp++;
							blocks.Add(board[nextY-4,nextX]);
							
							if(nextY>4 && board[y,x].GetComponent<M3_BlockControll>().color == board[nextY-5,nextX].GetComponent<M3_BlockControll>().color)
							{
								yUp++;
								blocks.Add(board[nextY-5,nextX]);
							}
						}
					}
				}
			}
		}
		
		if(nextY<7 && IsFull())
		{
			if(board[y,x].GetComponent<M3_BlockControll>().color == board[nextY+1,nextX].GetComponent<M3_BlockControll>().color)
			{
				yUp++;
				if(nextY >= y)
				{
					blocks.Add(board[nextY+1,nextX]);
				}
				
				if(nextY<6 && board[y,x].GetComponent<M3_BlockControll>().color == board[nextY+2,nextX].GetComponent<M3_BlockControll>().color)
				{
					yUp++;
					blocks.Add(board[nextY+2,nextX]);
					if(nextY<5 && board[y,x].GetComponent<M3_BlockControll>().color == board[nextY+3,nextX].GetComponent<M3_BlockControll>().color)
					{
						yUp++;
						blocks.Add(board[nextY+3,nextX]);
						if(nextY<4 && board[y,x].GetComponent<M3_BlockControll>().color == board[nextY+4,nextX].GetComponent<M3_BlockControll>().color)
						{
							yUp++;
							blocks.Add(board[nextY+4,nextX]);
							if(nextY<3 && board[y,x].GetComponent<M3_BlockControll>().color == board[nextY+5,nextX].GetComponent<M3_BlockControll>().color)
							{
								yUp++;
								blocks.Add(board[nextY+5,nextX]);
							}
						}
					}
				}
			}
		}
		
		if(yUp < 3)
		{
			blocks.Clear();
			yUp = 0;
		}
		else
		{
			if(yUp == 4)
			{
				spawnBomb = true;
			}
			else if(yUp == 5)
			{
				spawnBomb = true;
				spawnHourglass = true;
			}
			
			verticalDone = true;
		}
		
		List<GameObject> blocksX = new List<GameObject> ();
		
		if(!verticalDone)
		{
			blocksX.Add (board[y,x]);
		}
		
		if(nextX>0 && IsFull())
		{
			if(board[y,x].GetComponent<M3_BlockControll>().color == board[nextY,nextX-1].GetComponent<M3_BlockControll>().color)
			{
				xUp++;
				if(nextX <= x)
				{
					blocksX.Add(board[nextY,nextX-1]);
				}
				
				if(nextX>1 && board[y,x].GetComponent<M3_BlockControll>().color == board[nextY,nextX-2].GetComponent<M3_BlockControll>().color)
				{
					xUp++;
					blocksX.Add(board[nextY,nextX-2]);
					if(nextX>2 && board[y,x].GetComponent<M3_BlockControll>().color == board[nextY,nextX-3].GetComponent<M3_BlockControll>().color)
					{
						xUp++;
						blocksX.Add(board[nextY,nextX-3]);
						if(nextX>3 && board[y,x].GetComponent<M3_BlockControll>().color == board[nextY,nextX-4].GetComponent<M3_BlockControll>().color)
						{
							xUp++;
							blocksX.Add(board[nextY,nextX-4]);
							if(nextX>4 && board[y,x].GetComponent<M3_BlockControll>().color == board[nextY,nextX-5].GetComponent<M3_BlockControll>().color)
							{
								xUp++;
								blocksX.Add(board[nextY,nextX-5]);
							}
						}
					}
				}
			}
		}
		
		if(nextX<7 && IsFull())
		{
			if(board[y,x].GetComponent<M3_BlockControll>().color == board[nextY,nextX+1].GetComponent<M3_BlockControll>().color)
			{
				xUp++;
				if(nextX >= x)
				{
					blocksX.Add(board[nextY,nextX+1]);
				}
				
				if(nextX<6 && board[y,x].GetComponent<M3_BlockControll>().color == board[nextY,nextX+2].GetComponent<M3_BlockControll>().color)
				{
					xUp++;
					blocksX.Add(board[nextY,nextX+2]);
					if(nextX<5 && board[y,x].GetComponent<M3_BlockControll>().color == board[nextY,nextX+3].GetComponent<M3_BlockControll>().color)
					{
						xUp++;
						blocksX.Add(board[nextY,nextX+3]);
						if(nextX<4 && board[y,x].GetComponent<M3_BlockControll>().color == board[nextY,nextX+4].GetComponent<M3_BlockControll>().color)
						{
							xUp++;
							blocksX.Add(board[nextY,nextX+4]);
							if(nextX<3 && board[y,x].GetComponent<M3_BlockControll>().color == board[nextY,nextX+5].GetComponent<M3_BlockControll>().color)
							{
								xUp++;
								blocksX.Add(board[nextY,nextX+5]);
							}
						}
					}
				}
			}
		}
		
		if(xUp < 3)
		{
			blocksX.Clear();
			xUp = 0;
		}
		else if(xUp == 4)
		{
			spawnBomb = true;
		}
		else if(xUp == 5)
		{
			spawnBomb = true;
			spawnHourglass = true;
		}
		
		
		foreach(GameObject b in blocksX)
		{
			blocks.Add(b);
		}
		
		if(xUp+yUp >= 6)
		{
			spawnHourglass = true;
		}
		return blocks;
	}

	/// <summary>
	/// For each column, rows are visited from the top down. A block with an empty cell below it
	/// drops one row, which can carry it further down the same call. An empty top cell gets a new
	/// block placed one cell above the board, so repeated calls fill each column from above.
	/// </summary>
	void RefillDestroyedTiles()
	{
		for(int i=0; i<8; i++)
		{
			for(int j=7; j > 0; j--)
			{
				if(board[j-1,i] == null && board[j,i] != null)
				{
					board[j-1,i] = board[j,i];
					board[j-1,i].GetComponent<M3_BlockControll>().y = j-1;
					board[j,i] = null;
				}
				else if(board[j,i] == null && j == 7 && !spawnBomb && !spawnHourglass)
				{
					// Rolling once more when the colour repeats the previous spawn makes the same
					// colour twice in a row less likely, but still possible.
					int random = Random.Range (0, 5);
					if(random == previousSpawnColorID)
					{
						random = Random.Range(0,5);
					}
					GameObject block = blocksPool.Spawn ();
					block.transform.SetParent(transform);
					block.GetComponent<M3_BlockControll>().isBomb = false;
					block.GetComponent<M3_BlockControll>().isHourglass = false;
					block.transform.FindChild("moves").gameObject.SetActive(false);
					block.GetComponent<M3_BlockControll>().movesLeft = float.PositiveInfinity;
					block.GetComponent<M3_BlockControll>().dead = false;
					block.GetComponent<M3_BlockControll>().glowTimer = 2;
					
					block.GetComponent<SpriteRenderer>().sortingOrder = 0;
					if(block.transform.FindChild("ice").gameObject.activeSelf)
					{
						block.transform.FindChild("ice").gameObject.SetActive(false); 
					}
					if(block.transform.FindChild("glow").gameObject.activeSelf)
					{
						block.transform.FindChild("glow").gameObject.SetActive(false);
					}
					// Countdown chance from the star rating, out of 30: 3+ stars give 5/30 and 3
					// moves, 2 to 3 give 4/30 and 5 moves, 1 to 2 give 3/30 and 7 moves, and above
					// 0 give 2/30 and 9 moves. Two in a row are never made, and at most three can
					// exist at once.
					int timed = Random.Range(0,30);
					if(stars >= 3)
					{
						if(timed <5 && !previousTimed && timedCount<3)
						{
							block.GetComponent<M3_BlockControll>().movesLeft = 3;
							previousTimed = true;
							timedCount ++;
						}
						else
						{
							previousTimed = false;
						}
					}
					else if( stars <3 && stars >= 2)
					{
						if(timed <4 && !previousTimed && timedCount<3)
						{
							block.GetComponent<M3_BlockControll>().movesLeft = 5;
							previousTimed = true;
							timedCount ++;
						}
						else
						{
							previousTimed = false;
						}
					}
					else if (stars <2 && stars >= 1)
					{
						if(timed <3 && !previousTimed && timedCount<3)
						{
							block.GetComponent<M3_BlockControll>().movesLeft = 7;
							previousTimed = true;
							timedCount ++;
						}
						else
						{
							previousTimed = false;
						}
					}
					else if( stars < 1 && stars > 0)
					{
						if(timed <2 && !previousTimed && timedCount<3)
						{
							block.GetComponent<M3_BlockControll>().movesLeft = 9;
							previousTimed = true;
							timedCount ++;
						}
						else
						{
							previousTimed = false;
						}
					}
					
					block.transform.localPosition = new Vector2(firstPos.x + i*offset, firstPos.y + (j+1) * offset);
					block.GetComponent<Animator> ().Play ("block", -1, random * 0.2f);
					block.GetComponent<M3_BlockControll>().SetColor(random);
					block.GetComponent<M3_BlockControll>().exploded = false;
					previousSpawnColorID = random;
					block.GetComponent<M3_BlockControll>().x = i;
					block.GetComponent<M3_BlockControll>().y = j;
					block.GetComponent<SpriteRenderer>().sortingLayerName = "Background";

					board[j,i] = block;
				}
				else if(board[j,i] == null && j == 7 && spawnHourglass)
				{
					GameObject block = new GameObject ();
					
					// The special block takes the colour of the last destroyed block. Each named
					// colour maps to ID 0 to 4 and to the matching animation offset.
					if(destroyedColor == "blue")
					{
						block = hourglassesPool.Spawn();
						block.GetComponent<Animator> ().Play ("hourglass", -1, 0);
						block.GetComponent<M3_BlockControll>().SetColor(0);
						previousSpawnColorID = 0;
					}
					else if(destroyedColor == "green")
					{
						block = hourglassesPool.Spawn();
						block.GetComponent<Animator> ().Play ("hourglass", -1, 0.2f);
						block.GetComponent<M3_BlockControll>().SetColor(1);
						previousSpawnColorID = 1;
					}
					else if(destroyedColor == "purple")
					{
						block = hourglassesPool.Spawn();
						block.GetComponent<Animator> ().Play ("hourglass", -1, 0.4f);
						block.GetComponent<M3_BlockControll>().SetColor(2);
						previousSpawnColorID = 2;
					}
					else if(destroyedColor == "red")
					{
						block = hourglassesPool.Spawn();
						block.GetComponent<Animator> ().Play ("hourglass", -1, 0.6f);
						block.GetComponent<M3_BlockControll>().SetColor(3);
						previousSpawnColorID =3;
					}
					else if(destroyedColor == "yellow")
					{
						block = hourglassesPool.Spawn();
						block.GetComponent<Animator> ().Play ("hourglass", -1, 0.8f);
						block.GetComponent<M3_BlockControll>().SetColor(4);
						previousSpawnColorID =4;
					}
					block.GetComponent<M3_BlockControll>().isHourglass = true;
					block.GetComponent<M3_BlockControll>().dead = false;
					block.transform.SetParent(transform);
					block.transform.localPosition = new Vector2(firstPos.x + i*offset, firstPos.y + (j+1) * offset);
					block.GetComponent<M3_BlockControll> ().exploded = false;
					block.GetComponent<M3_BlockControll>().x = i;
					block.GetComponent<M3_BlockControll>().y = j;
					block.GetComponent<SpriteRenderer>().sortingLayerName = "Background";
					block.GetComponent<SpriteRenderer>().sortingOrder = 0;
					board[j,i] = block;
					spawnHourglass = false;
				}
				else if(board[j,i] == null && j == 7 && spawnBomb)
				{
					
					
					GameObject block = new GameObject();
					
					if(destroyedColor == "blue")
					{
						block = bombsPool.Spawn();
						block.GetComponent<Animator>().Play ("bomb", -1, 0);
						block.GetComponent<M3_BlockControll>().SetColor(0);
						previousSpawnColorID = 0;
					}
					else if(destroyedColor == "green")
					{
						block = bombsPool.Spawn();
						block.GetComponent<Animator>().Play ("bomb", -1, 0.2f);
						block.GetComponent<M3_BlockControll>().SetColor(1);
						previousSpawnColorID = 1;
					}
					else if(destroyedColor == "purple")
					{
						block = bombsPool.Spawn();
						block.GetComponent<Animator>().Play ("bomb", -1, 0.4f);
						block.GetComponent<M3_BlockControll>().SetColor(2);
						previousSpawnColorID = 2;
					}
					else if(destroyedColor == "red")
					{
						block = bombsPool.Spawn();
						block.GetComponent<Animator>().Play ("bomb", -1, 0.6f);
						block.GetComponent<M3_BlockControll>().SetColor(3);
						previousSpawnColorID = 3;
					}
					else if(destroyedColor == "yellow")
					{
						block = bombsPool.Spawn();
						block.GetComponent<Animator>().Play ("bomb", -1, 0.8f);
						block.GetComponent<M3_BlockControll>().SetColor(4);
						previousSpawnColorID = 4;
					}
					block.GetComponent<M3_BlockControll>().isBomb = true;
					block.transform.SetParent(transform);
					block.transform.localPosition = new Vector2(firstPos.x + i*offset, firstPos.y + (j+1) * offset);
					block.GetComponent<M3_BlockControll> ().exploded = false;
					block.GetComponent<M3_BlockControll>().dead = false;
					block.GetComponent<M3_BlockControll>().x = i;
					block.GetComponent<M3_BlockControll>().y = j;
					block.GetComponent<SpriteRenderer>().sortingLayerName = "Background";
					block.transform.FindChild ("sparkle").GetComponent<SpriteRenderer> ().sortingLayerName = "Background";
					block.GetComponent<SpriteRenderer>().sortingOrder = 0;
					
					board[j,i] = block;
					spawnBomb = false;
				}
			}
			// Once the board is full after a column, fixing starts, so the settle stage tweens the
			// new blocks down into place.
			if(!fixing && IsFull())
			{
				fixing = true;
			}
		}
	}

	/// <summary>
	/// Picks the destroy effect by tag: "Deadly" (bomb) raises its draw order and plays the bomb
	/// animation and sound. "TimeObject" plays its sound only before the ending rings start.
	/// "Untagged" blocks hide their moves label and play the animation for their colour.
	/// </summary>
	void ShowExplosion(GameObject block)
	{
		if(block.tag == "Deadly")
		{
			block.GetComponent<SpriteRenderer>().sortingOrder = 1;
			block.transform.FindChild ("sparkle").GetComponent<SpriteRenderer>().sortingLayerName = "Background";
			block.GetComponent<Animator>().Play ("destroyBomb");
			bombSound.Play();
		}
		else if(block.tag == "TimeObject")
		{
			block.GetComponent<Animator>().Play ("destroyHourglass");
			if(endingOffset == 0)
			{
			hourglassSound.Play();
			}
		}
		else if(block.tag == "Untagged")
		{
			destroySound.Play();
			block.transform.FindChild("moves").gameObject.SetActive(false);
			if(block.GetComponent<M3_BlockControll>().color == "blue")
			{
				block.GetComponent<Animator>().Play ("destroyBlue");
			}
			else if(block.GetComponent<M3_BlockControll>().color == "green")
			{
				block.GetComponent<Animator>().Play ("destroyGreen");
			}
			else if(block.GetComponent<M3_BlockControll>().color == "purple")
			{
				block.GetComponent<Animator>().Play ("destroyPurple");
			}
			else if(block.GetComponent<M3_BlockControll>().color == "red")
			{
				block.GetComponent<Animator>().Play ("destroyRed");
			}
			else if(block.GetComponent<M3_BlockControll>().color == "yellow")
			{
				block.GetComponent<Animator>().Play ("destroyYellow");
			}
		}
	}

	/// <summary>
	/// Clears the ending state and timers, returns every pooled block, bomb and hourglass, and
	/// builds a new board.
	/// </summary>
	public void ResetBoard()
	{
		endingBlock = new GameObject();
		ending = false;
		endGameDelay = 0.5f;
		timedCount = 0;
		endingOffset = 0;
		firstDestroyed = false;
		endDelay = 0.2f;
		blocksPool.KillAll();
		bombsPool.KillAll();
		hourglassesPool.KillAll();
		
		endingBlocks.Clear();
		tempEndingList.Clear();
		GenerateBoard();
	}

	/// <summary>
	/// Destroys the up to eight cells around a bomb, clipped at the edges and corners. For example,
	/// a bomb at y 0, x 3 hits (0,2), (0,4), (1,2), (1,3) and (1,4). Empty or already exploded
	/// cells are skipped. A neighbouring bomb explodes in turn, and because exploded is set before
	/// Explode runs, two bombs never trigger each other back and forth.
	/// </summary>
	void Explode(GameObject block)
	{
		int x = block.GetComponent<M3_BlockControll>().x;
		int y = block.GetComponent<M3_BlockControll>().y;

		if(x < 7 && x > 0 &&  y < 7 && y > 0)
		{
			if(board[y+1,x] && !board[y+1,x].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[y+1,x]);
			}
			if(board[y+1,x+1] && !board[y+1,x+1].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[y+1,x+1]);
			}
			if(board[y,x+1] && !board[y,x+1].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[y,x+1]);
			}
			if(board[y-1,x+1] && !board[y-1,x+1].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[y-1,x+1]);
			}
			if(board[y-1,x] && !board[y-1,x].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[y-1,x]);
			}
			if(board[y-1,x-1] && !board[y-1,x-1].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[y-1,x-1]);
			}
			if(board[y,x-1] && !board[y,x-1].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[y,x-1]);
			}
			if(board[y+1,x-1] && !board[y+1,x-1].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[y+1,x-1]);
			}
		}

		else if(x == 0 && y < 7 && y > 0)
		{
			if(board[y+1,0] && !board[y+1,0].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[y+1,0]);
			}
			if(board[y+1,1] && !board[y+1,1].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[y+1,1]);
			}
			if(board[y,1] && !board[y,1].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[y,1]);
			}
			if(board[y-1,1] && !board[y-1,1].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[y-1,1]);
			}
			if(board[y-1,0] && !board[y-1,0].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[y-1,0]);
			}
		}
		else if(x == 7 && y < 7 && y > 0)
		{
	
			if(board[y+1,7] && !board[y+1,7].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[y+1,7]);
			}
			if(board[y-1,7] && !board[y-1,7].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[y-1,7]);
			}
			if(board[y-1,6] && !board[y-1,6].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[y-1,6]);
			}
			if(board[y,6] && !board[y,6].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[y,6]);
			}
			if(board[y+1,6] && !board[y+1,6].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[y+1,6]);
			}
		}
		else if(y == 0 && x < 7 && x >0)
		{
			if(board[1,x] && !board[1,x].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[1,x]);
			}
			if(board[1,x+1] && !board[1,x+1].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[1,x+1]);
			}
			if(board[0,x+1] && !board[0,x+1].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[0,x+1]);
			}
			if(board[0,x-1] && !board[0,x-1].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[0,x-1]);
			}
			if(board[1,x-1] && !board[1,x-1].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[1,x-1]);
			}
		}

		else if(y == 7 && x < 7 && x > 0)
		{
			if(board[7,x+1] && !board[7,x+1].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[7,x+1]);
			}
			if(board[6,x+1] && !board[6,x+1].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[6,x+1]);
			}
			if(board[6,x] && !board[6,x].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[6,x]);
			}
			if(board[6,x-1] && !board[6,x-1].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[6,x-1]);
			}
			if(board[7,x-1] && !board[7,x-1].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[7,x-1]);
			}
		}
		else if(y == 0 && x == 0)
		{
			
			if(board[1,0] && !board[1,0].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[1,0]);
			}
			if(board[1,1] && !board[1,1].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[1,1]);
			}
			if(board[0,1] && !board[0,1].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[0,1]);
			}
		}
		else if(y == 7 && x == 0)
		{
			if(board[7,1] && !board[7,1].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[7,1]);
			}
			if(board[6,1] && !board[6,1].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[6,1]);
			}
			if(board[6,0] && !board[6,0].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[6,0]);
			}
		}
		else if(y == 0 && x == 7)
		{
			
			if(board[1,7] && !board[1,7].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[1,7]);
			}
			if(board[0,6] && !board[0,6].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[0,6]);
			}
			if(board[1,6] && !board[1,6].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[1,6]);
			}
		}
		else if(y == 7 && x == 7)
		{
			
			if(board[6,7] && !board[6,7].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[6,7]);
			}
			if(board[6,6] && !board[6,6].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[6,6]);
			}
			if(board[7,6] && !board[7,6].GetComponent<M3_BlockControll>().exploded)
			{
				DestroyBlock(board[7,6]);
			}
		}
	}

	/// <summary>
	/// Counts every call in destroyed. Only a live block goes on to tick down timedCount for
	/// countdowns and play its effect. Its cell is freed and it is marked dead at once, while the
	/// object itself is deactivated 0.75 s later by DestroyTile.
	/// </summary>
	void DestroyBlock(GameObject block)
	{
		destroyed++;
		if(!block.GetComponent<M3_BlockControll>().dead)
		{
			if(block.GetComponent<M3_BlockControll>().movesLeft < 10)
			{
				timedCount --;
			}

			// The ending origin skips ShowExplosion because EndDelay has already played its bomb
			// animation.
			if(block != endingBlock)
			{
			ShowExplosion(block);
			}
			StartCoroutine(DestroyTile(block));
			// Outside the ending, an hourglass freezes the countdowns, and a bomb adds 40 points
			// and clears its neighbours.
			if(block.tag == "TimeObject" && !ending)
			{
                FreezeBlocks();
			}
		else if(block.tag == "Deadly" && !ending)
		{
			IslandsManager.Instance.currentGameObject.ChangeScore(points*2);
				block.GetComponent<M3_BlockControll> ().exploded = true;
				Explode (block);
			}

			destroyedColor = block.GetComponent<M3_BlockControll>().color;
			board[block.GetComponent<M3_BlockControll>().y, block.GetComponent<M3_BlockControll>().x] = null;
			block.GetComponent<M3_BlockControll>().dead = true;
		}
	}
	/// <summary>
	/// Every block whose countdown has reached below 1 becomes an ending origin. The last one found
	/// is kept as endingBlock, and the ending flag stops input and cascades in Update.
	/// </summary>
	void CheckIfEnd()
	{
		foreach(GameObject b in board)
		{
			if (b.GetComponent<M3_BlockControll>().movesLeft < 1)
			{
				b.transform.FindChild("moves").FindChild("effect").gameObject.SetActive(false);
			ending = true;
				endingBlock = b;
				endingBlocks.Add (b);
			}
		}
	}
	/// <summary>
	/// One ring step: the first call destroys the origin and raises endingOffset to 1. It then
	/// destroys the live cells at that distance in the eight straight and diagonal directions and
	/// queues them in tempEndingList. For example, from (3,3) it hits (3,4), (3,2), (4,3), (2,3)
	/// and the four diagonal neighbours, and each of those spreads one cell further on the next
	/// step.
	/// </summary>
	void EndEffect(GameObject block)
	{
		int x = block.GetComponent<M3_BlockControll> ().x;
		int y = block.GetComponent<M3_BlockControll> ().y;

		if(endingOffset == 0)
		{
		DestroyBlock(block);
			endingOffset ++;
			bombSound.Play();
	}
		
		if(x+endingOffset < 8 && board[y,x + endingOffset] != null  && !board[y,x+endingOffset].GetComponent<M3_BlockControll>().dead)
		{			
			tempEndingList.Add(board[y,x + endingOffset]);
			DestroyBlock(board[y,x+endingOffset]);
		}
		if(x-endingOffset >= 0 && board[y,x-endingOffset] != null  && !board[y,x-endingOffset].GetComponent<M3_BlockControll>().dead)
		{
		
			tempEndingList.Add(board[y,x-endingOffset]);
			DestroyBlock(board[y,x-endingOffset]);
			
		}
		if(y+endingOffset < 8 && board[y+endingOffset, x] != null && !board[y+endingOffset, x].GetComponent<M3_BlockControll>().dead)
		{	
			
			tempEndingList.Add(board[y+endingOffset, x]);
			DestroyBlock(board[y+endingOffset, x]);
			
		}
		if(y-endingOffset >= 0 && board[y-endingOffset, x] != null && !board[y-endingOffset, x].GetComponent<M3_BlockControll>().dead)
		{				
			tempEndingList.Add(board[y-endingOffset, x]);
			DestroyBlock(board[y-endingOffset, x]);
			
		}

		if(y-endingOffset >= 0 && x-endingOffset >= 0 && board[y-endingOffset, x-endingOffset] != null && !board[y-endingOffset, x-endingOffset].GetComponent<M3_BlockControll>().dead)
		{				
			tempEndingList.Add(board[y-endingOffset, x-endingOffset]);
			DestroyBlock(board[y-endingOffset, x-endingOffset]);
			
		}
		if(y-endingOffset >= 0 && x+endingOffset < 8 && board[y-endingOffset, x+endingOffset] != null && !board[y-endingOffset, x+endingOffset].GetComponent<M3_BlockControll>().dead)
		{				
			tempEndingList.Add(board[y-endingOffset, x+endingOffset]);
			DestroyBlock(board[y-endingOffset, x+endingOffset]);
			
		}
		if(y+endingOffset < 8 && x-endingOffset >= 0 && board[y+endingOffset, x-endingOffset] != null && !board[y+endingOffset, x-endingOffset].GetComponent<M3_BlockControll>().dead)
		{				
			tempEndingList.Add(board[y+endingOffset, x-endingOffset]);
			DestroyBlock(board[y+endingOffset, x-endingOffset]);
			
		}
		if(y+endingOffset < 8  && x+endingOffset < 8 && board[y+endingOffset, x+endingOffset] != null && !board[y+endingOffset, x+endingOffset].GetComponent<M3_BlockControll>().dead)
		{				
			tempEndingList.Add(board[y+endingOffset, x+endingOffset]);
			DestroyBlock(board[y+endingOffset, x+endingOffset]);
			
		}
	}

	/// <summary>
	/// Drives the ending: on the first frame at exactly 0.2, with a full board, the final explosion
	/// sound plays. After about 0.1 s the first step runs with a 1 s pause; later steps repeat
	/// about every 0.1 s, each expanding the rings. No refill runs during the ending, so once the
	/// board is empty the game ends after 0.5 s.
	/// </summary>
	void EndDelay()
	{
		if(ending)
		{
			int full = 0;
			for(int i =0; i <8; i++)
			{
				for(int j = 0; j<8; j ++)
				{
					if(board[i,j])
					{
						full ++;
					}
				}
			}
			if(endDelay == 0.2f)
			{
				if(!finalExplosionSound.isPlaying && full == 64)
				{
					finalExplosionSound.Play();
				}
				endDelay -= Time.deltaTime;
			}
			else if(endDelay > 0.1f)
			{
				endDelay -= Time.deltaTime;
			}
			else
			{
				if(!firstDestroyed)
				{
					firstDestroyed = true;
					foreach(GameObject b in endingBlocks)
					{
						b.GetComponent<Animator>().Play ("destroyBomb");
					}
					endDelay = 1f;
				}
				else
				{
				endDelay = 0.2f;
				}
				foreach (GameObject b in endingBlocks)
				{
					EndEffect(b);
				}
				endingBlocks.Clear();
				foreach (GameObject b in tempEndingList)
				{
					endingBlocks.Add(b);
				}
				tempEndingList.Clear();
			}

			if(full == 0)
			{
				if(endGameDelay > 0f)
				{
					endGameDelay -= Time.deltaTime;
				}
				else
				{
					IslandsManager.Instance.currentGameObject.EndGame(false);
					endGameDelay = 0.5f;
				}
			}
		}
	}

	/// <summary>
	/// Loops the ticking sound while any live, unfrozen, ordinary block has two moves or fewer
	/// left, and stops it when none does.
	/// </summary>
	void PlayTickingSound()
	{
		bool danger = false;
		foreach(GameObject b in board)
		{
			
			if(b!=null && b.activeSelf && !b.GetComponent<M3_BlockControll>().isBomb && !b.GetComponent<M3_BlockControll>().isHourglass && b.GetComponent<M3_BlockControll>().movesLeft <= 2 && !b.GetComponent<M3_BlockControll>().frozen)
			{
				danger = true;
			}
		}

		if(danger && !tickingSound.isPlaying)
		{
			tickingSound.Play();
		}
		else if(!danger)
		{
			tickingSound.Stop();
		}
	}

	/// <summary>
	/// Freezes every countdown block with a finite, positive number of moves, giving it 3 frozen
	/// moves. Update then spends those moves in place of the countdown, and its warning effect and
	/// the ticking stop.
	/// </summary>
	void FreezeBlocks()
	{

		foreach(GameObject b in board)
		{
            if(b != null && b.activeSelf)
            {
				if (b.GetComponent<M3_BlockControll>().movesLeft < float.PositiveInfinity && b.GetComponent<M3_BlockControll>().movesLeft > 0)
				{
					b.GetComponent<M3_BlockControll>().frozen = true;
					b.GetComponent<M3_BlockControll>().frozenMoves = 3;
					b.transform.FindChild("moves").FindChild("effect").gameObject.SetActive(false);

					if(tickingSound.isPlaying)
					{
						tickingSound.Stop();
					}
				}
			}
		}
	}

	/// <summary>
	/// After the glow countdown, picks random cells until one holds an ordinary block, and plays
	/// its glow from the start. After about 50 failed picks it waits a random 2 to 7 seconds
	/// instead.
	/// </summary>
	void ShowRandomGlow()
	{
		if(toGlowTimer > 0)
		{
			toGlowTimer -= Time.deltaTime;
		}
		else
		{
		int x = Random.Range(0,7);
		int y = Random.Range(0,7);
		int tries = 50;
		while(!board[x,y] || board[x,y].GetComponent<M3_BlockControll>().isBomb || board[x,y].GetComponent<M3_BlockControll>().isHourglass)
		{
				x = Random.Range(0,7);
				y = Random.Range(0,7);
				tries--;
				if(tries < 0)
				{
					toGlowTimer = Random.Range(2,8);
					return;
				}
	 	}
		
					board[x,y].transform.FindChild("glow").gameObject.SetActive(true);
					board[x,y].transform.FindChild("glow").GetComponent<Animator>().Play("glow", 0, 0);
			}
	}

	/// <summary>
	/// After 5 s without a cascade, tries each block in turn, moving it up (down on the top row)
	/// and right (left on the last column). The first move that yields three or more blocks has
	/// them punch-scaled, and the timer restarts whether or not a move was found.
	/// </summary>
	void ShowPossibleMove()
	{
		if(!checking)

		{
		List<GameObject> list = new List<GameObject>();
		if(showPossibleMovesTimer > 0)
		{
			showPossibleMovesTimer -= Time.deltaTime;
		}
		else
		{
			// CheckPossibleMove sets the spawn flags as a side effect, so their values are saved
			// here and restored after the scan to keep hints from changing the next refill.
			bool hintBomb = spawnBomb;
			bool hintHourglass = spawnHourglass;
			foreach(GameObject b in board)
			{
				if(b.GetComponent<M3_BlockControll>().y < 7)
				{
					list = CheckPossibleMove(b.GetComponent<M3_BlockControll>().y,b.GetComponent<M3_BlockControll>().x
					                         ,b.GetComponent<M3_BlockControll>().y + 1, b.GetComponent<M3_BlockControll>().x);
					if(list.Count > 2)
					{
						foreach(GameObject block in list)
						{
							block.transform.DOPunchScale(new Vector3(0.5f,0.5f,0.5f),0.5f,0,0f);
						}
						break;
					}
				}
				else
				{
					list = CheckPossibleMove(b.GetComponent<M3_BlockControll>().y,b.GetComponent<M3_BlockControll>().x
					                         ,b.GetComponent<M3_BlockControll>().y - 1, b.GetComponent<M3_BlockControll>().x);
					if(list.Count > 2)
					{
						foreach(GameObject block in list)
						{
							block.transform.DOPunchScale(new Vector3(0.5f,0.5f,0.5f),0.5f,0,0f);
						}
						break;
					}
					
				}
				if(b.GetComponent<M3_BlockControll>().x < 7)
				{
					list = CheckPossibleMove(b.GetComponent<M3_BlockControll>().y,b.GetComponent<M3_BlockControll>().x
					                         ,b.GetComponent<M3_BlockControll>().y, b.GetComponent<M3_BlockControll>().x + 1);
					if(list.Count > 2)
					{
						foreach(GameObject block in list)
						{
							block.transform.DOPunchScale(new Vector3(0.5f,0.5f,0.5f),0.5f,0,0f);
						}
						break;
					}
				}
				else
				{
					list = CheckPossibleMove(b.GetComponent<M3_BlockControll>().y,b.GetComponent<M3_BlockControll>().x
					                         ,b.GetComponent<M3_BlockControll>().y, b.GetComponent<M3_BlockControll>().x - 1);
					if(list.Count > 2)
					{
						foreach(GameObject block in list)
						{
							block.transform.DOPunchScale(new Vector3(0.5f,0.5f,0.5f),0.5f,0,0f);
						}
						break;
					}
					
				}
			}
			spawnBomb = hintBomb;
			spawnHourglass = hintHourglass;
			showPossibleMovesTimer = 5;

			}
		}
	}
	/// <summary>
	/// Deactivates the block after the destroy animation time, leaving it in its pool for reuse.
	/// </summary>
	public IEnumerator DestroyTile(GameObject block)
	{
		yield return new WaitForSeconds(destroyTime);
				block.SetActive(false);
	}

	/// <summary>
	/// Plays the bomb sound 0.757 s after it starts.
	/// </summary>
	public IEnumerator EndingSound()
	{
		yield return new WaitForSeconds(0.757f);
		bombSound.Play();
	}

}
