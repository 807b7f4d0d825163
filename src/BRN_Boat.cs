/*
 * Steers the player boat up a course and tracks its health. Touches left or right of a fixed
 * camera x step the boat through eight tilt states, each changing the sprite, the collider
 * rotation and the angleX/angleY direction that FixedUpdate turns into velocity. Update converts
 * new height into score and extra speed, and counts down the boost, points-text and icon timers.
 * Collisions pass the contact point to BRN_Stuff.GetLifeFromBoat. GetSomeLife drains the life bar
 * and, when it would empty, calls gameManager.SetDeadTime. InitData caches the components the
 * other methods use, so it runs first, from Start.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityStandardAssets.CrossPlatformInput;
using System.Linq;
using BraveLiaStudios.TouchSystem;
using UnityEngine.UI;
using UnityStandardAssets._2D;

public class BRN_Boat : MonoBehaviour 
{
	#region varibales:
	public BRN_GameManager gameManager;
	
	public List<Sprite> boatStates;
	public List<AudioClip> hitClips;
	public List<AudioClip> boatClips;
	public AudioSource myAudioHits;
	public AudioSource myAudioSwim;
	public AudioClip explosionAudioClip;
	
	public GameObject explosion;
	public GameObject cameraObject;
	public GameObject textPoints;
	public GameObject cieslaIcon;
	
	public ParticleSystem wood;
	
	public Transform boatCollider;
	public Transform waves;

	public Camera2DFollow camera2DFollowScript;
	public TrailRenderer trail;

	public Image lifeBar;

	/// <summary>
	/// Index into boatStates, kept between 0 (upright) and 7. Every step also moves angleX by 0.17,
	/// angleY by 0.1 and eulerAngleZ by 9, so the four values change together.
	/// </summary>
	int idBoatState;
	SpriteRenderer sprRen;
	Rigidbody2D rigBody;
	Animator myAnim;

	bool dead;
	bool start;
	
	internal float mousePosX, cameraPosX;
	/// <summary>
	/// Starts at 37000 and gains 67 per scored point. FixedUpdate multiplies it by fixedDeltaTime,
	/// so with a 0.02 s step the upright boat starts at 740 units per second.
	/// </summary>
	internal float speed;

	internal float angleX;
	internal float angleY;
	public float eulerAngleZ;
	/// <summary>
	/// lastPosY only ever rises, so difference is positive only on frames where the boat passes its
	/// highest y so far.
	/// </summary>
	internal float lastPosY, difference;

	float scoreHelper = 0.0f;
	float timerBoost = 0.0f;
	float timeToDeactivateText;
	float timeToDeactivateCieslaIcon;

	float lifeBarPosY;
	float timeTouch;
	#endregion

	#region unity_methods:
	void Start()
	{
		InitData();
	}

	void Update()
	{
		if(IslandsManager.Instance.currentGameObject.isGameStarted && !IslandsManager.Instance.currentGameObject.isGamePaused)
		{
			if(Input.GetMouseButton(0) || Input.GetMouseButtonDown(0))
			{
				timeTouch += Time.deltaTime;
				TouchManager();
			}

			if(lastPosY < transform.position.y)
			{
				difference = transform.position.y - lastPosY;
				lastPosY = transform.position.y;
			}
			else
			{
				difference = 0;
			}

			if(difference > 0)
			{
				// Score counts frames of new height, not distance: at 0.05 per frame, roughly
				// twenty such frames earn 1 point and add 67 to speed.
				scoreHelper+= 0.05f;
				if( scoreHelper > 1)
				{
					IslandsManager.Instance.currentGameObject.ChangeScore(1);
					speed+= 67.0f;
					scoreHelper = 0.0f;
					gameManager.ChangeBarrierCenterTypePropab();
				}
			}

			if( timerBoost > 0)
			{
				timerBoost-= Time.deltaTime;
			}
			else
			{
				if( sprRen.color.a < 1.0f)
				{
					sprRen.color = new Color (1.0f, 1.0f, 1.0f,1);
				}
			}
			
			if( timeToDeactivateText > 0)
			{
				timeToDeactivateText -= Time.deltaTime;
			}
			else
			{
				if( textPoints.activeSelf)
				{
					textPoints.SetActive(false);
				}
			}
		
			if( timeToDeactivateCieslaIcon > 0)
			{
				timeToDeactivateCieslaIcon -= Time.deltaTime;
			}
			else
			{
				if( cieslaIcon.activeSelf)
				{
					cieslaIcon.SetActive(false);
				}
			}
		}
	}
	
	void FixedUpdate()
	{
		if(IslandsManager.Instance.currentGameObject.isGamePaused)
		{
			rigBody.velocity = Vector2.zero;
		}
		else
		{
			if(IslandsManager.Instance.currentGameObject.isGameStarted)
			{
				if(!dead)
				{
					if(start)
					{
						// The horizontal part is dropped when the boat is more than cameraWidth
						// left of the camera while facing left (negative x scale), or more than
						// cameraWidth right of it while facing right. The boat then stops drifting
						// sideways and keeps only its y velocity.
						if(transform.position.x <= Camera.main.transform.position.x - gameManager.cameraWidth && transform.localScale.x < 0 || transform.position.x >= Camera.main.transform.position.x + gameManager.cameraWidth && transform.localScale.x > 0)
						{
							rigBody.velocity = new Vector2(0, angleY) * speed * Time.fixedDeltaTime;
						}
						else
						{
							rigBody.velocity = new Vector2(angleX, angleY) * speed * Time.fixedDeltaTime;
						}
					}
				}
			}
		}
	}
	#endregion

	#region local_methods:
	internal void InitData()
	{
		camera2DFollowScript.enabled = false;
		transform.position = GameObject.Find("startBoatPos").transform.position;
		cameraObject.transform.position = new Vector3(0,0,-10);
		camera2DFollowScript.enabled = true;
		cameraPosX = Camera.main.transform.position.x;

		sprRen = GetComponent<SpriteRenderer>();
		rigBody = GetComponent<Rigidbody2D>();
		myAnim = GetComponent<Animator>();

		IslandsManager.Instance.currentGameObject.RegisterManagedItem(myAudioHits, Minigame.ManagedItemBehaviour.Stop, true);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(myAudioSwim, Minigame.ManagedItemBehaviour.Stop, true);
		
		rigBody.velocity = Vector3.zero;
		sprRen.sprite = boatStates[0];
		idBoatState = 0;
		speed = 37000.0f; 
		
		angleX = 0.0f;
		angleY = 1.0f;
		eulerAngleZ = 0;
		boatCollider.eulerAngles = Vector3.zero;
		
		explosion.SetActive(false);
		
		dead = false;
		transform.localScale = Vector2.one;
		start = false;

		lastPosY = transform.position.y;

		scoreHelper = 0.0f;
		// Negative timers make the first Update treat the boost, text and icon as already expired.
		timerBoost = -20.0f;
		timeToDeactivateText = -20.0f;
		timeToDeactivateCieslaIcon = -20.0f;
		textPoints.SetActive(false);
		textPoints.GetComponent<MeshRenderer>().sortingLayerName ="Foreground";
		textPoints.GetComponent<MeshRenderer>().sortingOrder = 20;

		// ustawiamy tutaj szerokość paska back, żeby się zgadzała z graczem za każdym razem:
		lifeBar.fillAmount = 1.0f;
		lifeBarPosY = sprRen.sprite.bounds.size.y / 1.5f;
		
		lifeBar.gameObject.SetActive(true);

		timeTouch = 0.0f;

		// czyszczenie trailu i partyklów:
		trail.Clear();
		wood.Clear();
		
		// ukrywanie ikonki Cieśli:
		cieslaIcon.SetActive(false);
	}
	
	void TouchManager()
	{
		Touch[] touches = TouchCreator.GetMultiplatformTouches().ToArray();
		
		if( touches.Length > 0)
		{
			if(!IslandsManager.Instance.currentGameObject.IsOverPauseButton())
			{
				if( !IslandsManager.Instance.currentGameObject.isPlayingTutorial)
				{
					// Only began, moved or stationary touches steer. With several fingers down, a
					// second touch can step in the same frame only if it has just begun, since the
					// first step zeroes timeTouch.
					foreach (Touch touch in touches.Where(t => t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary)) 
					{
						start = true;
						// żeby boat nie drżał na prawej i lewej burcie:
						if( timeTouch > 0.1f && touch.phase != TouchPhase.Began || touch.phase == TouchPhase.Began)
						{
							timeTouch = 0.0f;
							if (Camera.main.ScreenToWorldPoint(touch.position).x > cameraPosX )
							{
								// An upright boat facing left is first flipped to face right, with
								// its rotation zeroed.
								if( sprRen.sprite == boatStates[0])
								{
									if( transform.localScale.x < 0f)
									{
										transform.localScale = Vector3.one;
										eulerAngleZ = 0;
									}
								}
								
								// Facing right, a right tap tilts one state further: going from 0
								// to 1 gives angleX 0.17, angleY 0.9 and eulerAngleZ -9, and state
								// 7 reaches about 1.19, 0.3 and -63. Facing left, the tap undoes
								// one left tilt step instead.
								if( transform.localScale.x > 0f)
								{
									if( idBoatState < 7)
									{
										idBoatState++;
										SetAngleX(1);
										angleY -= 0.1f;
										eulerAngleZ -= 9f;
									}
								}
								else
								{
									if( idBoatState > 0)
									{
										idBoatState--;
										SetAngleX(1);
										angleY += 0.1f;
										eulerAngleZ += 9f;
									}
								}
							
								sprRen.sprite = boatStates[idBoatState];
								boatCollider.eulerAngles = new Vector3(0, 0, eulerAngleZ);

								if( !myAudioSwim.isPlaying)
								{
									boatClips.Shuffle();
									myAudioSwim.PlayOneShot(boatClips[0]);
								}
							}
							else
							{
								// Mirror of the right side: taps left of cameraPosX flip an
								// upright boat to face left, then tilt further if it faces left or
								// undo one step if it faces right.
								if( sprRen.sprite == boatStates[0])
								{
									if( transform.localScale.x > 0f)
									{
										transform.localScale = new Vector3(-1f,1f,1f);
										eulerAngleZ = 0;
									}
								}	
								
								if( transform.localScale.x < 0f)
								{
									if( idBoatState < 7)
									{
										idBoatState++;
										SetAngleX(-1);
										angleY -= 0.1f;
										eulerAngleZ -= 9f;
									}
								}
								else
								{
									if( idBoatState > 0)
									{
										idBoatState--;
										SetAngleX(-1);
										angleY += 0.1f;
										eulerAngleZ += 9f;
									}
								}
						
								sprRen.sprite = boatStates[idBoatState];
								boatCollider.eulerAngles = new Vector3(0, 0, eulerAngleZ);
							
								if( !myAudioSwim.isPlaying)
								{
									boatClips.Shuffle();
									myAudioSwim.PlayOneShot(boatClips[0]);
								}
							}
						}
					}
				}
				else
				{
					timeTouch = 0.0f;
				}
			}
			else
			{
				timeTouch = 0.0f;
			}
		}
		else
		{
			timeTouch = 0.0f;
		}
	}
	
	void SetAngleX(int id)
	{
		if( id > 0)
		{
			angleX += 0.17f;
		}
		else
		{
			angleX -= 0.17f;
		}
	}

	/// <summary>
	/// dead stops FixedUpdate from moving the boat. The shrink to zero scale starts after 0.2 s and
	/// lasts 0.25 s.
	/// </summary>
	internal void SetExplosion()
	{
		dead = true;
		rigBody.velocity = Vector3.zero;
		explosion.transform.position = transform.position;
		explosion.SetActive(true);
		explosion.GetComponent<Animator>().Play(0);
		lifeBar.gameObject.SetActive(false);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(transform.DOScale(Vector3.zero, .25f), Minigame.ManagedItemBehaviour.Stop).SetDelay(.2f);
	}
	
	/// <summary>
	/// Runs only when timerBoost is below zero. Opacity drops to 0.45 and fades back to 1 over 5 s
	/// with an InExpo ease, so the boat stays faint for most of the window. CheckIfBoost is true
	/// while the timer is positive.
	/// </summary>
	internal void SetBoost()
	{
		if( timerBoost < 0)
		{	
			sprRen.color = new Color (1.0f, 1.0f, 1.0f,0.45f);
			
			IslandsManager.Instance.currentGameObject.RegisterManagedItem(sprRen.DOFade(1.0f,5.0f), Minigame.ManagedItemBehaviour.Stop).SetEase(Ease.InExpo);
			
			timerBoost = 5.0f;
		}
	}

	internal bool CheckIfBoost()
	{
		if( timerBoost > 0)
		{	
				return true;
		}
		else
		{
			return false;
		}
	}
	
	internal void ShowPoints(string txt)
	{
		textPoints.GetComponent<TextMesh>().text = txt;
		textPoints.transform.localScale = Vector2.one * 0.6f;
		textPoints.transform.DOScale(Vector2.one, 0.25f).SetLoops(2,LoopType.Yoyo);
		textPoints.transform.position = new Vector2(transform.position.x, transform.position.y + sprRen.sprite.bounds.size.y);
		textPoints.SetActive(true);
		timeToDeactivateText = 0.5f;
	}

	/// <summary>
	/// coe is the share of the bar to remove, taken from the current fill, which may still be
	/// mid-tween. Fill 0.3 with coe 0.25 leaves 0.05: a hit, with sound and wood particles at pos.
	/// Coe 0.3 leaves 0, which is not above zero, so the explosion clip plays, speed drops to 0 and
	/// gameManager.SetDeadTime is called.
	/// </summary>
	internal void GetSomeLife(float coe, Vector2 pos, int idBarrier)
	{
		if( lifeBar.fillAmount - coe > 0.0f)
		{
			lifeBar.DOFillAmount(lifeBar.fillAmount - coe, 0.25f);

			if( !myAudioHits.isPlaying)
			{
				hitClips.Shuffle();
				myAudioHits.PlayOneShot(hitClips[0]);
			}

			// Particles restart only after the last burst ends. idBarrier 0 keeps the normal size,
			// and any other id doubles it.
			if( !wood.IsAlive())
			{
				if( idBarrier == 0)
				{
					wood.transform.localScale = Vector3.one;
				}
				else
				{
					wood.transform.localScale = Vector3.one * 2.0f;
				}

				wood.transform.position = pos;
				wood.Play();
			}
		}
		else
		{
			myAudioHits.PlayOneShot(explosionAudioClip);
			lifeBar.DOFillAmount(0.0f, 0.25f);
			speed = 0;
			gameManager.SetDeadTime();
		}
	}

	internal void AddSomeLife(float coe)
	{	
		// dodawanie życia, jeśli życia nie ma pełne życie.
		if( lifeBar.fillAmount + coe < 1.0f)
		{
			lifeBar.DOFillAmount(lifeBar.fillAmount + coe, 0.25f);
		}
		else
		{
			lifeBar.DOFillAmount(1.0f, 0.25f);
		}

		// pokazywanie animacji ikonki Cieśli
		cieslaIcon.transform.localScale = Vector2.one * 0.8f;
		cieslaIcon.transform.DOScale(Vector2.one * 1.2f, 0.25f).SetLoops(2,LoopType.Yoyo);
		cieslaIcon.transform.position = new Vector2(transform.position.x, transform.position.y + sprRen.sprite.bounds.size.y);
		cieslaIcon.SetActive(true);
		timeToDeactivateCieslaIcon = 0.5f;
	}
	
	/// <summary>
	/// Layer 11 objects report barrier id 1 and objects whose name contains rocks2 report 0, each
	/// with the first contact point. The layer test comes first.
	/// </summary>
	void OnCollisionEnter2D(Collision2D col)
	{
		if(col.gameObject.layer == 11)
		{
			col.gameObject.GetComponent<BRN_Stuff>().GetLifeFromBoat(col.contacts[0].point, 1);
		}
		else if(col.gameObject.name.Contains("rocks2"))
		{
			col.gameObject.GetComponent<BRN_Stuff>().GetLifeFromBoat(col.contacts[0].point, 0);
		}	
	}

	internal void PlayExplosionAfterTrigger(Vector2 newPos)
	{
		explosion.transform.position = newPos;
		explosion.SetActive(true);
		explosion.GetComponent<Animator>().Play(0,0);
	}	
	#endregion
}
