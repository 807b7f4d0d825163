/*
 * Hooks the hero to a platform the harpoon reaches and swings him around it; releasing and falling
 * are driven by PEN_Yeti flags read here. On a catch, the anchor roundPoint is parented to the
 * platform with the hand and hero beneath it, and yo-yo rotated between its starting angle and a
 * computed angle. Update forces the catch if the harpoon passes the ray hit height, tracks the
 * hero's x velocity while swinging and turns the swing at each end. LateUpdate, while not caught,
 * converts that velocity into horizontal movement. It shares firstShoot, timeToFall and platforms
 * with PEN_GameManager.
 */
using UnityEngine;
using DG.Tweening;
using UnityStandardAssets._2D;

public class PEN_Harpoon : MonoBehaviour {

	internal GameObject hero;
	internal GameObject roundPoint;
	internal GameObject rightHand;
	internal GameObject heroPosition;
	GameObject startHarPoint;
	Collider2D hitCol;
	internal PEN_Yeti heroScript;
	PEN_GameManager gameManagerData;
	/// <summary>
	/// Set by CheckHitPoint to the first platform hit along the aim ray, or zero when none is
	/// found.
	/// </summary>
	internal Vector2 hitPoint;
	internal Vector2 startRayPoint;
	internal bool catchIt;
	internal bool mirror;
	internal bool hitRay;
	internal float coeVelocityX;
	internal float speedX;
	internal float speedY;
	Vector2 vectorRay;
	float prevX;
	float velocityX;
	float currVelX;
	float timeToRotate;
	float angleRound;
	float orgAngleZ;
	float prevPos;
	float coe;
	float prevAngleZ;
	float subDistance;
	int idToFall = 0;
	public AudioClip gunGo;
	public AudioClip gunBack;
	public AudioClip chain;
	public AudioClip pain;

	void Start () {

		InitData ();

	}

