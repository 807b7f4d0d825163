/*
 * Runs an endless top-down minigame around a jellyfish: it scatters obstacles and collectibles
 * from object pools, keeps more coming in front of the jellyfish as it moves, and removes the ones
 * left behind. Each running frame, Update reads the current star score, picks spawn batch sizes
 * from it, spawns and culls, re-centres the world when the jellyfish drifts too far, and then
 * handles the death delay. The lists currentObstacles and currentCollects are the shared record of
 * live pooled objects: every spawn path adds to them, and every cull path removes from them before
 * deactivating the object.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UMAN_GameController : MonoBehaviour {

	//In the game
	public UMAN_Jellyfish jellyfish;
	public ObjectsPool obstaclesPool;
	public ObjectsPool collectPool;
	public ObjectsPool plusPointsPool;
	public Transform collectParent;
	public Transform obstaclesParent;
	public Transform pointsCanvas;
	public List<UMAN_Obstacle> currentObstacles;
	public List<UMAN_Collect> currentCollects;
	public AudioSource gameSound;
	public AudioClip collectClip;
	public AudioClip dieClip;
	/// <summary>
	/// Star score refreshed from the minigame each running frame; only UpdateQuantity reads it to
	/// choose batch sizes.
	/// </summary>
	float stars;
	float difficulty;
	/// <summary>
	/// Seconds left between the jellyfish dying and the game ending; Die sets it back to 1 once it
	/// has ended the game.
	/// </summary>
	float endTimer = 1f;
	/// <summary>
	/// Batch sizes used by HandleSpawning each time it tops up; UpdateQuantity keeps them in step
	/// with the score.
	/// </summary>
	int obstaclesToSpawn = 10;
	int collectsToSpawn = 5;
	Vector2 collectSize = new Vector3 (125f, 125f);
	Vector2 obstacleSize = new Vector2 (165f, 165f);

	public float Difficulty {
		get {
			return difficulty;
		}
	}

	void Start () {

		IslandsManager.Instance.currentGameObject.RegisterManagedItem(gameSound, Minigame.ManagedItemBehaviour.Stop);

		// Asks the minigame for a difficulty value, passing the bounds 0.75 and 1.25, and keeps it
		// for other scripts through Difficulty.
		difficulty = IslandsManager.Instance.currentGameObject.GetDifficultyLerp (0.75f, 1.25f);

		//Spawn initial obstacles
		SpawnStartingObstacles ();

		//Spawn initial collects
		SpawnStartingCollects ();

	}

	void Update () {
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			// The score is read before UpdateQuantity so the batch sizes chosen this frame match
			// the current score; Die runs last so a death this frame starts the countdown at once.
			stars = IslandsManager.Instance.currentGameObject.GetStars ();

			UpdateQuantity ();
			HandleSpawning ();
			HandlePosition ();
			Die ();
		}
	}

	void RestartGame () {
		jellyfish.transform.position = Vector3.zero;
		Camera.main.transform.position = Vector3.zero;
		jellyfish.transform.localEulerAngles = Vector3.zero;
		jellyfish.speed = jellyfish.startSpeed;
		jellyfish.moving = false;
		jellyfish.left = false;
		jellyfish.right = false;
		jellyfish.dead = false;
		jellyfish.Anim.SetBool ("moving", jellyfish.moving);
		jellyfish.Anim.SetBool ("dead", jellyfish.dead);
		jellyfish.Anim.Play ("idle");
		jellyfish.direction = new Vector3 (0f, 1f);
		jellyfish.bubbles.Clear ();
		jellyfish.SetAngles ("none");
		obstaclesPool.KillAll (null);
		collectPool.KillAll (null);
		plusPointsPool.KillAll (null);

		currentCollects.Clear ();
		currentObstacles.Clear ();

		stars = 0f;
		UpdateQuantity ();

		// The starting layout is rebuilt only after the pools are emptied and both lists are
		// cleared, so the overlap checks don't see leftover objects.
		SpawnStartingObstacles ();

		SpawnStartingCollects ();


	}

	void Die () {
		// Counts down for about one second after death, then ends the game as a loss. Clearing
		// dead afterwards means EndGame is called once and not again every frame.
		if (jellyfish.dead) {
			if (endTimer > 0f) {
				endTimer -= Time.deltaTime;
			} else {
				endTimer = 1f;
				jellyfish.dead = false;
				IslandsManager.Instance.currentGameObject.EndGame (false);
			}
		}
	}

	/// <summary>
	/// Maps the score to a tier in steps of 0.5 stars, up to 3 or more. For example, stars 1.2
	/// falls in [1, 1.5), which gives 16 obstacles and 10 collects. The != checks mean the fields
	/// are written only when the tier changes.
	/// </summary>
	void UpdateQuantity () {
		if (stars < 0.5f && obstaclesToSpawn != 10) {
			obstaclesToSpawn = 10;
			collectsToSpawn = 5;
		} else if (stars >= 0.5f && stars < 1f && obstaclesToSpawn != 13) {
			obstaclesToSpawn = 13;
			collectsToSpawn = 7;
		} else if (stars >= 1f && stars < 1.5f && obstaclesToSpawn != 16) {
			obstaclesToSpawn = 16;
			collectsToSpawn = 10;
		} else if (stars >= 1.5f && stars < 2f && obstaclesToSpawn != 20) {
			obstaclesToSpawn = 20;
			collectsToSpawn = 10;
		} else if (stars >= 2f && stars < 2.5f && obstaclesToSpawn != 25) {
			obstaclesToSpawn = 25;
			collectsToSpawn = 12;
		} else if (stars >= 2.5f && stars < 3f && obstaclesToSpawn != 30) {
			obstaclesToSpawn = 30;
			collectsToSpawn = 15;
		} else if (stars >= 3f && obstaclesToSpawn != 35) {
			obstaclesToSpawn = 35;
			collectsToSpawn = 10;
		}
	}

	void SpawnStartingObstacles () {
		// The loop starts at 1, so it places 29 obstacles at random points within 1500 units of
		// the origin.
		for (int i = 1; i < 30; i++) {
			GameObject cloned = obstaclesPool.Spawn ();
			Vector3 pos = Random.insideUnitCircle * 1500f;
			cloned.transform.parent = obstaclesParent;
			cloned.transform.position = pos;
			cloned.GetComponent<UMAN_Obstacle> ().justSpawned = false;
			cloned.GetComponent<UMAN_Obstacle> ().time = 0f;
			cloned.GetComponent<UMAN_Obstacle> ().startPos = pos;
			// Each obstacle gets a path that starts at its position and ends 50 units to the
			// right, with time reset to 0.
			cloned.GetComponent<UMAN_Obstacle> ().endPos = pos.SetX (pos.x + 50f);

			currentObstacles.Add (cloned.GetComponent<UMAN_Obstacle> ());

			// A position is redrawn while it overlaps another collider or lies within 200 units of
			// either axis. This keeps a cross-shaped band through the origin free of obstacles at
			// the start.
			while (!CheckCollisions (cloned.GetComponent<Collider2D> (), cloned.transform.position, obstacleSize) || ((cloned.transform.position.x < 200f && cloned.transform.position.x > -200f) || (cloned.transform.position.y < 200f && cloned.transform.position.y > -200f))) {
				pos = Random.insideUnitCircle * 1500f;
				cloned.transform.position = pos;
				cloned.GetComponent<UMAN_Obstacle> ().startPos = pos;
				cloned.GetComponent<UMAN_Obstacle> ().endPos = pos.SetX (pos.x + 50f);
			}
		}
	}

	void SpawnStartingCollects () {
		// Places 9 collects, since i runs from 1 to 9. Each one is checked with twice the collect
		// size, so collects are kept further from other colliders than their own size.
		for (int i = 1; i < 10; i++) {
			GameObject cloned = collectPool.Spawn ();
			cloned.transform.position = (Random.insideUnitCircle * 1500f);
			cloned.transform.parent = collectParent;
			cloned.GetComponent<UMAN_Collect> ().justSpawned = false;

			currentCollects.Add (cloned.GetComponent<UMAN_Collect> ());

			while (!CheckCollisions (cloned.GetComponent<Collider2D> (), cloned.transform.position, collectSize * 2f)) {
				cloned.transform.position = (Random.insideUnitCircle * 1500f);
			}
		}
	}

	void SpawnCollect(Vector2 pos, Vector2 direction) {
		GameObject cloned = collectPool.Spawn ();
		// The integer Random.Range excludes its upper bound, so the offset is in [-750, 749] on
		// each axis. It is applied around pos + direction, a point 2000 units ahead of the
		// jellyfish.
		cloned.transform.position = new Vector2 (Random.Range (-750, 750), Random.Range (-750, 750)) + pos + direction;
		cloned.transform.parent = collectParent;
		cloned.GetComponent<UMAN_Collect> ().justSpawned = true;

		currentCollects.Add (cloned.GetComponent<UMAN_Collect> ());

		while (!CheckCollisions (cloned.GetComponent<Collider2D> (), cloned.transform.position, collectSize * 2f)) {
			cloned.transform.position = new Vector2 (Random.Range (-750, 750), Random.Range (-750, 750)) + pos + direction;
		}
	}


	void SpawnObstacles (Vector2 pos, Vector2 direction) {
		GameObject cloned = obstaclesPool.Spawn ();
		Vector3 wantedPos = new Vector2 (Random.Range (-750, 750), Random.Range (-750, 750)) + pos + direction;
		cloned.transform.position = wantedPos;
		cloned.transform.parent = obstaclesParent;
		// justSpawned marks an object placed during play; the culling in HandleSpawning skips
		// objects where it is set.
		cloned.GetComponent<UMAN_Obstacle> ().justSpawned = true;
		cloned.GetComponent<UMAN_Obstacle> ().time = 0f;
		cloned.GetComponent<UMAN_Obstacle> ().startPos = wantedPos;
		cloned.GetComponent<UMAN_Obstacle> ().endPos = wantedPos.SetX (wantedPos.x + 50f);
		currentObstacles.Add (cloned.GetComponent<UMAN_Obstacle> ());

		while (!CheckCollisions (cloned.GetComponent<Collider2D> (), cloned.transform.position, obstacleSize)) {
			wantedPos = new Vector2 (Random.Range (-750, 750), Random.Range (-750, 750)) + pos + direction;
			cloned.transform.position = wantedPos;
			cloned.GetComponent<UMAN_Obstacle> ().startPos = wantedPos;
			cloned.GetComponent<UMAN_Obstacle> ().endPos = wantedPos.SetX (wantedPos.x + 50f);
		}
	}

	/// <summary>
	/// Returns true when no other collider's bounds intersect a box of the given size centred on
	/// pos. The search radius is the length of the box diagonal; for obstacleSize 165×165, the
	/// extents are (82.5, 82.5), sqrMagnitude is 13612.5, and the square root of 27225 gives a
	/// radius of 165. The object's own collider is ignored.
	/// </summary>
	bool CheckCollisions (Collider2D currentCollider, Vector2 pos, Vector2 size) {
		Bounds bounds = new Bounds (pos, size);
		float ext = bounds.extents.sqrMagnitude;
		float radius = Mathf.Sqrt (ext + ext);
		Collider2D[] potentialColliders = Physics2D.OverlapCircleAll (pos, radius);
		foreach (Collider2D collider in potentialColliders) {
			if (collider.bounds.Intersects (bounds) && collider != currentCollider) {
				return false;
			}
		}
		return true;
	}

	void HandleSpawning () {

		int obstaclesAhead = 0;
		int collectsAhead = 0;

		foreach (UMAN_Obstacle obs in currentObstacles) {
			// Counts off-screen objects that lie ahead: within 60 degrees of the jellyfish's up
			// direction (dot product above 0.5) and more than 1000 units away.
			if (!obs.GetComponent<SpriteRenderer> ().isVisible) {
				// Normalized vector representing the directino between object A and B
				Vector3 normalizedDirectionAB = (obs.transform.position - jellyfish.transform.position).normalized;
				float dist = Vector3.Distance (obs.transform.position, jellyfish.transform.position);
				if (Vector3.Dot (normalizedDirectionAB, jellyfish.transform.up) > 0.5f && dist > 1000f) {
					obstaclesAhead++;
				}
			}
		}
		foreach (UMAN_Collect col in currentCollects) {
			if (!col.GetComponent<SpriteRenderer> ().isVisible) {
				// Normalized vector representing the directino between object A and B
				Vector3 normalizedDirectionAB = (col.transform.position - jellyfish.transform.position).normalized;
				float dist = Vector3.Distance (col.transform.position, jellyfish.transform.position);
				if (Vector3.Dot (normalizedDirectionAB, jellyfish.transform.up) > 0.5f && dist > 1000f) {
					collectsAhead++;
				}
			}
		}
		// When fewer than 10 obstacles are ahead, a whole batch is spawned, as long as the total
		// is under 130. Collects follow the same rule with 5 ahead and a total of 40.
		if (obstaclesAhead < 10 && currentObstacles.Count < 130) {
			for (int i = 0; i < obstaclesToSpawn; i++) {
				SpawnObstacles (jellyfish.transform.position, jellyfish.transform.up * 2000f);
			}
		}
		if (collectsAhead < 5 && currentCollects.Count < 40) {
			for (int i = 0; i < collectsToSpawn; i++) {
				SpawnCollect (jellyfish.transform.position, jellyfish.transform.up * 2000f);
			}
		}

		// Culling runs for both kinds of object when either list passes its limit. An object is
		// removed when it is off-screen, not ahead (dot product below 0.5), more than 1200 units
		// away, and not marked justSpawned.
		if (currentObstacles.Count > 50 || currentCollects.Count > 30) {
			List<UMAN_Obstacle> obstaclesToCull = new List<UMAN_Obstacle> ();
			foreach (UMAN_Obstacle obs in currentObstacles) {
				if (!obs.GetComponent<SpriteRenderer> ().isVisible) {
					// Normalized vector representing the directino between object A and B
					Vector3 normalizedDirectionAB = (obs.transform.position - jellyfish.transform.position).normalized;
					float dist = Vector3.Distance (obs.transform.position, jellyfish.transform.position);
					if (Vector3.Dot (normalizedDirectionAB, jellyfish.transform.up) < 0.5f && dist > 1200f && !obs.justSpawned) {
						obstaclesToCull.Add (obs);
					}
				}
			}

			// Removal happens after the loop, from a separate list, because removing items from a
			// List while a foreach is running over it throws an exception.
			if (obstaclesToCull.Count > 0) {
				foreach (UMAN_Obstacle culled in obstaclesToCull) {
					currentObstacles.Remove (culled);
					culled.gameObject.SetActive (false);
				}
				obstaclesToCull.Clear ();
			}

			List<UMAN_Collect> collectsToCull = new List<UMAN_Collect> ();
			foreach (UMAN_Collect col in currentCollects) {
				if (!col.GetComponent<SpriteRenderer> ().isVisible) {
					// Normalized vector representing the directino between object A and B
					Vector3 normalizedDirectionAB = (col.transform.position - jellyfish.transform.position).normalized;
					float dist = Vector3.Distance (col.transform.position, jellyfish.transform.position);
					if (Vector3.Dot (normalizedDirectionAB, jellyfish.transform.up) < 0.5f && dist > 1200f && !col.justSpawned) {
						collectsToCull.Add (col);
					}
				}
			}

			if (collectsToCull.Count > 0) {
				foreach (UMAN_Collect culled in collectsToCull) {
					currentCollects.Remove (culled);
					culled.gameObject.SetActive (false);
				}
				collectsToCull.Clear ();
			}
			
		}
	}

	void HandlePosition () {
		// Once the jellyfish passes 90000 units on either axis, it is moved back to the origin.
		// Visible objects are shifted by the same offset so they keep their place relative to it,
		// and off-screen objects are removed from the lists and deactivated.
		if ((jellyfish.transform.position.x > 90000f) || (jellyfish.transform.position.x < -90000f) || (jellyfish.transform.position.y > 90000f) || (jellyfish.transform.position.y < -90000f)) {
			Vector3 recentreOffset = jellyfish.transform.position;
			List<UMAN_Collect> hiddenCollects = new List<UMAN_Collect>();
			foreach (UMAN_Collect col in currentCollects) {
				if (col.GetComponent<SpriteRenderer> ().isVisible) {
					col.transform.position -= recentreOffset;
				} else {
					hiddenCollects.Add (col);
				}
			}
			if (hiddenCollects.Count > 0) {
				foreach (UMAN_Collect col in hiddenCollects) {
					currentCollects.Remove (col);
					col.gameObject.SetActive (false);
				}
				hiddenCollects.Clear ();
			}

			List<UMAN_Obstacle> hiddenObstacles = new List<UMAN_Obstacle>();
			foreach (UMAN_Obstacle obs in currentObstacles) {
				// Obstacle visibility is read from the SpriteRenderer on the child "body". In
				// HandleSpawning it is read from the obstacle's own SpriteRenderer.
				if (obs.transform.FindChild("body").GetComponent<SpriteRenderer> ().isVisible) {
					obs.transform.position -= recentreOffset;
				} else {
					hiddenObstacles.Add (obs);
				}
			}
			if (hiddenObstacles.Count > 0) {
				foreach (UMAN_Obstacle obs in hiddenObstacles) {
					currentObstacles.Remove (obs);
					obs.gameObject.SetActive (false);
				}
				hiddenObstacles.Clear ();
			}

			// This is reset last, because recentreOffset already holds the old position used for the
			// shifts above.
			jellyfish.transform.position = Vector3.zero;

		}
	}

	/// <summary>
	/// Shows a floating score label at pos under pointsCanvas. The 0.6 timer and the starting
	/// height are set on UMAN_PlusPoints, and the "points" child is moved onto the label and given
	/// the text "+" followed by the jellyfish's collectPoints.
	/// </summary>
	public void SpawnPoints (Vector3 pos) {
		GameObject cloned = plusPointsPool.Spawn ();
		cloned.transform.position = pos;
		cloned.transform.SetParent (pointsCanvas);
		cloned.GetComponent<UMAN_PlusPoints> ().timer = 0.6f;
		cloned.GetComponent<UMAN_PlusPoints> ().startY = cloned.transform.position.y;
		cloned.transform.FindChild ("points").position = cloned.transform.position;
		cloned.transform.FindChild ("points").GetComponent<UnityEngine.UI.Text> ().text = "+" + jellyfish.collectPoints.ToString();
	}
}
