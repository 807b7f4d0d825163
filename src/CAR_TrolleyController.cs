/*
 * Moves a trolley sideways after a touch drag, shows a gold pile whose size follows the current
 * star count, and tips the trolley over when it runs into dropped gold above level 1. The star
 * count is read from the running minigame every frame. That value sets both the pile sprite and
 * moveTime, which is the length of each drag tween. TurnOver sets turnedOver, ending, right and
 * endTimer. CheckEndGame then reads these flags over later frames to play a crash sound, swap in a
 * tipped-over sprite and finally call EndGame(false).
 */
using UnityEngine;
using DG.Tweening;

public class CAR_TrolleyController: MonoBehaviour {

	#region Variables

	public GameObject wheelsCollider;

	public CAR_GameController game;
	public ParticleSystem wheelsParticle;

	float wheelCircuit;
	public float stars;
	float acceleration;
	/// <summary>
	/// SetGoldPile overwrites this every frame, from 0.2 with no stars up to 0.7 above 2.25 stars,
	/// so a fuller trolley trails the finger more slowly.
	/// </summary>
	float moveTime = 0.05f; 	// For setting up the max speed possible of the trolley (if player is changing the direction - moveTime is low - trolley faster)

	/// <summary>
	/// CheckEndGame counts this down from exactly 4: it picks the sound at 4, waits until 3.5, and
	/// swaps sprites between 3.5 and 3.
	/// </summary>
	float endTimer = 4f;
	/// <summary>
	/// Sparks stay visible for 0.1 s after the last frame of qualifying contact, because each such
	/// frame re-arms this timer.
	/// </summary>
	float sparkTimer = 0.1f;

	bool ending;
	public bool turnedOver;
	bool moving;
	bool right;	// If the trolley flipped right or left

	/// <summary>
	/// Stored only after CheckDroppedGold runs, so the flip direction compares the gold against
	/// last frame's x.
	/// </summary>
	float previousX;

	#endregion

	/// <summary>
	/// All four tipped-over sprites start hidden so that CheckEndGame can reveal exactly one.
	/// </summary>
	void Start() {
		wheelCircuit = 219.9115f;
		wheelsParticle.GetComponent<Renderer>().sortingLayerName = "Foreground";
		wheelsParticle.GetComponent<Renderer>().sortingOrder = 3;
		transform.FindChild("tripped1left").gameObject.SetActive(false);
		transform.FindChild("tripped2left").gameObject.SetActive(false);
		transform.FindChild("tripped1right").gameObject.SetActive(false);
		transform.FindChild("tripped2right").gameObject.SetActive(false);
	}

	void Update() {
		if (IslandsManager.Instance.currentGame.isRunning) {
			stars = IslandsManager.Instance.currentGameObject.GetStars();
			// Once tipped, the pile is no longer refreshed, which lets CheckEndGame hide it for
			// good.
			if (!turnedOver) {
				SetGoldPile();
			}
			CheckDroppedGold();
			CheckEndGame();
			previousX = transform.position.x;
			if (turnedOver) {
				wheelsParticle.gameObject.SetActive(false);
				game.sparksSound.Stop();
			}
		}
	}

	void CheckDroppedGold() {
		if (game.currentDroppedGold.Count > 0) {
			foreach (GameObject droppedGold in game.currentDroppedGold) {
				bool touching = wheelsCollider.GetComponent<BoxCollider2D>().IsTouching(droppedGold.GetComponent<BoxCollider2D>());
				// Level-1 gold only throws sparks, and only while the player is dragging.
				if (touching && droppedGold.GetComponent<CAR_DroppedGold>().level == 1 && moving) {
					wheelsParticle.gameObject.SetActive(true);
					sparkTimer = 0.1f;
					if (!game.sparksSound.isPlaying) {
						game.sparksSound.Play();
					}
				} else if (touching && droppedGold.GetComponent<CAR_DroppedGold>().level > 1) {
					// The trolley falls away from the gold. At x 100 with gold at 40, right is
					// false and it rotates +90. Equal x values cause no flip.
					if (previousX > droppedGold.transform.position.x && !turnedOver) {
						right = false;
						TurnOver();
					} else if (previousX < droppedGold.transform.position.x && !turnedOver) {
						right = true;
						TurnOver();
					}
				}
			}
		}
		// When no contact has re-armed the timer for 0.1 s, the sparks and their sound are
		// switched off.
		if (wheelsParticle.gameObject.activeSelf) {
			if (sparkTimer > 0f) {
				sparkTimer -= Time.deltaTime;
			} else {
				sparkTimer = 0.1f;
				wheelsParticle.gameObject.SetActive(false);
				game.sparksSound.Stop();
			}
		}
	}

