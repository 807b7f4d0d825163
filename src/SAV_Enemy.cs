/*
 * Moves a creature horizontally across a spawner's row and lets the player grab it. A touch
 * starting on its child collider stops it and claims the finger. Moves of that finger drag it with
 * SmoothDamp toward the finger's x, clamped to -600..600. Lifting the finger lets it walk on in
 * its original direction. Walking runs in FixedUpdate and touch handling in Update.
 */
using UnityEngine;

public class SAV_Enemy : MonoBehaviour {
	
	public bool moving = true;
	public bool right;
	public bool hold;
	
	private SAV_GameController game;
	private Animator _animator;
	private Collider2D _collider;

	/// <summary>
	/// 7 × 30 gives 210 units a second of walking.
	/// </summary>
	private float speed = 7;
	private float speedFactor = 30f;
	private int fingerID = -1;
	/// <summary>
	/// SmoothDamp's velocity, kept between frames and across grabs.
	/// </summary>
	private Vector3 velocity = Vector3.zero;

	void Start () {
		game = GameObject.Find ("game_root").GetComponent<SAV_GameController>();
		_animator = GetComponent<Animator> ();
		_collider = transform.FindChild ("collider").GetComponent<Collider2D>();
	}
	
	void Update () {
		TouchManager ();
	}

	void FixedUpdate() {
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			Move();
			// Resets the body to white unless the creature is held and stopped.
			if (!hold || moving) {
				if (transform.FindChild("creature").FindChild("body").GetComponent<SpriteRenderer>().color != Color.white) {
					transform.FindChild("creature").FindChild("body").GetComponent<SpriteRenderer>().color = Color.white;
				}
			}
		}
	}
	
	private void Move() {
		if (moving) {
			// right means it entered from x 600, so it walks toward negative x.
			if (right) {
			
				transform.position = new Vector3(transform.position.x - speed * Time.fixedDeltaTime * speedFactor, transform.position.y, 0);
			
			} else {
			
				transform.position = new Vector3(transform.position.x + speed * Time.fixedDeltaTime * speedFactor, transform.position.y, 0);
			
			}
		}
	}

	private void TouchManager() {
		Vector3 pos = Vector3.zero;
		
		foreach (Touch touch in Input.touches) {
			
			//BEGIN
			if (touch.phase == TouchPhase.Began) {
				if(IslandsManager.Instance.currentGameObject.isRunning){
					Vector2 point = Camera.main.ScreenToWorldPoint (touch.position);
					if(Physics2D.Raycast(point, Vector3.zero).collider == _collider){
						fingerID = touch.fingerId;
					
						moving = false;
						hold = true;
						_animator.SetBool("hold", hold);
						game.enemysSound.Play();
					}
				}
			}
			
			//MOVE
			if (touch.phase == TouchPhase.Moved) {
				if (touch.fingerId == fingerID) {
					if(IslandsManager.Instance.currentGameObject.isRunning){
						pos = Camera.main.ScreenToWorldPoint(touch.position);
						UpdatePosition(-600, 600, pos);
					}
				}
			}
			
			//END
			if (touch.fingerId == fingerID) {
				// Release does not check isRunning, so a finger lifted while paused still frees
				// the creature.
				if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended) {
					fingerID = -1;
					
					moving = true;
					hold = false;
					_animator.SetBool("hold", hold);
					transform.FindChild("creature").FindChild("body").GetComponent<SpriteRenderer>().color = Color.white;
				}
			}
			
		}
	}

	private void UpdatePosition(float min, float max, Vector2 screen){
		if (screen.x <= max && screen.x >= min) {
			// With 0.3 s of smoothing, the creature trails the finger instead of jumping to it.
			transform.position = Vector3.SmoothDamp(transform.position, new Vector3 (screen.x, transform.position.y, 0), ref velocity, 0.3f);
		} else if (screen.x < min) {
			transform.position = Vector3.SmoothDamp(transform.position, new Vector3 (min, transform.position.y, 0), ref velocity, 0.3f);
		} else if (screen.x > max) {
			transform.position = Vector3.SmoothDamp(transform.position, new Vector3 (max, transform.position.y, 0), ref velocity, 0.3f);
		}
	}
	
}
