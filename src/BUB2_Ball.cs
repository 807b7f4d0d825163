/*
 * Controls one ball of a shooter whose targets cling to a spinning centre cluster. While the game
 * runs, Update captures the in-flight velocity, then steps through a delayed removal after
 * destruction, scoring once a falling ball passes y -1000, an out-of-bounds loss check for
 * attached balls, redirection after repeated wall hits, and a short bounce motion. Collisions
 * drive the main flow. Hitting an "Interactive" object attaches the ball to the centre ball and
 * spins the cluster. For a normal shot it also hands matching, destruction and shot counting to
 * the controller found on "game_root". Walls count hits and place particles, and "Deadly"
 * reparents the ball under the bug object to reload. The ball and controller share state through
 * public flags, lists and counters.
 */
using UnityEngine;
using System.Collections.Generic;

public class BUB2_Ball : MonoBehaviour
{
	public Transform parent;

	public bool moving = false;
	public bool onCenter = false;
	public bool sameColor = false;
	public bool isCenterBall = false;
	public bool isChecked = false;
    public bool readyToShoot = true;
	public bool destroyed = false;
	public bool falling = false;
	public bool additional = false;
	public bool bouncing = false;
	public bool longBouncing = false;
	private bool goingBack = false;
	public int id = 0;
	public int y = 0;
	public int x = 0;
	/// <summary>
	/// Wall hits are counted here. More than 6 triggers a redirect, and more than 4 further hits
	/// while longBouncing removes the ball.
	/// </summary>
	public int hitCounter = 0;
    /// <summary>
    /// This is the delay in seconds between being marked destroyed and being hidden and scored.
    /// </summary>
    private float deathTimer = 0.6f;
	/// <summary>
	/// The bounce lasts 0.2 s, with roughly the first 0.1 s moving outward along dir and the rest
	/// moving back.
	/// </summary>
	private float bounceTimer = 0.2f;
	

	public List<BUB2_Ball> neighbors;

	/// <summary>
	/// The bounce ends at pos, the rest local position. dir is the direction of the bounce offset.
	/// </summary>
	public Vector3 pos;
	public Vector3 dir;

	/// <summary>
	/// Bounce motion runs at 60 units per second along dir.
	/// </summary>
	private float speedFactor = 60.0f;

	private Rigidbody2D _rigidbody;
	private Collider2D _collider;
	private BUB2_GameController game;
	/// <summary>
	/// While the ball is moving, this holds the velocity from the last Update, so RotateParent
	/// reads the travel direction from before the impact.
	/// </summary>
	private Vector2 _velocity = Vector2.zero;
	private Animator _animator;
	private SpriteRenderer _spriteRenderer;

    public Rigidbody2D Rigid
    {
        get { return _rigidbody; }
        set { _rigidbody = value; }
    }

	public Collider2D Collider
	{
		get { return _collider; }
	}

	public Animator Anim
	{
		get { return _animator; }
	}

    public SpriteRenderer Sprite {
        get { return _spriteRenderer; }
    }

	
	
	// Use this for initialization
	void Start () 
	{
		_animator = GetComponent<Animator>();
		_collider = GetComponent<Collider2D>();
		_rigidbody = GetComponent<Rigidbody2D>();
        _spriteRenderer = GetComponent<SpriteRenderer>();
		// GameObject.Find returns null if no "game_root" exists, and every later use of game would
		// then throw.
		game = GameObject.Find("game_root").GetComponent<BUB2_GameController>();
	}
	
