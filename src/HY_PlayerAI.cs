/*
 * Drives a computer-controlled paddle in a two-sided disc game by setting its Rigidbody2D velocity
 * on every physics step. FixedUpdate rescales the movement gain from the current star rating and
 * runs the hit-window timer. MakeDecision then reads the paddle and disc positions and picks
 * Defense, Attack, Return or ReturnToStartPosition; each of these sets drag and calls MoveTo. A
 * disc contact resets the hit timer and draws a new random window, which drives the switch between
 * chasing and retreating. InitData must run before the first physics step because it finds the
 * scene objects every other method reads, and RestartGame reruns it.
 */
using UnityEngine;

public class HY_PlayerAI : MonoBehaviour, HY_AbstractPlayer
{

	/// <summary>
	/// hitTime counts seconds since a disc contact reset it, and FixedUpdate keeps attack true
	/// while it is below hitTimeMax. afterattack is a short cooldown that forces attack false while
	/// it counts down.
	/// </summary>
	float hitTime = 0.0f;
	float hitTimeMax = 2.0f;
	float afterattack = 0.0f;

	Vector3 pos;
	Vector3 discPos;

	public float startPosX;
	public float startPosY;
	/// <summary>
	/// Gain multiplied by the position gap in MoveTo; InitData overwrites this start value, and it
	/// is recomputed on every running physics step.
	/// </summary>
	float movementTime = 0.01f;
	/// <summary>
	/// Chooses Defense over Return when the disc is in this paddle's zone; a disc contact clears it
	/// and Return sets it again.
	/// </summary>
	bool defense = true;
	bool attack = false;

	/// <summary>
	/// While true (set through SetGoal), FixedUpdate still advances the timers but skips
	/// MakeDecision, so no new velocity is set.
	/// </summary>
	private bool goal = false;

	Vector2 startPosDisc;

	HY_MovePlayer gameManager;
	AudioSource sound; 
	Rigidbody2D rigidBody; 
	SpriteRenderer spriteRenderer; 
	float playgroundX; 
	GameObject disc; 
	Camera cameraMain; 
	Collider2D colliderObject; 
	AudioSource audioSourceDisc;


	/// <summary>
	/// Looked up from the same "player1" object as gameManager; used here for its round and goal
	/// flags.
	/// </summary>
	private HY_MovePlayer player1;

	private void Start () 
	{
		InitData ();
	}

	private void FixedUpdate()
	{
		if (IslandsManager.Instance.currentGameObject.isRunning && spriteRenderer.enabled) 
		{
			if (IslandsManager.Instance.currentGameObject.GetStars () < 0.5f) 
			{
				// The gain is the camera half-width (orthographicSize * aspect) divided by a
				// factor that falls from 0.7 to 0.5 as stars rise. For example, size 5 and aspect
				// 1.6 give 8 / 0.7 ≈ 11.4 below half a star, and 8 / 0.5 = 16 at two stars or
				// more.
				movementTime = cameraMain.orthographicSize * cameraMain.aspect / 0.7f;

			} 
			else if (IslandsManager.Instance.currentGameObject.GetStars () < 1.0f) 
			{
				movementTime = cameraMain.orthographicSize * cameraMain.aspect / 0.65f;
			} 
			else if (IslandsManager.Instance.currentGameObject.GetStars () < 1.5f) 
			{
				movementTime = cameraMain.orthographicSize * cameraMain.aspect / 0.6f;

			} 
			else if (IslandsManager.Instance.currentGameObject.GetStars () < 2.0f) 
			{
				movementTime = cameraMain.orthographicSize * cameraMain.aspect / 0.55f;

			} 
			else
			{
				movementTime = cameraMain.orthographicSize * cameraMain.aspect / 0.5f;
			}

			// After a contact zeroes hitTime, attack stays true for hitTimeMax seconds and then
			// drops to false, which lets MakeDecision chase again.
			if (hitTime < hitTimeMax) 
			{
				hitTime += Time.fixedDeltaTime;
				attack = true;
			} 
			else
			{
				attack = false;
			}

			if(goal==false)
				MakeDecision ();
		}
	}

