/*
 * Holds two components for a memory minigame. MEM_Bug walks across the board and is smashed by a
 * click. After fading out, or when it leaves the area, it respawns at a random edge heading
 * inward. MEM_CardController flips a card with DOTween scale tweens, shrinking it, swapping the
 * visible face, then growing it back. Cards read the MEM_GameController on the "board" object for
 * the flip sound and the endGame and cheater flags.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class MEM_Bug : MonoBehaviour {
	public List<GameObject> limbs;
	public AudioSource smashBugSound;
	bool smashed;

	/// <summary>
	/// Edge chosen by SpawnBug. -1 means the bug has not been placed yet, so the first Update
	/// places it.
	/// </summary>
	public int random = -1;
	float fadeTime = 2f;

	void Start() {
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(smashBugSound, Minigame.ManagedItemBehaviour.Stop);
	}

	void Update() {
		if (random < 0) {
			SpawnBug();
		}
		CheckBugPosition();

		// While smashed, the corpse alpha is fadeTime/2, falling from 1 to 0 over 2 s before a
		// respawn. Otherwise the bug moves 3 units along its up axis each frame, not scaled by
		// deltaTime.
		if (smashed) {
			if (fadeTime > 0) {
				fadeTime -= Time.deltaTime;
			}
			else {
				SpawnBug();
				fadeTime = 2;
			}
			transform.FindChild("dead_bug").GetComponent<SpriteRenderer>().color = new Color (255f, 255f, 255f, fadeTime/2);
		}
		else {
			transform.position += transform.up * 3f;
		}
	}

	void OnMouseDown() {
		if (!smashed) {
			foreach (GameObject limb in limbs) {
				limb.SetActive(false);
			}

			transform.FindChild("dead_bug").GetComponent<SpriteRenderer>().color = new Color (255f, 255f, 255f, 1f);
			transform.FindChild("dead_bug").gameObject.SetActive(true);

			smashBugSound.Play();
			smashed = true;
		}
	}

	void OnTriggerEnter2D(Collider2D other) {
		if (other.tag == "Deadly") {
			// Touching a Deadly-tagged collider turns the bug by a random 90 to 269 degrees,
			// because the integer upper bound is exclusive.
			int newAngle = Random.Range ((int)transform.localEulerAngles.z + 90, (int)transform.localEulerAngles.z + 270);
			transform.localEulerAngles = new Vector3 (0, 0, newAngle);
		}
	}

	void SpawnBug() {
		foreach (GameObject limb in limbs) {
			limb.SetActive(true);
		}

		transform.FindChild("dead_bug").gameObject.SetActive(false);
		smashed = false;

		// Edges are 0 left, 1 top, 2 right and 3 bottom. Angles point inward: spawning on the left
		// above the middle picks -135 to -90, so up points right and slightly down.
		random = Random.Range(0, 4);

		int pos = 0;
		int ang1 = 0;
		int ang2 = 0;

		if (random == 0) {
			ang1 = Random.Range(-500, 500);
			if (ang1 > 0) {
				ang2 = Random.Range(-135, -90);
			}
			else {
				ang2 = Random.Range(-90, -45);
			}
			transform.localPosition = new Vector3(-1050f, ang1, 1);
			transform.localEulerAngles = new Vector3(0, 0, ang2);
		}
		else if (random == 1) {
			pos = Random.Range(-920, 920);
			if (pos > 0) {
				ang2 = Random.Range(135, 180);
			}
			else {
				ang2 = Random.Range(180, 225);
			}
			transform.localPosition = new Vector3(pos, 630, 1);
			transform.localEulerAngles = new Vector3(0, 0, ang2);
		}
		else if (random == 2) {
			ang1 = Random.Range(-500, 500);
			if (ang1 > 0) {
				ang2 = Random.Range(90, 135);
			}
			else {
				ang2 = Random.Range(45, 90);
			}
			transform.localPosition = new Vector3(1050f, ang1, 1);
			transform.localEulerAngles = new Vector3(0, 0, ang2);
		}
		else if (random == 3) {
			pos = Random.Range(-920, 920);
			if (pos > 0) {
				ang2 = Random.Range(0, 45);
			}
			else {
				ang2 = Random.Range(-45, 0);
			}
			transform.localPosition = new Vector3(pos, -630, 1);
			transform.localEulerAngles = new Vector3(0, 0, ang2);
		}
	}

	void CheckBugPosition() {
		// The bounds match the spawn edges at ±1050 by ±630, and strict comparisons keep a freshly
		// spawned bug from respawning immediately.
		if (transform.localPosition.x > 1050f || transform.localPosition.x < -1050f || transform.localPosition.y > 630f || transform.localPosition.y < -630f) {
			SpawnBug();
		}
	}
}

public class MEM_CardController : MonoBehaviour {

	public int id;
	public bool turned;
	public bool turnBack;
	public bool turning;
	public bool checkedOut;
	public bool shuffling;
	public float currentScale;

	MEM_GameController game;

	public bool canTurn = true;

	/// <summary>
	/// turnTimer is the shrink time before the faces swap. turnBackTimer then runs while the card
	/// grows back, until turning clears. shuffleTimer is how long shuffling blocks clicks.
	/// </summary>
	float turnTimer = 0.2f;
	float turnBackTimer = 0.25f;
	float shuffleTimer = 0.55f;

	void Start () {
		game = GameObject.Find("board").GetComponent<MEM_GameController>();
	}

	void Update () {
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			TurnCardOver();

			if (shuffling) {
				if (shuffleTimer > 0f) {
					shuffleTimer -= Time.deltaTime;
				}
				else {
					shuffling = false;
					shuffleTimer = 0.55f;
				}
			}
		}
	}

	void OnMouseDown() {
		if (IslandsManager.Instance.currentGameObject.isRunning && !game.endGame) {
			// The first branch turns a face-down card face up. The second allows turning a face-up
			// card back only while the controller's cheater flag is false.
			if (canTurn && !turning && !shuffling && !turned) {
				turning = true;
				game.turnOverSound.Play();
				transform.DOScaleX(0f, 0.2f).SetEase(Ease.Linear);
				if (turned == true) {
					checkedOut = true;
				}
				turned = !turned;
			}
			else if (turned && !game.cheater && !turning && canTurn) {
				turning = true;
				game.turnOverSound.Play();
				transform.DOScaleX(0f, 0.2f).SetEase(Ease.Linear);
				if (turned == true) {
					checkedOut = true;
				}
				turned = !turned;
			}
		}
	}

	/// <summary>
	/// Runs each frame while the game runs. After turnTimer, it sets the front and symbol renderers
	/// to match turned and starts the grow tween, restarting it every frame until turnBackTimer
	/// expires, then resets both timers.
	/// </summary>
	public void TurnCardOver() {
		if (turning) {
			if (turnTimer > 0f) {
				turnTimer -= Time.deltaTime;
			}
			else {
				if (turned) {
					transform.FindChild ("front_side").GetComponent<SpriteRenderer>().enabled = true;
					transform.FindChild ("symbol").GetComponent<SpriteRenderer>().enabled = true;
				}
				else {
					transform.FindChild ("front_side").GetComponent<SpriteRenderer>().enabled = false;
					transform.FindChild ("symbol").GetComponent<SpriteRenderer>().enabled = false;
				}
				transform.DOScaleX(currentScale, 0.2f).SetEase(Ease.Linear);

				if (!game.turnOverSound.isPlaying) {
					game.turnOverSound.Play();
				}

				if (turnBackTimer > 0f) {
					turnBackTimer -= Time.deltaTime;
				}
				else {
					turnBackTimer = 0.25f;
					turnTimer = 0.2f;
					turning = false;
				}
			}
		}
	}

	/// <summary>
	/// Puts the card face up with front and symbol visible and returns every flag and timer to its
	/// default.
	/// </summary>
	public void ResetCard() {
		turning = false;
		turned = true;
		checkedOut = false;
		turnBack = false;
		shuffling = false;
		canTurn = true;
		turnTimer = 0.2f;
		turnBackTimer = 0.25f;
		shuffleTimer = 0.55f;

		transform.FindChild ("front_side").GetComponent<SpriteRenderer>().enabled = true;
		transform.FindChild ("symbol").GetComponent<SpriteRenderer>().enabled = true;
	}
}
