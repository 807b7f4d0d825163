/*
 * Scrolls the background while the balls are alive. Each physics step it moves the orbit, camera
 * and input controls along movementVelocity and adds one point. It stacks a new tile above the
 * last when the orbit nears it and drops old tiles behind. Either ball's endGame flag stops
 * movement, and DU_BlocksController also stops spawning because it reads moving. RestartGame and
 * ContinueGame reset this shared state for the next run.
 */
using System.Collections.Generic;
using UnityEngine;

public class DU_BgLoop: MonoBehaviour {

	#region Variables

	public List<GameObject> currentTiles;
	public GameObject tile;

	public DU_BlocksController blocks;

	public GameObject orbit;
	public List<DU_InputController> inputs;

    float smooth = 50f;

	public List<GameObject> bgAdds;
	public GameObject bubble;
	float bubbleTimer = 1f;

	public bool start = true;
	public bool moving;

	public Vector3 movementVelocity = new Vector3(0f, -15f);

	Vector2 startPos;
	Vector3 startOrbitPos;
	Vector3 startCameraPos;

	float tileHeight;
	float destroyTileY;
	float travelledY;
	float orbitY;
	#endregion

	void Start() {
		tileHeight = tile.GetComponent<SpriteRenderer>().bounds.size.y;
		startPos = currentTiles[0].transform.localPosition;
		// Tile index 2 is destroyed once orbitY exceeds its y minus this value. With startPos.y 0
		// and a tileHeight of 1500, this value is -2300, so removal happens 2300 above the tile.
		destroyTileY = startPos.y - tileHeight - 800f;
		startOrbitPos = orbit.transform.localPosition;
		startCameraPos = Camera.main.transform.localPosition;
		orbitY = orbit.transform.localPosition.y;
	}

	void FixedUpdate() {
		if (IslandsManager.Instance.currentGame.isRunning) {
			CheckEndGame();
			if (moving) {
				orbitY = orbit.transform.localPosition.y;
				// The orbit moves by the raw vector, while the camera and inputs scale by
				// fixedDeltaTime × smooth. These match only when that product is 1, as with a 0.02
				// s step.
				orbit.transform.localPosition += movementVelocity;
				foreach (DU_InputController input in inputs) {
					input.transform.localPosition += movementVelocity * Time.fixedDeltaTime * smooth;
				}
				Camera.main.transform.localPosition += movementVelocity * Time.fixedDeltaTime * smooth;
				travelledY += movementVelocity.y * Time.fixedDeltaTime * smooth;
				IslandsManager.Instance.currentGameObject.ChangeScore(1);
				// A new tile is added while orbitY is within the range from 200 below to 50 above
				// the second-to-last tile. For a tile at 2000, that is between 1800 and 2050.
				if (orbitY > currentTiles[currentTiles.Count - 2].transform.localPosition.y - 200f) {
					if (orbitY < currentTiles[currentTiles.Count - 2].transform.localPosition.y + 50f) {
						AddNewTile();
					}
				}
				// The first two tiles are permanent, so only index 2 onward is ever removed.
				if (currentTiles.Count > 2) {
					if (orbitY > currentTiles[2].transform.localPosition.y - destroyTileY) {
						DestroyOldTile(currentTiles[2]);
					}
				}
				if (bubbleTimer > 0f) {
					// Inside FixedUpdate, Time.deltaTime returns the fixed step.
					bubbleTimer -= Time.deltaTime;
				} else {
					SpawnBubble();
				}
			}
		}
	}

	void RestartGame() {
		travelledY = 0f;
		orbit.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
		orbit.transform.localPosition = startOrbitPos;
		Camera.main.transform.localPosition = startCameraPos;
		foreach (DU_InputController input in inputs) {
			input.transform.localPosition = input.startPos;
		}
		// Removing while indexing forward skips whichever element slides into index i, so the
		// outer while repeats passes until the list is empty.
		while (blocks.currentBlocks.Count > 0) {
			for (int i = 0; i < blocks.currentBlocks.Count; i++) {
				Destroy(blocks.currentBlocks[i]);
				blocks.currentBlocks.Remove(blocks.currentBlocks[i]);
			}
		}
		while (currentTiles.Count > 2) {
			for (int i = 2; i < currentTiles.Count; i++) {
				Destroy(currentTiles[i]);
				currentTiles.Remove(currentTiles[i]);
			}
		}
		orbit.transform.FindChild("kula_1").GetComponent<DU_BallController>().endGame = false;
		orbit.transform.FindChild("kula_2").GetComponent<DU_BallController>().endGame = false;
		start = true;
		blocks.OnRestart();
	}

