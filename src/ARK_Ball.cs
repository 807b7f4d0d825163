/*
 * Runs one breakout-style ball against the shared ARK_GameController found at start, and only
 * while the current game is running. Each frame a falling ball near the platform either rebounds
 * at an angle set by where it struck or, when glue is active, is frozen on the platform.
 * Collisions choose block handling from the super and fire flags, play sounds, and send
 * near-horizontal wall bounces to the controller's RotateVector2. Entering a "Wall" trigger
 * removes the ball, and losing the last ball costs a life or ends the game.
 */
using UnityEngine;
using DG.Tweening;

public class ARK_Ball : MonoBehaviour {

	public bool moving;
	public bool super;
	public bool fire;
	/// <summary>
	/// Horizontal distance from the platform centre to the ball, recorded at the moment the ball is
	/// glued.
	/// </summary>
	public float platformOffset;
	/// <summary>
	/// Lowers the bottom of the platform hit band by 30 while game.speedUp is set, so a faster ball
	/// that moves further per frame is still caught.
	/// </summary>
	private float speedUpAddition;
	ARK_GameController game;
	/// <summary>
	/// Last velocity with a nonzero y, so a frozen or kinematic ball with zero velocity does not
	/// overwrite it.
	/// </summary>
	public Vector2 pauseVelocity;

	// Use this for initialization
	void Start () {
		// Requires an object named "game_root" with ARK_GameController to exist at Start; every
		// other method reads game.
		game = GameObject.Find ("game_root").GetComponent<ARK_GameController>();
	}
	
