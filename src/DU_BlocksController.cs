/*
 * Spawns obstacle prefabs 1800 units past the orbit while DU_BgLoop is moving. The gap to the next
 * spawn comes from a per-prefab base distance times a multiplier that shrinks as the score grows.
 * Higher scores also unlock more prefab indices. Named rotating blocks spin, bubble-eligible
 * blocks get short-lived bubbles, and at most one block far behind the orbit is removed per step.
 * OnRestart resets the x history kept in lastBlockPos.
 */
using System.Collections.Generic;
using UnityEngine;

public class DU_BlocksController: MonoBehaviour {

	#region Variables

	public DU_BgLoop controller;

	public List<GameObject> currentBlocks;
	public List<GameObject> availableBlocks;

	public GameObject bubble;

	public GameObject orbit;
	float orbitY;

	public Vector3 movementVelocity = new Vector3(0f, 15f);

	float distanceToNext = 100f;	// Distance left until the next block spawns
	float[] lastBlockPos = new float[3]; // Remeber last 3 blocks positions (to prevent from spawning 3+ blocks in a row in the same position)
	/// <summary>
	/// Write index into lastBlockPos, cycling 0, 1, 2.
	/// </summary>
	int counter;

	float bubbleTimer = 0.5f;

	#endregion

	void Start() {
		orbitY = orbit.transform.localPosition.y;
		// Seeded far apart so the first spawns find no matching positions.
		lastBlockPos[0] = -1000f;
		lastBlockPos[1] = 0f;
		lastBlockPos[2] = 1000f;
	}

	void FixedUpdate() {
		if (IslandsManager.Instance.currentGame.isRunning && controller.moving) {
			orbitY = orbit.transform.localPosition.y;
			if (distanceToNext > 0f) {
				// At velocity 15 and a 0.02 s step, this drops 15 per step, so the initial 100
				// runs out after 7 steps.
				distanceToNext -= movementVelocity.y * Time.fixedDeltaTime * 50f;
			} else {
				SpawnBlock();
			}
			foreach (GameObject block in currentBlocks) {
				// Rotating blocks are recognised by their clone names and spin 4.5 degrees per
				// 0.02 s step.
				if (block.name == "rotatingRight(Clone)") {
					block.transform.Rotate(new Vector3(0f, 0f, -4.5f * Time.fixedDeltaTime * 50f));
				} else if (block.name == "rotatingLeft(Clone)") {
					block.transform.Rotate(new Vector3(0f, 0f, 4.5f * Time.fixedDeltaTime * 50f));
				}
			}
			DestroyOldBlocks();
			if (bubbleTimer > 0f) {
				bubbleTimer -= Time.deltaTime;
			} else {
				// Every eligible block gets a bubble, and each spawn resets the timer. With no
				// eligible blocks, the check simply repeats each step.
				foreach (GameObject block in currentBlocks) {
					if (block.name == "4x3(Clone)" || block.name == "3x4(Clone)" || block.name == "2x2(Clone)" || block.name == "Prefab4(Clone)") {
						SpawnBubble(block);
					}
				}
			}
		}
	}

	public void OnRestart() {
		lastBlockPos[0] = -1000f;
		lastBlockPos[1] = 0f;
		lastBlockPos[2] = 1000f;
		counter = 0;
	}