	private void MakeDecision ()
	{
		HandleData ();

		// With idPlayer read from player1's HY_MovePlayer, player 1's zone is x at or beyond the
		// playground's x, and player 0's zone is x at or before it.
		if ((gameManager.idPlayer == 1 && discPos.x >= playgroundX) ||
		    (gameManager.idPlayer == 0 && discPos.x <= playgroundX)) 
		{
			attack = true;
			if (defense)
				Defense ();
			else
				Return();
		} 
		else 
		{
			// The cooldown set in OnCollisionEnter2D keeps attack false while it runs, even inside
			// the hit window.
			if (afterattack > 0) 
			{
				afterattack -= Time.fixedDeltaTime;

				attack = false;
			}

			if (attack == false) 
			{
				// Once attack is off, the paddle attacks only when the disc lies on the far side
				// of it in x: greater for player 1, smaller for player 0. Otherwise it returns.
				if (gameManager.idPlayer == 1) 
				{

					if (disc.transform.position.x <= transform.position.x) 
					{
						Return ();
					} 
					else 
					{
						Attack ();
					}

				} 
				
				else 
				{
					if (disc.transform.position.x >= transform.position.x) 
					{
						Return ();
					} 
					else 
					{
						Attack ();
					}
				}
			} 
			else 
			{
				// During the hit window, the paddle heads to its start point when the disc is at
				// or past it in that direction, and otherwise it returns.
				if ((gameManager.idPlayer == 1 && disc.transform.position.x >= (this.gameObject.transform.position.x)) ||
				    (gameManager.idPlayer == 0 && disc.transform.position.x <= (this.gameObject.transform.position.x)))
					ReturnToStartPosition ();
				else
					Return ();
			}
		}
	}

	private void HandleData ()
	{
		// Snapshot used as the start point by every MoveTo call this step; it must be taken before
		// any movement method runs.
		pos = this.gameObject.transform.position;
		discPos = disc.transform.position;
	}

	private void Defense()
	{
		// Drag steps down from 1000 to 10 as stars rise; higher drag damps the velocity MoveTo
		// sets, so low ratings defend sluggishly.
		if (IslandsManager.Instance.currentGameObject.GetStars () < 0.5f) 
		{

			rigidBody.drag = 1000;

		} 
		else if (IslandsManager.Instance.currentGameObject.GetStars () < 1.0f) 
		{
			rigidBody.drag = 100;
		} 
		else if (IslandsManager.Instance.currentGameObject.GetStars () < 1.5f) 
		{
			rigidBody.drag = 50;

		} 
		else if (IslandsManager.Instance.currentGameObject.GetStars () < 2.0f) 
		{
			rigidBody.drag = 30;
		} 
		else
		{
			rigidBody.drag = 10;
		}
		
		// Tracks the disc only while its y lies between camera y minus size/1.5 and camera y plus
		// size/2.5. For example, size 6 at y 0 gives -4 to 2.4. Only y changes; the paddle keeps
		// its x.
		if (disc.transform.position.y >= cameraMain.transform.position.y - cameraMain.orthographicSize / 1.5f)
			if (disc.transform.position.y <= cameraMain.transform.position.y + cameraMain.orthographicSize / 2.5f)
				MoveTo (pos, new Vector3 (pos.x, disc.transform.position.y, pos.z));
	}

	private void Attack()
	{
		if (IslandsManager.Instance.currentGameObject.GetStars () < 1.0f) 
		{
			rigidBody.drag = 100;

		} 
		else if (IslandsManager.Instance.currentGameObject.GetStars () < 2.0f) 
		{
			rigidBody.drag = 80;
		} 
		else
		{
			rigidBody.drag = 50;
		}

		// Heads straight at the disc snapshot, and starts the "cien" child's sound if it is idle.
		MoveTo (pos, discPos);

		if (!sound.isPlaying) 
		{
			sound.Play ();
		}
	}

	private void Return()
	{
		rigidBody.drag = 50;

		if (this.gameObject.transform.position.x <= startPosX+((colliderObject.bounds.size.x/2)))
			defense = true;

		defense = true;
		
		// Moves only once the disc has passed the paddle in x. It aims at the disc's x, with y
		// offset 1.5 sprite heights from the disc toward the camera's centre line. If the disc has
		// not passed, no velocity is set here.
		if (gameManager.idPlayer == 1) 
		{

			if (disc.transform.position.x < transform.position.x) 
			{

				if (disc.transform.position.y <= cameraMain.transform.position.y)
				{
					MoveTo (pos, new Vector3 (disc.transform.position.x, disc.transform.position.y + (spriteRenderer.bounds.size.y * 1.5f)));
				}
				else
				{
					MoveTo (pos, new Vector3 (disc.transform.position.x, disc.transform.position.y - (spriteRenderer.bounds.size.y * 1.5f)));

				}
				
				
			} 
			
		} 
		else 
		{
			if (disc.transform.position.x > transform.position.x) 
			{

				if (disc.transform.position.y <= cameraMain.transform.position.y)
				{
					MoveTo (pos, new Vector3 (disc.transform.position.x, disc.transform.position.y + (spriteRenderer.bounds.size.y * 1.5f)));
				}
				else
				{
					MoveTo (pos, new Vector3 (disc.transform.position.x, disc.transform.position.y - (spriteRenderer.bounds.size.y * 1.5f)));

				}

			} 

		}
	}

