/*
 * Drives the player character of a vertical jumping game. Each frame it clamps the horizontal
 * position and tracks the highest Y reached. It also freezes or restores the Rigidbody2D as the
 * current game's isRunning flag changes against game.previousRunning. Collisions and triggers
 * decide bounces: landing while falling or still on "Safe" or "Deadly" objects calls Jump, and
 * meats, bonuses, the jetpack and springs update shared state on the ICY_GameController.
 * HandleAnimations turns the jumpStarted flag into a roll after a fixed timer, and ResetFox
 * returns this state to its starting values.
 */
using UnityEngine;

public class ICY_Fox : MonoBehaviour
{
	/// <summary>
	/// Setting true also calls game.input.SetInteria before storing the value, while setting false
	/// only stores it. ResetFox clears the backing field directly, so that call does not run there.
	/// </summary>
	public bool Pushed { get { return pushed; } set { if (value) game.input.SetInteria (); pushed = value; } }
	private bool pushed;
	public ICY_GameController game;

	/// <summary>
	/// Highest Y reached in the current run; Update only ever raises it, and ResetFox sets it back
	/// to 0.
	/// </summary>
	public float currentY;
	public int collectedMeats;

	/// <summary>
	/// Set by OnCollisionStay2D on objects named "right" or "left" while not rising, and cleared on
	/// exit; while it is set, Update zeroes horizontal velocity each running frame.
	/// </summary>
	public bool onWall;
	public bool rightBorder;
	public bool leftBorder;

	private Sprite defaultSprite;

	private bool started;
	private bool jumpStarted;
	private bool roll;
	private bool jumping;
	private bool jumpingHigh;

	/// <summary>
	/// Countdown in seconds that HandleAnimations uses to hold jumpStarted before switching to
	/// roll; 0.417 is restored on each expiry and in ResetFox.
	/// </summary>
	private float jumpStartTimer = 0.417f;
	private float jumpingTime = 0.75f;

	/// <summary>
	/// Velocity saved on each running frame so it can be restored when running resumes after a
	/// pause.
	/// </summary>
	private Vector3 previousVelocity = Vector3.zero;

	void Start ()
	{
		defaultSprite = GetComponent<SpriteRenderer> ().sprite;
		GetComponent<SpriteRenderer> ().sprite = defaultSprite;
		GetComponent<Animator> ().enabled = false;
		transform.FindChild ("protection").gameObject.SetActive (false);
	}

	void Update ()
	{
		// Clamp x to the range -330 to 335 and zero z; for example x = 400 becomes 335, which then
		// sets rightBorder below.
		transform.position = new Vector3 (Mathf.Clamp (transform.position.x, -330f, 335f), transform.position.y, 0f);
		// Exact float equality works here because clamping assigns the bound value itself.
		if (transform.position.x == -330f) 
		{
			leftBorder = true;
		} 
		else if (transform.position.x == 335f) 
		{
			rightBorder = true;
		} 
		else 
		{
			leftBorder = false;
			rightBorder = false;
		}

		// Four cases compare this frame's isRunning with game.previousRunning: still running, just
		// stopped, just resumed, and not running.
		if (IslandsManager.Instance.currentGameObject.isRunning && game.previousRunning) 
		{
			// currentY only moves up, and only while the fox is rising or still, or at any time
			// while the jetpack is flying.
			if ((GetComponent<Rigidbody2D> ().velocity.y >= 0f && currentY < transform.position.y) || game.jetpackFlying) 
			{
				currentY = transform.position.y;
			}
				
			// The first running frame triggers an automatic jump, so play starts with the fox in
			// the air.
			if (!started) 
			{
				Jump ();
				started = true;
			}

			HandleAnimations ();
			SnowballProtection ();

			previousVelocity = GetComponent<Rigidbody2D> ().velocity;

			if (onWall) 
			{
				GetComponent<Rigidbody2D> ().velocity = new Vector2 (0f, GetComponent<Rigidbody2D> ().velocity.y);
			}
				
			// Undoes the animator freeze that the pause check at the end of Update applies while
			// rolling.
			if (GetComponent<Animator> ().GetBool ("roll") && GetComponent<Animator> ().speed == 0f)
				GetComponent<Animator> ().speed = 1f;
		} 
		else if (!IslandsManager.Instance.currentGameObject.isRunning && game.previousRunning) 
		{
			GetComponent<Rigidbody2D> ().velocity = Vector2.zero;
			GetComponent<Rigidbody2D> ().isKinematic = true;
		} 
		else if (IslandsManager.Instance.currentGameObject.isRunning && !game.previousRunning && started) 
		{
			// On resume, the vertical velocity saved before the pause is restored with horizontal
			// motion dropped. The started check keeps this from running before the first jump.
			GetComponent<Rigidbody2D> ().velocity = previousVelocity.SetX(0f);
			GetComponent<Rigidbody2D> ().isKinematic = false;
			game.input.Reset ();
		} 
		else if (!IslandsManager.Instance.currentGameObject.isRunning) 
		{
			GetComponent<Rigidbody2D> ().velocity = Vector2.zero;
			GetComponent<Rigidbody2D> ().isKinematic = true;
		}

		if (IslandsManager.Instance.currentGameObject.isGamePaused && GetComponent<Animator> ().GetBool ("roll"))
			GetComponent<Animator> ().speed = 0f;
	}

