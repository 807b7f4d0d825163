/*
 * Tracks a golf ball's state (stopped, grounded, shot, in the hole, out of play) from trigger and
 * collision contacts, and plays the matching clips on the game's ball and crowd audio sources.
 * Update marks the ball stopped once it is grounded and both velocity components lie strictly
 * between -15 and 15. PauseUpdate then compares the running flag with last frame's value: while
 * running it saves velocity every frame, on pause it zeroes gravity and motion, and on resume it
 * restores the saved motion with gravity 2.75. Trigger handlers match colliders by name or tag,
 * and sand contacts emit particles through a timed coroutine.
 */
using UnityEngine;
using System.Collections;

public class GOLF_BallController : MonoBehaviour
{
	// Inspector
	public GOLF_GameControll game;
	public bool stopped = true;
	public bool grounded;
	public bool shoot;
	public bool inHole;
	public bool isOut;
	public bool hitted;
	public bool castShadow = true;
	public GameObject lavaBubble;
	public ParticleSystem sandParticles;
	public GameObject putter;
	public Vector2 startPos;

	// Pause
	private bool previousRunning;
	public float pauseAngularVelocity;
	public Vector3 pauseVelocity;

	/// <summary>
	/// Captured once in Awake and reapplied every running frame, so the shadow child keeps its
	/// starting rotation while the ball body spins.
	/// </summary>
	private Quaternion onBallShadowRotation;

	void Awake()
	{
		onBallShadowRotation = transform.FindChild("onBallShadow").rotation;
	}
    
	void Start()
	{
		InitData();
	}
    
	void Update()
	{
		if(IslandsManager.Instance.currentGame.isRunning)
		{
			transform.FindChild("onBallShadow").rotation = onBallShadowRotation;
			
			if(grounded)
			{
				// Example: velocity (10, -14) while grounded sets stopped; (16, 0) does not. This
				// block only ever sets stopped to true, never back to false.
				if(GetComponent<Rigidbody2D>().velocity.x > -15f)
				{
					if(GetComponent<Rigidbody2D>().velocity.x < 15f)
					{
						if(GetComponent<Rigidbody2D>().velocity.y > -15f)
						{
							if(GetComponent<Rigidbody2D>().velocity.y < 15f)
							{
								stopped = true;
							}
						}
					}
				}
			}
		}

		PauseUpdate();

		// Stored after PauseUpdate so that PauseUpdate always compares against the previous
		// frame's running state.
		previousRunning = IslandsManager.Instance.currentGame.isRunning;
	}

	private void PauseUpdate()
	{
		// On the resume frame previousRunning is false, so the save block below is skipped and the
		// velocity saved on the last running frame is restored intact.
		if(IslandsManager.Instance.currentGame.isRunning && !previousRunning)		// перезапуск игры
		{
			GetComponent<Rigidbody2D>().velocity = pauseVelocity;
			GetComponent<Rigidbody2D>().angularVelocity = pauseAngularVelocity;
			GetComponent<Rigidbody2D>().gravityScale = 2.75f;
		}
		else if(!IslandsManager.Instance.currentGame.isRunning)					// пауза
		{
			GetComponent<Rigidbody2D>().gravityScale = 0;
			GetComponent<Rigidbody2D>().velocity = Vector3.zero;
			GetComponent<Rigidbody2D>().angularVelocity = 0;
		}
		// Saves motion only when running in both this frame and the last, so the zeroed values set
		// during pause never overwrite the saved ones.
		if(IslandsManager.Instance.currentGame.isRunning && previousRunning)		// в игре
		{
			pauseVelocity = GetComponent<Rigidbody2D>().velocity;
			pauseAngularVelocity = GetComponent<Rigidbody2D>().angularVelocity;
		}
	}

	void InitData()
	{
		// startPos is a Vector2, so the z coordinate is dropped.
		startPos = transform.position;
	}

