/*
 * Runs the round for the character object: each frame it reads the bridge built by
 * bridgeController and decides whether the character walks to the next platform, walks off the end
 * of the bridge and falls, or the round ends. A successful crossing calls Move, which tweens the
 * character, spawns a platform and snapshots platform positions. Once the bridge is gone,
 * MovePlatforms slides the platforms left by the stored distance and drops the front one.
 * endTimer, platformMoveTimer, moveToEndTimer and winkTimer are per-frame countdowns that gate
 * these phases. RestartGame and ContinueGame reset flags here, in the bridge controller and on the
 * camera.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using static Minigame;

public class SH_GameController : MonoBehaviour 
{
	public SH_BridgeController bridgeController;
	public SH_BackgroundLoop background;
	public SH_PlatformsController platforms;

	public AudioSource segmentSound;
	public AudioSource hitGroundSound;
	public AudioSource perfectSound;
	public AudioSource lostSound;
	public AudioSource footstepsSound;
	public AudioSource fireSound;

	/// <summary>
	/// Platform x positions captured by StartPositions when a crossing starts. MovePlatforms reads
	/// them by index and then clears the list, so it must be filled first.
	/// </summary>
	private List<float> startPosX;
	
	/// <summary>
	/// Set by Move and cleared by MovePlatforms, so the success branch in Update cannot fire twice
	/// for the same grounded bridge.
	/// </summary>
	private bool	movePlatform;
	private bool	spawnStarted;
	private bool	moveToEnd;
	private bool	characterMoving;

	/// <summary>
	/// Stages a failed bridge. From 2 to 1 it only waits. Just below 1 it decides between the
	/// bridge tipping over and the character walking off. At 0 it ends the game unless a walk-off
	/// is underway.
	/// </summary>
	private float endTimer 			= 2f;
	/// <summary>
	/// Half-second window after a platform shift during which platformsMoving stays true and blocks
	/// new crossing checks.
	/// </summary>
	private float platformMoveTimer	= 0.5f;
	/// <summary>
	/// Seconds until the next idle wink. After each wink it is reset to a random whole number from
	/// 3 to 7.
	/// </summary>
	private float winkTimer			= 5f;

	public	bool 	platformsMoving;
	private float 	destination;
	private float 	levelStartX;
	private float 	charPosX;
	private float 	charPosY;
	/// <summary>
	/// How far the platforms shift left after a crossing: the next platform's x measured from
	/// levelStartX, plus an offset chosen by that platform's type.
	/// </summary>
	private float 	distance;

	private float	moveToEndTimer;

	private string 	goodString;
	private string perfectString;

	/// <summary>
	/// Translated labels loaded in Start. SH_Segment reads them to build its bonus text.
	/// </summary>
	public string Good{
		get
		{
			return goodString;
		}
	}
	public string Perfect{
		get
		{
			return perfectString;
		}
	}

	/// <summary>
	/// Loads the labels and registers each sound with ManagedItemBehaviour.Stop. It then spawns the
	/// three opening platforms and places the character at its fixed start point.
	/// </summary>
	void Start()
	{
		goodString = TranslationManager.Instance.GetTranslation("stickhero", "good");
		perfectString = TranslationManager.Instance.GetTranslation("stickhero", "perfect");

		//setup sounds properly
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(footstepsSound, ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(hitGroundSound, ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(lostSound, ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(perfectSound, ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(segmentSound, ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(fireSound, ManagedItemBehaviour.Stop);


		levelStartX = -305; // 1P Left Side of platform 0
		charPosY = -96; 	// both
		charPosX = -255;	// 2P

		startPosX = new List<float>();

		destination = transform.position.x;

		platforms.SpawnPlatform();
		platforms.SpawnPlatform();
		platforms.SpawnPlatform();
		FixPosition();
		// Example: with platform 1 at x = 100, distance = 100 - (-305) = 405.
		distance = platforms.currentPlatforms[1].transform.position.x - levelStartX;
	}
	
	void Update () 
	{
		if(IslandsManager.Instance.currentGameObject.isRunning)
		{
			// Success branch. The last segment is grounded (SH_Segment sets this on a "Safe"
			// trigger), building has ended, and no crossing or shift is pending.
			if(bridgeController.bridge.Count > 0 && bridgeController.bridge[bridgeController.bridge.Count - 1].GetComponent<SH_Segment>().grounded && !movePlatform && bridgeController.endBuidling && !platformsMoving)
			{
				
				// The offsets 70 and 35 for types 0 and 2 match the ones Move adds to destination,
				// so the shift and the walk target line up. Example: type 0 at x = 150 gives 150 +
				// 305 + 70 = 525.
				if(platforms.nextPlatform == 0)			distance = platforms.currentPlatforms[1].transform.position.x - levelStartX + 70f;
				if(platforms.nextPlatform == 1)			distance = platforms.currentPlatforms[1].transform.position.x - levelStartX;
				if(platforms.nextPlatform == 2)			distance = platforms.currentPlatforms[1].transform.position.x - levelStartX + 35f;

				Move(); endTimer = 2f;
			}
			else if(bridgeController.bridge.Count > 0 && !bridgeController.bridge[bridgeController.bridge.Count - 1].GetComponent<SH_Segment>().grounded && bridgeController.endBuidling && !platformsMoving)
			{
				// Failure branch. Building has ended but the last segment is not grounded, so
				// endTimer first waits one second before judging the miss.
				if(endTimer > 1f)
					endTimer -= Time.deltaTime;
				else if(endTimer <= 1f && endTimer > 0.97f)
				{
					endTimer -= Time.deltaTime;

					// If the bridge tip stops short of the next platform's x while the bridge is
					// still kinematic, it is rotated to -150 degrees and handed to physics so it
					// drops. Otherwise the bridge overshot and MoveToEnd walks the character off
					// its end. Both cases run only while endTimer is between 0.97 and 1.
					if(bridgeController.bridge[bridgeController.bridge.Count - 1].transform.position.x < platforms.currentPlatforms[1].transform.position.x && bridgeController.bridgeObject.transform.GetComponent<Rigidbody2D>().isKinematic == true)
					{
						bridgeController.bridgeObject.transform.DORotate(new Vector3(0,0,-150), 0.5f, RotateMode.Fast);
						// Marking the segment as end makes SH_Segment ignore any triggers it hits
						// while falling.
						bridgeController.bridge[bridgeController.bridge.Count - 1].GetComponent<SH_Segment>().end = true;
						bridgeController.bridgeObject.transform.GetComponent<Rigidbody2D>().isKinematic = false;
						
						if(!lostSound.isPlaying) lostSound.Play();

						// Restarting at 2 gives the falling bridge a fresh second before the
						// game-over check at 0.
						endTimer = 2f;
					}
					else if(bridgeController.bridgeObject.transform.GetComponent<Rigidbody2D>().isKinematic == true)
						MoveToEnd();
				}
				else if(endTimer <= 0.95f && endTimer > 0f)
					endTimer -= Time.deltaTime;
				else
				{
					// Once the countdown is spent the round ends, unless a walk-off is underway;
					// that path ends through the fall check below instead.
					if(!moveToEnd)
						IslandsManager.Instance.currentGameObject.EndGame(false);
				}
			}
			else if(bridgeController.bridge.Count == 0)
			{
				// With no bridge, the bridge anchor follows the character and any pending platform
				// shift runs.
				MoveBridge();

				if(movePlatform)
					MovePlatforms();
			}

			if(platformsMoving)
			{
				if(platformMoveTimer > 0f)
					platformMoveTimer -= Time.deltaTime;
				else
				{
					platformMoveTimer = 0.5f;
					platformsMoving = false;
				}
			}

			// Falling below y = -1000 ends the round, and making the body kinematic stops any
			// further fall.
			if(transform.position.y < -1000)
			{
				transform.GetComponent<Rigidbody2D>().isKinematic = true;
				moveToEnd = false;
				IslandsManager.Instance.currentGameObject.EndGame(false);
			}

			if(moveToEnd)
			{
				if(bridgeController.bridge.Count > 0)
				{
					if(transform.position.x < bridgeController.bridge[bridgeController.bridge.Count - 1].transform.position.x)
						bridgeController.destroyTime = 2;
				}

				// When the walk tween's duration has passed, the character is handed to physics
				// and drawn behind the fire so it falls. lostSound starts only on the frame when
				// the body is still kinematic.
				if(moveToEndTimer > 0f)
					moveToEndTimer -= Time.deltaTime;
				else
				{
					if(!lostSound.isPlaying && transform.GetComponent<Rigidbody2D>().isKinematic == true)
						lostSound.Play();

					transform.GetComponent<Rigidbody2D>().isKinematic = false;
					ChangeCharacterLayer(true);
				}
					
			}
			else
			{
				if(bridgeController.bridge.Count > 0)
				{
					if(characterMoving)
						bridgeController.destroyTime = 0.5f;
				}
			}

			// While walking, the character is raised 10 units above charPosY between the first
			// segment and the far edge of the last segment's collider, so it appears to stand on
			// the bridge.
			if(characterMoving && bridgeController.bridge.Count > 0)
			{
				if(transform.position.x > bridgeController.bridge[0].transform.position.x)
				{
					if(transform.position.x < bridgeController.bridge[bridgeController.bridge.Count - 1].GetComponent<BoxCollider2D>().bounds.max.x)
						transform.position = new Vector3(transform.position.x, charPosY + 10);
					else
						transform.position = new Vector3(transform.position.x, charPosY);
				}
				else
					transform.position = new Vector3(transform.position.x, charPosY);
				
				// Arrival at destination ends the walk, so the idle branch below disables the
				// animator on the next frame.
				if(transform.position.x >= destination)
				{
					characterMoving = false;

					footstepsSound.Stop();
				}

				GetComponent<Animator>().enabled = true;
			}
			else
			{
				// When idle, the animator is off and both legs are put back at fixed local
				// positions, so a walk cycle never freezes mid-step.
				GetComponent<Animator>().enabled = false;
				transform.FindChild("leg1").localPosition = new Vector3(-1.3f, -50);
				transform.FindChild("leg2").localPosition = new Vector3(-9.6f, -50);
			}

			// Winks count down only while the character stands still.
			if(winkTimer > 0f && !characterMoving)
				winkTimer -= Time.deltaTime;
			else if(winkTimer <= 0f && !characterMoving)
			{
				Wink();
				winkTimer = Random.Range(3, 8);
			}

			// The limit is recomputed every running frame from the current platform layout.
			bridgeController.limit = CalculateLimit();
		}

		// This check sits outside the running check, so a bridge that falls below -1000 is frozen
		// even after the round ends.
		if(bridgeController.bridgeObject.transform.position.y < -1000)
			bridgeController.bridgeObject.GetComponent<Rigidbody2D>().isKinematic = true;
	}

	/// <summary>
	/// Starts a fresh round. It resets the flags, background and platforms, re-anchors the bridge,
	/// slides the character back, restores the camera and sorting layers, and finally destroys the
	/// bridge.
	/// </summary>
	void RestartGame()
	{
		movePlatform 						= false;
		spawnStarted 						= false;
		bridgeController.canBuild 			= true;
		bridgeController.endBuidling 		= false;

		background.ResetBackground();
		platforms.ResetPlatforms();


		endTimer 							= 2f;

		bridgeController.bridgeObject.transform.position 	= new Vector2(transform.position.x + 50f, -100);
		bridgeController.bridgeObject.transform.GetComponent<Rigidbody2D>().isKinematic = true;
		MoveCharacterBack();

		// Clearing grounded on the last segment keeps the success check in Update from firing on
		// it.
		if(bridgeController.bridge.Count > 0)
			bridgeController.bridge[bridgeController.bridge.Count - 1].GetComponent<SH_Segment>().grounded = false;

		moveToEnd 							= false;
		transform.GetComponent<Rigidbody2D>().isKinematic = true;
		Camera.main.transform.position 		= new Vector3(0,0,-10);
		GetComponent<Animator>().enabled 	= false;

		FixPosition();
		bridgeController.DestroyBridge();

		ChangeCharacterLayer(false);
	}

	/// <summary>
	/// Same reset as RestartGame, except the background and platforms are kept and the character is
	/// snapped straight to its start point.
	/// </summary>
	void ContinueGame()
	{
		movePlatform 						= false;
		spawnStarted 						= false;
		bridgeController.canBuild 			= true;
		bridgeController.endBuidling 		= false;
		
		endTimer 							= 2f;

		if(bridgeController.bridge.Count > 0)
			bridgeController.bridge[bridgeController.bridge.Count - 1].GetComponent<SH_Segment>().grounded = false;
		
		bridgeController.bridgeObject.transform.position 	= new Vector2(transform.position.x + 50f, -100);
		bridgeController.bridgeObject.transform.GetComponent<Rigidbody2D>().isKinematic = true;
		
		moveToEnd 							= false;
		transform.GetComponent<Rigidbody2D>().isKinematic = true;
		Camera.main.transform.position 		= new Vector3(0,0,-10);
		GetComponent<Animator>().enabled 	= false;
		
		FixPosition();
		bridgeController.DestroyBridge();
		
		ChangeCharacterLayer(false);
	}

	/// <summary>
	/// Only the fire sound is paused and resumed here.
	/// </summary>
	void PauseGame()
	{
		fireSound.Pause();
	}

	void ResumeGame()
	{
		fireSound.UnPause();
	}

	/// <summary>
	/// Restarts the eye's "wink" state from its first frame.
	/// </summary>
	void Wink()
	{
		transform.FindChild("eye0").GetComponent<Animator>().Play("wink", 0, 0);
	}

	/// <summary>
	/// Returns the bridge limit: the far platform's x (index 2), less a margin of 200, 100 or 150
	/// for lastPlatform types 0, 1 and 2. It is measured from the front platform's x shifted right
	/// by 70, 0 or 35 for its type. Example: current type 1 at x = -255 and far type 1 at x = 300
	/// give 300 - 100 + 255 = 455. If a type is outside 0 to 2, it returns 0.
	/// </summary>
	float CalculateLimit()
	{
		if(platforms.currentPlatform == 0)
		{
			if(platforms.lastPlatform == 0)
				return platforms.currentPlatforms[2].transform.position.x - 200 - (platforms.currentPlatforms[0].transform.position.x + 70);
			else if(platforms.lastPlatform == 1)
				return platforms.currentPlatforms[2].transform.position.x - 100 - (platforms.currentPlatforms[0].transform.position.x + 70);
			else if(platforms.lastPlatform == 2)
				return platforms.currentPlatforms[2].transform.position.x - 150 - (platforms.currentPlatforms[0].transform.position.x + 70);
		}
		else if(platforms.currentPlatform == 1)
		{
			if(platforms.lastPlatform == 0)
				return platforms.currentPlatforms[2].transform.position.x - 200 - (platforms.currentPlatforms[0].transform.position.x);
			else if(platforms.lastPlatform == 1)
				return platforms.currentPlatforms[2].transform.position.x - 100 - (platforms.currentPlatforms[0].transform.position.x);
			else if(platforms.lastPlatform == 2)
				return platforms.currentPlatforms[2].transform.position.x - 150 - (platforms.currentPlatforms[0].transform.position.x);
		}
		else if(platforms.currentPlatform == 2)
		{
			if(platforms.lastPlatform == 0)
				return platforms.currentPlatforms[2].transform.position.x - 200 - (platforms.currentPlatforms[0].transform.position.x + 35);
			else if(platforms.lastPlatform == 1)
				return platforms.currentPlatforms[2].transform.position.x - 100 - (platforms.currentPlatforms[0].transform.position.x + 35);
			else if(platforms.lastPlatform == 2)
				return platforms.currentPlatforms[2].transform.position.x - 150 - (platforms.currentPlatforms[0].transform.position.x + 35);
		}

		return 0f;
	}

	void Move()
	{
		characterMoving = true;

		if(platforms.nextPlatform == 0)
			destination = platforms.currentPlatforms[1].transform.position.x + 70f;
		else if(platforms.nextPlatform == 1)
			destination = platforms.currentPlatforms[1].transform.position.x;
		else if(platforms.nextPlatform == 2)
			destination = platforms.currentPlatforms[1].transform.position.x + 35f;
		
		// Walk time is distance divided by 400 units per second. Example: 300 units takes 0.75 s.
		float dist = destination - transform.position.x;
		
		transform.DOMoveX(destination, dist / 400f).SetEase(Ease.InOutSine);
		// This makes the list four long. Enabling colliders on index 2, the platform that becomes
		// the next target after the shift, lets the next bridge land on it.
		platforms.SpawnPlatform();

		BoxCollider2D[] col = platforms.currentPlatforms[2].GetComponentsInChildren<BoxCollider2D>();
		
		foreach(BoxCollider2D c in col)
			c.enabled = true;
		
		// The snapshot is taken while all four platforms exist, so MovePlatforms can index
		// startPosX for each of them.
		StartPositions();
		movePlatform = true;

		footstepsSound.Play();
	}
	
	/// <summary>
	/// Walks the character and camera to 60 units past the last segment. moveToEndTimer is set to
	/// the tween duration so Update knows when to drop the character. Example: last segment at 200
	/// and character at -255 give 515 units and about 1.29 s.
	/// </summary>
	void MoveToEnd()
	{
		characterMoving = true;

		destination = bridgeController.bridge[bridgeController.bridge.Count - 1].transform.position.x;
		float dist = destination + 60f - transform.position.x;
		moveToEndTimer = dist / 400f;

		transform.DOMoveX(destination + 60f, moveToEndTimer).SetEase(Ease.InOutSine);
		Camera.main.transform.DOMoveX(destination + 60f, moveToEndTimer).SetEase(Ease.InOutSine);
		moveToEnd = true;

		background.SpawnFrontBackground();

		footstepsSound.Play();
	}

	void FixPosition()
	{
		transform.position = new Vector3(charPosX, charPosY, 0);
	}

	/// <summary>
	/// Drops the character to ground height, stops the walking visuals and sound, then tweens it
	/// back to charPosX over 0.5 s.
	/// </summary>
	void MoveCharacterBack()
	{
		transform.position 					= new Vector3(transform.position.x, charPosY);
	
		GetComponent<Animator>().enabled 	= false;
		if(footstepsSound.isPlaying)	footstepsSound.Stop();
		
		transform.DOMoveX(charPosX, 0.5f);
	}

	void MoveBridge()
	{
		// Keeps the bridge anchor 40 units ahead of the character at a fixed height.
		bridgeController.bridgeObject.transform.position = new Vector2(transform.position.x + 40f, -138f);
	}

	/// <summary>
	/// Slides each platform to its snapshot x minus distance, plus 40, over 0.5 s. It then
	/// deactivates and removes the front platform, so the list returns to three: current, next and
	/// far.
	/// </summary>
	void MovePlatforms()
	{
		for(int i = 0; i < platforms.currentPlatforms.Count; i++)
		{
			if(!spawnStarted)
				destination = startPosX[i] - distance;
			else if(i == 0)
				destination = startPosX[i] - distance;
			else
				destination = startPosX[i] - distance;
				
			platforms.currentPlatforms[i].transform.DOMoveX(destination + 40f, 0.5f);
		}
		
		if(!platformsMoving)
		{
			MoveCharacterBack();
			// The background moves by the same net shift as the platforms, distance - 40.
			background.MoveBackground(distance - 40f);
			platformsMoving = true;
		}


		// Clearing movePlatform means this runs once per crossing, and platformsMoving blocks the
		// success branch for the next 0.5 s.
		spawnStarted = true;
		startPosX.Clear();
		movePlatform = false;
		platforms.currentPlatforms[0].SetActive(false);
		platforms.currentPlatforms.RemoveAt(0);

		bridgeController.canBuild = true;
	}

	void StartPositions()
	{
		for(int i = 0; i < platforms.currentPlatforms.Count; i++)
			startPosX.Add(platforms.currentPlatforms[i].transform.position.x);
	}

	/// <summary>
	/// Moves the body, eye and both legs between the Background layer (orders 8 to 11) and the
	/// Foreground layer (orders 0 to 3). In both layers the eye stays above the body and the legs
	/// stay below it.
	/// </summary>
	void ChangeCharacterLayer(bool behindFire)
	{
		if(behindFire)
		{
		transform.GetComponent<SpriteRenderer>().sortingLayerName = "Background";
		transform.GetComponent<SpriteRenderer>().sortingOrder = 10;
		
		transform.FindChild("eye0").GetComponent<SpriteRenderer>().sortingLayerName = "Background";
		transform.FindChild("eye0").GetComponent<SpriteRenderer>().sortingOrder = 11;
		
		transform.FindChild("leg1").GetComponent<SpriteRenderer>().sortingLayerName = "Background";
		transform.FindChild("leg1").GetComponent<SpriteRenderer>().sortingOrder = 9;
		
		transform.FindChild("leg2").GetComponent<SpriteRenderer>().sortingLayerName = "Background";
		transform.FindChild("leg2").GetComponent<SpriteRenderer>().sortingOrder = 8;
		}
		else
		{
			transform.GetComponent<SpriteRenderer>().sortingLayerName = "Foreground";
			transform.GetComponent<SpriteRenderer>().sortingOrder = 2;
			
			transform.FindChild("eye0").GetComponent<SpriteRenderer>().sortingLayerName = "Foreground";
			transform.FindChild("eye0").GetComponent<SpriteRenderer>().sortingOrder = 3;
			
			transform.FindChild("leg1").GetComponent<SpriteRenderer>().sortingLayerName = "Foreground";
			transform.FindChild("leg1").GetComponent<SpriteRenderer>().sortingOrder = 1;
			
			transform.FindChild("leg2").GetComponent<SpriteRenderer>().sortingLayerName = "Foreground";
			transform.FindChild("leg2").GetComponent<SpriteRenderer>().sortingOrder = 0;
		}
	}
}
