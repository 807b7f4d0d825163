/*
 * Runs a conveyor-belt sorting minigame. Each frame it scrolls a loop of belt parts upward, moving
 * the top part to the bottom when it passes a set height. It spawns pooled items at fixed
 * distances of belt travel. It lets a single finger swipe an item left onto a trash can, then adds
 * score or a time penalty. Now and then it marks a can as special so that it can capture an item.
 * Over time the belt speed rises to a cap and the spawn gap shrinks to a floor; RestartGame clears
 * the pool and reruns Start to reset this state.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class LW_Belt : MonoBehaviour {
	public Transform killPoint;
	public Transform spawnPoint;
	public ObjectsPool pool;
	public Sprite[] foodSprites;
	public Sprite[] trashSprites;
	public Color[] foodColors;

	public LW_Trash[] trashCans;

	public Transform[] beltParts;

	public float startBeltSpeed = 250f;
	public float maxBeltSpeed = 450f;
	public float beltSpeedIncrease = 0.5f;
	public float difficultySpeedChange = 100f;
	/// <summary>
	/// Belt speed in world units per second. It starts from startBeltSpeed plus a difficulty offset
	/// and grows by beltSpeedIncrease each second until it reaches maxBeltSpeed.
	/// </summary>
	float beltSpeed;

	public float startSpawnObjectsDistance = 400f;
	public float minSpawnObjectsDistance = 200f;
	public float spawnObjectDecrease = 0.5f;
	public float difficultyDistanceChange = 50f;
	/// <summary>
	/// Belt travel between two spawns. It shrinks by spawnObjectDecrease each second but never goes
	/// below minSpawnObjectsDistance.
	/// </summary>
	float spawnObjectsDistance;

	/// <summary>
	/// World y at which the highest belt part is moved back down. partSize is the height of one
	/// part and sets the length of that jump.
	/// </summary>
	public float movePosition = 683f;
	public float partSize = 640f;

	public float maximumSwipeTime = 0.5f;
	public float minimumSwipeDistance = 300f;

	/// <summary>
	/// Counts down by the distance the belt travels. It is zero after Start, so the first running
	/// Update spawns an item at once.
	/// </summary>
	float remainingSpawnDistance;

	/// <summary>
	/// Swipe state for one finger. -1 means nothing is held; objectStartPosition is the held item's
	/// local x before the drag, and swipeStartPosition is the world x where the touch began.
	/// </summary>
	int lastTouchID = -1;
	float objectStartPosition;
	float swipeStartPosition;
	GameObject selectedObject;
	float timeSinceStartTouch;

	public GameObject audioSource;

	public AudioClip fish;
	public AudioClip exhaust;
	public AudioClip shoe;
	public AudioClip bottle;
	public AudioClip fail;

	public int maxFruitsInRow = 4;
	/// <summary>
	/// Number of food spawns in a row. Spawn forces trash once this exceeds maxFruitsInRow.
	/// </summary>
	int fruitsIntRow;

	[Time]
	public float minimumSpecialTrashTime = 20f;
	[Time]
	public float specialTrashRetryTime = 1f;
	public float specialTrashProbability = 0.4f;
	/// <summary>
	/// specialRemainingCheck counts down to the next special-can roll. specialTimeWaiting delays
	/// the moment the chosen can may capture, and -10 means no delay is pending.
	/// </summary>
	float specialRemainingCheck = -1f;
	float specialTimeWaiting = -10f;
	LW_Trash trashSpecial;

	public void Start() {
		SortParts();
		remainingSpawnDistance = 0f;

		lastTouchID = -1;
		timeSinceStartTouch = 0f;
		selectedObject = null;

		Minigame minigame = IslandsManager.Instance.currentGameObject;
		// Both start values are shifted by an offset that the current minigame computes from the
		// plus-or-minus bounds passed in.
		beltSpeed = startBeltSpeed + minigame.GetDifficultyLerp(-difficultySpeedChange, difficultySpeedChange);
		spawnObjectsDistance = startSpawnObjectsDistance + minigame.GetDifficultyInversedLerp(-difficultyDistanceChange, difficultyDistanceChange);

		fruitsIntRow = 0;

		specialRemainingCheck = minimumSpecialTrashTime;
		specialTimeWaiting = -10f;

		GetComponent<AudioSource>().Play();
	}

	/// <summary>
	/// Sorts beltParts by descending world y, so index 0 is the highest part. Update relies on this
	/// to find the part to move, and Spawn scans from the end to start with the lowest.
	/// </summary>
	void SortParts() {
		System.Array.Sort(beltParts, delegate(Transform t1, Transform t2) {
			return -t1.position.y.CompareTo(t2.position.y);
		});
	}

	public void Update() {
		if (!IslandsManager.Instance.currentGame.isRunning) {
			return;
		}

		float dt = Time.deltaTime;
		float frameSpeed = beltSpeed * dt;

		timeSinceStartTouch += dt;

		specialRemainingCheck -= dt;
		if (specialRemainingCheck <= 0) {
			// A roll succeeds with probability specialTrashProbability, 0.4 by default. The
			// integer Range upper bound is exclusive, so only indices 0 to 2 of trashCans can be
			// picked.
			if (UnityEngine.Random.Range(0f, 1f) < specialTrashProbability) {
				int index = UnityEngine.Random.Range(0, 3);
				// An emptying can cannot become special, so the roll counts as a miss.
				if (trashCans[index].canBeSpecial) {
					trashCans[index].isSpecial = true;
					trashSpecial = trashCans[index];
					specialTimeWaiting = 0.5f;						//Make it appear only after half a second
					// After a success, the next roll comes minimumSpecialTrashTime +
					// specialTrashRetryTime seconds later, which is 21 s with the defaults.
					specialRemainingCheck = minimumSpecialTrashTime + specialTrashRetryTime;
				}
			}

			// After a miss the timer is still at or below zero, so the roll is retried after
			// specialTrashRetryTime.
			if (specialRemainingCheck <= 0) {
				specialRemainingCheck = specialTrashRetryTime;
			}
		}

		// Once the half-second delay has run out, the chosen can is allowed to capture. Resetting
		// to -10 keeps this branch from running again until the next success.
		if (specialTimeWaiting > 0) {
			specialTimeWaiting -= Time.deltaTime;
		} else if (specialTimeWaiting > -10) {
			trashSpecial.canGetSpecial = true;
			specialTimeWaiting = -10f;
		}

		for (int i=0; i<beltParts.Length; i++) {
			Transform part = beltParts[i];
			part.position += new Vector3(0f, frameSpeed, 0f);
		}

		Transform firstPart = beltParts[0];
		// Example: with 3 parts of 640, the top part drops by 1920 and becomes the lowest, and the
		// re-sort restores the index order.
		if (firstPart.position.y >= movePosition) {
			firstPart.transform.localPosition -= new Vector3(0f, beltParts.Length * partSize, 0f);
			SortParts();
		}

		// Spawning by distance rather than time keeps the same spacing on the belt as speed grows.
		remainingSpawnDistance -= frameSpeed;
		if (remainingSpawnDistance <= 0) {
			Spawn();
			remainingSpawnDistance = spawnObjectsDistance;
		}

		for (int i=0; i<Input.touchCount; i++) {
			Touch touch = Input.GetTouch(i);
			HandleTouch(touch);
		}

		// With the defaults, speed climbs from 250 by 0.5 per second and reaches 450 after 400 s.
		beltSpeed = Mathf.Min(maxBeltSpeed, beltSpeed + beltSpeedIncrease * dt);
		spawnObjectsDistance = Mathf.Max(minSpawnObjectsDistance, spawnObjectsDistance - spawnObjectDecrease * dt);
	}

	/// <summary>
	/// Follows one finger at a time. A Began touch with nothing held picks the collider under it.
	/// Later events from the same finger drag the item left, and a long enough swipe resolves a
	/// throw. Lifting the finger, a cancel, or going past maximumSwipeTime releases the item.
	/// </summary>
	void HandleTouch(Touch touch) {
		if (lastTouchID == touch.fingerId) {
			// Chooses the swipe sound from the item's icon sprite name on each event of the held
			// finger. Any other name keeps the previous clip.
			if (selectedObject.transform.FindChild("icon")) {
				if (selectedObject.transform.FindChild("icon").GetComponent<SpriteRenderer>().sprite.name == "bottle") {
					audioSource.GetComponent<AudioSource>().clip = bottle;
				} else if (selectedObject.transform.FindChild("icon").GetComponent<SpriteRenderer>().sprite.name == "exhaust") {
					audioSource.GetComponent<AudioSource>().clip = exhaust;
				} else if (selectedObject.transform.FindChild("icon").GetComponent<SpriteRenderer>().sprite.name == "fish") {
					audioSource.GetComponent<AudioSource>().clip = fish;
				} else if (selectedObject.transform.FindChild("icon").GetComponent<SpriteRenderer>().sprite.name == "shoe") {
					audioSource.GetComponent<AudioSource>().clip = shoe;
				}
			}
			// On release or timeout, Interactive objects receive Empty, which LW_Trash implements;
			// belt items snap back to their starting x.
			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled || timeSinceStartTouch > maximumSwipeTime) {
				lastTouchID = -1;

				if (selectedObject.CompareTag("Interactive")) {
					selectedObject.SendMessage("Empty");
				} else {
					Vector3 p = selectedObject.transform.localPosition;
					p.x = objectStartPosition;
					selectedObject.transform.localPosition = p;
				}
			} else if (!selectedObject.CompareTag("Interactive")) {
				Vector3 worldPos = Camera.main.ScreenToWorldPoint(touch.position);
				// diffX is positive when the finger has moved left of where it began.
				float diffX = swipeStartPosition - worldPos.x;

				// Past the threshold the throw is resolved exactly once, because lastTouchID is
				// cleared at the end.
				if (diffX > minimumSwipeDistance) {
					bool isDeadly = selectedObject.CompareTag("Deadly");
					bool addedTrash = false;

					LW_Trash trashCanDroppedOn = null;
					CircleCollider2D collider = selectedObject.GetComponent<CircleCollider2D>();
					// Casts leftward from the item, using a quarter of its collider radius,
					// against the Enemies layer with no distance limit.
					RaycastHit2D[] hits = Physics2D.CircleCastAll(selectedObject.transform.position, collider.radius/4f, new Vector2(-1f, 0f), float.PositiveInfinity, LayerMask.GetMask("Enemies"));

					//We must get the rightmost trash can
					System.Array.Sort(hits, delegate(RaycastHit2D hit1, RaycastHit2D hit2) {
						return hit1.distance.CompareTo(hit2.distance);
					});
					if (hits.Length > 0) {
						RaycastHit2D hit = hits[0]; 		//The closest
						if (hit.collider != null) {
							trashCanDroppedOn = hit.collider.GetComponent<LW_Trash>();
						}
					}

					bool captured = false;
					// A full or emptying can is treated the same as a miss.
					if (trashCanDroppedOn != null && trashCanDroppedOn.CanAddTrash()) {
						// A ready special can captures the item instead of filling. This clears
						// the can's special state and stops its sound, and a trash item gains time
						// because the bonus is passed as a negative change.
						if (trashCanDroppedOn.isSpecial && trashCanDroppedOn.canGetSpecial) {
							trashCanDroppedOn.isSpecial = false;
							captured = true;
							trashCanDroppedOn.GetComponent<AudioSource>().Stop();
							trashCanDroppedOn.canGetSpecial = false;

							if (isDeadly) {
								//Give extra time to player
								IslandsManager.Instance.currentGameObject.ChangeRemainingTime(-trashCanDroppedOn.specialTimeBonus, true, 1);
							}
						} else {
							trashCanDroppedOn.AddTrash();
						}

						addedTrash = true;
					}

					// Score comes only from trash (Deadly) that lands in a can. Food in a can, or
					// any item that misses every can, costs time.
					bool valid = addedTrash && isDeadly;

					// Captured items get neither score nor penalty, even when they are food.
					if (!captured) {
						if (valid) {
							IslandsManager.Instance.currentGameObject.ChangeScore(selectedObject.GetComponent<LW_BeltItem>().GetPointsAward());
						} else {
							IslandsManager.Instance.currentGameObject.ChangeRemainingTime(selectedObject.GetComponent<LW_BeltItem>().GetTimePenalty(), true, 1);
						}
					}

					if (trashCanDroppedOn != null) {
						Vector3 p = selectedObject.transform.position;
						// A hit places the item 100 units left of the can, at the can's height. A
						// miss pushes it 1.5 swipe distances left of its start, which is 450 with
						// the default.
						p.x = trashCanDroppedOn.transform.position.x - 100f;
						p.y = trashCanDroppedOn.transform.position.y;
						selectedObject.transform.position = p;
					} else {
						Vector3 p = selectedObject.transform.localPosition;
						p.x = objectStartPosition - 1.5f * minimumSwipeDistance;
						selectedObject.transform.localPosition = p;
					}
					// Reparenting to the belt root keeps the world position, so the item stops
					// riding its belt part.
					selectedObject.transform.SetParent(transform, true);

					if (captured) {
						selectedObject.SetActive(false);
					} else {
						selectedObject.GetComponent<Animator>().SetBool("splash", true);
					}
					selectedObject.GetComponent<LW_BeltItem>().SetValid(valid);

					lastTouchID = -1;
				} else {
					Vector3 p = selectedObject.transform.localPosition;
					// Below the threshold the item follows the finger leftward only; any rightward
					// movement is clamped to the start position.
					p.x = objectStartPosition - Mathf.Max(diffX, 0f);
					selectedObject.transform.localPosition = p;
				}
			}
		} else if (touch.phase == TouchPhase.Began && lastTouchID == -1) {
			lastTouchID = touch.fingerId;
			timeSinceStartTouch = 0f;

			Vector3 worldPos = Camera.main.ScreenToWorldPoint(touch.position);
			// If no Player or Enemies collider is under the touch, the finger is released so that
			// another touch can begin.
			Collider2D collider = Physics2D.OverlapPoint(worldPos, LayerMask.GetMask("Player", "Enemies"));
			if (collider != null) {
				swipeStartPosition = worldPos.x;
				selectedObject = collider.gameObject;
				objectStartPosition = selectedObject.transform.localPosition.x;
			} else {
				lastTouchID = -1;
			}
		}
	}

	/// <summary>
	/// Parents the new item to the belt part whose box contains spawnPoint, scanning from the
	/// lowest part, so the item rides the belt. If no part contains the point, container stays
	/// null.
	/// </summary>
	void Spawn() {
		Transform container = null;
		for (int i=beltParts.Length-1; i>=0; i--) {
			Transform part = beltParts[i];
			if (part.GetComponent<BoxCollider2D>().OverlapPoint(spawnPoint.position)) {
				container = part;
				break;
			}
		}

		// Food and trash are equally likely. With maxFruitsInRow 4, a fifth food in a row becomes
		// trash and the streak resets.
		bool isFood = UnityEngine.Random.Range(0, 2) == 0;
		if (isFood) {
			fruitsIntRow++;
			if (fruitsIntRow > maxFruitsInRow) {
				fruitsIntRow = 0;
				isFood = false;
			}
		} else {
			fruitsIntRow = 0;
		}

		GameObject obj = pool.Spawn();
		obj.transform.parent = container;
		obj.transform.position = spawnPoint.position;
		obj.layer = gameObject.layer;
		// The tag decides scoring: Safe items score when they pass the kill point, while Deadly
		// items must be thrown into a can.
		obj.tag = isFood ? "Safe" : "Deadly";

		Sprite[] sprites = isFood ? foodSprites : trashSprites;
		int index = UnityEngine.Random.Range(0, sprites.Length);
		Sprite spriteToUse = sprites[index];
		// foodColors is indexed with the same index as foodSprites, so it must be at least as
		// long.
		Color color = isFood ? foodColors[index] : Color.white;

		LW_BeltItem item = obj.GetComponent<LW_BeltItem>();
		item.killTransform = killPoint;
		item.Setup(spriteToUse, isFood, color);
	}

	void RestartGame() {
		pool.KillAll(null);
		Start();
	}
}
