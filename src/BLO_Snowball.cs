/*
 * Drives a launched ball. Each frame it shows the trail only at speed. Using previousRunning,
 * recorded in LateUpdate, it freezes the body when the minigame stops and restores the saved
 * velocity when it resumes. Fast collisions pick a hit sound and set the ice and wood flags,
 * trigger contacts queue blocks into game.blocksToDesintegrate, and a ball that rests too long is
 * removed from game.currentSnowballs and deactivated.
 */
using UnityEngine;

public class BLO_Snowball : MonoBehaviour {

	BLO_GameController game;
	public bool ice;
	public bool wood;
	public bool desintegration;

	public AudioClip hitWood;
	public AudioClip hitIce;
	public AudioClip hitStone;
	public AudioClip desintegrate;
	public AudioClip swish;
	public AudioClip beforeShoot;

	public AudioSource ballSound;

	private Vector2 previousVelocity;

	public float destroyTimer  = 5;
	private bool previousRunning = true;

	// Use this for initialization
	void Start () {
		game = GameObject.Find("game_root").GetComponent<BLO_GameController>();
		GetComponent<TrailRenderer> ().enabled = true;
		ballSound = GameObject.Find ("ballSound").GetComponent<AudioSource>();
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(ballSound, Minigame.ManagedItemBehaviour.Stop);
	}

	// Update is called once per frame
	void Update () {
		if (IslandsManager.Instance.currentGameObject.isRunning && previousRunning) {
			// && binds tighter than ||, so the trail is hidden when vx > -30 or -30 < vy < 30;
			// with velocity (-50, 10) the second part holds, so the trail is off.
			if (GetComponent<Rigidbody2D> ().velocity.x > -30 || GetComponent<Rigidbody2D> ().velocity.y > -30 && GetComponent<Rigidbody2D> ().velocity.y < 30) {
				if (GetComponent<TrailRenderer> ().enabled) {
					GetComponent<TrailRenderer> ().enabled = false;
				}
			} else {
			
				if (!GetComponent<TrailRenderer> ().enabled) {
					GetComponent<TrailRenderer> ().enabled = true;
				}
			}

			// Saved on each running frame and restored when play resumes after a pause.
			previousVelocity = GetComponent<Rigidbody2D> ().velocity;
		} else if (!IslandsManager.Instance.currentGameObject.isRunning && previousRunning) {
			GetComponent<Rigidbody2D> ().velocity = Vector2.zero;

			GetComponent<Rigidbody2D> ().isKinematic = true;
		} else if (IslandsManager.Instance.currentGameObject.isRunning && !previousRunning) {
			
			GetComponent<Rigidbody2D> ().velocity = previousVelocity;

			GetComponent<Rigidbody2D> ().isKinematic = false;
		} else if (!IslandsManager.Instance.currentGameObject.isRunning) {
			GetComponent<Rigidbody2D> ().velocity = Vector2.zero;

			GetComponent<Rigidbody2D> ().isKinematic = true;
		}
	}
	
	void LateUpdate(){
		previousRunning = IslandsManager.Instance.currentGameObject.isRunning;
	}

	void OnCollisionEnter2D(Collision2D coll){
		
		if (coll.gameObject.tag == "Interactive" || coll.gameObject.tag == "Deadly") {
		
			if (!desintegration) {
			
				// Only hits while moving left faster than 250 play a sound; Interactive bodies
				// lighter than 1.5 count as ice, exactly 1.5 as stone, and heavier ones play
				// nothing.
				if (GetComponent<Rigidbody2D> ().velocity.x < -250) {
				
					if (coll.gameObject.tag == "Interactive" && coll.gameObject.GetComponent<Rigidbody2D> ().mass < 1.5f) {

						// The clip restarts only if another clip was loaded or it has stopped, so
						// repeated contacts don't cut it off.
						if (ballSound.clip != hitIce || !ballSound.isPlaying) {
							ballSound.clip = hitIce;
							ballSound.Play ();
						}
					
						ice = true;
						wood = false;
					
					} else if (coll.gameObject.tag == "Deadly") {

						if (ballSound.clip != hitWood || !ballSound.isPlaying) {
							ballSound.clip = hitWood;
							ballSound.Play ();
						}
					
						wood = true;
						ice = false;
					
					} else if (coll.gameObject.tag == "Interactive" && coll.gameObject.GetComponent<Rigidbody2D> ().mass == 1.5f) {

						if (ballSound.clip != hitStone || !ballSound.isPlaying) {
							ballSound.clip = hitStone;
							ballSound.Play ();
						}
					
						ice = false;
						wood = false;
					}
				}
			}
		}
	}

	void OnTriggerEnter2D(Collider2D other){
	
		if (other.tag == "Interactive" || other.tag == "Deadly") {

			if (ballSound.clip != desintegrate || !ballSound.isPlaying) {
				ballSound.clip = desintegrate;
				ballSound.Play ();
			}
		
			// Any tagged block the trigger enters is queued, with no check of the desintegration
			// flag.
			game.blocksToDesintegrate.Add (other.gameObject);
		}
	}

	void OnCollisionStay2D(Collision2D coll){
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			if (!desintegration) {
				// Moving under 10 horizontally against Safe ground drains destroyTimer; at zero
				// the ball leaves the list and is deactivated, and the timer resets to 5.
				if (coll.gameObject.tag == "Safe") {

					if (base.gameObject.GetComponent<Rigidbody2D> ().velocity.x < 10) {
						if (base.gameObject.GetComponent<Rigidbody2D> ().velocity.x > -10) {
							if (destroyTimer > 0) {
								destroyTimer -= Time.deltaTime;
							} else {
								game.currentSnowballs.Remove (base.gameObject);
								base.gameObject.SetActive (false);
								destroyTimer = 5;
							}
						}
					}
				}
			
				// Resting against a block drains the same destroyTimer.
				if (coll.gameObject.tag == "Interactive" || coll.gameObject.tag == "Deadly") {
				
					if (base.gameObject.GetComponent<Rigidbody2D> ().velocity.x < 10) {
						if (base.gameObject.GetComponent<Rigidbody2D> ().velocity.x > -10) {
							if (destroyTimer > 0) {
								destroyTimer -= Time.deltaTime;
							} else {
								game.currentSnowballs.Remove (base.gameObject);
								base.gameObject.SetActive (false);
								destroyTimer = 5;
							}
						}
					}
				}
			}
		}
	}
}