	/// <summary>
	/// Activates only the child whose name matches. Passing null hides all five piles.
	/// </summary>
	void ShowGoldPile(string pileName) {
		transform.FindChild("goldPile1").gameObject.SetActive(pileName == "goldPile1");
		transform.FindChild("goldPile1.5").gameObject.SetActive(pileName == "goldPile1.5");
		transform.FindChild("goldPile2").gameObject.SetActive(pileName == "goldPile2");
		transform.FindChild("goldPile2.5").gameObject.SetActive(pileName == "goldPile2.5");
		transform.FindChild("goldPile3").gameObject.SetActive(pileName == "goldPile3");
	}

	/// <summary>
	/// For example, 1.2 stars falls in the 1–1.5 band, showing goldPile2 and setting moveTime to
	/// 0.5.
	/// </summary>
	void SetGoldPile() {
		if (stars > 2.25f) {
			ShowGoldPile("goldPile3");
			moveTime = 0.7f;
		} else if (stars > 1.5f && stars < 2.25f) {
			ShowGoldPile("goldPile2.5");
			moveTime = 0.6f;
		}
		if (stars > 1f && stars < 1.5f) {
			ShowGoldPile("goldPile2");
			moveTime = 0.5f;
		}
		if (stars > 0.5f && stars < 1f) {
			ShowGoldPile("goldPile1.5");
			moveTime = 0.4f;
		}
		if (stars > 0f && stars < 0.5f) {
			ShowGoldPile("goldPile1");
			moveTime = 0.3f;
		} else if (stars == 0f) {
			ShowGoldPile(null);
			moveTime = 0.2f;
		}
	}

	void OnMouseDrag() {
		if (IslandsManager.Instance.currentGame.isRunning && !turnedOver) {
			// Reads the first touch rather than the mouse position, converted to world space.
			Vector2 touchPos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
			// Targets outside ±418 are clamped, so a touch at x 500 tweens the trolley to 418.
			if (touchPos.x < 418f && touchPos.x > -418f) {
				transform.DOMoveX(touchPos.x, moveTime, false);
			} else if (touchPos.x < -418f) {
				transform.DOMoveX(-418f, moveTime, false);
			} else if (touchPos.x > 418f) {
				transform.DOMoveX(418f, moveTime, false);
			}
			// Both wheels turn in proportion to the current x. At x 360 they sit at z = -219.9115.
			transform.FindChild("wheel1").eulerAngles = new Vector3(0f, 0f, -transform.position.x * (wheelCircuit / 360f));
			transform.FindChild("wheel2").eulerAngles = new Vector3(0f, 0f, -transform.position.x * (wheelCircuit / 360f));
			// This flag feeds the spark check and stays set until OnMouseUp.
			moving = true;
		}
	}

	void OnMouseUp() {
		moving = false;
	}

	/// <summary>
	/// Making the collector non-trigger turns it into a solid collider. Setting endTimer to exactly
	/// 4 routes the next CheckEndGame call into its sound branch.
	/// </summary>
	void TurnOver() {
		if (right) {
			transform.DORotate(new Vector3(0f, 0f, -90f), 0.5f, RotateMode.Fast);
		} else {
			transform.DORotate(new Vector3(0f, 0f, 90f), 0.5f, RotateMode.Fast);
		}
		transform.FindChild("collector").GetComponent<BoxCollider2D>().isTrigger = false;
		transform.FindChild("wheelShadow1").gameObject.SetActive(false);
		transform.FindChild("wheelShadow2").gameObject.SetActive(false);
		ParticleSystem.EmissionModule emission = game.pointsParticle.emission;
		emission.enabled = false;
		wheelsParticle.gameObject.SetActive(false);
		game.sparksSound.Stop();
		endTimer = 4f;
		ending = true;
		turnedOver = true;
	}

	void CheckEndGame() {
		if (ending) {
			// Runs on a single frame only: subtracting deltaTime moves the timer off 4 for good.
			if (endTimer == 4f) {
				if (stars >= 1.5f) {
					game.trolleySound.clip = game.turnOverFull;
					game.trolleySound.Play();
				} else if (stars > 0f) {
					game.trolleySound.clip = game.turnOverMedium;
					game.trolleySound.Play();
				} else {
					game.trolleySound.clip = game.turnOverEmpty;
					game.trolleySound.Play();
				}
				endTimer -= Time.deltaTime;
			} else if (endTimer > 3.5f) {
				endTimer -= Time.deltaTime;
			} else if (endTimer > 3f && endTimer < 3.5f) {
				ShowGoldPile(null);
				if (right) {
					if (stars >= 1.5f) {
						transform.FindChild("tripped2right").gameObject.SetActive(true);
					} else if (stars > 0f) {
						transform.FindChild("tripped1right").gameObject.SetActive(true);
					}
				} else if (stars >= 1.5f) {
					transform.FindChild("tripped2left").gameObject.SetActive(true);
				} else if (stars > 0f) {
					transform.FindChild("tripped1left").gameObject.SetActive(true);
				}
				endTimer -= Time.deltaTime;
			} else if (!game.trolleySound.isPlaying) {
				ending = false;
				IslandsManager.Instance.currentGameObject.EndGame(false);
			}
		}
	}
}
