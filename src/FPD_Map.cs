/*
 * Runs a firefighting round on a 3 by 3 grid in Unity. Fires sit on cells, spread once their scale
 * passes a limit, and wear down the window at their cell, while the player swipes to move a
 * fireman between cells, and the car too on horizontal swipes. Start only sets up; a round begins
 * when ResumeGame calls RestartGame, which resets state and calls ReInit, which clears spawned
 * objects, rebuilds the FPD_PathSystem grid and calls GenerateMap to place fires and windows and
 * start the spawn timers. Each running frame, Update drives the FPD_Fader, turns timer flags into
 * spawn bursts, spreads or removes fires, damages windows and scales the health bar. The Map utils
 * convert between grid cells, local pixel space and world space, with map row 0 at the top.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Satsuma;


public class FPD_Map : MonoBehaviour
{
	
	/// <summary>
	/// Size of one grid cell in local units: mMapSize divided by Width and Height, e.g. 600/3 = 200
	/// by 845/3 ≈ 281.67.
	/// </summary>
	private Vector2 mFireSize;
	/// <summary>
	/// Half a cell; MapToWorld adds it when center is true, so objects land in the middle of a cell
	/// rather than at its top-left corner.
	/// </summary>
	private Vector2 mFireCenterOffset;
	/// <summary>
	/// Local extent of the grid; WorldToLocal and LocalToWorld shift by half of it, so
	/// transform.position is the grid's centre.
	/// </summary>
	private Vector2 mMapSize;
	/// <summary>
	/// Cell the fireman is on or heading to; MoveFireman sets it as the move starts, and swipes
	/// test its neighbours.
	/// </summary>
	private FPD_Map.Point mFiremanMapPosition;
	
	/// <summary>
	/// 3 by 3 gives 9 cells, the count that spawnFireDelay, spawnFire and SpawnGrandma compare
	/// mObstacles.Count against.
	/// </summary>
	private int Width = 3;
	private int Height = 3;
	
	
	/// <summary>
	/// Burning cells mapped to fire objects taken from mObstaclesPool; AddObstacle keeps at most
	/// one fire per cell.
	/// </summary>
	private Dictionary<FPD_Map.Point, GameObject> mObstacles = new Dictionary<FPD_Map.Point, GameObject>();
	/// <summary>
	/// One window per cell, keyed by the same Point as fires so DamageWindows can find the window
	/// under a fire; entries are dropped when health reaches zero.
	/// </summary>
	private Dictionary<FPD_Map.Point, GameObject> windows = new Dictionary<FPD_Map.Point, GameObject>();
	public List<GameObject> bricks = new List<GameObject>();
	public List<GameObject> pointers = new List<GameObject>();
	public List<GameObject> humans = new List<GameObject>();
	
	public FPD_Fireman Fireman;
	public FPD_Fireman Car;
	public GameObject Window;
	public GameObject Fire;
	public GameObject[] Elements = new GameObject[3];
	public GameObject[] people = new GameObject[3];
	public GameObject Pointer;
	
	public float initialBrickSpawnRate = 7.0f;
	public float initialPersonSpawnRate = 15.0f;
	public uint InitialFires = 3;
	public float initialFireScale = 10.0f;
	/// <summary>
	/// A fire whose scale exceeds initialFireScale plus this value (10 + 15 = 25 by default) is
	/// clamped and tries to spread.
	/// </summary>
	public float maxiumFireSizeOffest = 15.0f;
	
	private float currentBrickSpawnRate;
	private float currentPersonSpawnRate;
	/// <summary>
	/// Raised by the timer coroutines and consumed by Update, which starts delayObj; delayObj
	/// clears the flag again.
	/// </summary>
	private bool createBrick;
	private bool createPerson;
	private float currentFireSpawnDelay;
	private float initialFireSpawnDelay = 10.0f;
	/// <summary>
	/// Duration passed to GoTo for both fireman and car moves.
	/// </summary>
	private float delay = 0.8f;
	
	
	/// <summary>
	/// Full health bar height, read once in Start; reduceHealth shrinks the bar by the share of
	/// window health lost.
	/// </summary>
	private float hpHeight;
	private float windowsHealth;
	private float windowsHealthMax;
	private Vector2 swipeCoord;
	public GameObject Healthbar;
	
	/// <summary>
	/// Lets ResumeGame start a round only once.
	/// </summary>
	private bool beginning;
	
	private ObjectsPool mObstaclesPool;
	
	/// <summary>
	/// Starting world positions captured in Start and restored by RestartGame.
	/// </summary>
	private Vector2 CarTransform;
	private Vector2 FiremanTransform;
	
	private FPD_PathSystem mPathSystem;
	private FPD_Fader mFader;
	
	
	/// <summary>
	/// Only measures and builds helpers; no round starts until ResumeGame runs RestartGame.
	/// </summary>
	void Start()
	{
		hpHeight = Healthbar.GetComponent<RectTransform>().GetHeight();
		
		mMapSize = new Vector2(600, 845);
		mFireSize = new Vector2(mMapSize.x / Width, mMapSize.y / Height);    
		mFireCenterOffset = mFireSize * 0.5f;
		
		mPathSystem = new FPD_PathSystem();
		mFader = new FPD_Fader();
		
		CarTransform = Car.transform.position;
		FiremanTransform = Fireman.transform.position;
		
		Utils.SetupCameraForHorizontallCliping(0.5625f);
		
		
		mObstaclesPool = GetComponent<ObjectsPool>();
		
		
		beginning = true;
	}
	
	
	/// <summary>
	/// Resets everything a round changes, then calls ReInit to rebuild the board.
	/// </summary>
	private void RestartGame()
	{
		StopAllCoroutines();
		
		currentBrickSpawnRate = initialBrickSpawnRate;
		currentPersonSpawnRate = initialPersonSpawnRate;
		currentFireSpawnDelay = initialFireSpawnDelay;
		
		Healthbar.GetComponent<RectTransform>().SetHeight(hpHeight);
		
		createBrick = false;
		createPerson = false;
		
		Fireman.health = 100;
		// The car is hidden here and shown again by GenerateMap.
		Car.gameObject.SetActive(false);
		
		Fireman.gameObject.GetComponentInChildren<ParticleSystem>().Stop();
		
		Fireman.transform.position = FiremanTransform;
		// Recomputed from the restored world position so the first MoveFireman in ReInit animates
		// from the right cell.
		mFiremanMapPosition = WorldToMap(FiremanTransform);
		
		Car.transform.position = CarTransform;
		ReInit();
	}
	
	
	private void ResumeGame()
	{
		// Outside the tutorial the first call restarts the round; later calls do nothing because
		// beginning is cleared.
		if(!IslandsManager.Instance.currentGameObject.isPlayingTutorial)
		{
			if(beginning)
			{
				RestartGame();
				beginning = false;
			}
		}
		
	}
	
	
	
	private void ContinueGame()
	{
		// ClearObstacles(true) goes through ReInit, so this rebuilds the whole board, not only the
		// fires.
		ClearObstacles(true);
	}
	
	private void ReInit()
	{
		// Stopping coroutines first halts pending timers and any delayObj burst in progress, so no
		// new bricks or people are added while the lists below are emptied.
		StopAllCoroutines();
		createBrick = false;
		createPerson = false;

		foreach(GameObject brick in bricks)
		{
			Destroy(brick);
		}
		bricks.Clear();
		
		foreach(GameObject pointer in pointers)
		{
			Destroy(pointer);
		}
		pointers.Clear();
		
		foreach(GameObject human in humans)
		{
			Destroy(human);
		}
		humans.Clear();
		
		foreach(KeyValuePair<FPD_Map.Point, GameObject> windows in windows)
		{
			Destroy(windows.Value.gameObject);
		}
		windows.Clear();
		
		// Must pass false: true would call ReInit again and recurse without end.
		ClearObstacles(false);
		
		// Rebuilds the cell set that GetMapPoints, and so every on-grid test in this class, reads.
		mPathSystem.Init(Width, Height);
		GenerateMap();
		
		// Built after GenerateMap so the starting fires fade in together with the car.
		List<GameObject> fadeTargets = new List<GameObject>(mObstacles.Values);
		fadeTargets.Add(Car.gameObject);
		
		// The callback runs when the fade ends, 0.7 s after this call; the fader only advances in
		// Update while the game is running.
		mFader.FadeIn(fadeTargets, 0.5f, () => {
			
			MoveFireman(new FPD_Map.Point(1, 2), false);
			
		}, 0.2f);
		
	}
	
	
		
	
	
	
	private void GenerateMap()
	{
		if(!Car.gameObject.activeSelf)
		{
			Car.gameObject.SetActive(true);
		}

		var allCellsShuffled = mPathSystem.GetMapPoints().ToList();
		allCellsShuffled.Shuffle();
		
		// Takes the first InitialFires shuffled cells, so InitialFires must not exceed the 9 cells
		// or indexing throws.
		for(int i = 0; i < InitialFires; ++i)
		{
			
			AddObstacle(allCellsShuffled[i], false);
		}
		
		// Example: with 2 stars, bricks wait 7 + 1 = 8 s and persons 15 + 2 = 17 s; Update
		// recomputes both on its first running frame.
		currentBrickSpawnRate = initialBrickSpawnRate + (0.5f)*IslandsManager.Instance.currentGameObject.GetStars();
		currentPersonSpawnRate = initialPersonSpawnRate + (1)*IslandsManager.Instance.currentGameObject.GetStars();
		
		createWindows();
		
		windowsHealthMax = 0;
		foreach(KeyValuePair<FPD_Map.Point, GameObject> windows in windows)
		{
			// This total is the 100% mark for the health bar. It is reset before being summed here.
			windowsHealthMax += windows.Value.GetComponent<FPD_Window>().health;
		}
		
		print(windowsHealthMax);
		
		
		
		
		
		// Started by name so StopCoroutine with the same string can stop them; StopAllCoroutines
		// in ReInit and RestartGame ends them all.
		StartCoroutine("spawnBrickDelay");
		
		StartCoroutine("spawnPersonDelay");
		
		StartCoroutine("spawnFireDelay");
		
		
	}
	
	// ------------
	// main stuff
	// ------------
	
	void Update()
	{
		if(IslandsManager.Instance.currentGameObject.isRunning)
		{
			if(mFader.OnAnim)
			{
				mFader.Update(Time.deltaTime);
			}
			
			
			// StartCoroutine runs delayObj up to its first yield at once, and delayObj clears the
			// flag before that yield, so each raised flag starts only one burst.
			if(createBrick == true)
			{
				StartCoroutine(delayObj("Brick")); 
			}
			
			if(createPerson == true)
			{
				StartCoroutine(delayObj("Person"));
			}
			
			SpreadFire();
			
			// Recomputed each running frame from stars; e.g. 2 stars gives bricks 7 − 6 = 1 s,
			// persons 15 + 4 = 19 s and fire 10 − 6 = 4 s. New values take effect on the next wait
			// started.
			currentBrickSpawnRate = initialBrickSpawnRate - IslandsManager.Instance.currentGameObject.GetStars()*3.0f;
			currentPersonSpawnRate = initialPersonSpawnRate + IslandsManager.Instance.currentGameObject.GetStars()*2.0f;
			currentFireSpawnDelay = initialFireSpawnDelay - IslandsManager.Instance.currentGameObject.GetStars()*3.0f;
			
			
			
			
			DamageWindows();
			
			if(windows.Count == 0)
			{
				EndMap(false);
			}
			
			reduceHealth();
			
			
		}
		
		
	}
	
	void reduceHealth()
	{
		float currentHealth = 0;
		float percentage = 0;
		float reduce = 0;
		
		foreach(KeyValuePair<FPD_Map.Point, GameObject> windows in windows)
		{
			currentHealth += windows.Value.GetComponent<FPD_Window>().health;
		}
		
		windowsHealth = currentHealth;
		// Example: with 300 max and 150 left, percentage is 50, reduce is 50 and the bar becomes
		// half of hpHeight. Depends on windowsHealthMax being above zero.
		percentage = (windowsHealth*100)/windowsHealthMax;
		reduce = 100 - percentage;
		
		Healthbar.GetComponent<RectTransform>().SetHeight(hpHeight - ((hpHeight*reduce)/100)); 
		
		
	}
	
 	/// <summary>
 	/// Unity calls this when a press lands on this object's collider; the position is kept for the
 	/// swipe test in OnMouseUp.
 	/// </summary>
 	private void OnMouseDown()
	{
		if(IslandsManager.Instance.currentGameObject.isRunning)
			swipeCoord = Input.mousePosition;
	}
	
	private void OnMouseUp()
	{
		if(IslandsManager.Instance.currentGameObject.isRunning)
		{
			if(IslandsManager.Instance.currentGameObject.isRunning)
			{
				Vector2 swipeCoord2 = Input.mousePosition;
				Vector2 c =  swipeCoord2 - swipeCoord;
				
				// The larger axis of the drag decides the direction. Example: press at (100,100)
				// and release at (40,120) gives c = (−60, 20), a move left.
				if(Mathf.Abs(c.x) > Mathf.Abs(c.y))
				{
					// A move happens only when the fireman isn't animating and the neighbour cell
					// is on the grid; horizontal moves also move the car.
					if(!Fireman.IsOnAnim && c.x < 0 && mPathSystem.GetMapPoints().ToList().Contains(mFiremanMapPosition + FPD_Map.Point.Left)) {
						MoveFireman(mFiremanMapPosition + FPD_Map.Point.Left, true);
					}
						
					if(!Fireman.IsOnAnim && c.x > 0 && mPathSystem.GetMapPoints().ToList().Contains(mFiremanMapPosition + FPD_Map.Point.Right)) {
						MoveFireman(mFiremanMapPosition + FPD_Map.Point.Right, true);
					}
				}
				else
				{
					// Screen y grows upward while map rows grow downward, so an upward drag moves
					// to Point.Up, row − 1.
					if(!Fireman.IsOnAnim && c.y > 0  && mPathSystem.GetMapPoints().ToList().Contains(mFiremanMapPosition + FPD_Map.Point.Up)) {
						MoveFireman(mFiremanMapPosition + FPD_Map.Point.Up, false);
					}
					
					if(!Fireman.IsOnAnim && c.y < 0 && mPathSystem.GetMapPoints().ToList().Contains(mFiremanMapPosition + FPD_Map.Point.Down)) {
						MoveFireman(mFiremanMapPosition + FPD_Map.Point.Down, false);
					}
					
				}
			}
		}
			
		
	}
	
	
	
	
	
	/// <summary>
	/// One wait per run; spawnFire starts a fresh run after each fire, so fires keep appearing
	/// every currentFireSpawnDelay seconds until all 9 cells burn, which ends the chain until
	/// GenerateMap starts it again.
	/// </summary>
	IEnumerator spawnFireDelay()
	{
		yield return new WaitForSeconds(currentFireSpawnDelay);
		if(mObstacles.Count < 9)
		{
			spawnFire();
		}
		else
		{
			StopCoroutine("spawnFireDelay");
		}
		
	}
	
	private void spawnFire()
	{
		
		if(mObstacles.Count < 9)
		{
				
			// With fewer than 9 fires at least one cell is free, so RandomElement gets a non-empty
			// list.
			List<FPD_Map.Point> freeTables = new List<FPD_Map.Point>();
			for(int i = 0; i < mPathSystem.GetMapPoints().ToList().Count; i++)
			{
				if(!mObstacles.ContainsKey(mPathSystem.GetMapPoints().ToList()[i]))
				{
					freeTables.Add(mPathSystem.GetMapPoints().ToList()[i]);
				}
			}
			
			AddObstacle(freeTables.RandomElement(), false);
			StopCoroutine("spawnFireDelay");
			StartCoroutine("spawnFireDelay");
			
		}
	}
	
	private void SpreadFire()
	{
		// Removing or adding entries changes mObstacles during this foreach, so every branch that
		// does so breaks out at once; at most one fire is put out or one spread happens per frame.
		foreach(KeyValuePair<FPD_Map.Point, GameObject> mObstacle in mObstacles) 
		{
			// Raises regen to the current star count whenever it is lower, so regen never stays
			// below it.
			if(IslandsManager.Instance.currentGameObject.GetStars() >= mObstacle.Value.GetComponent<FPD_Fire>().regen)
			{
				mObstacle.Value.GetComponent<FPD_Fire>().regen = IslandsManager.Instance.currentGameObject.GetStars();
			}
			
			// A fire shrunk below 0.1 scale is put out: its effects and collider are switched off,
			// the fireman's spray stops and the cell is freed.
			if(mObstacle.Value.gameObject.transform.localScale.x < 0.1f)
			{
				mObstacles[mObstacle.Key].gameObject.GetComponent<ParticleSystem>().Stop();
				mObstacles[mObstacle.Key].gameObject.GetComponent<FPD_Fire>().enabled = false;
				mObstacles[mObstacle.Key].gameObject.transform.localScale = new Vector3(initialFireScale, initialFireScale, initialFireScale); 
				mObstacles[mObstacle.Key].gameObject.GetComponent<BoxCollider2D>().enabled = false;
				
				Fireman.gameObject.GetComponentInChildren<ParticleSystem>().Stop();
				Destroy(mObstacles[mObstacle.Key].gameObject);
				mObstacles.Remove(mObstacle.Key);
				break;
			}
			
			// Example with defaults: above 25 the fire is clamped to 25 and tries Up, Down, Left,
			// then Right; the first on-grid neighbour without fire catches.
			if(mObstacle.Value.gameObject.transform.localScale.x > maxiumFireSizeOffest + initialFireScale)
			{
				if(mObstacle.Value.GetComponent<FPD_Fire>().spread == true)
				{
				
					mObstacle.Value.gameObject.transform.localScale = new Vector3(maxiumFireSizeOffest + initialFireScale, maxiumFireSizeOffest + initialFireScale, maxiumFireSizeOffest + initialFireScale); 
					
					if(mPathSystem.GetMapPoints().ToList().Contains(mObstacle.Key + FPD_Map.Point.Up) && !mObstacles.ContainsKey(mObstacle.Key + FPD_Map.Point.Up))
					{
						AddObstacle(mObstacle.Key + FPD_Map.Point.Up, false);
						break;
					}
					else if(mPathSystem.GetMapPoints().ToList().Contains(mObstacle.Key + FPD_Map.Point.Down) && !mObstacles.ContainsKey(mObstacle.Key + FPD_Map.Point.Down))
					{
						AddObstacle(mObstacle.Key + FPD_Map.Point.Down, false);
						break;
					}
					else if(mPathSystem.GetMapPoints().ToList().Contains(mObstacle.Key + FPD_Map.Point.Left) && !mObstacles.ContainsKey(mObstacle.Key + FPD_Map.Point.Left))
					{
						AddObstacle(mObstacle.Key + FPD_Map.Point.Left, false);
						break;
						
					}
					else if(mPathSystem.GetMapPoints().ToList().Contains(mObstacle.Key + FPD_Map.Point.Right) && !mObstacles.ContainsKey(mObstacle.Key + FPD_Map.Point.Right))
					{
						AddObstacle(mObstacle.Key + FPD_Map.Point.Right, false);
						break;
					}
					else
					{
						// No free neighbour, so this fire stops trying to spread.
						mObstacle.Value.GetComponent<FPD_Fire>().spread = false;
					}
				}
			}
			
		}
	}
	
	private void DamageWindows()
	{
		foreach(FPD_Map.Point mObstacle in mObstacles.Keys) 
		{
			if(windows.ContainsKey(mObstacle))
			{
				if(windows[mObstacle].GetComponent<FPD_Window>().health <= 0)
				{
					// Only the dictionary entry is removed; reduceHealth and the empty-windows
					// loss check then ignore that window.
					windows.Remove(mObstacle);
					break;
				}
				else if(windows[mObstacle].GetComponent<FPD_Window>().health > 0)
				{
					// A window under fire loses 0.01 plus deltaTime times stars each frame; e.g. 2
					// stars at 60 fps is about 0.043 per frame.
					windows[mObstacle].GetComponent<FPD_Window>().health -= 0.01f+Time.deltaTime*IslandsManager.Instance.currentGameObject.GetStars();
				}
			}
		}
	}
	
	private void createWindows()
	{
		foreach(FPD_Map.Point mObstacle in mPathSystem.GetMapPoints().ToList()) 
		{
			GameObject obj = Instantiate(Window);
				
			obj.transform.position = MapToWorld(mObstacle, true);
			// Keyed by the same Point that fires use.
			windows[mObstacle] = obj;
		}
	}
	
	private bool AddObstacle(FPD_Map.Point mapCoord, bool fade)
	{
		if(!mObstacles.ContainsKey(mapCoord))
		{
			GameObject obj = mObstaclesPool.Spawn();
			
			// Re-enabled in case the pooled object comes back with FPD_Fire disabled.
			if(!obj.GetComponent<FPD_Fire>().enabled)
			{
				obj.GetComponent<FPD_Fire>().enabled = true;
			}
			
			obj.transform.position = MapToWorld(mapCoord, true);
			obj.transform.localScale = new Vector3(initialFireScale, initialFireScale, initialFireScale); 
			
			mObstacles[mapCoord] = obj;
			
			// The fader holds one animation at a time, so a fade here replaces any fade in
			// progress, including the board fade-in from ReInit.
			if(fade) {
				mFader.FadeIn(new GameObject[]{ obj }, 0.2f, null, 0);
			}
			
			return true;
		}
		// Cell already burning, so nothing is spawned.
		return false;
	}
	
	/// <summary>
	/// Waits, then only raises createBrick; Update turns the flag into a delayObj burst, which
	/// restarts this timer when it finishes.
	/// </summary>
	IEnumerator spawnBrickDelay()
	{
			yield return new WaitForSeconds(currentBrickSpawnRate);
			
			doCreateBrick();
			
			StopCoroutine(spawnBrickDelay());
			
	}
	
	IEnumerator spawnPersonDelay()
	{
			yield return new WaitForSeconds(currentPersonSpawnRate);
			
			doCreatePerson();
			
			StopCoroutine(spawnPersonDelay());
			
	}
	
	private void doCreateBrick()
	{
		createBrick = true;
	}
	
	private void doCreatePerson()
	{
		createPerson = true;
	}
	
	
	
	private void SpawnGrandma(GameObject obj)
	{
		
		if(mObstacles.Count < 9)
		{
			
			List<FPD_Map.Point> freeTables = new List<FPD_Map.Point>();
			for(int i = 0; i < mPathSystem.GetMapPoints().ToList().Count; i++)
			{
				if(!mObstacles.ContainsKey(mPathSystem.GetMapPoints().ToList()[i]))
				{
					freeTables.Add(mPathSystem.GetMapPoints().ToList()[i]);
				}
			}
			
			
			// A fresh copy of the chosen prefab goes on a random cell without fire and joins the
			// shared humans list, which each person also holds.
			obj = Instantiate(obj);
			obj.transform.position = MapToWorld(freeTables.RandomElement(), true);
			obj.SetActive(true);
			
			humans.Add(obj);
			obj.GetComponent<FPD_Person>().humans = humans;
		}
	
	}
	
	private void SpawnObj(GameObject obj)
	{
		// Integer Random.Range excludes the maximum, so whichOne is 1 to 8: 1–3 picks column 0,
		// 4–6 column 1 and 7–8 column 2. One branch always runs, so obj is the new copy by
		// SetActive.
		int whichOne = Random.Range(1, 9);
		if(whichOne >= 1 && whichOne <= 3)
		{
			obj = Instantiate(obj);
			// Row −5 lies above the grid, where row 0 is the top; the pointer goes at row −1, just
			// above the top row.
			obj.transform.position = MapToWorld(FPD_Map.Point.Spawn1, true);
			
			GameObject poi1 = Instantiate(Pointer);
			poi1.GetComponent<FPD_Pointer>().brick = obj;
			poi1.transform.position = MapToWorld(FPD_Map.Point.PointerSpawn1, true);
			
			bricks.Add(obj);
			pointers.Add(poi1);
			obj.GetComponent<FPD_Brick>().bricks = bricks;
			poi1.GetComponent<FPD_Pointer>().pointers = pointers;
			
		}
		
		if(whichOne >= 4 && whichOne <= 6)
		{
			obj = Instantiate(obj);
			obj.transform.position = MapToWorld(FPD_Map.Point.Spawn2, true);
			
			GameObject poi2 = Instantiate(Pointer);
			poi2.GetComponent<FPD_Pointer>().brick = obj;
			poi2.transform.position = MapToWorld(FPD_Map.Point.PointerSpawn2, true);
			
			bricks.Add(obj);
			pointers.Add(poi2);
		}
		

		if(whichOne >= 7 && whichOne <= 9)
		{
			obj = Instantiate(obj);
			obj.transform.position = MapToWorld(FPD_Map.Point.Spawn3, true);
			
			GameObject poi3 = Instantiate(Pointer);
			poi3.GetComponent<FPD_Pointer>().brick = obj;
			poi3.transform.position = MapToWorld(FPD_Map.Point.PointerSpawn3, true);
			
			bricks.Add(obj);
			pointers.Add(poi3);
		}
		
		obj.SetActive(true);
		
	}
	
	
	IEnumerator delayObj(string name)
	{
		
		if(name == "Brick")
		{
			createBrick = false;
			
			// 1 to 3 objects, each after a wait of 0.1 to 1 second; whichElement is 1 or 2.
			int numberOfObjects = Random.Range(1,4);
			
			for(int j = 0; j < numberOfObjects; j++)
			{
				float delay = Random.Range(0.1f,0.1f*10f);
				yield return new WaitForSeconds(delay);
				int whichElement = Random.Range(1,3);
				SpawnObj(Elements[whichElement]);
			}
			
			StopCoroutine(delayObj("Brick"));
			// Re-arms the brick timer only after the whole burst, so bursts don't overlap.
			StartCoroutine("spawnBrickDelay");
			
			
		}
		
		if(name == "Person")
		{
			createPerson = false;
			
			// Random.Range(1,2) is always 1, so each burst spawns one person after 1 to 2 seconds.
			int numberOfObjects = Random.Range(1,2);
			
			for(int j = 0; j < numberOfObjects; j++)
			{
				float delay = Random.Range(1f,2f);
				yield return new WaitForSeconds(delay);
				int whichPerson = Random.Range(1,3);
				SpawnGrandma(people[whichPerson]);
			}
			
			StopCoroutine(delayObj("Person"));
			StartCoroutine("spawnPersonDelay");
			
		}
		
		
	}
	
	
	
	// --------------------
	// Util functions
	// --------------------
	
	private void ClearObstacles(bool anim)
	{
		if(anim)
		{
			ReInit();
		}
		else
		{	
			// Returns every pooled fire and forgets their cells.
			mObstaclesPool.KillAll(null);
			mObstacles.Clear();
		}
	}
	
	private void MoveFireman(FPD_Map.Point mapCoord, bool car)
	{
		// From is read before mFiremanMapPosition changes; the position updates at once, so the
		// next swipe is tested from the target cell.
		Vector2 From = MapToWorld(mFiremanMapPosition, true);
		
		mFiremanMapPosition = mapCoord;
		
		Vector2 To = MapToWorld(mFiremanMapPosition, true);
		Fireman.GoTo(delay, From, To);
		
			
			
		if(car)
		{
			// The car only slides horizontally to the centre of the target column, keeping its own
			// y.
			Car.GoTo(delay, new Vector2(Car.gameObject.transform.position.x, Car.gameObject.transform.position.y), new Vector2(MapToWorld(mapCoord, true).x, Car.gameObject.transform.position.y));
		}
	}
	
	
	private void EndMap(bool win)
	{

		
		
		// A win rebuilds the board through ReInit; a loss hands the ending to the current game
		// object.
		if(win)
		{			
			ClearObstacles(true);
		}
		else
		{
			IslandsManager.Instance.currentGameObject.EndGame(false);
				
		}
		
		
				
		
	}
	
	
	// -------------
	// Map utils
	// -------------
	private Vector2 MapToWorld(FPD_Map.Point mapSpace, bool center)
	{
		// Example: Point (1,2) centred gives local (300, 704.17); minus half the map (300, 422.5)
		// that is (0, 281.67), flipped to (0, −281.67) plus transform.position, the bottom middle
		// cell.
		return LocalToWorld(center ? (MapToLocal(mapSpace) + mFireCenterOffset) : MapToLocal(mapSpace));
	}
	
	private Vector2 MapToLocal(FPD_Map.Point mapSpace)
	{
		return new Vector2(mapSpace.x * mFireSize.x, mapSpace.y * mFireSize.y);
	}
	
	
	private FPD_Map.Point WorldToMap(Vector3 worldSpace)
	{
		Vector2 localSpace = WorldToLocal(worldSpace);
		
		// Inverse of MapToWorld; flooring makes positions left of or above the grid give negative
		// columns or rows.
		int row = Mathf.FloorToInt((localSpace.y) / mFireSize.y);
		int col = Mathf.FloorToInt((localSpace.x) / mFireSize.x);
		
		return new FPD_Map.Point(col, row);
	}
	
	private Vector2 WorldToLocal(Vector3 worldSpace)
	{
		worldSpace -= transform.position;
		// y is negated so local y grows downward while world y grows upward.
		Vector2 localSpace = mMapSize * 0.5f + (Vector2)worldSpace.SetY(-worldSpace.y);
		return localSpace;
	}
	
	private Vector3 LocalToWorld(Vector2 localSpace) {
		localSpace -= mMapSize * 0.5f;
		return (Vector3)localSpace.SetY(-localSpace.y) + transform.position;
	}
	
	// ------------------------
	// Path System Data
	// ------------------------
	public class FPD_PathSystem
	{
		
		public FPD_PathSystem()
		{
			mNodesMap = new Dictionary<long, Node>();
			mWayoutNodes = new List<Node>();
		}
		
		/// <summary>
		/// Clears the graph and id map, then adds one node per cell, tagged with its packed id.
		/// </summary>
		public void Init(int Width, int Height)
		{
			mGraph.Clear();
			
			mNodesMap.Clear();
		
			for(int i = 0; i < Width; ++i)
			{
				for(int j = 0; j < Height; ++j)
				{
					var node = mGraph.AddNode();
					node.Tag = MapToWaypoint(i, j);
					mNodesMap[MapToWaypoint(i, j)] = node;
				}
			}
		}
		
		/// <summary>
		/// Removing the id from mNodesMap drops the cell from GetMapPoints, which FPD_Map uses for
		/// every on-grid test.
		/// </summary>
		public void DeleteWaypoint(FPD_Map.Point mapcoord)
		{
			var n = GetWaypoint(mapcoord);
			mGraph.DeleteNode(n);
			mWayoutNodes.Remove(n);
			mNodesMap.Remove(MapToWaypoint(mapcoord.x, mapcoord.y));
		}
		
		public Node GetWaypoint(FPD_Map.Point pos)
		{
			// Throws KeyNotFoundException when pos is not a current cell.
			return mNodesMap[MapToWaypoint(Mathf.FloorToInt(pos.x), Mathf.FloorToInt(pos.y))];
		}
		
		private long MapToWaypoint(int x, int y)
		{
			// x goes into the high 32 bits and y into the low ones: (2,1) becomes 2·2^32 + 1 =
			// 8589934593.
			long longx = (long)x << 32;
			return longx + y;
		}
		
		public FPD_Map.Point WaypointToMap(Node waypoint)
		{
			return WaypointToMap((long)waypoint.Tag);
		}
		
		public FPD_Map.Point WaypointToMap(long nodeid)
		{
			int x = (int)(nodeid >> 32);
			// Masking with int.MaxValue keeps the low 31 bits, so decoding matches only for
			// non-negative y, which Init always produces.
			int y = (int)(nodeid & int.MaxValue);
			return new FPD_Map.Point(x, y);
		}
		
		public IEnumerable<FPD_Map.Point> GetMapPoints()
		{
			// Built afresh on each call from the current keys; callers turn it into a List.
			return mNodesMap.Keys.Select(k => WaypointToMap(k));
		}
		
		private Dictionary<long, Node> mNodesMap;
		private List<Node> mWayoutNodes;
		
		private CustomGraph mGraph = new CustomGraph();
		
	}
	
	
	// ------------------------
	// FADER ANIMATOR
	// ------------------------
	public class FPD_Fader
	{
		private float startAlpha;
		private float endAlpha;
		private float elapsed;
		private float duration;
		private bool onAnim;
		private System.Action onEnd;
		
		public bool OnAnim { get { return onAnim; } }
		
		
		private List<GameObject> mTargets = new List<GameObject>();
	
		public FPD_Fader()
		{
		}
		
		/// <summary>
		/// Clears the previous targets and callback, so a new fade abandons any running one without
		/// calling its onEnd.
		/// </summary>
		private void InitStart(System.Action onEnd)
		{
		
			this.onAnim = true;
			this.mTargets.Clear();
			this.elapsed = 0;
			this.onEnd = onEnd;
		}
		
		public void FadeOut(GameObject target, float time, System.Action onEnd = null)
		{
			InitStart(onEnd);
			
			this.duration = time;
			startAlpha = 1;
			endAlpha = 0;
			
			mTargets.Add(target);
			
			// Update(0) applies the alpha for the current elapsed at once, before the next frame
			// is drawn.
			Update(0);
		}
		
		public void FadeOut(IEnumerable<GameObject> targets, float time, System.Action onEnd = null) 
		{
			InitStart(onEnd);
			
			duration = time;
			startAlpha = 1;
			endAlpha = 0;
			
			foreach(var go in targets) {
				mTargets.Add(go);
			}
			
			Update(0);
		}
		
		public void FadeIn(GameObject target, float time, System.Action onEnd = null, float delay = 0)
		{
			InitStart(onEnd);
			
			// A negative elapsed holds the fade for delay seconds: with time 0.5 and delay 0.2, f
			// reaches 1 and onEnd runs 0.7 s after the call.
			this.elapsed = -delay;
			this.duration = time;
			startAlpha = 0;
			endAlpha = 1;
			
			mTargets.Add(target);
			
			Update(0);
		}
		
		public void FadeIn(IEnumerable<GameObject> targets, float time, System.Action onEnd = null, float delay = 0) 
		{
			InitStart(onEnd);
			
			elapsed = -delay;
			duration = time;
			startAlpha = 0;
			endAlpha = 1;
			
			foreach(var go in targets) {
				mTargets.Add(go);
			}
			
			Update(0);
		}
		
		public void Update(float dt)
		{
			if(onAnim)
			{
				elapsed += dt;
				// duration must be above zero. With a time of 0, f becomes infinity or NaN.
				float f = Mathf.Min(1, elapsed/duration);
				float v = Utils.Interpolate(startAlpha, endAlpha, f, Utils.InterpolationFunction.Linear);
				
				foreach(var go in mTargets) 
				{
					// Only SpriteRenderers on the targets and their children are touched; RGB is
					// kept and only alpha is set.
					foreach(var sr in go.GetComponentsInChildren<SpriteRenderer>()) 
					{
						sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, v);
					}
				}
				
				if(f >= 1)
				{
					// onAnim is cleared before onEnd runs, so the callback can start a new fade.
					onAnim = false;
					if(onEnd != null) onEnd();
				}
			}
		}
	}
	
	
	
	/// <summary>
	/// Grid coordinate with x as column and y as row; row 0 is the top, so Up is row − 1.
	/// </summary>
	public struct Point
	{
		public int x;
		public int y;
		public static readonly FPD_Map.Point Up = new FPD_Map.Point(0, -1);
		public static readonly FPD_Map.Point Down = new FPD_Map.Point(0, 1);
		public static readonly FPD_Map.Point Left = new FPD_Map.Point(-1, 0);
		public static readonly FPD_Map.Point Right = new FPD_Map.Point(1, 0);
		
		public static readonly FPD_Map.Point Spawn1 = new FPD_Map.Point(0,-5);
		public static readonly FPD_Map.Point Spawn2 = new FPD_Map.Point(1,-5);
		public static readonly FPD_Map.Point Spawn3 = new FPD_Map.Point(2,-5);
		
		public static readonly FPD_Map.Point PointerSpawn1 = new FPD_Map.Point(0,-1);
		public static readonly FPD_Map.Point PointerSpawn2 = new FPD_Map.Point(1,-1);
		public static readonly FPD_Map.Point PointerSpawn3 = new FPD_Map.Point(2,-1);
		
		public Point(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
		
		public override bool Equals(object obj)
		{
			if (!(obj is Point))
			{
				return false;
			}
 
			var s = (Point)obj;
			return this.x == s.x && this.y == s.y;
		}
 
		public override int GetHashCode()
		{
			// Equal points always hash equal, which the Dictionary keys need; (1,2) and (2,1)
			// share hash 3 and are told apart by Equals.
			return this.x ^ this.y;
		}
 
		public static bool operator == (Point a, Point b)
		{
			return a.x == b.x && a.y == b.y;
		}
 
		public static Point operator + (Point a, Point b)
		{
			return new Point(a.x + b.x, a.y + b.y);
		}
 
		public static Point operator - (Point a, Point b)
		{
			return new Point(a.x - b.x, a.y - b.y);
		}
 
		/// <summary>
		/// Component-wise product, not a dot product.
		/// </summary>
		public static Point operator * (Point a, Point b)
		{
			return new Point(a.x * b.x, a.y * b.y);
		}
 
		public static bool operator != (Point a, Point b)
		{
			return !(a == b);
		}
	}
}
