/*
 * Keeps the row of columns in currentColumns, ordered left to right. Start spawns four, the first
 * at x -300 carrying the frog. Each Update adds one column when the last is less than 2000 units
 * ahead of the frog, and removes the front one once it is more than 1000 behind a living frog.
 * Each new column comes from one of three pools, is placed a random distance right of the last,
 * and may get gold, a boost, vertical movement or shaking. Reset recycles everything and rebuilds
 * the starting four.
 */
using UnityEngine;
using System.Collections.Generic;

public class CAT_ColumnSpawner : MonoBehaviour
{
	public CAT_GameController game;
	public CAT_Frog frog;
	public CAT_GoldSpawner goldSpawner;
	public CAT_BoostSpawner boostSpawner;

	// Object pool
	public ObjectsPool column1pool;
	public ObjectsPool column2pool;
	public ObjectsPool column3pool;

	// Keep track of current columns
	public List<GameObject> currentColumns;

	void Start ()
	{
		SpawnStartingColumns(4);
	}

	// Update is called once per frame
	void Update ()
	{
		HandleColumns();
	}

	// Spawn the starting columns
	void SpawnStartingColumns (int count)
	{
		// The running x of the newest column; each later column is placed x units right of it.
		float previousColumnX = 0;
		for (int i=0; i<count; i++)
		{
			int columnType = UnityEngine.Random.Range (0, 3);
			GameObject currentColumn;
			// Integer Random.Range excludes the max, so y is -550..-51 and the gap is 500..699.
			float y = UnityEngine.Random.Range (-550, -50);
			float x = UnityEngine.Random.Range (500, 700);
			
			if (i == 0)
			{
				currentColumn = column1pool.Spawn();
				x = -300f;
				currentColumn.transform.position = new Vector3 (x, y, 0);
				// The frog sits 50 units right of and 145 above the first column and is parented
				// to it, so it follows the column's motion.
				frog.transform.position = new Vector3(x + 50, y + 145, 0);
				frog.transform.parent = currentColumn.transform;
				previousColumnX = x;
				currentColumn.GetComponent<CAT_Column>().hasFrog=true;
				frog.currentColumn=currentColumn.GetComponent<CAT_Column>();
				// minX and maxX bound the ±5 unit wobble used when the column shakes or collapses.
				currentColumn.GetComponent<CAT_Column>().minX=x-5;
				currentColumn.GetComponent<CAT_Column>().maxX=x+5;
				
			}else
			{
				if (columnType == 0)
				{
					currentColumn = column1pool.Spawn();
				}else if (columnType == 1)
				{
					currentColumn = column2pool.Spawn();
				}else
				{
					currentColumn = column3pool.Spawn();
				}
				
				int goldSpawnChanceNum = UnityEngine.Random.Range (0, 2);
				
				// Example: a gap of 600 after the first column puts this one at -300 + 600 = 300,
				// which then becomes previousColumnX.
				currentColumn.transform.position = new Vector3(previousColumnX + x, y, 0);
				
				// position the gold above
				if (goldSpawnChanceNum == 0)
				{
					// A 1 in 2 roll passes a point 200 units above the column, together with the
					// column's transform, to the gold spawner.
					goldSpawner.SpawnGold(new Vector3 (previousColumnX + x, y + 200, 0), currentColumn.transform);
				}
				previousColumnX += x;
				
				currentColumn.GetComponent<CAT_Column>().hasFrog=false;
				currentColumn.GetComponent<CAT_Column>().minX=previousColumnX-5;
				currentColumn.GetComponent<CAT_Column>().maxX=previousColumnX+5;
			}
			
			currentColumn.GetComponent<CAT_Column>().destroyed=false;
			currentColumn.GetComponent<CAT_Column>().standTimer=5f;
			
			currentColumn.transform.parent = transform;
			currentColumn.GetComponent<CAT_Column>().moving = false;
			currentColumn.GetComponent<CAT_Column>().shaking = false;
			currentColumn.GetComponent<CAT_Column>().startY=y;
			foreach (Collider2D col in currentColumn.GetComponent<CAT_Column>().Colliders)
			{
				col.enabled=true;
			}
			
			currentColumns.Add (currentColumn);

		}

	}