	// Update is called once per frame
	void Update () {
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			if (game.speedUp) {
				speedUpAddition = 30;
			} else {
				speedUpAddition = 0;
			}
			if (moving) {
				BounceBall();
				UpdateRotation();
			}
		}
	}

	void LateUpdate() {
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			if (GetComponent<Rigidbody2D>().velocity.y != 0) {
				pauseVelocity = GetComponent<Rigidbody2D>().velocity;
			}
		}
	}

	void UpdateRotation() {
		Vector2 norm = GetComponent<Rigidbody2D> ().velocity.normalized;
		// Atan2 takes x before y, so the angle is measured from the +y axis: (0,1) gives 0 and
		// (1,0) gives 90 degrees.
		float requiredRotation = Mathf.Atan2 (norm.x, norm.y) * Mathf.Rad2Deg;

		transform.rotation = Quaternion.Euler (0, 0, requiredRotation);
		// Keeps the trail 35 units from the ball along its direction of travel.
		transform.FindChild ("trail").position = GetComponent<Rigidbody2D> ().velocity.normalized * 35 + new Vector2(transform.position.x, transform.position.y);
	}

	void FixVelocity() {
		Vector2 vel = GetComponent<Rigidbody2D> ().velocity;

		// Only near-horizontal paths (|y| below 100) are changed; a zero x matches neither branch,
		// and the velocity is left alone.
		if (vel.y < 100 && vel.y > -100) {

			// Matching x and y signs, with y = 0 counted as positive, pass 1; opposite signs pass
			// -1.
			if ((vel.y < 0 && vel.x < 0) || (vel.y >= 0 && vel.x > 0)) {
				GetComponent<Rigidbody2D> ().velocity = game.RotateVector2 (vel, 1);

			} else if ((vel.y >= 0 && vel.x < 0) || (vel.y < 0 && vel.x > 0)) {
				GetComponent<Rigidbody2D> ().velocity = game.RotateVector2 (vel, -1);
			
			}
		}
	}

	void BounceBall() {
		// Only a falling ball is tested, so a ball rising past the platform is not bounced again.
		if (GetComponent<Rigidbody2D> ().velocity.y < 0) {
			if (transform.position.y < game.currentPlatform.transform.position.y + 70) {
				// Vertical band from 10 (40 during speedUp) below the platform up to 70 above it.
				// With the platform at y = -500 this is -510 to -430.
				if (transform.position.y > game.currentPlatform.transform.position.y - (10 + speedUpAddition)) {

					float normalize = 0;

					// Each platform size has its own hit range around the centre: normal -165 to
					// +175, short -110 to +115, extended -225 to +225.
					if (!game.shorten && !game.extended) {
						if (transform.position.x < game.currentPlatform.transform.position.x + 175) {
							if (transform.position.x > game.currentPlatform.transform.position.x - 165) {
								if (!game.glued) {

									game.ballSound.clip = game.hitPlatform;
									game.ballSound.Play ();

									// Offset from the centre divided by half the platform length.
									// A ball 50 right of a 300-long platform gives 0.333, so the
									// direction (0.333,1) becomes about (0.316,0.949). The centre
									// sends the ball straight up, the edges send it at a steeper
									// sideways angle, and the speed is always game.speed.
									normalize = (transform.position.x - game.currentPlatform.transform.position.x) / (game.normalPlatformLength / 2);
									Vector2 horizontaPart = new Vector2 (normalize, 1).normalized;

									GetComponent<Rigidbody2D> ().velocity =  horizontaPart * game.speed;

								} else {
									game.ballSound.clip = game.hitGlue;
									game.ballSound.Play ();

									transform.FindChild ("trail").gameObject.SetActive (false);
									// Snaps the ball to y = -495 and makes it kinematic so physics
									// stops moving it. Clearing moving stops Update from bouncing
									// or rotating it again.
									transform.DOMoveY (-495, 0.05f);
									GetComponent<Rigidbody2D> ().velocity = Vector2.zero;
									GetComponent<Rigidbody2D> ().isKinematic = true;

									platformOffset = game.currentPlatform.transform.position.x - transform.position.x;

									moving = false;
								}
							}
						}
					} else if (game.shorten) {
						if (transform.position.x < game.currentPlatform.transform.position.x + 115) {
							if (transform.position.x > game.currentPlatform.transform.position.x - 110) {
								if (!game.glued) {


									game.ballSound.clip = game.hitPlatform;
									game.ballSound.Play ();

									normalize = (transform.position.x - game.currentPlatform.transform.position.x) / (game.shortPlatformLength / 2);
									Vector2 horizontaPart = new Vector2 (normalize, 1).normalized;

									GetComponent<Rigidbody2D> ().velocity = horizontaPart * game.speed;

								} else {
									game.ballSound.clip = game.hitGlue;
									game.ballSound.Play ();

									transform.FindChild ("trail").gameObject.SetActive (false);
									transform.DOMoveY (-495, 0.05f);
									GetComponent<Rigidbody2D> ().velocity = Vector2.zero;
									GetComponent<Rigidbody2D> ().isKinematic = true;

									platformOffset = game.currentPlatform.transform.position.x - transform.position.x;

									moving = false;
								}
							}
						}
					} else if (game.extended) {
						if (transform.position.x < game.currentPlatform.transform.position.x + 225) {
							if (transform.position.x > game.currentPlatform.transform.position.x - 225) {
								if (!game.glued) {

									game.ballSound.clip = game.hitPlatform;
									game.ballSound.Play ();

									normalize = (transform.position.x - game.currentPlatform.transform.position.x) / (game.extendedPlatformLength / 2);
									Vector2 horizontaPart = new Vector2 (normalize, 1).normalized;

									GetComponent<Rigidbody2D> ().velocity = horizontaPart * game.speed;

								} else {
									game.ballSound.clip = game.hitGlue;
									game.ballSound.Play ();

									transform.FindChild ("trail").gameObject.SetActive (false);
									transform.DOMoveY (-495, 0.05f);
									GetComponent<Rigidbody2D> ().velocity = Vector2.zero;
									GetComponent<Rigidbody2D> ().isKinematic = true;

									platformOffset = game.currentPlatform.transform.position.x - transform.position.x;

									moving = false;
								}
							}
						}
					}
				}
			}
		}
	}

	void OnTriggerEnter2D(Collider2D other) {
		if (other.tag == "Wall") {
			// Removing the ball before the count check means only the last ball lost costs a life.
			game.balls.Remove (this);
			gameObject.SetActive (false);

			if (game.balls.Count == 0) {
				foreach (GameObject boost in game.currentBoosts) {
					boost.SetActive (false);
				}
				game.currentBoosts.Clear ();
				game.lifes -= 1;
				// With lives left, every boost timer is reset and one life icon is hidden: lifes 1
				// hides extraLife1 and lifes 0 hides extraLife2. Below zero the game ends.
				if (game.lifes >= 0) {
					

					foreach (ARK_Timer time in game.timers) {
						time.boostTimer = 0;
					}

					if (game.lifes == 1) {
						game.extraLife1.SetActive (false);
					} else if (game.lifes == 0) {
						game.extraLife2.SetActive (false);
					}
				} else {
					IslandsManager.Instance.currentGameObject.EndGame(false);
				}
			}
		}
	}

	void OnCollisionEnter2D(Collision2D coll) {
		if (coll.gameObject.tag == "Deadly" && !fire) {
			// The block hit sound replaces the current clip unless an explosion is still playing.
			if ((game.ballSound.clip == game.explode && !game.ballSound.isPlaying) || game.ballSound.clip != game.explode) {
				game.ballSound.clip = game.hitBlock;
				game.ballSound.Play ();
			}
		}
		if (coll.gameObject.tag == "Deadly" && fire) {
			game.ballSound.clip = game.explode;
			game.ballSound.Play ();
		}

		// A normal ball damages the block through the controller. A super ball destroys it
		// whatever its lives, and this branch is checked before fire, so super wins when both are
		// set.
		if (coll.gameObject.tag == "Deadly" && !super && !fire) {
			game.DamageBlock (coll.transform.GetComponent<ARK_Block> ());
		} else if (coll.gameObject.tag == "Deadly" && super) {
			int blockLives = coll.transform.GetComponent<ARK_Block>().lifes;

			coll.transform.FindChild("nextBlockSprite").gameObject.SetActive(false);
			if (blockLives > 2) {
				coll.transform.GetComponent<Animator>().Play("destroy_red",0,0);
			} else if (blockLives == 2) {
				coll.transform.GetComponent<Animator>().Play("destroy_orange",0,0);
			} else if (blockLives == 1) {
				coll.transform.GetComponent<Animator>().Play("destroy_magneta",0,0);
			}

			coll.transform.GetComponent<BoxCollider2D>().enabled = false;

			coll.transform.GetComponent<ARK_Block>().lifes = 0;

			// Super kills score by the block's start colour: magneta 1x, orange 2x, red 5x
			// game.points.
			if (coll.transform.GetComponent<ARK_Block>().startColor == "magneta") {
				IslandsManager.Instance.currentGameObject.ChangeScore (game.points);
			} else if (coll.transform.GetComponent<ARK_Block>().startColor == "orange") {
				IslandsManager.Instance.currentGameObject.ChangeScore (game.points * 2);
			} else if (coll.transform.GetComponent<ARK_Block>().startColor == "red") {
				IslandsManager.Instance.currentGameObject.ChangeScore (game.points * 5);
			}
		} else if (coll.gameObject.tag == "Deadly" && fire) {
			game.Explode (coll.transform.GetComponent<ARK_Block> ());
		}

		if (coll.gameObject.name == "rope") {
			game.ballSound.clip = game.hitWall;
			game.ballSound.Play ();
			// One hit deactivates the rope.
			game.rope.SetActive (false);
		}

		if (coll.gameObject.tag == "Wall") {
			game.ballSound.clip = game.hitWall;
			game.ballSound.Play ();
			FixVelocity ();
		}

	}

	void OnCollisionExit2D(Collision2D coll) {
		if (coll.gameObject.tag == "Interactive") {
			// Leaving an "Interactive" object keeps the direction but resets the speed to
			// game.speed.
			GetComponent<Rigidbody2D> ().velocity = GetComponent<Rigidbody2D>().velocity.normalized * game.speed;
		}
	}
}