	private void ReturnToStartPosition()
	{
		rigidBody.drag = 50;
		MoveTo (pos, new Vector3(startPosX, startPosY, 0));
	}

	private void MoveTo(Vector3 start, Vector3 end)
	{

		// Velocity is proportional to the remaining gap, so the paddle slows as it nears the
		// target. For example, a gap of 4 with gain 16 and a 0.02 s step gives 1.28 units/s. z is
		// dropped.
		float moveX = (end.x - start.x) * movementTime * Time.fixedDeltaTime;
		float moveY = (end.y - start.y) * movementTime * Time.fixedDeltaTime;
		rigidBody.velocity = new Vector3(moveX, moveY, 0);

	}

	private void OnCollisionEnter2D(Collision2D col)
	{
		if (col.gameObject == disc) 
		{

			defense = false;

			// The first disc contact while neither goal flag is set starts the round on player1
			// and zeroes its timeToGoal.
			if (player1.startRound == false && player1.bramka1Script.goal == false && player1.bramka2Script.goal == false) 
			{
				player1.startRound = true;
				player1.timeToGoal = 0f;
			}		
			
			// A contact during the cooldown leaves hitTime alone, so it does not restart the hit
			// window.
			if (afterattack <= 0)
				hitTime = 0;

			if (attack == false)
				afterattack = 0.05f;

			// The new window is random and shorter at higher ratings: 0.5–0.7 s below half a star,
			// down to 0.3–0.35 s at 1.5 stars or more.
			if(IslandsManager.Instance.currentGameObject.GetStars() < 0.5f)
			{
				hitTimeMax = Random.Range (0.5f, 0.7f);
			}
			else if (IslandsManager.Instance.currentGameObject.GetStars () < 1.0f) 
			{
				hitTimeMax = Random.Range (0.45f, 0.5f);
			} 
			else if (IslandsManager.Instance.currentGameObject.GetStars () < 1.5f) 
			{
				hitTimeMax = Random.Range (0.35f, 0.45f);
			} 
			else
			{
				hitTimeMax = Random.Range (0.3f, 0.35f);
			}

			// This changes the shared physics material, so every collider using it gets this
			// bounciness.
			disc.GetComponent<Collider2D>().sharedMaterial.bounciness = 0.9f;

			if(audioSourceDisc.isPlaying == false)
			{
				audioSourceDisc.Play ();
			}
		}
	}

	public void RestartGame()
	{
		InitData ();
	}

	/// <summary>
	/// Resets the timers and flags, then finds the camera, disc, playground, player1 and start
	/// markers by name; every named object and component must exist. It then places the paddle at
	/// the blue start for idPlayer 0, or the red start otherwise.
	/// </summary>
	public void InitData()
	{
		hitTime = 0.0f;
		hitTimeMax = 2.0f;
		afterattack = 0.0f;
		movementTime = Camera.main.orthographicSize * Camera.main.aspect / 0.7f;
		attack = false;
		goal = false;

		this.GetComponent<TrailRenderer>().sortingOrder = 2;

		this.gameManager = GameObject.Find("player1").GetComponent<HY_MovePlayer>() ;  
		this.rigidBody = this.GetComponent<Rigidbody2D>();
		spriteRenderer = this.GetComponent<SpriteRenderer> (); 
		playgroundX = GameObject.Find("playground").transform.position.x; 
		disc = GameObject.Find("disc"); 
		cameraMain = Camera.main; 
		colliderObject = this.GetComponent<Collider2D> ();
		audioSourceDisc = disc.GetComponent<AudioSource> ();

		player1 = GameObject.Find ("player1").GetComponent<HY_MovePlayer> (); 

		if (gameManager.idPlayer == 0) 
		{
			startPosX = GameObject.Find ("startBlue").transform.position.x;
			startPosY = GameObject.Find ("startBlue").transform.position.y;
			startPosDisc = GameObject.Find ("startBlueDisc").transform.position;
		} else 
		{
			startPosX = GameObject.Find ("startRed").transform.position.x;
			startPosY = GameObject.Find ("startRed").transform.position.y;
			startPosDisc = GameObject.Find ("startRedDisc").transform.position;
		}
		this.transform.position = new Vector2(startPosX, startPosY);
		sound = transform.FindChild ("cien").GetComponent<AudioSource>();
	}

	public void SetGoal(bool value)
	{
		goal = value;
	}

	/// <summary>
	/// Returns the disc start point chosen in InitData, not the live disc position.
	/// </summary>
	public Vector2 GetDiscPos()
	{
		return startPosDisc;
	}
	
	public Vector2 GetStartPos()
	{
		return new Vector2(startPosX, startPosY);
	}
}