	void Update () {
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			// hitRay is set only once CheckHitPoint found a platform. This makes the catch happen
			// even if no trigger contact occurred.
			if (transform.position.y >= hitPoint.y && !catchIt && hitRay) {
				OnTriggerEnter2D (hitCol);
			}
			if (catchIt) {
				roundPoint.transform.eulerAngles = new Vector3 (0, 0, roundPoint.transform.eulerAngles.z);
				roundPoint.transform.localEulerAngles = new Vector3 (0, 0, roundPoint.transform.eulerAngles.z);
				heroPosition.transform.position = hero.transform.position;
				// -10000 marks unset values from InitData; the first swing frame only records
				// them.
				if (prevAngleZ <= -10000) {
					prevAngleZ = roundPoint.transform.localEulerAngles.z;
				}
				if (prevX <= -10000) {
					prevX = heroPosition.transform.position.x;
				} else {
					// Per-frame x change, with its sign taken from the swing direction. Example:
					// prevX 2, x -1, angle rising: 2 + (-1) = 1.
					subDistance = heroPosition.transform.position.x - prevX;
					if (roundPoint.transform.localEulerAngles.z > prevAngleZ && subDistance < 0) {
						if (heroPosition.transform.position.x < 0) {
							subDistance = Mathf.Abs (prevX) + heroPosition.transform.position.x;
						} else {
							subDistance = Mathf.Abs (subDistance);
						}
					} else if (roundPoint.transform.localEulerAngles.z < prevAngleZ && subDistance > 0) {
						subDistance = -subDistance;

					}
					// Example: 0.05 units over 0.02 s gives 2.5.
					velocityX = subDistance/Time.deltaTime;
					prevX = heroPosition.transform.position.x;
					prevAngleZ = roundPoint.transform.localEulerAngles.z;

				}

				// Within 1 degree of either end the tween is restarted toward the other end and
				// the hero tilted the other way. Reaching angleRound also sets onlyY, which stops
				// horizontal drift.
				if (roundPoint.transform.localEulerAngles.z >= angleRound - 1f && !mirror) {
					roundPoint.transform.DOKill ();
					hero.transform.DORotate (new Vector3 (0, 0, -50f), timeToRotate).SetEase (Ease.InOutExpo);
					roundPoint.transform.DOLocalRotate (new Vector3 (0, 0, orgAngleZ), timeToRotate).SetLoops (-1, LoopType.Yoyo).SetEase (Ease.InOutExpo);
					mirror = true;
					heroScript.onlyY = true;
				} else if (roundPoint.transform.localEulerAngles.z <= orgAngleZ + 1f && mirror) {
					mirror = false;
					roundPoint.transform.DOKill ();
					hero.transform.DORotate (new Vector3 (0, 0, 50f), timeToRotate).SetEase (Ease.InOutExpo);
					roundPoint.transform.DOLocalRotate (new Vector3 (0, 0, angleRound), timeToRotate).SetLoops (-1, LoopType.Yoyo).SetEase (Ease.InOutExpo);
				}
			}
		}
	}

	void LateUpdate () {
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			if (!catchIt) {
				if (!heroScript.onlyY) {
					// coe is the first power of ten that keeps velocityX*coe under 10; for 0.07,
					// 100 gives 7, so speedX is 7.
					if (velocityX * 10000 < 10) {
						coe = 10000;
					} else if (velocityX * 1000 < 10) {
						coe = 1000;
					} else if (velocityX * 100 < 10) {
						coe = 100;
					} else if (velocityX * 10 < 10) {
						coe = 10;
					} else {
						coe = 1;
					}
					// Only reached with coe 1: 25 becomes 2.5, so speedX is 2.5.
					if (velocityX >= 10) {
						velocityX /= 10;
					}
					if (velocityX * coe >= 100) {
						speedX = velocityX * coe / 100;
					} else if (velocityX * coe >= 50) {
						speedX = velocityX * coe / 5;
					} else {
						speedX = velocityX * coe;
					}
					// Within 10 degrees of angleRound speed is cut. Example: angleRound 90,
					// prevAngleZ 85, speedX 6 gives 6 − 6/90·85/1.5 ≈ 2.22; otherwise it is
					// tripled.
					if (prevAngleZ > angleRound - 10f) {
						speedX = speedX - (speedX / angleRound * prevAngleZ / 1.5f);
					} else {
						speedX *= 3f;
					}
				}
				// onlyY or negative speed gives 0; 100 or more is cut to 30.
				if (heroScript.onlyY) {
					speedX = 0;
				} else if (speedX < 0) {
					speedX = 0;
				} else if (speedX >= 100) {
					speedX = 30;
				}
				// When timeToKinematic is at or below -10000, speedY drops by 10 every frame until
				// a catch or InitData resets it.
				if (heroScript.timeToKinematic > -10000) {
					hero.transform.Translate (Vector2.right * speedX * 50 * Time.deltaTime);
				} else {
					speedY = speedY - 10f;
					hero.transform.Translate (new Vector2 (speedX * 50, speedY) * Time.deltaTime);
				}
			}
		}
	}

	internal void InitData () {
		hero = GameObject.Find ("hero");

		roundPoint = GameObject.Find ("roundPoint");
		rightHand = GameObject.Find ("r_arm");
		heroPosition = GameObject.Find ("heroPosition");
		gameManagerData = GameObject.Find ("game").GetComponent<PEN_GameManager> ();

		heroScript = hero.GetComponent<PEN_Yeti> ();
		catchIt = false;
		velocityX = 0;
		prevX = -10000;
		transform.localScale = Vector2.one;
		mirror = false;
		prevAngleZ = -10000;
		// Rises 0.01 per catch under a score of 5000 and divides timeToRotate, so swings quicken.
		coeVelocityX = 1f;
		idToFall = 0;
		hero.transform.DOKill ();
		hitRay = false;
		speedY = 0;
		startHarPoint = GameObject.Find ("startPointHarpoon");
	}

	/// <summary>
	/// Catches only colliders named with "platform", above the hero, while not already caught and
	/// while the hero's button flag is set.
	/// </summary>
	void OnTriggerEnter2D (Collider2D col) {
		if (col.name.Contains ("platform") && !catchIt && heroScript.button) {
			if(hero.transform.position.y < col.transform.position.y){
				// The first catch enables the camera follow that PEN_GameManager.InitData turned
				// off.
				if (gameManagerData.firstShoot) {
					gameManagerData.firstShoot = false;
					GameObject.Find ("camera").GetComponent<Camera2DFollow> ().enabled = true;
					GameObject.Find ("yeti_shadow").transform.SetParent (GameObject.Find ("game").transform, true);
					GameObject.Find ("yeti_shadow").transform.position = GameObject.Find ("shadowEnd").transform.position;
				}

				heroScript.onlyY = false;
				hero.GetComponent<Rigidbody2D> ().gravityScale = 0.5f;

				col.GetComponent<PEN_Platform> ().ShakeIt ();
				GameObject.Find ("particles2").transform.position = transform.position;
				GameObject.Find ("particles2").GetComponent<ParticleSystem> ().Clear ();
				GameObject.Find ("particles2").GetComponent<ParticleSystem> ().Play ();


					heroScript.particles.transform.position = transform.position;
					heroScript.particles.GetComponent<ParticleSystem> ().Clear ();
					// Particles start one second before timeToFall ends.
					heroScript.particles.GetComponent<ParticleSystem> ().startDelay = gameManagerData.timeToFall - 1;
					heroScript.particles.GetComponent<ParticleSystem> ().Play ();

				idToFall = col.GetComponent<PEN_Platform> ().id;
				col.GetComponent<PEN_Platform> ().StartCoPlatofrm (idToFall);
				foreach (GameObject platform in gameManagerData.platforms) {
					if (platform.GetComponent<PEN_Platform> ().id == col.GetComponent<PEN_Platform> ().id) {
						platform.GetComponent<PEN_Platform> ().shake = true;
					}
				}
				catchIt = true;
				mirror = false;
				roundPoint.transform.DOKill ();
				heroScript.ropeController.transform.DOPause ();
				// Parent order lets rotating roundPoint swing the hand and hero around the
				// platform.
				roundPoint.transform.SetParent (col.transform, true);
				roundPoint.transform.localScale = Vector3.one;
				rightHand.transform.SetParent (roundPoint.transform, true);
				hero.transform.SetParent (roundPoint.transform, true);
				CheckHitPoint ();
				// Angle between the vertical at hitPoint and the line to startRayPoint.
				float angle = Vector2.Angle (hitPoint - new Vector2 (hitPoint.x, startRayPoint.y), hitPoint - startRayPoint);

				roundPoint.transform.DOKill ();
				hero.transform.DOKill ();
				// Example: angle 40, start z 0 gives 100; capped at 165.
				angleRound = roundPoint.transform.localEulerAngles.z + angle * 2.5f;
				if (angleRound > 165f) {
					angleRound = 165f;
				}
				// coeVelocityX 1, angleRound 100 gives 2.4; with ropeController scale 50 it
				// becomes 2.4 − 0.5 = 1.9.
				timeToRotate = 0.02f / coeVelocityX * angleRound * 1.2f;
				if (timeToRotate > 1) {
					timeToRotate = timeToRotate - (1f - GameObject.Find ("ropeController").transform.localScale.x * 0.01f);
				}
				orgAngleZ = roundPoint.transform.localEulerAngles.z;
				hero.transform.DORotate (new Vector3 (0, 0, hero.transform.rotation.z + 50f), timeToRotate).SetEase (Ease.OutQuart);
				roundPoint.transform.DOLocalRotate (new Vector3 (0, 0, angleRound), timeToRotate).SetLoops (-1, LoopType.Yoyo).SetEase (Ease.OutQuart);
				hero.GetComponent<Rigidbody2D> ().isKinematic = true;
				hero.GetComponent<Animator> ().Play ("yeti", 0, 0);
				// Animation plays three times per swing half.
				hero.GetComponent<Animator> ().speed = 1f / timeToRotate * 3f;
				hero.GetComponent<Animator> ().enabled = true;
				speedY = 0;
				if (IslandsManager.Instance.currentGameObject.GetScore () < 5000) {
					coeVelocityX = coeVelocityX + 0.01f;
				}
				if (IslandsManager.Instance.currentGameObject.GetScore () < 3750) {
					gameManagerData.timeToFall = gameManagerData.timeToFall - 0.087f;
				}

				// A happy clip, 1 to 3 by integer Range, plays only if the hero is silent and his
				// clip isn't already a happy one.
				if (!hero.GetComponent<AudioSource> ().isPlaying && !hero.GetComponent<AudioSource> ().clip.name.Contains ("happy")) {
					int rndSound = Random.Range (1, 4);
					if (rndSound == 1) {
						hero.GetComponent<AudioSource> ().clip = heroScript.happy1;
					} else if (rndSound == 2) {
						hero.GetComponent<AudioSource> ().clip = heroScript.happy2;
					} else {
						hero.GetComponent<AudioSource> ().clip = heroScript.happy3;
					}
					hero.GetComponent<AudioSource> ().volume = 0.3f;
					hero.GetComponent<AudioSource> ().Play ();
				}
				GetComponent<AudioSource> ().clip = chain;
				GetComponent<AudioSource> ().Play ();

				// A platform left of the hero sets onlyY, so LateUpdate gives no horizontal speed.
				if(col.transform.position.x < hero.transform.position.x){
					heroScript.onlyY = true;
				}
			}
		}
	}

	internal void CheckHitPoint () {
		// Casts from roundPoint directly away from startPointHarpoon and takes the first platform
		// in the returned hits.
		RaycastHit2D[] hits = Physics2D.RaycastAll (roundPoint.transform.position, roundPoint.transform.position - startHarPoint.transform.position);
		bool areHit = false;
		foreach (RaycastHit2D hit in hits) {
			if (hit.collider.name.Contains ("platform")) {
				hitPoint = hit.point;
				areHit = true;
				hitCol = hit.collider;
				hitRay = true;
				break;
			}
		}
		if (!areHit) {
			hitPoint = Vector2.zero;
		}
	}

	void CalcVelocity () {
		prevPos = transform.position.x;
		currVelX = (prevPos - transform.position.x) / Time.fixedDeltaTime;
		Debug.Log (currVelX);
	}
}