	/// <summary>
	/// Enables the animator and sets jumpStarted, which blocks the stay callbacks from bouncing
	/// again until HandleAnimations clears it. Upward velocity becomes 3500 with higher jumps or
	/// 2000 otherwise, and horizontal velocity is kept.
	/// </summary>
	public void Jump ()
	{
		if (!GetComponent<Animator> ().enabled)
			GetComponent<Animator> ().enabled = true;
		
		jumpStarted = true;
		jumping = true;

		if (game.higherJumps)
		{
			game.jumpSound.clip = game.highJump;
			game.jumpSound.Play ();
			GetComponent<Rigidbody2D> ().velocity = new Vector2 (GetComponent<Rigidbody2D> ().velocity.x, 3500f);
		}
		else
		{
			game.jumpSound.clip = game.normalJump;
			game.jumpSound.Play ();
			GetComponent<Rigidbody2D> ().velocity = new Vector2 (GetComponent<Rigidbody2D> ().velocity.x, 2000f);
		}
	}

	/// <summary>
	/// Works like Jump but always sets an upward velocity of 5000, choosing the spring sound when
	/// game.onSpring is set.
	/// </summary>
	public void JumpHigh ()
	{
		if (!GetComponent<Animator> ().enabled)
			GetComponent<Animator> ().enabled = true;
		
		jumpStarted = true;
		jumpingHigh = true;

		if (game.onSpring) 
		{
			game.jumpSound.clip = game.springJump;
		}
		else
		{
			game.jumpSound.clip = game.highJump;
		}
		
		game.jumpSound.Play ();
		GetComponent<Rigidbody2D> ().velocity = new Vector2 (GetComponent<Rigidbody2D> ().velocity.x, 5000f);
	}

	void HandleJump ()
	{
		if (jumping) 
		{
			if (jumpingTime > 0f) 
			{
				GetComponent<Rigidbody2D> ().velocity = new Vector2 (GetComponent<Rigidbody2D> ().velocity.x, 3000f * jumpingTime);
				jumpingTime -= Time.deltaTime;
			} 
			else 
			{
				jumpingTime = 0.75f;
				jumping = false;
			}
		}

		if (jumpingHigh) 
		{
			if (jumpingTime > 0.0f) 
			{
				GetComponent<Rigidbody2D> ().velocity = new Vector2 (GetComponent<Rigidbody2D> ().velocity.x, 7500f * jumpingTime);
				jumpingTime -= Time.deltaTime;
			} 
			else 
			{
				jumpingTime = 0.75f;
				jumpingHigh = false;
			}
		}
	}

	/// <summary>
	/// Wall contact counts only while running, outside a jump's start phase, and when not moving
	/// upward.
	/// </summary>
	void OnCollisionStay2D (Collision2D coll)
	{
		if (IslandsManager.Instance.currentGameObject.isRunning && !jumpStarted) 
		{
			if (GetComponent<Rigidbody2D> ().velocity.y <= 0f) 
			{
				if (coll.gameObject.name == "right" || coll.gameObject.name == "left") 
				{
					onWall = true;
				}
			}
		}	
	}

	void OnCollisionExit2D (Collision2D coll)
	{
		if (coll.gameObject.name == "right" || coll.gameObject.name == "left") 
		{
			onWall = false;
		}
	}

	/// <summary>
	/// Pickups are taken on entry at any vertical speed; the platform, jetpack and spring checks
	/// below apply only while falling or still.
	/// </summary>
	void OnTriggerEnter2D (Collider2D other)
	{
		if (IslandsManager.Instance.currentGameObject.isRunning) 
		{
			// The dead flag keeps a meat from being counted twice.
			if (other.tag == "Interactive" && !other.GetComponent<ICY_Meat> ().dead) 
			{
				collectedMeats++;
				other.GetComponent<ICY_Meat> ().dead = true;
				game.currentMeats.Remove (other.gameObject);
				game.meatSound.Play ();
			}
			// Hiding the sprite marks the bonus as taken, because this check requires the sprite
			// to be enabled.
			if (other.name == "bonus" && other.GetComponent<SpriteRenderer> ().enabled) 
			{
				game.RandomBonus ();
				other.GetComponent<SpriteRenderer> ().enabled = false;
				game.bonusSound.Play ();
			}
			if (GetComponent<Rigidbody2D> ().velocity.y <= 0f) 
			{
				if (other.tag == "Safe" && !game.jetpackFlying) 
				{
					Jump ();
				}
				if (other.tag == "Deadly" && !game.jetpackFlying) 
				{
					Jump ();
					other.GetComponent<ICY_Platform> ().destroyed = true;
					game.currentPlatforms.Remove (other.gameObject);
					game.platformSound.Play ();
				}
				// Jetpack pickup makes the body kinematic and turns the animator off, disables the
				// jetpack's collider, shows its flames and starts game.flyTimer at 4.
				if (other.name == "jetpack" && !game.jetpackFlying && !game.jetpackUsed) 
				{
					GetComponent<Rigidbody2D> ().velocity = Vector2.zero;
					GetComponent<Rigidbody2D> ().isKinematic = true;
					GetComponent<Animator> ().enabled = false;
					GetComponent<SpriteRenderer> ().sprite = defaultSprite;
					game.jetpack.GetComponent<BoxCollider2D> ().enabled = false;
					game.jetpack.transform.FindChild ("flames").gameObject.SetActive (true);
					game.jetpackFlying = true;
					game.flyTimer = 4f;

					game.jumpSound.clip = game.jetpackClip;
					game.jumpSound.Play ();
				}
				// A spring stops the animation and sets game.onSpring; JumpHigh reads that flag to
				// pick the spring sound.
				if (other.name == "spring_platform" && !game.onSpring) 
				{
					GetComponent<Animator> ().enabled = false;
					GetComponent<SpriteRenderer> ().sprite = defaultSprite;
					game.onSpring = true;
				}
			}
		}
	}