	/// <summary>
	/// Immortal balls ignore Deadly contact and blink until DU_BallController clears the flag.
	/// </summary>
	void ContinueGame() {
		orbit.transform.FindChild("kula_1").GetComponent<DU_BallController>().endGame = false;
		orbit.transform.FindChild("kula_2").GetComponent<DU_BallController>().endGame = false;
		orbit.transform.FindChild("kula_1").GetComponent<DU_BallController>().immortal = true;
		orbit.transform.FindChild("kula_2").GetComponent<DU_BallController>().immortal = true;
		moving = true;
	}

	void SpawnBubble() {
		GameObject newBubble = Instantiate<GameObject>(bubble);
		newBubble.transform.SetParent(transform);
		int position = Random.Range(0, 6);
		if (position == 0) {
			newBubble.transform.localPosition = new Vector3(-500f, -5f, 0f);
		} else if (position == 1) {
			newBubble.transform.localPosition = new Vector3(-500f, -360f, 0f);
		} else if (position == 2) {
			newBubble.transform.localPosition = new Vector3(-505f, -800f, 0f);
		} else if (position == 3) {
			newBubble.transform.localPosition = new Vector3(550f, -190f, 0f);
		} else if (position == 4) {
			newBubble.transform.localPosition = new Vector3(555f, -560f, 0f);
		} else if (position == 5) {
			newBubble.transform.localPosition = new Vector3(555f, 630f, 0f);
		}
		Destroy(newBubble, 0.5f);
		// Integer Random.Range excludes its max, so the next bubble comes after 4 to 11 seconds.
		bubbleTimer = Random.Range(4, 12);
	}

	void AddNewTile() {
		GameObject newTile = Instantiate<GameObject>(tile);
		newTile.transform.SetParent(transform);
		newTile.transform.localScale = new Vector2(1.01f, 1f);
		// Each tile sits exactly one tileHeight above the current last tile. The 1.01 x scale
		// slightly widens each added tile.
		newTile.transform.localPosition = new Vector3(startPos.x, currentTiles[currentTiles.Count - 1].transform.localPosition.y + tileHeight, 0f);
		currentTiles.Add(newTile);
		int addIndex = Random.Range(0, bgAdds.Count);
		GameObject bgAdd = Instantiate<GameObject>(bgAdds[addIndex]);
		bgAdd.transform.SetParent(newTile.transform);
		bgAdd.transform.localScale = new Vector3(1f, 1f, 1f);
		// Only decoration indices 0–5 get a fixed spot on the tile.
		if (addIndex == 0) {
			bgAdd.transform.localPosition = new Vector3(-419f, -204f, 0f);
		} else if (addIndex == 1) {
			bgAdd.transform.localPosition = new Vector3(-14f, -628f, 0f);
		} else if (addIndex == 2) {
			bgAdd.transform.localPosition = new Vector3(369f, 282f, 0f);
		} else if (addIndex == 3) {
			bgAdd.transform.localPosition = new Vector3(117f, -115f, 0f);
		} else if (addIndex == 4) {
			bgAdd.transform.localPosition = new Vector3(195f, 692f, 0f);
		} else if (addIndex == 5) {
			bgAdd.transform.localPosition = new Vector3(-185f, 509f, 0f);
		}
	}

	void DestroyOldTile(GameObject tile) {
		Destroy(tile);
		currentTiles.Remove(tile);
	}

	/// <summary>
	/// Either ball dying stops all scrolling and, through moving, all block spawning.
	/// </summary>
	void CheckEndGame() {
		if (orbit.transform.FindChild("kula_1").GetComponent<DU_BallController>().endGame || orbit.transform.FindChild("kula_2").GetComponent<DU_BallController>().endGame) {
			if (moving) {
				moving = false;
			}
		}
	}

}