	void SpawnBlock() {
		int posX;
		float posY = 1800f + orbitY;
		float score = IslandsManager.Instance.currentGameObject.GetScore();
		int blockIndex = 0;
		float distanceMultiplier = 1.5f;
		int samePosCount = 0;
		// Counts how many of slots 1 and 2 lie within 100 of slot 0. For example, [-230, -230, 0]
		// gives 1.
		for (int i = 1; i < 3; i++) {
			if (lastBlockPos[0] < lastBlockPos[i] + 100f && lastBlockPos[0] > lastBlockPos[i] - 100f) {
				samePosCount++;
			}
		}
		// Integer Random.Range excludes its max. Below 1500 the last eight prefabs are excluded,
		// from 1500 to 2999 the last two, and from 3000 none. At score 2000 the multiplier is
		// 1.15, so prefab 9 leaves a gap of 3680.
		if (score >= 5000f) {
			blockIndex = Random.Range(0, availableBlocks.Count);
			distanceMultiplier = 0.95f;
		} else if (score >= 3000f) {
			blockIndex = Random.Range(0, availableBlocks.Count);
			distanceMultiplier = 1f;
		} else if (score >= 1500f) {
			blockIndex = Random.Range(0, availableBlocks.Count - 2);
			distanceMultiplier = 1.15f;
		} else if (score >= 750f) {
			blockIndex = Random.Range(0, availableBlocks.Count - 8);
			distanceMultiplier = 1.2f;
		} else {
			blockIndex = Random.Range(0, availableBlocks.Count - 8);
			distanceMultiplier = 1.4f;
		}
		int roll;
		if (blockIndex == 0) {
			roll = Random.Range(1, 4);
			if (roll == 1) {
				posX = 0;
			} else if (roll == 2) {
				posX = 230;
			} else {
				posX = -230;
			}
			if (samePosCount == 2 && posX > 0) {
				posX = 230;
			} else if (posX == 2) {
				posX = -230;
			}
		} else if (blockIndex == 2) {
			roll = Random.Range(1, 4);
			if (roll == 1) {
				posX = 0;
			} else if (roll == 2) {
				posX = 250;
			} else {
				posX = -250;
			}
			if (samePosCount == 2 && posX > 0) {
				posX = 250;
			} else if (posX == 2) {
				posX = -250;
			}
		} else if (blockIndex == 1 || blockIndex == 3 || blockIndex == 8) {
			roll = Random.Range(1, 3);
			if (roll == 1) {
				posX = -240;
			} else {
				posX = 250;
			}
			if (samePosCount == 2 && posX > 0) {
				posX = 250;
			} else if (posX == 2) {
				posX = -240;
			}
		} else if (blockIndex == 4) {
			roll = Random.Range(1, 3);
			if (roll == 1) {
				posX = -300;
			} else {
				posX = 300;
			}
			if (samePosCount == 2 && posX > 0) {
				posX = 300;
			} else if (posX == 2) {
				posX = -300;
			}
		} else if (blockIndex == 7 || blockIndex == 9 || blockIndex == 10 || blockIndex == 11 || blockIndex == 12) {
			posX = 0;
		} else if (blockIndex == 13 || blockIndex == 14) {
			posX = 0;
			posY = 2000f + orbitY;
		} else {
			// Any other prefab gets a random x from -250 to 249.
			posX = Random.Range(-250, 250);
		}
		GameObject newBlock = Instantiate<GameObject>(availableBlocks[blockIndex]);
		newBlock.transform.SetParent(transform);
		newBlock.transform.localPosition = new Vector2(posX, posY);
		currentBlocks.Add(newBlock);
		if (blockIndex == 8 || blockIndex == 10) {
			distanceToNext = 2300f * distanceMultiplier;
		} else if (blockIndex == 11 || blockIndex == 12) {
			distanceToNext = 1800f * distanceMultiplier;
		} else if (blockIndex == 9) {
			distanceToNext = 3200f * distanceMultiplier;
		} else if (blockIndex == 6) {
			distanceToNext = 1000f * distanceMultiplier;
		} else if (blockIndex == 13 || blockIndex == 14) {
			distanceToNext = 1200f * distanceMultiplier;
		} else {
			distanceToNext = 800f * distanceMultiplier;
		}
		// Records x in the ring slot, then advances the slot with wraparound.
		lastBlockPos[counter] = posX;
		if (counter < 2) {
			counter++;
		} else {
			counter = 0;
		}
	}

	/// <summary>
	/// Returns right after removing, because continuing to enumerate a modified List throws. At
	/// most one block is removed per step.
	/// </summary>
	void DestroyOldBlocks() {
		foreach (GameObject block in currentBlocks) {
			if (block.transform.localPosition.y <= orbitY - 3200f) {
				Destroy(block);
				currentBlocks.Remove(block);
				return;
			}
		}
	}

	void SpawnBubble(GameObject block) {
		GameObject newBubble = Instantiate<GameObject>(bubble);
		// Parented to the block so the bubble moves and rotates with it. The next timer is a
		// random value from 0.5 to 3.5 in 0.5 steps.
		newBubble.transform.SetParent(block.transform);
		int position = Random.Range(0, 3);
		if (block.name == "4x3(Clone)") {
			if (position == 0) {
				newBubble.transform.localPosition = new Vector3(95f, 0f, 0f);
			} else if (position == 1) {
				newBubble.transform.localPosition = new Vector3(55f, 40f, 0f);
			} else if (position == 2) {
				newBubble.transform.localPosition = new Vector3(15f, 75f, 0f);
			}
		} else if (block.name == "3x4(Clone)") {
			if (position == 0) {
				newBubble.transform.localPosition = new Vector3(29f, 104f, 0f);
			} else if (position == 1) {
				newBubble.transform.localPosition = new Vector3(-29f, 61f, 0f);
			} else if (position == 2) {
				newBubble.transform.localPosition = new Vector3(-80f, 19f, 0f);
			}
		} else if (block.name == "2x2(Clone)") {
			if (position == 0) {
				newBubble.transform.localPosition = new Vector3(-39f, 13f, 0f);
			} else if (position == 1) {
				newBubble.transform.localPosition = new Vector3(0f, 0f, 0f);
			} else if (position == 2) {
				newBubble.transform.localPosition = new Vector3(45f, -20f, 0f);
			}
		} else if (block.name == "Prefab4(Clone)") {
			if (position == 0) {
				newBubble.transform.localPosition = new Vector3(200f, 0f, 0f);
			} else if (position == 1) {
				newBubble.transform.localPosition = new Vector3(-170f, 615f, 0f);
			} else if (position == 2) {
				newBubble.transform.localPosition = new Vector3(190f, 1250f, 0f);
			}
		}
		Destroy(newBubble, 0.5f);
		bubbleTimer = Random.Range(1, 8) / 2f;
	}
}
