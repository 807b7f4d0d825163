/*
 * Runs a balance-walking game for a mummy whose two legs, heroFront and heroBack, take turns
 * carrying heroPivot. InitData finds the scene objects and resets all state. Afterwards, while the
 * current game runs, Update counts down timers and scores rightward progress. It also reads the
 * mouse: the first click starts the walk, later clicks tween the hero right and tilt the carrying
 * leg toward the clicked side, and with no click that leg keeps tipping at fallingSpeed. Tipping
 * past rightAngle or leftAngle plays a fall, sets die and ends the game after a delay.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class WM_Mummy : MonoBehaviour {

	public float movementX;
	public float fallingSpeed, staySpeed;
	/// <summary>
	/// Each timer counts down while positive. Values at or below -10 mean idle, and some act once
	/// in the window between 0 and -10.
	/// </summary>
	public float timeToEnd, timeAfterClick, timeToMoveAlone, timeToEndEverything, timeToRotateBack;
	public float coeSpeed;
	public float leftAngle, rightAngle;
	public float heroSpeedMin, heroSpeedMax;
	public bool die, animateBack, click;
	public bool dieRight;
	public bool dieLeft, startFalling;
	public Image buttonLeft, buttonRight;
	internal GameObject hero;
	internal GameObject heroCam;
	internal float heroPivotY;
	internal float speedMummy;
	WM_GameManager gameManager;
	Animator animMummy;
	GameObject heroFront, heroBack;
	GameObject heroPivot;
	GameObject platform, platformOut;
	/// <summary>
	/// Multipliers for fallingSpeed. SetFallingSpeed reads only element 0 of one of the two arrays.
	/// </summary>
	float[] speedValuesMin, speedValuesMax;
	float lastPosX, difference;
	float pivotStartY;
	Vector2 oldPos;

	public List<AudioClip> audioClipsWalk;
	public List<AudioClip> audioClipsMummy;
	public AudioSource audioSourceWalk;
	public AudioSource audioSourceMummy;

	void Start () {
		InitData ();
		animMummy.SetBool ("IdleFront", true);
	}

	void Update () {
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			// After a fall sets this to 2 or 3 seconds, it counts down. The first frame in (-10,
			// 0] calls EndEverything, which sets -20 so the end happens once.
			if (timeToEndEverything > 0.0f) {
				timeToEndEverything -= Time.deltaTime;
			} else if (timeToEndEverything > -10.0f) {
				EndEverything ();
			}
		
			if (!die) {

				if (timeAfterClick > 0.0f) {
					timeAfterClick -= Time.deltaTime;
				}
				// When the 0.5 s click window runs out, -20 marks the timer idle. That idle state
				// (below -10) is what lets the carrying leg tip on its own.
				if (timeToMoveAlone > 0.0f) {
					timeToMoveAlone -= Time.deltaTime;
				} else if (timeToMoveAlone > -10) {
					timeToMoveAlone = -20.0f;
				}

				if (timeToEnd > 0.0f) {
					timeToEnd -= Time.deltaTime;
				}

				if (timeToRotateBack > 0.0f) {
					timeToRotateBack -= Time.deltaTime;
				}

				// Keeps walk sounds going once the game has started: it calls Shuffle on the clip
				// list and plays its first entry whenever the source is silent.
				if (!audioSourceWalk.isPlaying && gameManager.start == true) {
					audioClipsWalk.Shuffle ();
					audioSourceWalk.PlayOneShot (audioClipsWalk [0]);
				}

				// Any rightward movement past x 0 since the last frame scores 2 points per frame
				// below 0.7 stars, otherwise 1. It also nudges the speeds and movementX upward;
				// movementX stops growing once it reaches 500.
				difference = hero.transform.position.x - lastPosX;
				lastPosX = hero.transform.position.x;
				if (hero.transform.position.x > 0.0f && difference > 0.0f) {
					if (IslandsManager.Instance.currentGameObject.GetStars () < 0.7f) {
						IslandsManager.Instance.currentGameObject.ChangeScore (2);
					} else {
						IslandsManager.Instance.currentGameObject.ChangeScore (1);
					}
					SetDynamicHeroSpeed ();
					SetCoeSpeed ();
					difference = 0.0f;
					if (movementX < 500) {
						if (IslandsManager.Instance.currentGameObject.GetStars () > 0.7f) {
							movementX += 0.1f;
						} else {
							movementX += 0.15f;
						}
					}
				}

				if (Input.GetMouseButtonUp (0)) {
					click = false;
					LighterButton (buttonLeft);
					LighterButton (buttonRight);
				} else if (Input.GetMouseButtonDown (0) && IslandsManager.Instance.currentGameObject.IsOverPauseButton() == false) {
					click = true;
					// A new press opens a 0.55 s grace period before the back leg may tip, and it
					// cancels any rotate-back countdown.
					timeAfterClick = 0.55f;
					timeToRotateBack = -10.0f;

					// The first click starts the game. Both sides set heroFront one degree off
					// upright (359 and -1 describe the same angle), and the clicked side picks the
					// IdleFront or IdleBack pose.
					if (gameManager.start == false) {
						if (Camera.main.ScreenToWorldPoint(Input.mousePosition).x >= Camera.main.transform.position.x) {
							heroFront.transform.eulerAngles = new Vector3 (0, 0, 359);
							animMummy.SetBool ("GoRight", true);
							animMummy.SetBool ("GoLeft", false);
							animMummy.SetBool ("IdleFront", true);
							animMummy.SetBool ("IdleBack", false);
						} else {
							heroFront.transform.eulerAngles = new Vector3 (0, 0, -1);
							animMummy.SetBool ("GoRight", true);
							animMummy.SetBool ("GoLeft", false);
							animMummy.SetBool ("IdleFront", false);
							animMummy.SetBool ("IdleBack", true);
						}
						animMummy.speed = 3.0f;
						gameManager.start = true;
					} else {
						// Each later click flips the GoRight/GoLeft pair, so the stepping
						// animation alternates.
						if (animMummy.GetBool ("GoRight")) {
							animMummy.SetBool ("GoRight", false);
							animMummy.SetBool ("GoLeft", true);
							animMummy.speed = 3.0f;
						} else {
							animMummy.SetBool ("GoRight", true);
							animMummy.SetBool ("GoLeft", false);
							animMummy.speed = 3.0f;
						}

						// Tweens the hero's rigidbody movementX units right over 0.5 s while the
						// leg rotates.
						hero.GetComponent<Rigidbody2D> ().DOMoveX (hero.transform.position.x + movementX, 0.5f);
						ShuffleSpeedValues ();

						if (!die) {
							// A left-half click adds a random angle between heroSpeedMin and
							// heroSpeedMax to the carrying leg's z rotation, and a right-half
							// click subtracts it. Either way, the leg tips on its own only after
							// the 0.5 s timeToMoveAlone runs out.
							if (Camera.main.ScreenToWorldPoint (Input.mousePosition).x <= Camera.main.transform.position.x) {
								DarkerButton (buttonLeft);
								// The carrying leg is identified by its name appearing in
								// heroPivot's parent's name.
								if (heroPivot.transform.parent.name.Contains (heroFront.name)) {
									timeToMoveAlone = 0.5f;
									heroFront.transform.DORotate (new Vector3 (0, 0, heroFront.transform.eulerAngles.z + Random.Range (heroSpeedMin, heroSpeedMax)), 0.5f);
								} else {
									timeToMoveAlone = 0.5f;
									heroBack.transform.DORotate (new Vector3 (0, 0, heroBack.transform.eulerAngles.z + Random.Range (heroSpeedMin, heroSpeedMax)), 0.5f);
								}
							} else {
								DarkerButton (buttonRight);
								if (heroPivot.transform.parent.name.Contains (heroFront.name)) {
									timeToMoveAlone = 0.5f;
									heroFront.transform.DORotate (new Vector3 (0, 0, heroFront.transform.eulerAngles.z - Random.Range (heroSpeedMin, heroSpeedMax)), 0.5f);
								} else {
									timeToMoveAlone = 0.5f;
									heroBack.transform.DORotate (new Vector3 (0, 0, heroBack.transform.eulerAngles.z - Random.Range (heroSpeedMin, heroSpeedMax)), 0.5f);
								}
							}
						}
					}
				} else if (gameManager.start == true) {
					// With no press this frame, the front branch runs when heroFront is tipped
					// just clockwise of upright (z above rightAngle, e.g. 359 down to 311 with the
					// default 310). It also runs when heroFront is level and heroBack is level or
					// at or past rightAngle.
					if (heroFront.transform.eulerAngles.z > rightAngle || (heroFront.transform.eulerAngles.z == 0 && (heroBack.transform.eulerAngles.z >= rightAngle || heroBack.transform.eulerAngles.z == 0))) {
						if (heroPivot.transform.parent == heroBack.transform && !die) {
							// Hands the pivot to the front leg, keeping its world position, and
							// levels the back leg.
							heroPivot.transform.SetParent (heroFront.transform, true);
							heroBack.transform.eulerAngles = Vector3.zero;
						}
						animMummy.SetBool ("IdleFront", true);
						animMummy.SetBool ("IdleBack", false);
					
						heroBack.transform.eulerAngles = Vector3.zero;
						// Fall speed grows with tilt: z 350 gives 60-(350-300)=10, and z 320 gives
						// 40. Small z values are used as they are.
						if (heroFront.transform.eulerAngles.z < 100) {
							fallingSpeed = heroFront.transform.eulerAngles.z;
						} else {
							fallingSpeed = 60 - (heroFront.transform.eulerAngles.z - 300);
						}
						SetFallingSpeed ();
						if (timeToMoveAlone < -10) {
							// Rotating about -forward lowers z, tipping the front leg further
							// toward rightAngle. This waits until the click tween window is over.
							heroFront.transform.Rotate (-Vector3.forward, Time.deltaTime * fallingSpeed);
						} 
						if (heroFront.transform.eulerAngles.z <= 200) {
							if (heroFront.transform.eulerAngles.z > 270) {
								dieRight = true;
							}
						}
					
					} else {
						// The front leg has reached rightAngle or below while staying above 100.
						// This plays the right fall once, freezes physics, schedules the end in 2
						// s and returns, skipping the rest of the frame.
						if (animMummy.GetBool ("FallRightLegRight") == false) {
							if (heroFront.transform.eulerAngles.z <= rightAngle) {
								if (heroFront.transform.eulerAngles.z > 100) {
									animMummy.speed = 1f;
									heroPivot.transform.eulerAngles = Vector3.zero;
									animMummy.SetBool ("FallRightLegRight", true);
									animMummy.Play ("mummy_falling_right");
									die = true;
									hero.GetComponent<Rigidbody2D> ().isKinematic = true;
									timeToEndEverything = 2.0f;
									animMummy.SetLayerWeight (1, 0);
									PlaySound (1);
									animateBack = false;
									return;
								}
							}
						}
					
						if (heroFront.transform.eulerAngles.z >= 0) {
							if (heroPivot.transform.parent == heroFront.transform && !die) {
								heroPivot.transform.SetParent (heroBack.transform, true);
								heroFront.transform.eulerAngles = Vector3.zero;
							
								// A back leg at exactly 0 is nudged to 1 so that it does not read
								// as level.
								if (heroBack.transform.eulerAngles.z == 0) {
									heroBack.transform.eulerAngles = new Vector3 (0, 0, 1);
								}
							}
							animMummy.SetBool ("IdleFront", false);
							animMummy.SetBool ("IdleBack", true);
							heroFront.transform.eulerAngles = Vector3.zero;
							if (!die) {
								// An expired click window is parked at -20 so that the
								// timeAfterClick < 0 test below allows tipping.
								if (timeAfterClick <= 0) {
									timeAfterClick = -20.0f;
								}

								// When the back leg has tipped to leftAngle or more, this arms
								// timeToEnd for 0.01 s. The fall test below then runs on a later
								// frame, once the timer has gone negative.
								if (!dieLeft && timeToEnd < 0) {
									if (heroBack.transform.eulerAngles.z < 200) {
										if (heroBack.transform.eulerAngles.z >= leftAngle) {
											timeToEnd = 0.01f;
											dieLeft = true;
										}
									}
								}
								// While the back leg is still within leftAngle (or at 359 or
								// above) and there has been no recent click, this tips it
								// counterclockwise, raising z, and skips the fall test this frame.
								if (heroBack.transform.eulerAngles.z <= leftAngle || heroBack.transform.eulerAngles.z >= 359) {
									if (timeAfterClick < 0) {
										if (heroBack.transform.eulerAngles.z < 100) {
											fallingSpeed = heroBack.transform.eulerAngles.z;
										} else {
											fallingSpeed = 60 - (heroBack.transform.eulerAngles.z - 300);
										}
										SetFallingSpeed ();
										if (timeToMoveAlone < -10) {
											heroBack.transform.Rotate (Vector3.forward, Time.deltaTime * fallingSpeed);
										} 
										return;
									}
								}
							
							
							
								// Falls left only while timeToEnd sits between -10 and 0 and
								// heroBack is between leftAngle and 100 degrees. The end comes 3 s
								// later.
								if (timeToEnd < 0 & timeToEnd > -10) {
									if (heroBack.transform.eulerAngles.z >= leftAngle) {
									
										if (heroBack.transform.eulerAngles.z < 100) {
											animMummy.speed = 1f;
											heroPivot.transform.eulerAngles = Vector3.zero;
											animMummy.SetBool ("FallLeftLegRight", true);
											animMummy.Play ("mummy_falling_left");
											die = true;
											animateBack = false;
											hero.GetComponent<Rigidbody2D> ().isKinematic = true;
											animMummy.SetLayerWeight (1, 0);
											PlaySound (1);
											timeToEndEverything = 3.0f;
										}
									}	
								}
							}
						
						}
					}
				} else {
					// Before the game starts, holding the button lightens the button on the held
					// side and darkens the other.
					if (Input.GetMouseButton (0) && click) {
						if (Camera.main.ScreenToWorldPoint (Input.mousePosition).x <= Camera.main.transform.position.x) {
							LighterButton (buttonLeft);
							DarkerButton (buttonRight);
						} else {
							LighterButton (buttonRight);
							DarkerButton (buttonLeft);
						}
					}
				}
			} else {
				// After a fall, the pivot is held level every frame.
				heroPivot.transform.eulerAngles = Vector3.zero;
			}
		}
	}
	
	/// <summary>
	/// Resets the whole round and must run before Update. It finds objects by name, puts the hero
	/// at the start with a kinematic body, parents heroPivot to heroFront and clears the animator
	/// flags. It then starts the current game.
	/// </summary>
	internal void InitData() {
		gameManager = GameObject.Find ("game").GetComponent<WM_GameManager> ();
		animMummy = GetComponent<Animator> ();

		heroCam = GameObject.Find ("heroShadowPos");
		die = false;
		dieRight = false;
		dieLeft = false;
		animateBack = false;
		timeToMoveAlone = -20;
		hero = GameObject.Find ("hero");
		heroPivot = GameObject.Find ("heroPivot");
		heroFront = hero.transform.FindChild ("heroFront").gameObject;
		heroBack = hero.transform.FindChild ("heroBack").gameObject;
		pivotStartY = GameObject.Find ("startPivot").transform.position.y;
		platform = null;
		platformOut = null;
		lastPosX = hero.transform.position.x;
		heroPivotY = GameObject.Find ("startPivot").transform.position.y;
		hero.GetComponent<Rigidbody2D>().isKinematic = true;
		hero.transform.position = GameObject.Find ("startPos").transform.position;
		oldPos = heroPivot.transform.position;
		hero.transform.eulerAngles = Vector3.zero;
		heroFront.transform.eulerAngles = Vector3.zero;
		heroBack.transform.eulerAngles = Vector3.zero;
		heroPivot.transform.parent = heroFront.transform;
		heroPivot.transform.position = GameObject.Find ("startPivot").transform.position;
		heroPivot.transform.eulerAngles = Vector3.zero;
		animMummy.SetBool ("GoRight", false);
		animMummy.SetBool ("GoLeft", false);
		animMummy.SetBool ("FallRightLegRight", false);
		animMummy.SetBool ("FallLeftLegRight", false);
		animMummy.SetBool ("IdleFront", false);
		animMummy.SetBool ("IdleBack", false);
		animMummy.Play ("mummy_idle");
		animMummy.SetLayerWeight (1, 1);
		SetAnimationSpeed ();
		movementX = GameObject.Find ("mummy_korpusek").GetComponent<SpriteRenderer> ().bounds.size.x / 2;
		// Each click tweens the hero this many units right; Update grows the value toward 500.
		movementX = 100;
		fallingSpeed = 0.01f;
		staySpeed = 200;
		timeAfterClick = -10;
		timeToEnd = -20;
		timeToEndEverything = -20;
		timeToRotateBack = -20;
		// The per-click leg rotation range in degrees. It rises slowly with progress and by 6
		// while the hero is on a layer-11 object.
		heroSpeedMin = 15;
		heroSpeedMax = 25;

		SetNormalAngles ();

		coeSpeed = 1;
		// Built from coeSpeed 1: min is {1,3,4} and max is {6,7,8}.
		speedValuesMin = new float[] { coeSpeed, coeSpeed + 2, coeSpeed + 3 };
		speedValuesMax = new float[] { coeSpeed + 5, coeSpeed + 6, coeSpeed + 7 };
		
		buttonLeft.color = Vector4.one;
		buttonRight.color = Vector4.one;

		IslandsManager.Instance.currentGameObject.StartGame ();
	}

	void SetAnimationSpeed() {
		animMummy.speed = 1.3f;
	}

	public void SetOriginAnimSpeed(){
		SetAnimationSpeed ();
	}

	internal void EndEverything() {
		// Set to -20 first, so Update's (-10, 0] window cannot call this again.
		timeToEndEverything = -20.0f;
		IslandsManager.Instance.currentGameObject.EndGame (false);
	}

	/// <summary>
	/// Floors a non-positive speed at 1. It then scales the speed by element 0 of speedValuesMax
	/// when heroFront's z is above 350, otherwise by element 0 of speedValuesMin. Example: z 355
	/// gives base 5, and with 6 first that becomes 30 degrees per second.
	/// </summary>
	void SetFallingSpeed() {
		if (fallingSpeed <= 0) {
			fallingSpeed = 1;
		}

		if (heroFront.transform.eulerAngles.z > 350) {
			fallingSpeed *= speedValuesMax [0];
		} else if (heroFront.transform.eulerAngles.z <= 350) {
			fallingSpeed *= speedValuesMin [0];
		}
	}

	void ShuffleSpeedValues() {
		speedValuesMin.Shuffle ();
		speedValuesMax.Shuffle ();
	}

	/// <summary>
	/// Raises coeSpeed on each frame of forward movement, faster below 0.7 stars. It then rebuilds
	/// both arrays in ascending order, replacing any shuffle.
	/// </summary>
	void SetCoeSpeed () {
		if (IslandsManager.Instance.currentGameObject.GetStars () > 0.7f) {
			coeSpeed += 0.004f;
		} else {
			coeSpeed += 0.0055f;
		}

		speedValuesMin = new float[]{ coeSpeed, coeSpeed + 2, coeSpeed + 3 };
		speedValuesMax = new float[]{ coeSpeed + 5, coeSpeed + 6, coeSpeed + 7 };
	}

	void SetDynamicHeroSpeed() {
		if (IslandsManager.Instance.currentGameObject.GetStars () > 0.7f) {
			heroSpeedMin += 0.007f;
			heroSpeedMax += 0.007f;
		} else {
			heroSpeedMin += 0.01f;
			heroSpeedMax += 0.01f;
		}
	}

	/// <summary>
	/// Landing on a new layer-11 object tightens the fall limits (from the defaults, leftAngle
	/// becomes 60 and rightAngle 315). It also adds 6 degrees to each click's rotation. platform
	/// stops the same object from applying this twice in a row.
	/// </summary>
	void OnCollisionEnter2D(Collision2D col) {
		if (col.gameObject.layer == 11 && col.gameObject != platform) {
			platform = col.gameObject;
			leftAngle -= 5;
			rightAngle += 5;
			heroSpeedMin += 6;
			heroSpeedMax += 6;
		}
	}

	/// <summary>
	/// Leaving a new layer-11 object restores the 65/310 limits and takes the 6 degrees back.
	/// platformOut guards against repeats separately from platform.
	/// </summary>
	void OnCollisionExit2D(Collision2D col) {
		if (col.gameObject.layer == 11 && platformOut != col.gameObject) {
			platformOut = col.gameObject;
			SetNormalAngles ();
			SetNormalHeroSpeed ();
		}
	}

	void SetNormalAngles() {
		leftAngle = 65;
		rightAngle = 310;
	}

	void SetNormalHeroSpeed() {
		heroSpeedMin -= 6;
		heroSpeedMax -= 6;
	}

	void DarkerButton(Image button) {
		button.DOColor (new Vector4 (0.5f, 0.5f, 0.5f, 1), 0.25f);
	}

	void LighterButton(Image button) {
		button.DOColor (new Vector4 (1, 1, 1, 1), 0.25f);
	}

	/// <summary>
	/// Plays nothing if a mummy clip is already sounding. id 0 plays clip 1, and any other id plays
	/// clip 0.
	/// </summary>
	internal void PlaySound(int id) {
		if (!audioSourceMummy.isPlaying) {
			if (id == 0) {
				audioSourceMummy.PlayOneShot (audioClipsMummy [1]);
			} else {
				audioSourceMummy.PlayOneShot (audioClipsMummy [0]);
			}
		}
	}
}