	/// <summary>
	/// Repeats the landing checks on each frame of overlap, so a fox still inside a platform
	/// bounces again once jumpStarted clears. Unlike entry, it does not play the platform sound or
	/// take pickups.
	/// </summary>
	void OnTriggerStay2D (Collider2D other)
	{
		if (IslandsManager.Instance.currentGameObject.isRunning && !jumpStarted) 
		{
			if (GetComponent<Rigidbody2D> ().velocity.y <= 0f) 
			{
				if (other.tag == "Safe" && !game.jetpackFlying) 
				{
					Jump ();
				}
				if (other.tag == "Deadly" && !game.jetpackFlying) 
				{
					Jump ();
					other.GetComponent<ICY_Platform> ().destroyed = true;
					game.currentPlatforms.Remove (other.gameObject);
				}
				if (other.name == "jetpack" && !game.jetpackFlying && !game.jetpackUsed) 
				{
					GetComponent<Rigidbody2D> ().velocity = Vector2.zero;
					GetComponent<Rigidbody2D> ().isKinematic = true;
					GetComponent<Animator> ().enabled = false;
					GetComponent<SpriteRenderer> ().sprite = defaultSprite;
					game.jetpack.GetComponent<BoxCollider2D> ().enabled = false;
					game.jetpack.transform.FindChild ("flames").gameObject.SetActive (true);
					game.jetpackFlying = true;
					game.flyTimer = 4f;

					game.jumpSound.clip = game.jetpackClip;
					game.jumpSound.Play ();
				}
				if (other.name == "spring_platform" && !game.onSpring) 
				{
					GetComponent<Animator> ().enabled = false;
					GetComponent<SpriteRenderer> ().sprite = defaultSprite;
					game.onSpring = true;
				}
			}
		}
	}

	/// <summary>
	/// Passes jumpStarted and roll to the animator, then counts down jumpStartTimer; at 60 fps,
	/// about 25 frames pass before jumpStarted clears and roll turns on. Any downward velocity
	/// cancels roll.
	/// </summary>
	void HandleAnimations ()
	{
			GetComponent<Animator> ().SetBool ("jumpStarted", jumpStarted);
			GetComponent<Animator> ().SetBool ("roll", roll);
			if (jumpStarted) {
				if (jumpStartTimer > 0f) {
					jumpStartTimer -= Time.deltaTime;
				} else {
					jumpStartTimer = 0.417f;
					jumpStarted = false;
					roll = true;
				}
			}
			if (GetComponent<Rigidbody2D> ().velocity.y < 0f) {
				roll = false;
			}
	}

	/// <summary>
	/// Puts the fox at (0, -483) and the camera at the origin with z -10, and turns physics back
	/// on. Clears flags, the timer, the meat count and the height; because started is now false,
	/// the next running frame jumps again.
	/// </summary>
	public void ResetFox ()
	{
		transform.position = new Vector3 (0f, -483f);
		Camera.main.transform.position = new Vector3 (0f, 0f, -10f);
		GetComponent<Rigidbody2D> ().velocity = Vector3.zero;
		GetComponent<Rigidbody2D> ().isKinematic = false;
		GetComponent<SpriteRenderer> ().sprite = defaultSprite;
		GetComponent<Animator> ().enabled = false;
		transform.FindChild ("protection").gameObject.SetActive (false);
		started = false;
		jumpStarted = false;
		onWall = false;
		roll = false;
		previousVelocity = Vector3.zero;
		jumpStartTimer = 0.417f;
		collectedMeats = 0;
		currentY = 0f;
		pushed = false;
	}

	/// <summary>
	/// Copies game.snowballProtection onto the protection child on each running frame, deactivating
	/// the child only when it is currently active.
	/// </summary>
	private void SnowballProtection ()
	{
		if (game.snowballProtection)
			transform.FindChild ("protection").gameObject.SetActive (true);
		else if (transform.FindChild ("protection").gameObject.activeSelf)
			transform.FindChild ("protection").gameObject.SetActive (false);
	}
}