	// Update is called once per frame
	void Update()
	{
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            if (moving)
            {
                _velocity = GetComponent<Rigidbody2D>().velocity;
            }
            // Each step checks its own flags, so several can run in the same frame.
            Die();
            Fall();
            CheckWallCollision();
            UpdateRotation();
            HandleBouncing();
        }
	}

	void Die()
	{
		if (destroyed == true)
		{
			if (deathTimer > 0.0f)
			{
				deathTimer -= Time.deltaTime;
			}
			else
			{
				deathTimer = 0.6f;
				longBouncing = false;
				destroyed = false;
				// Spawning is re-enabled only when no new balls are pending and no current ball
				// exists.
				if (game.newBalls.Count == 0 && game.currentBall == null)
					game.canSpawn = true;
				gameObject.SetActive(false);
                // Points are awarded when the delay ends, not when the ball is marked.
                IslandsManager.Instance.currentGameObject.ChangeScore(game.pointsForBall);
			}
		}
	}
	
	void Fall()
	{
		if (falling == true)
		{
			if (transform.position.y < -1000.0f)
			{
				longBouncing = false;
				gameObject.SetActive(false);
				Vector3 newPos = transform.position;
				// x is clamped to ±450 so the points display stays on screen. A ball leaving at x
				// = -600 shows its points at -450.
				if (newPos.x < -450.0f)
				{
					newPos = new Vector3(-450.0f, newPos.y, 0.0f);
				}
				else if (newPos.x > 450.0f)
				{
					newPos = new Vector3(450.0f, newPos.y, 0.0f);
				}
				game.ShowPoints(newPos);
                IslandsManager.Instance.currentGameObject.ChangeScore(game.pointsForBall);
			}
		}
	}

	void OnCollisionEnter2D(Collision2D coll)
	{
		// Only a ball in flight attaches. Making it kinematic and parenting it to the centre ball
		// lets it turn with the cluster, and its local position is snapped by
		// FindNearestEmptyPosition.
		if (coll.gameObject.tag == "Interactive" && moving == true)
		{
			game.ballSound.clip = game.hitBallClip;
			game.ballSound.Play();

			_rigidbody.isKinematic = true;
			transform.parent = game.centerBall.transform;
			moving = false;
			onCenter = true;
			game.currentBalls.Add(gameObject);
			game.movingBall = null;
			transform.localPosition = game.FindNearestEmptyPosition(this);
			if (additional == false)
			{
				if (game.newBalls.Count == 0)
				{
					game.currentBall.readyToShoot = true;
				}
				
				RotateParent(coll.gameObject);
				// The sameColor marks are cleared before FindSameColorGroup and the isChecked
				// marks before CheckGroup, so stale marks from an earlier shot cannot leak in.
				foreach (GameObject ball in game.currentBalls)
				{
					ball.GetComponent<BUB2_Ball>().sameColor = false;
				}
				
				game.FindSameColorGroup(this);
				
				foreach (GameObject ball in game.currentBalls)
				{
					ball.GetComponent<BUB2_Ball>().isChecked = false;
				}
				
				game.CheckGroup(game.centerBall);
				
				int n = game.DestroyBalls(transform.position);
				// A shot counts against toShootCounter only if it destroyed nothing and is not one
				// of the new balls.
				if (game.newBalls.Contains(this) == false && n == 0)
				{
					game.toShootCounter--;
				}
				// When the counter reaches zero, new balls are fired and the counter is refilled.
				// With maxToShoot 5 and changeMaxToShoot set, it refills to 4.
				if (game.toShootCounter == 0)
				{
					game.ShootNewBalls();
					if (game.changeMaxToShoot)
					{
						game.maxToShoot -= 1;
						game.changeMaxToShoot = false;
					}
					game.toShootCounter = game.maxToShoot;
				}
			}
			else
			{
				// hit new ball and make it ready to shoot
				game.newBalls.Remove(this);
				if (game.newBalls.Count == 0)
				{
					game.currentBall.readyToShoot = true;
					// Only the first bound is checked, which assumes all bounds share the trigger
					// state before they are all made solid.
					if (game.BoundsColliders[0].isTrigger)
					{
						foreach(Collider2D col in game.BoundsColliders)
						{
							col.isTrigger = false;
						}
					}
				}
			}
			// BounceBalls runs only for a normal shot that is not itself bouncing.
			if (bouncing == false && additional == false)
			{
				game.BounceBalls(gameObject);
			}
			game.FindNeighbors(this);
			if (neighbors.Count == 0 && destroyed == false && falling == false)
			{
				Debug.Log("WTF!?!?!?!?  " + name);
			}
		}
		// hit wall
		if (coll.gameObject.tag == "Wall")
		{
			game.ballSound.clip = game.hitWallClip;
			game.ballSound.Play();

			hitCounter++;
			// The particles are placed 50 units toward the named wall. For an unmatched name they
			// keep their last placement but still emit.
			if (coll.gameObject.name == "left")
			{
				game.wallParticles.transform.localEulerAngles = new Vector3(0.0f, 90.0f, 0.0f);
                game.wallParticles.transform.position = new Vector3(transform.position.x - 50.0f, transform.position.y, 0.0f);
			}
			else if (coll.gameObject.name == "right")
			{
				game.wallParticles.transform.localEulerAngles = new Vector3(0.0f, -90.0f, 0.0f);
                game.wallParticles.transform.position = new Vector3(transform.position.x + 50.0f, transform.position.y, 0.0f);
			}
			else if (coll.gameObject.name == "top")
			{
				game.wallParticles.transform.localEulerAngles = new Vector3(90.0f, 0.0f, 0.0f);
                game.wallParticles.transform.position = new Vector3(transform.position.x, transform.position.y + 50.0f, 0.0f);
			}
			else if (coll.gameObject.name == "top-left")
			{
				game.wallParticles.transform.localEulerAngles = new Vector3(45.0f, 90.0f, 0.0f);
                game.wallParticles.transform.position = new Vector3(transform.position.x - 50.0f, transform.position.y + 50.0f, 0.0f);
			}
			else if (coll.gameObject.name == "top-right")
			{
				game.wallParticles.transform.localEulerAngles = new Vector3(135.0f, 90.0f, 0.0f);
                game.wallParticles.transform.position = new Vector3(transform.position.x + 50.0f, transform.position.y + 50.0f, 0.0f);
			}
			else if (coll.gameObject.name == "bottom-left")
			{
				game.wallParticles.transform.localEulerAngles = new Vector3(-45.0f, 90.0f, 0.0f);
                game.wallParticles.transform.position = new Vector3(transform.position.x - 50.0f, transform.position.y - 50.0f, 0.0f);
			}
			else if (coll.gameObject.name == "bottom-right")
			{
				game.wallParticles.transform.localEulerAngles = new Vector3(-135.0f, 90.0f, 0.0f);
                game.wallParticles.transform.position = new Vector3(transform.position.x + 50.0f, transform.position.y - 50.0f, 0.0f);
			}
			game.wallParticles.Emit(20);
		}
		// die
		if (coll.gameObject.tag == "Deadly")
		{
			game.ballSound.clip = game.resetBallClip;
			game.ballSound.Play();

			game.gameSound.volume = 0.15f;
			game.gameSound.clip = game.loadClip;
			game.gameSound.Play();

			// The ball returns to the bug at local (0, 20, 0) and counts as a spent shot, the same
			// as a missed hit.
			hitCounter = 0;
			transform.parent = game.bug.transform.FindChild("czolki3");
			game.bug.GetComponent<Animator>().Play("loadBubble");
			game.changeBalls = true;
			transform.localPosition = new Vector3(0.0f, 20.0f, 0.0f);
			transform.localEulerAngles = Vector3.zero;
			moving = false;
			_rigidbody.isKinematic = true;
			game.toShootCounter--;
			if (game.toShootCounter == 0)
			{
				game.ShootNewBalls();
				if (game.changeMaxToShoot)
				{
					game.maxToShoot -= 1;
					game.changeMaxToShoot = false;
				}
				game.toShootCounter = game.maxToShoot;
			}
		}
	}
	
	void CheckWallCollision()
	{
		// This applies only to attached balls. The first boundary crossed sets the particle
		// direction. Setting endGame makes it fire once, and the cluster's spin is stopped.
		if (game.endGame == false && onCenter == true)
		{
			if (transform.position.x <= -470.0f || transform.position.x >= 470.0f || transform.position.y >= 650.0f || transform.position.y <= -600.0f)
			{
				if (transform.position.x <= -470.0f)
				{
					game.wallParticles.transform.localEulerAngles = new Vector3(0.0f, 90.0f, 0.0f);
                    game.wallParticles.transform.position = new Vector3(transform.position.x - 50.0f, transform.position.y, 0.0f);
				}
				else if (transform.position.x >= 470.0f)
				{
					game.wallParticles.transform.localEulerAngles = new Vector3(0.0f, -90.0f, 0.0f);
                    game.wallParticles.transform.position = new Vector3(transform.position.x + 50.0f, transform.position.y, 0.0f);
				}
				else if (transform.position.y >= 650.0f)
				{
					game.wallParticles.transform.localEulerAngles = new Vector3(90.0f, 0.0f, 0.0f);
                    game.wallParticles.transform.position = new Vector3(transform.position.x, transform.position.y + 50.0f, 0.0f);
				}
				else if (transform.position.y <= -600.0f)
				{
					game.wallParticles.transform.localEulerAngles = new Vector3(-90.0f, 0.0f, 0.0f);
                    game.wallParticles.transform.position = new Vector3(transform.position.x, transform.position.y - 50.0f, 0.0f);
				}
				game.wallParticles.Emit(100);
				game.endGame = true;

				game.gameSound.volume = 1.0f;
				game.gameSound.clip = game.lostClip;
				game.gameSound.Play();

				game.centerBall.Rigid.angularVelocity = 0.0f;
			}
		}
	}

	void UpdateRotation()
	{
		// On the 7th wall hit the velocity is rotated and longBouncing begins. Because hitCounter
		// resets to 0, the second check cannot fire in the same frame, and the 5th hit after that
		// removes the ball.
		if (hitCounter > 6)
		{
			_rigidbody.velocity = game.RotateVector2(_rigidbody.velocity, 7.5f);
			hitCounter = 0;
			longBouncing = true;
		}
		if (longBouncing == true && hitCounter > 4)
		{
			hitCounter = 0;
			longBouncing = false;
			gameObject.SetActive(false);
			game.canSpawn = true;
			game.spawn = true;
			game.toShootCounter--;
			if (game.toShootCounter == 0)
			{
				game.ShootNewBalls();
				if (game.changeMaxToShoot)
				{
					game.maxToShoot -= 1;
					game.changeMaxToShoot = false;
				}
				game.toShootCounter = game.maxToShoot;
			}
		}
	}
	
	void RotateParent(GameObject hittedBall)
	{
		bool left = false;
		// Radians are converted to degrees and shifted by 180 into 0..360. A ball moving straight
		// down gives -90 + 180 = 90.
		float angleBall = 57.2957795f * Mathf.Atan2(_velocity.y, _velocity.x) + 360.0f / 2.0f;
		// The quadrant of the hit and the travel angle choose the spin sign. A hit in the upper
		// right at angle 90 lies in (45, 180], so left is false and torque is negative.
		if (transform.position.x > 0.0f)
		{
			if (transform.position.y > 0.0f)
			{
				if (angleBall > 360.0f / 8.0f && angleBall <= 360.0f / 2.0f)
				{
					left = false;
				}
				else
				{
					left = true;
				}
			}
			else if (angleBall >= 360.0f / 2.0f && angleBall < 330.0f)
			{
				left = true;
			}
			else
			{
				left = false;
			}
		}
		else 
		{
			if (transform.position.y > 0.0f)
			{
				if (angleBall >= 360.0f * 3.0f / 8.0f && angleBall <= 360.0f * 7.0f / 8.0f)
				{
					left = false;
				}
				else
				{
					left = true;
				}
			}
			else if (angleBall >= 220.0f && angleBall <= 360.0f)
			{
				left = false;
			}
			else
			{
				left = true;
			}
		}
		
		// Torque is 2 times the distance from the centre, so hits further out spin the cluster
		// harder.
		float distance = Vector3.Distance(transform.position, game.centerBall.transform.position);
		
		if (left == true)
		{
			game.centerBall.GetComponent<Rigidbody2D>().AddTorque(distance * 2.0f, ForceMode2D.Impulse);
		}
		else
		{
			game.centerBall.GetComponent<Rigidbody2D>().AddTorque(-distance * 2.0f, ForceMode2D.Impulse);
		}
	}

	void HandleBouncing()
	{
		if (bouncing == true && destroyed == false && falling == false)
		{
			// The ball moves outward while the timer is above 0.1. After that it moves back once
			// goingBack is true, until the timer runs out.
			if (bounceTimer > 0.1f)
			{
				bounceTimer -= Time.deltaTime;
				transform.localPosition += dir * Time.deltaTime * speedFactor;
			}
			else if (goingBack == false)
			{
				goingBack = true;
				
			}
			else if (bounceTimer > 0.0f)
			{
				bounceTimer -= Time.deltaTime;
				transform.localPosition -= dir * Time.deltaTime * speedFactor;
			}
			else
			{
				bouncing = false;
				bounceTimer = 0.2f;
				// Snapping to pos removes drift left by frame-time-sized steps, and the timer is
				// reset for the next bounce.
				if (transform.localPosition != pos)
				{
					transform.localPosition = pos;
				}
			}
		}
	}
}
