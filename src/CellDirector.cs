/*
 * Runs one round of the cell-eating game. It lays a square grid over the play area, deals a fixed
 * array of AI cells into it, and each frame moves the player and the live AI cells, respawning any
 * that die. LateUpdate then checks what the player touches and applies eating awards, power-ups or
 * death. On a level change it rescales the cell cap, refreshes each live cell and periodically
 * rebalances levels through EnforceWorldRules. totalCells is the shared tally of live cells that
 * the kill and respawn paths keep in step with the cap, and arrows point at the nearest prey.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;

public class CellDirector : MonoBehaviour {

	public Camera camera;
	public GameObject playerObject;
	public GameObject touchObject;
	public UVScrolledBackground background;
	public CellArrow[] arrows;
	public CellPowerupArrow powerupArrow;

	/// <summary>
	/// Countdown of level changes until EnforceWorldRules runs again; that method resets it to
	/// enforceRulesEvery.
	/// </summary>
	private int toNextEnforce;
	/// <summary>
	/// Frame countdown until SetupArrows; it fires once the value drops below zero, so every
	/// recalculateArrowsEvery + 1 frames.
	/// </summary>
	private int toNextArrowRecalculate;
	/// <summary>
	/// Scratch buffer for SetupArrows, sized to cellsCount in Awake so it can hold every cell at
	/// once.
	/// </summary>
	private KeyValuePair<float, CellGame.AICell>[] allPrey;

	public int cellsCount = 100;
	public int minCellsCount = 200;
	public int gridSize = 4;
	public float gameAreaSize = 4000;
	public float levelScaleDiff = 0.2f;
	public float levelSpeedDifference = 1f;
	public float minimumScale = 0.05f;
	public float eatingAward = 0.4f;
	public float pointsPerLevel = 300;
	public int baseLevelScale = 5;
	public int minimumLevelDiff = 3;
	public int maximumLevelDifference = 5;
	public int enforceRulesEvery = 4;
	public int recalculateArrowsEvery = 5;
	public float minSeeDistance = 100;
	public float maxSeeDistance = 200;
	public float seekDistance = 30;
	public float minFOV = 30;
	public float maxFOV = 90;
	public float maxSteeringForce = 250;
	public float levelMassDiff = 0.2f;
	public float maximumChaseTime = 5;
	public float chaseCooldownTime = 1f;
	public float enemyLevelUpProability = 0.8f;
	public float moveSpeed = 10;
	public float boostMoveMultiplier = 1.4f;

	public Image powerUpProgress;

	/// <summary>
	/// Cap on live AI cells; RespawnCell refuses to revive a cell once totalCells reaches it, and
	/// EnforceWorldRules trims down to it.
	/// </summary>
	private int currentMaxCellCount;
	/// <summary>
	/// Number of AI cells counted as alive; kill paths decrement it before respawning so
	/// RespawnCell sees the freed slot.
	/// </summary>
	private int totalCells = 0;

	/// <summary>
	/// Per clip, how many cells currently want that sound playing; ManageCellSounds derives slot
	/// volume from it.
	/// </summary>
	private Dictionary<AudioClip, int> currentSounds = new Dictionary<AudioClip, int>();

	internal CellGame.PlayerCell player;
	internal CellGame.AICell[] cells;

	private ObjectsPool[] pools;

	public AudioSource[] SoundSlots;

	private bool paused = false;

	/// <summary>
	/// Camera frustum planes, recomputed each Update after the player moves the camera, used for
	/// on-screen tests.
	/// </summary>
	internal Plane[] cameraPlanes;

	private float playerStartScale;
	private float remainingPowerUpTime;
	private CellPowerUp.PowerUpEffect currentPowerUpEffect;
	private float totalPowerUpTime;
	private int additionalPoints;

	/// <summary>
	/// Set on touching a deadly object; LateUpdate skips all contact checks while it is true.
	/// </summary>
	private bool died = false;

	internal GridCell[] grid;

	public void Awake()
	{
		pools = GetComponentsInChildren<ObjectsPool>();
		// Cells are allocated once here and reused; respawns only reinitialise them.
		cells = new CellGame.AICell[cellsCount];

		for (int i = 0; i < cellsCount; i++)
		{
			cells[i] = new CellGame.AICell();
		}

		player = new CellGame.PlayerCell();
		player.assignedGameObject = playerObject;

		grid = new GridCell[gridSize * gridSize];

		playerCollisionMask = LayerMask.GetMask("Enemies", "Interactive");

		allPrey = new KeyValuePair<float, CellGame.AICell>[cellsCount];
	}

	public void Start()
	{
		cameraPlanes = GeometryUtility.CalculateFrustumPlanes(camera);
		Vector3 cameraPos = camera.transform.position;
		cameraPos.x = 0;
		cameraPos.y = 0;
		camera.transform.position = cameraPos;

		paused = false;
		died = false;

		player.Initialize();
		player.OnLevelUp(this);
		playerStartScale = playerObject.transform.localScale.x;

		currentMaxCellCount = cellsCount;
		totalCells = 0;

		// Grid squares are laid out row by row from (-gameAreaSize, -gameAreaSize), so id = row *
		// gridSize + column. Example: gameAreaSize 4000 and gridSize 4 give 2000-unit squares with
		// ids 0 to 15.
		float cellSize = gameAreaSize * 2 / gridSize;
		float x = -gameAreaSize;
		float y = -gameAreaSize;
		for (int i = 0; i < grid.Length; i++)
		{
			grid[i] = new GridCell(i, new Rect(x, y, cellSize, cellSize));
			x += cellSize;
			if (x >= gameAreaSize)
			{
				x = -gameAreaSize;
				y += cellSize;
			}
		}

		// Cells are dealt evenly first: 100 cells over 16 squares gives cellsPerGrid 6, so 96 fill
		// the grid and the 4 left over go to a randomly chosen square and onward from it. Each
		// placement bumps totalCells here, because the grid-taking RespawnCell does not.
		int gridCellCount = gridSize * gridSize;
		int cellsPerGrid = cells.Length / gridCellCount;
		int cellsToAssign = cellsPerGrid;
		int gridIndex = 0;
		foreach (var cell in cells)
		{
			RespawnCell(grid[gridIndex], cell, true);
			++totalCells;
			if (--cellsToAssign <= 0)
			{
				++gridIndex;
				if (gridIndex >= grid.Length)
				{
					gridIndex = UnityEngine.Random.Range(0, grid.Length);
				}
				else
				{
					cellsToAssign = cellsPerGrid;
				}
			}
		}

		// Trims and rebalances the fresh population and primes toNextEnforce;
		// toNextArrowRecalculate of 0 makes the first Update build the arrows.
		EnforceWorldRules();
		toNextArrowRecalculate = 0;
		// -1 marks no active power-up, since Update only handles positive remaining time.
		remainingPowerUpTime = -1f;
		powerUpProgress.fillAmount = 1;
		powerUpProgress.transform.parent.gameObject.SetActive(false);

		additionalPoints = 0;
	}

	/// <summary>
	/// Maps the game's stars and difficulty lerp to a band of width 0.2 starting at 0.2 times that
	/// level, with difficulty (clamped 0 to 1 by Mathf.Lerp) picking the point. Example: stars plus
	/// lerp plus 1 equal to 2 gives 0.4 for difficulty 0 and 0.6 for difficulty 1.
	/// </summary>
	public float GetCellDifficulty(float difficulty)
	{
		var currentGame = IslandsManager.Instance.currentGameObject;

		float difficultyLevel = (currentGame.GetStars() + currentGame.GetDifficultyLerp(-1, 1) + 1);
		float k = 0.20f;
		float c = k * difficultyLevel;

		return Mathf.Lerp(c, c + k, difficulty);
	}

	void UpdateArrowsScale()
	{
		// Arrow radius follows the player's size and reaches 1 at a scale of about 0.83; scale 0.5
		// gives 0.6.
		float enabledArrowScale = Mathf.Min(1, 1.2f * playerObject.transform.localScale.x);
		
		foreach (var arrow in arrows)
		{
			arrow.radiusScale = enabledArrowScale;
		}

		powerupArrow.radiusScale = enabledArrowScale;
	}

	void SetupArrows()
	{
		int count = 0;
		foreach (var cell in cells)
		{
			if (cell.aiType != CellGame.AICell.AIType.Prey)
				continue;
			if (cell.assignedGameObject == null || !cell.assignedGameObject.activeSelf)
				continue;

			// Keyed by squared distance, which orders the same as true distance without a square
			// root.
			allPrey[count++] = new KeyValuePair<float, CellGame.AICell>((player.position - cell.position).sqrMagnitude, cell);
		}
		// Only the first count entries are sorted; anything past them is left over from earlier
		// calls and ignored.
		Array.Sort(allPrey, 0, count, new PreyComparer());

		for (int i = 0; i < arrows.Length; ++i)
		{
			var arrow = arrows[i];
			// Arrows beyond the number of prey found are hidden.
			if (i >= count)
			{
				arrow.gameObject.SetActive(false);
				continue;
			}
			// Arrows take prey nearest first.
			arrow.target = allPrey[i].Value;
			arrow.gameObject.SetActive(true);
			arrow.Update();
		}

		toNextArrowRecalculate = recalculateArrowsEvery;
	}

	/// <summary>
	/// Returns a square one step away, horizontally or vertically with equal chance, stepping
	/// inward at the edges. Example with gridSize 4: id 7 is row 1, column 3, so a horizontal move
	/// must go to column 2, giving id 6.
	/// </summary>
	internal GridCell GetRandomGridCell(GridCell currentCell)
	{
		GridCell newCell;
		int row = currentCell.id / gridSize;
		int column = currentCell.id - row * gridSize;

		if (UnityEngine.Random.Range(0f, 1f) > 0.5f)
		{
			if (column == 0)
			{
				++column;
			}
			else if (column + 1 == gridSize)
			{
				--column;
			}
			else
			{
				if (UnityEngine.Random.Range(0f, 1f) > 0.5f)
				{
					++column;
				}
				else
				{
					--column;
				}
			}
		}
		else
		{
			if (row == 0)
			{
				++row;
			}
			else if (row + 1 == gridSize)
			{
				--row;
			}
			else
			{
				if (UnityEngine.Random.Range(0f, 1f) > 0.5f)
				{
					++row;
				}
				else
				{
					--row;
				}
			}
		}
		newCell = grid[column + (row * gridSize)];

		return newCell;
	}

	/// <summary>
	/// One square of the spawn grid with object counters; GetTotalObjects counts objects moving in
	/// as present and objects moving out as gone.
	/// </summary>
	public class GridCell
	{
		public Rect area;
		public int id;

		public int curentObjects;
		public int movingInObjects;
		public int movingOutObjects;

		public GridCell(int id, Rect area)
		{
			this.id = id;
			this.area = area;

			curentObjects = 0;
			movingInObjects = 0;
			movingOutObjects = 0;
		}

		public int GetTotalObjects()
		{
			return curentObjects + movingInObjects - movingOutObjects;
		}

		public Vector2 RandomPosition()
		{
			return new Vector2(area.x + UnityEngine.Random.Range(0, area.width), area.y + UnityEngine.Random.Range(0, area.height));
		}
	}

	public void Update()
	{
		if (paused)
			return;

		float dt = Time.deltaTime;
		// Only the player's step is scaled by Boost; AI cells keep the real frame time.
		float playerDeltaTime = dt;
		
		bool freeze = false;
		bool attack = false;

		// Freeze skips all AI updates and Attack is handed to each cell's Update; the countdown
		// uses real time, so Boost does not shorten itself.
		if (remainingPowerUpTime > 0)
		{
			switch (currentPowerUpEffect)
			{
				case CellPowerUp.PowerUpEffect.Boost:
					playerDeltaTime *= boostMoveMultiplier;
					break;
				case CellPowerUp.PowerUpEffect.Freeze:
					freeze = true;
					break;
				case CellPowerUp.PowerUpEffect.Attack:
					attack = true;
					break;
			}

			remainingPowerUpTime -= dt;
			if (remainingPowerUpTime <= 0)
			{
				powerUpProgress.transform.parent.gameObject.SetActive(false);
			}
			else
			{
				// Example: 6 of 8 seconds left shows a 0.75 fill.
				powerUpProgress.fillAmount = remainingPowerUpTime / totalPowerUpTime;
			}
		}

		// The position before the move lets the background scroll by the player's displacement,
		// reversed.
		Vector2 playerBackup = player.position;

		player.Update(playerDeltaTime, this);

		UpdateArrowsScale();

		// Recomputed after player.Update because that call moves the camera onto the player.
		cameraPlanes = GeometryUtility.CalculateFrustumPlanes(camera);

		if (!freeze)
		{
			foreach (var cell in cells)
			{
				if (cell.alive)
				{
					cell.Update(dt, this, attack);
					if (!cell.alive)
					{
						// Decremented before respawning so the cap check in RespawnCell counts
						// this cell as free.
						--totalCells;
						RespawnCell(cell, false);
					}
				}
			}
		}

		background.Move(playerBackup - (Vector2)player.position);

		if (--toNextArrowRecalculate < 0)
		{
			SetupArrows();
		}
	}

	/// <summary>
	/// A new pickup replaces any running effect and refills the bar; totalPowerUpTime keeps the
	/// full length for the fill ratio.
	/// </summary>
	void ActivatePowerup(CellPowerUp powerup)
	{
		remainingPowerUpTime = powerup.currentParam;
		totalPowerUpTime = remainingPowerUpTime;
		currentPowerUpEffect = powerup.currentEffect;

		powerUpProgress.transform.parent.gameObject.SetActive(true);
		powerUpProgress.fillAmount = 1;
	}

	/// <summary>
	/// Layers searched for the player's contacts, set in Awake.
	/// </summary>
	private LayerMask playerCollisionMask;

	public void LateUpdate()
	{
		if (!died)
		{
			// Contact radius is the player's collider radius times its current scale.
			float scale = playerObject.transform.localScale.x;
			float distance = player.radius * scale;
			float newDistance = distance;
			float newDistanceSqr = newDistance * newDistance;

			// Records the level before any eating this frame.
			player.previousLevel = player.level;
			var everything = Physics2D.OverlapCircleAll(player.position, distance, playerCollisionMask);
			if (everything.Length > 0)
			{
				bool changed = false;
				foreach (var other in everything)
				{
					if (other.gameObject.CompareTag("Interactive"))
					{
						// The overlap only means the colliders touch; an object is taken only once
						// its centre lies inside the player's radius.
						if ((other.transform.position - player.position).sqrMagnitude > newDistanceSqr)
							continue;

						var cellBehaviour = other.gameObject.GetComponent<CellBehaviour>();
						if (cellBehaviour != null)
						{
							var cell = cellBehaviour.cell as CellGame.AICell;
							// Award falls from eatingAward to 0 as the floored level gap grows
							// from minimumLevelDiff to maximumLevelDifference, clamped both ways.
							// Example with 3, 5 and 0.4: a gap of 3 or less gives 0.4, 4 gives
							// 0.2, 5 or more gives 0.
							int difference = Mathf.FloorToInt(player.level - cell.level);
							var diffLerp = Mathf.InverseLerp(minimumLevelDiff, maximumLevelDifference, difference);
							float award = Mathf.Lerp(eatingAward, 0, diffLerp);
							player.level += award;
							changed = true;
							if (cell != null)
							{
								--totalCells;
								cell.Kill();
								RespawnCell(cell, false);
							}
						}
						else
						{
							var currentGame = IslandsManager.Instance.currentGameObject; 
							var powerup = other.gameObject.GetComponent<CellPowerUp>();
							string powerupText = null;

							if (powerup != null)
							{
								switch (powerup.currentEffect)
								{
									case CellPowerUp.PowerUpEffect.Boost:
										powerupText = "boost";
										ActivatePowerup(powerup);
										break;
									case CellPowerUp.PowerUpEffect.Freeze:
										powerupText = "freeze";
										ActivatePowerup(powerup);
										break;
									case CellPowerUp.PowerUpEffect.Points:
										powerupText = "points";
										// Points also go into additionalPoints so the level-based
										// score rebuild below keeps them.
										additionalPoints += (int)powerup.currentParam;
										currentGame.ChangeScore((int)powerup.currentParam);
										break;
									case CellPowerUp.PowerUpEffect.Attack:
										powerupText = "attack";
										ActivatePowerup(powerup);
										break;
								}

								powerup.OnEaten();
								if (!string.IsNullOrEmpty(powerupText))
								{
									currentGame.ShowText(TranslationManager.Instance.GetTranslation("cell", powerupText), new Vector3(0, 0, 0), duration: 1f);
								}
							}
						}
					}
					else if (other.gameObject.CompareTag("Deadly"))
					{
						// A deadly object must come within three quarters of its own scaled
						// collider radius of the player's centre, leaving leeway at its rim.
						var collider = other.gameObject.GetComponent<CircleCollider2D>();
						var scaler = other.gameObject.transform.localScale.x * collider.radius * 0.75f;
						float distSqr = scaler * scaler;
						if ((other.transform.position - player.position).sqrMagnitude > distSqr)
							continue;
						
						// The coroutine is started by name, so it must match the IEnumerator
						// method; died stops further contact checks while the game ends 0.2 s
						// later.
						StartCoroutine("KillAndEnd");
						SoundSlots[4].Play ();
						died = true;
					}
				}

				if (changed)
				{
					// Score is rebuilt from level each time. Example: level 2.4 at 300 points per
					// level plus 100 bonus points gives 820.
					IslandsManager.Instance.currentGameObject.SetScore(Mathf.FloorToInt(player.level * pointsPerLevel) + additionalPoints);

					player.OnLevelUp(this);
					PlayerLevelChanged();
					// Arrows are rebuilt at once since an eaten prey may have been a target.
					SetupArrows();
				}
			}
		}
	}

	private IEnumerator KillAndEnd()
	{
		yield return new WaitForSeconds(0.2f);
		
		IslandsManager.Instance.currentGameObject.EndGame(false);
	}

	void PlayerLevelChanged()
	{
		// The cap moves from cellsCount toward minCellsCount as the player's scale goes from its
		// start scale to 1. Example: start 0.1, now 0.55, with 100 and 200 gives 150.
		currentMaxCellCount = Mathf.RoundToInt(Mathf.Lerp(cellsCount, minCellsCount, Mathf.InverseLerp(playerStartScale, 1, playerObject.transform.localScale.x)));

		foreach (var cell in cells)
		{
			if (cell.alive)
			{
				// Each live cell reruns AssignGameObject without reset against the new player
				// state; any it leaves dead are respawned.
				cell.AssignGameObject(cell.assignedGameObject, this, reset:false, canSpawnInVisibleArea:true);
				if (!cell.alive)
				{
					--totalCells;
					RespawnCell(cell, false);
				}
			}
		}

		// Rules are enforced on every (enforceRulesEvery + 1)th level change.
		if (--toNextEnforce < 0)
		{
			EnforceWorldRules();
		}
	}

	/// <summary>
	/// Trims the population to the cap, then relevels off-screen cells so some sit below and some
	/// above the player's level.
	/// </summary>
	void EnforceWorldRules()
	{
		if (totalCells > currentMaxCellCount)
		{
			// Number of surplus cells to remove.
			int count = totalCells - currentMaxCellCount;
			// Victims are drawn at random and only live off-screen ones count, so drawing repeats
			// until enough are removed.
			while (count > 0)
			{
				var cell = cells[UnityEngine.Random.Range(0, cells.Length)];
				if (cell.alive && !cell.IsVisible(cameraPlanes))
				{
					cell.Kill();
					--totalCells;
					--count;
				}
			}
		}

		int preyCount = 0;
		int predatorCount = 0;
		foreach (var cell in cells)
		{
			if (cell.alive)
			{
				if (cell.aiType == CellGame.AICell.AIType.Prey)
				{
					++preyCount;
				}
				else if (cell.aiType == CellGame.AICell.AIType.Predator)
				{
					++predatorCount;
				}
			}
		}

		// When fewer prey are alive than 30% of the cap, up to that shortfall of off-screen
		// predators move to between 2 * minimumLevelDiff and minimumLevelDiff below the player,
		// e.g. 4 to 7 at level 10 with 3. idx carries over between iterations, so each cell is
		// tried at most once.
		int minimumPredators = Mathf.CeilToInt(currentMaxCellCount * 0.3f);
		if (preyCount < minimumPredators)
		{
			var type = CellGame.AICell.AIType.Predator;
			int idx = 0;
			int max = minimumPredators - preyCount;
			for (int i = 0; i < max; ++i)
			{
				while (idx < cells.Length)
				{
					var cell = cells[idx++];
					if (cell.alive && cell.aiType == type && !cell.IsVisible(cameraPlanes))
					{
						cell.level = UnityEngine.Random.Range(player.level - 2 * minimumLevelDiff, player.level - minimumLevelDiff);
						cell.AssignGameObject(cell.assignedGameObject, this, reset:false, canSpawnInVisibleArea:false);
						break;
					}
				}
			}
		}

		// The threshold is 40% of the cap plus up to 20% from GetCellDifficulty(0), clamped by
		// Mathf.Lerp. Example: cap 100 with a difficulty value of 0.4 gives ceil(100 * 0.48) = 48.
		int minimumPreys = Mathf.CeilToInt(currentMaxCellCount * (0.40f + Mathf.Lerp(0, 0.20f, GetCellDifficulty(0))));

		if (predatorCount < minimumPreys)
		{
			var type = CellGame.AICell.AIType.Prey;
			int idx = 0;
			int max = minimumPreys - predatorCount;
			for (int i = 0; i < max; ++i)
			{
				while (idx < cells.Length)
				{
					var cell = cells[idx++];
					if (cell.alive && cell.aiType == type && !cell.IsVisible(cameraPlanes))
					{
						// Chosen prey move to between minimumLevelDiff and 4 * minimumLevelDiff
						// above the player, e.g. 13 to 22 at level 10.
						cell.level = UnityEngine.Random.Range(player.level + minimumLevelDiff, player.level + 4 * minimumLevelDiff);
						cell.AssignGameObject(cell.assignedGameObject, this, reset:false, canSpawnInVisibleArea:false);
						break;
					}
				}
				// When the scan reaches the end, the remaining iterations restart it from the
				// first cell.
				if (idx >= cells.Length)
				{
					idx = 0;
					type = CellGame.AICell.AIType.Prey;
				}
			}
		}

		toNextEnforce = enforceRulesEvery;
	}

	/// <summary>
	/// Gives a dead cell a fresh spot in a random square, unless the cap is reached, in which case
	/// it stays dead and uncounted.
	/// </summary>
	void RespawnCell(CellGame.AICell cell, bool gameStart)
	{
		if (totalCells >= currentMaxCellCount)
			return;

		GridCell cellGrid;
		cellGrid = grid[UnityEngine.Random.Range(0, grid.Length)];

		RespawnCell(cellGrid, cell, gameStart);

		++totalCells;
	}

	void RespawnCell(GridCell grid, CellGame.AICell cell, bool gameStart)
	{
		// Each attempt rerolls position, heading, difficulty on a normal spread over 0 to 1, and a
		// level from 4 below to 6 above the player.
		cell.position = grid.RandomPosition();
		cell.direction = UnityEngine.Random.insideUnitCircle.normalized;
		cell.difficulty = RandomFromDistribution.RandomRangeNormalDistribution(0, 1, RandomFromDistribution.ConfidenceLevel_e._80);
		cell.level = RandomFromDistribution.RandomRangeNormalDistribution(-4, 6, RandomFromDistribution.ConfidenceLevel_e._90) + player.level;

		cell.alive = true;
		grid.curentObjects++;
		SpawnRepresenation(grid, cell, gameStart);

		// A cell landing within both radii plus 300 units of the player is killed; any dead cell
		// then has the square's counter undone and is retried in the same square, recursing until
		// one placement stays alive.
		if (cell.alive)
		{
			float scale = cell.assignedGameObject.transform.localScale.x * cell.radius;
			float playerScale = player.radius * playerObject.transform.localScale.x;
			float minDistance = scale + playerScale + 300;

			if ((cell.position - player.position).sqrMagnitude <= minDistance * minDistance)
			{ 
				cell.Kill();
			}
		}

		if (!cell.alive)
		{
			grid.curentObjects--;
			RespawnCell(grid, cell, gameStart);
		}
	}

	void SpawnRepresenation(GridCell grid, CellGame.AICell cell, bool gameStart)
	{
		// The object comes from a random pool, and gameStart is passed as the only case allowing a
		// spawn inside the camera view.
		var pool = pools[UnityEngine.Random.Range(0, pools.Length)];
		var go = pool.Spawn();
		go.GetComponent<CellBehaviour>().director = this;
		cell.AssignGameObject(go, this, reset:true, canSpawnInVisibleArea:gameStart, gridCell:grid);
	}

	/// <summary>
	/// Reference-counts cells per clip. A slot already holding a clip of that name is reused,
	/// otherwise the first idle slot. Volume is 0.7 plus 0.1 per instance, capped at 1: two give
	/// 0.9. At zero or below the slot stops and the count clamps to 0; with no slot found the count
	/// is still stored.
	/// </summary>
	public void ManageCellSounds(CellBehaviour obj, bool addInstance)
	{
		// Ignored while paused; ResumeGame rebuilds every count.
		if (paused)
			return;

		int increaser = addInstance ? 1 : -1;
		
		if (!currentSounds.ContainsKey(obj.cellsound))
		{
			currentSounds[obj.cellsound] = 0;
		}

		int count = currentSounds[obj.cellsound] + increaser;
		AudioSource slot = null;
		var currentSlot = SoundSlots.FirstOrDefault(asrc => asrc.clip != null && asrc.clip.name == obj.cellsound.name);
		if (null == currentSlot)
		{
			currentSlot = SoundSlots.FirstOrDefault(asrc => !asrc.isPlaying);
		}

		slot = currentSlot;

		if (slot != null)
		{
			if (count > 0)
			{
				slot.clip = obj.cellsound;
				slot.Play();
				slot.volume = Mathf.Min(1f, 0.7f + count * 0.1f);
			}
			else
			{
				slot.Stop();
				count = 0;
			}
		}
		
		currentSounds[obj.cellsound] = count;
	}

	/// <summary>
	/// Despawns pooled objects and reruns Start, leaving the round paused with touchObject shown.
	/// </summary>
	private void RestartGame()
	{
		foreach (var p in pools)
		{
			p.KillAll();
		}
		currentSounds.Clear();
		Start();
		PauseGame();

		touchObject.SetActive(true);

		died = false;
	}

	private void PauseGame()
	{
		paused = true;
		// Dropping the tracked finger keeps the player from steering toward a stale touch after
		// the pause.
		player.ResetTouch();
	}

	private void ResumeGame()
	{
		paused = false;
		// Sound counts are rebuilt from scratch from cells whose sprites are on screen.
		currentSounds.Clear();
		foreach (var source in SoundSlots)
			source.Stop();
		foreach (var cell in FindObjectsOfType<CellBehaviour>())
		{
			if (cell.GetComponent<SpriteRenderer>().isVisible)
			{
				ManageCellSounds(cell, true);
			}
		}
	}

	private void EndGame()
	{
		PauseGame(); 
	}

	private class PreyComparer : IComparer<KeyValuePair<float, CellGame.AICell>>
	{
		/// <summary>
		/// Ascending squared distance, so the nearest prey come first.
		/// </summary>
		public int Compare(KeyValuePair<float, CellGame.AICell> x, KeyValuePair<float, CellGame.AICell> y)
		{
			return x.Key.CompareTo(y.Key);
		}
	}
}