	void OnTriggerEnter2D(Collider2D other)
    {
        if(other.name == "putter")
        {
			// Disables the putter's collider on first contact so the same swing cannot trigger it
			// again.
			putter.GetComponent<BoxCollider2D>().enabled = false;
            shoot = true;
        }
		if(other.name == "hole")
        {
			// Moves the ball and its shadow to the Background sorting layer so both draw behind
			// the hole's front sprites.
			GetComponent<SpriteRenderer>().sortingLayerName = "Background";
			transform.FindChild("onBallShadow").GetComponent<SpriteRenderer>().sortingLayerName = "Background";
			inHole = true;
			castShadow = false;

			game.ballSound.pitch = 1;
			game.ballSound.clip = game.intoHole;
			game.ballSound.Play();
        }
		if(other.name == "bounds")
		{
			isOut = true;
			shoot = false;
			castShadow = false;

			game.crowdSound.clip = game.boo;
			game.crowdSound.Play();
		}
		// A Deadly contact splashes lava, halts the ball and marks it out, and plays both the lava
		// and boo clips.
		if(other.tag == "Deadly")
		{
			LavaSplash();

			GetComponent<SpriteRenderer>().sortingLayerName = "Background";
			transform.FindChild("onBallShadow").GetComponent<SpriteRenderer>().sortingLayerName = "Background";
			GetComponent<Rigidbody2D>().velocity = Vector2.zero;
			isOut = true;
			shoot = false;
			castShadow = false;

			game.ballSound.pitch = 1;
			game.ballSound.clip = game.hitLava;
			game.ballSound.Play();

			game.crowdSound.clip = game.boo;
			game.crowdSound.Play();
		}
		if(other.name == "sand")
		{
			if(hitted)
			{
				StartCoroutine(ShowParticles(0.3f, new Vector3(transform.position.x, transform.position.y)));
			}

			stopped = true;

			game.ballSound.pitch = 1;
			game.ballSound.clip = game.hitSand;
			game.ballSound.Play();
		}
		if(other.tag == "Safe")
		{
			grounded = true;

			// The bounce clip plays at pitch 2 only when neither the ball nor the shot sound is
			// playing and the ball is still moving, which keeps clips from cutting each other off.
			if(!game.ballSound.isPlaying && !game.shootSound.isPlaying && !stopped)
			{
				game.ballSound.pitch = 2;
				game.ballSound.clip = game.hitGround;
				game.ballSound.Play();
			}
		}
		if(other.tag == "Interactive")
		{
			if(!game.ballSound.isPlaying && !game.shootSound.isPlaying && !stopped && !grounded && !isOut)
			{
				game.ballSound.pitch = 2;
				game.ballSound.clip = game.hitGround;
				game.ballSound.Play();
			}
		}
		if(other.name == "stuck")
		{
			isOut = true;
			shoot = false;
		}
	}

	void OnTriggerExit2D(Collider2D other)
	{
		if(other.tag == "Safe")
		{
			grounded = false;
		}

		if(other.name == "sand")
		{
			// The exit burst is placed 50 units below the ball and lasts 0.5 s, longer than the
			// 0.3 s entry burst.
			StartCoroutine(ShowParticles(0.5f, new Vector3(transform.position.x, transform.position.y - 50f)));
		}
	}

	void OnTriggerStay2D(Collider2D other)
	{
		// Reasserted every physics step, because leaving one Safe collider clears grounded even
		// while the ball still rests on another.
		if(other.tag == "Safe")
		{
			grounded = true;
		}
		if(other.name == "sand")
		{
			stopped = true;
		}
	}

	void OnCollisionEnter2D(Collision2D coll)
	{
		if(coll.gameObject.tag == "Wall")
		{
			GameObject[] safeGrounds = GameObject.FindGameObjectsWithTag("Safe");
			bool isTouching = false;

			// The wall clip is suppressed whenever the ball touches any Safe or Interactive
			// collider, and also while stopped, out of play or during the level intro.
			foreach(GameObject safeGround in safeGrounds)
			{
				if(GetComponent<Collider2D>().IsTouching(safeGround.GetComponent<Collider2D>()))
				{
					isTouching = true;
				}
			}

			GameObject[] interactiveGrounds = GameObject.FindGameObjectsWithTag("Interactive");

			foreach(GameObject interactiveGround in interactiveGrounds)
			{
				if(GetComponent<Collider2D>().IsTouching(interactiveGround.GetComponent<Collider2D>()))
				{
					isTouching = true;
				}
			}

			if(!game.ballSound.isPlaying && !isTouching && !stopped && !game.controll.levelStart && !isOut)
			{
				game.ballSound.pitch = 1;
				game.ballSound.clip = game.hitWall;
				game.ballSound.Play();
			}
		}
	}

	void LavaSplash()
	{
		GameObject bubble = Instantiate(lavaBubble);
		bubble.transform.position = transform.position;
		Destroy(bubble, 0.2f);
	}

    public IEnumerator ShowParticles(float time, Vector3 pos)
	{
		sandParticles.transform.position = pos;
		// The emission module is a struct handle that writes through to the particle system, so
		// toggling it on the local copy starts and stops the emission.
		var emission = sandParticles.emission;
		emission.enabled = true;

		yield return new WaitForSeconds(time);

		emission.enabled = false;
	}
}