	void SpawnColumn (float previousColumnX)
	{
		int columnType = UnityEngine.Random.Range (0, 3);
		GameObject currentColumn;
		if (columnType == 0)
		{
			currentColumn = column1pool.Spawn();
		}else if (columnType == 1)
		{
			currentColumn = column2pool.Spawn();
		}else
		{
			currentColumn = column3pool.Spawn();
		}
		
		float y = UnityEngine.Random.Range (-550, -50);
		// Gaps here are 500..679, a slightly narrower range than for the starting columns.
		float x = UnityEngine.Random.Range (500, 680);
		currentColumn.transform.parent = transform;
		currentColumn.transform.position = new Vector3(previousColumnX + x, y, 0);

		currentColumn.GetComponent<CAT_Column>().hasFrog=false;
		currentColumn.GetComponent<CAT_Column>().destroyed=false;
		currentColumn.GetComponent<CAT_Column>().minX=previousColumnX+x-5;
		currentColumn.GetComponent<CAT_Column>().maxX=previousColumnX+x+5;
		currentColumn.GetComponent<CAT_Column>().startY=y;
		currentColumn.GetComponent<CAT_Column>().standTimer=5f;
		int goldSpawnChanceNum = UnityEngine.Random.Range (0, 2);
		
		// position the gold above
		if (goldSpawnChanceNum == 0)
		{
			goldSpawner.SpawnGold(new Vector3 (previousColumnX + x, y + 200, 0), currentColumn.transform);
		}

		//spawn a boost
		int boostSpawnChanceNum = UnityEngine.Random.Range (0, 3);
		
		// position the boost infront of the column
		if (boostSpawnChanceNum == 0 && boostSpawner.canSpawn)
		{

			// One in three columns gets a boost 300 units right of and 300 above it, and only
			// while boostSpawner allows it. Recording previousBoostX lets the boost spawner
			// re-enable spawning once the frog is 2000 units past that point.
			boostSpawner.SpawnBoost (new Vector3 (previousColumnX + x + 300, y + 300, 0));
			boostSpawner.canSpawn = false;
			boostSpawner.previousBoostX = previousColumnX + x + 300;
		}

		// determines if a column moves
		int moveChanceNum = 1;
		// The move chance rises with stars: 1 in 15 below 0.5 stars, then 1 in 12, 10, 7, 4 and 2,
		// and every column moves from 3 stars up.
		if (game.stars < 0.5)
		{
			moveChanceNum = UnityEngine.Random.Range (0, 15);
		}else if (game.stars < 1)
		{
			moveChanceNum = UnityEngine.Random.Range (0, 12);
		}else if (game.stars < 1.5)
		{
			moveChanceNum = UnityEngine.Random.Range (0, 10);
		}else if (game.stars < 2)
		{
			moveChanceNum = UnityEngine.Random.Range (0, 7);
		}else if (game.stars < 2.5)
		{
			moveChanceNum = UnityEngine.Random.Range (0, 4);
		}else if (game.stars < 3)
		{
			moveChanceNum = UnityEngine.Random.Range (0, 2);
		}else
		{
			moveChanceNum = 0;
		}

		if (moveChanceNum == 0)
		{
			currentColumn.GetComponent<CAT_Column>().moving = true;
		}else
		{
			currentColumn.GetComponent<CAT_Column>().moving = false;
		}

		// determines if the column shakes
		if (game.earthquakeActive)
		{
			// During an earthquake the column starts higher, at y -250..-51, and startY is updated
			// to match, since Shake makes it sink.
			currentColumn.GetComponent<CAT_Column>().shaking = true;
			y = UnityEngine.Random.Range (-250, -50);
			currentColumn.transform.position = new Vector3(previousColumnX + x, y, 0);
			currentColumn.GetComponent<CAT_Column>().startY=y;
		} else
		{
			currentColumn.GetComponent<CAT_Column>().shaking = false;
		}
		
		// activate colliders
		foreach (Collider2D col in currentColumn.GetComponent<CAT_Column>().Colliders)
		{
			col.enabled=true;
		}
		
		currentColumns.Add (currentColumn);
	}

	void HandleColumns()
	{
		// check every frame if a new column has to be spawned
		if (currentColumns[currentColumns.Count-1].transform.position.x < frog.transform.position.x + 2000)
		{
			// At most one column is added per frame, placed from the newest column's current x.
			// Both checks index the list directly, so it must never be empty; Start and Reset fill
			// it with four. Unlike the other scripts, this runs whether or not the game is
			// running.
			SpawnColumn(currentColumns[currentColumns.Count-1].transform.position.x);
		}



		// remove old columns offscreen
		if (currentColumns[0].transform.position.x < frog.transform.position.x - 1000&&!frog.dead)
		{
			currentColumns[0].SetActive(false);
			currentColumns.RemoveAt(0);
		}
	}

	public void Reset()
	{
		foreach (GameObject col in currentColumns)
		{
			// Columns are reset before the pools are killed, so each one gets its default flags,
			// its spawn position and enabled colliders.
			col.GetComponent<CAT_Column>().Reset();
		}
		column1pool.KillAll(null);
		column2pool.KillAll(null);
		column3pool.KillAll(null);
		currentColumns.Clear ();
		// Rebuilding moves the frog onto the new first column and parents it there.
		SpawnStartingColumns (4);
	}

	public void OnContinue()
	{
		// After a continue, every tracked column gets its colliders back and stops shaking.
		foreach (GameObject col in currentColumns)
		{
			foreach (Collider2D collider in col.GetComponent<CAT_Column>().Colliders)
			{
				collider.enabled = true;
			}
		}
		foreach (GameObject col in currentColumns)
		{
			col.GetComponent<CAT_Column>().shaking = false;
		}
	}
	
	
}
