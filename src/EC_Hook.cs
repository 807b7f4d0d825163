/*
 * Drives the two-jawed fishing hook at the end of the rope. It catches a floating object on
 * trigger contact, closes the jaws around it and starts pulling the rope in. At the boat it sends
 * the catch along a waypoint path and applies score, time and speed changes. InitData must run
 * before any trigger or Update, since it caches the scene objects and camera values that every
 * other method reads. State is shared through the angleZ sentinel, the rotate flag and
 * rope.returnToBoat, and SetReturnToBoat resets all three for the next cast.
 */
using UnityEngine;
using DG.Tweening;

public class EC_Hook : MonoBehaviour {

	private GameObject sibling;
	private GameObject objectToGet;
	private GameObject escimo;
	private GameObject pivot;
	private GameObject ice;
	private GameObject bubbles;
	private GameObject hookRay;
	
	private EC_GameManager gameMain;
	private EC_Rope rope;

	/// <summary>
	/// Target local z angle of the closing jaw; 1000 is a sentinel meaning no close is pending.
	/// </summary>
	private float angleZ;
	/// <summary>
	/// The camera values are read once in InitData, so later camera moves are not reflected in the
	/// edge test.
	/// </summary>
	private float cameraPosX;
	private float cameraPosY;
	private float cameraAspect;
	private float cameraOrtoSize;

	/// <summary>
	/// Jaw angles saved at pickup and restored when the hook leaves the screen with nothing caught;
	/// the Main pair is the rest pose applied at the boat.
	/// </summary>
	internal float orgAngleLeftZ;
	internal float orgAngleRightZ;
	internal float orgAngleLeftMainZ;
	internal float orgAngleRightMainZ;

	/// <summary>
	/// Local scale saved before reparenting under the pivot and written back afterwards.
	/// </summary>
	private Vector3 objScale;
	private Vector3 pointForText;

	private Animation explosion;
	internal bool rotate;

	void Start() {
	}

	void Update () {
		// When the jaw's rounded angle reaches the pickup target, the edge check runs once and the
		// pending close is cleared.
		if(angleZ != 1000f) {
			if(Mathf.Round(transform.eulerAngles.z) == Mathf.Round(angleZ)) {
				OnBecameInvisible();
				angleZ = 1000f;
				objectToGet = null;
			}
		}
	}

	/// <summary>
	/// Unity calls this when the renderer stops being visible, and Update also calls it directly.
	/// It only acts if the rope is extended past 0.03, nothing is held, and the hook is below the
	/// camera's bottom edge or past a side edge. With ortho size 5 and aspect 1.6, the side edges
	/// sit 8 units from the camera centre.
	/// </summary>
	void OnBecameInvisible() {
		if(rope) {
			if(rope.transform.localScale.y > 0.03f && pivot.transform.childCount == 0) {
				if(transform.position.y<(cameraPosY - cameraOrtoSize) || transform.position.x < (cameraPosX - cameraOrtoSize * cameraAspect) || transform.position.x > (cameraPosX + cameraOrtoSize * cameraAspect)) {
					rope.returnToBoat = true;			
					// Rope speed is scaled by the hook's current distance from the boat, then the
					// rope shrinks linearly to 0.01 over 1.5 s.
					rope.SetRopeCoeSpeed(Vector2.Distance(transform.position, escimo.transform.position));
					rope.transform.DOScaleY(0.01f,1.5f).SetEase(Ease.Linear);
					GetComponent<SpriteRenderer>().sortingOrder = 3;
					sibling.GetComponent<SpriteRenderer>().sortingOrder = 2;
					(rope.gameObject.GetComponent<SpriteRenderer>()).sortingOrder = 1;
                    (GameObject.Find("ropeSprite").GetComponent<SpriteRenderer>()).sortingOrder = 1;
                    // An empty hook reopens its jaws to the angles saved at the last pickup.
                    if (objectToGet == null) {
						sibling.transform.DOPause();
						transform.DOPause();
						sibling.transform.DOLocalRotate(new Vector3(0,0,orgAngleRightZ),0.5f,RotateMode.Fast);
						transform.DOLocalRotate(new Vector3(0,0,orgAngleLeftZ),0.5f,RotateMode.Fast);
					}

				}
			}
		}
	}

	internal void InitData() {
		gameMain = GameObject.Find("game").GetComponent<EC_GameManager>();
		// The rope component sits on the hook's grandparent.
		rope = transform.parent.parent.gameObject.GetComponent<EC_Rope>();

		sibling = GameObject.Find("hook_right");
		escimo = GameObject.Find("boat");
		pivot = GameObject.Find("hook_pivot").gameObject;
		explosion = GameObject.Find("waterUp").GetComponent<Animation>();
		ice = GameObject.Find("ice02");
		hookRay = GameObject.Find("hookRay");
		bubbles = GameObject.Find("bubbles");
		pointForText = GameObject.Find("pointForText").transform.position;

		cameraPosX = Camera.main.transform.position.x;
		cameraPosY = Camera.main.transform.position.y;
		cameraAspect = Camera.main.aspect;
		cameraOrtoSize = Camera.main.orthographicSize;

		// Resets pickup state, clears anything held on the pivot and zeroes all three angles so
		// each cast starts from the same pose.
		angleZ = 1000f;
		objectToGet = null;
		rotate = false;
		if (pivot.transform.childCount > 0) {
			pivot.transform.DetachChildren ();
        }
		transform.eulerAngles = Vector2.zero;
		sibling.transform.eulerAngles = Vector2.zero;
		pivot.transform.eulerAngles = Vector2.zero;
		if (pivot.transform.childCount > 0) {
			pivot.transform.DetachChildren ();
        }
	}

	/// <summary>
	/// While still touching the boat with a catch on the pivot, the enter logic is repeated so the
	/// catch is unloaded even if the first contact was missed.
	/// </summary>
	void OnTriggerStay2D(Collider2D col) {
		if (col.name == "boat" && pivot && pivot.transform.childCount > 0) {
			OnTriggerEnter2D (col);
		}
	}

	void OnTriggerEnter2D(Collider2D col) {
		// Catches are processed only while the minigame runs or once its time has run out.
		if(IslandsManager.Instance.currentGameObject.isRunning || IslandsManager.Instance.currentGameObject.RemainingTime <= 0f) {
			if(col.name == "boat") {
				GameObject.Find("hook").GetComponent<AudioSource>().Stop();
				GameObject.Find("hook").GetComponent<AudioSource>().pitch = 1f;
				// return to boat
				if (pivot.transform.childCount > 0) {
					sibling.transform.DOPause ();
					transform.DOPause ();
					sibling.transform.localEulerAngles = new Vector3(0, 0, orgAngleRightMainZ);
					transform.localEulerAngles = new Vector3(0, 0, orgAngleLeftMainZ);
					
					bubbles.GetComponent<ParticleSystem>().Play();
					explosion.Play();
					
					pivot.transform.GetChild (0).GetComponent<SpriteRenderer> ().sortingOrder = GetComponent<SpriteRenderer> ().sortingOrder + 1;

					// Index 6 is the character after "object", so "object2" gives 2, which is
					// below 4, and goes to the junk waypoints over 1.5 s.
					if ((int)char.GetNumericValue (pivot.transform.GetChild (0).name [6]) < 4) {
						pivot.transform.GetChild (0).gameObject.GetComponent<EC_Object> ().MoveThrowPath (gameMain.waypointsJunk, 1.5f);
					} else {
						// Names containing object5 call ChangeRemainingTime with -10. Names
						// containing object4 give 500 points and raise speedCoe by 2 while it is
						// under 25, so 24 becomes 26.
						if (pivot.transform.GetChild(0).name.Contains("object5")) {  
							if(IslandsManager.Instance.currentGameObject.isRunning) {
								IslandsManager.Instance.currentGameObject.ChangeRemainingTime(-10, true, 1);
							}
						} else if (pivot.transform.GetChild(0).name.Contains("object4")) {
							if(IslandsManager.Instance.currentGameObject.isRunning) {
								IslandsManager.Instance.currentGameObject.ChangeScore(500);
							}
							if (gameMain.speedCoe < 25f) {
								gameMain.speedCoe += 2f;
							}
						} else {
							// Remaining kinds score 300, 200 or 100, add 1 to speedCoe and grow
							// the net 0.6 s later.
							if(IslandsManager.Instance.currentGameObject.isRunning) {
								if(pivot.transform.GetChild (0).name.Contains ("object6")) {
									IslandsManager.Instance.currentGameObject.ChangeScore(300);
								} else if(pivot.transform.GetChild (0).name.Contains ("object7")) {
									IslandsManager.Instance.currentGameObject.ChangeScore(200);
								} else if(pivot.transform.GetChild (0).name.Contains ("object8")) {
									IslandsManager.Instance.currentGameObject.ChangeScore(100);
								}
							}
							if (gameMain.speedCoe < 25f) {
								gameMain.speedCoe += 1f;
							}
							Invoke ("SetNet", 0.6f);
						}
						pivot.transform.GetChild (0).transform.DORotate (new Vector3(0,0,0), 0.5f);
						pivot.transform.GetChild (0).gameObject.GetComponent<EC_Object> ().MoveThrowPath (gameMain.waypointsFish, 0.5f);
					}
					GetComponent<SpriteRenderer>().sortingOrder = gameMain.globalOrder + 1;
					sibling.GetComponent<SpriteRenderer>().sortingOrder = 3;
					GameObject.Find("ropeSprite").GetComponent<SpriteRenderer>().sortingOrder = 2;
					
					// The catch is reparented to the game object, which empties the pivot for the
					// next pickup.
					pivot.transform.GetChild (0).parent = gameMain.gameObject.transform;
					bubbles.GetComponent<AudioSource>().Play();

				}
				SetReturnToBoat();
			} else if(col.name.Contains("object")) {  // picked an object
				// Pickup needs an empty pivot, a hook that is not already returning, rotate set by
				// SetReturnToBoat, and an object not parented to the ice.
				if(pivot.transform.childCount == 0 && !rope.returnToBoat && rotate && col.gameObject.transform.parent != ice.transform) {
					// move from waypoint rotate issue
					col.gameObject.GetComponent<EC_Object>().move = false;
					col.transform.DOPause();
					col.GetComponent<EC_Object>().startPos = 0f;

					objScale = col.gameObject.transform.localScale;

					// The pivot swings 35 degrees away from the side where the downward ray hits,
					// relative to the object's x.
					RaycastHit2D hit = Physics2D.Raycast(hookRay.transform.position,Vector2.down);
					if(hit.collider != null) {
						if(hit.point.x < col.gameObject.transform.position.x) {

							pivot.transform.DOLocalRotate(new Vector3(0,0,pivot.transform.localEulerAngles.z - 35f),0.75f,RotateMode.Fast);
						} else {
							pivot.transform.DOLocalRotate(new Vector3(0,0,pivot.transform.localEulerAngles.z + 35f),0.75f,RotateMode.Fast);
						}
					} else {
						GameObject.Find("ropeSprite").GetComponent<SpriteRenderer>().sortingOrder = 1;
					}
                    
					// Reparenting can change the local scale, so the saved scale is written back.
					col.gameObject.transform.parent = pivot.transform;
					col.gameObject.transform.localScale = objScale;

					rotate = false;

					objectToGet = col.gameObject;
					orgAngleLeftZ = transform.localEulerAngles.z;
					orgAngleRightZ = sibling.transform.localEulerAngles.z;

					// Target for Update, wrapped into 0–360: 340 plus 35 gives 375, which becomes
					// 15.
					angleZ = transform.localEulerAngles.z + 35f;
					if(angleZ>360f) {
						angleZ -= 360;
					}

					// hook pause
					rope.transform.DOPause ();
					sibling.transform.DOPause ();
					transform.DOPause ();
					sibling.transform.DOLocalRotate(new Vector3(0,0,sibling.transform.localEulerAngles.z-35f),0.3f,RotateMode.Fast);
					transform.DOLocalRotate(new Vector3(0,0,transform.localEulerAngles.z+35f),0.3f,RotateMode.Fast);

					// The held object is drawn between the two jaws, with the rope sprite just
					// above it.
					GetComponent<SpriteRenderer>().sortingOrder = col.gameObject.GetComponent<SpriteRenderer>().sortingOrder + 2;
					sibling.GetComponent<SpriteRenderer>().sortingOrder = col.gameObject.GetComponent<SpriteRenderer>().sortingOrder - 1;
                    (GameObject.Find("ropeSprite").GetComponent<SpriteRenderer>()).sortingOrder = col.gameObject.GetComponent<SpriteRenderer>().sortingOrder + 1;

					col.GetComponent<EC_Object>().move = false;
			
					col.gameObject.GetComponent<EC_Object> ().SpawnObj ();
					rope.returnToBoat = true;

					// Pull-in time is a base of 0.7, 1 or 1.5 s from yPosId plus the object's
					// mass; yPosId 1 with mass 0.5 gives 2.5 s.
					float ropeY = 0;

					if(col.gameObject.GetComponent<EC_Object>().yPosId == 0) {
						ropeY = 0.7f;
					} else if(col.gameObject.GetComponent<EC_Object>().yPosId == 1) {
						ropeY = 1f;
					} else {
						ropeY = 1.5f;
					}

					ropeY += col.gameObject.GetComponent<EC_Object>().mass;

          			rope.escimoHand.GetComponent<Animator>().speed = col.gameObject.GetComponent<EC_Object>().massFromWater;
					// Objects with massFromWater of 0.7 or less get a negative pitch on the hook
					// sound.
					if(col.gameObject.GetComponent<EC_Object>().massFromWater<=0.7f) {
						GameObject.Find("hook").GetComponent<AudioSource>().pitch = -0.85f;
					} else {
						GameObject.Find("hook").GetComponent<AudioSource>().pitch = 0.85f;
					}
					rope.transform.DOScaleY (0.01f, ropeY).SetEase (Ease.InExpo);

					if(GetComponent<Animation>() != null) {
						GetComponent<Animation>().Stop();
					}
					
                    // Each object shows its label once, because showText is cleared here, and the
                    // label is placed where it was caught.
                    if (IslandsManager.Instance.currentGameObject.isRunning && col.gameObject.GetComponent<EC_Object>().showText) {

						col.gameObject.GetComponent<EC_Object>().showText = false;

						pointForText = col.gameObject.transform.position;

						if(col.gameObject.name.Contains("object5")) {
								SetScoreOnBoat("+10s");
							} else if(col.gameObject.name.Contains("object4")) {
								SetScoreOnBoat("+500");
							} else if(col.gameObject.name.Contains("object6")) {
								SetScoreOnBoat("+300");
							} else if(col.gameObject.name.Contains("object7")) {
								SetScoreOnBoat("+200");
							} else if(col.gameObject.name.Contains("object8")) {
								SetScoreOnBoat("+100");
							}
					}

					col.gameObject.GetComponent<AudioSource> ().Play();
				}
			}
		}
	}

	/// <summary>
	/// Resets the hook and rope after reaching the boat; setting rotate to true is what allows the
	/// next pickup.
	/// </summary>
	void SetReturnToBoat() {
		GameObject.Find("hook").transform.localScale = new Vector3(1,100,1);
		GameObject.Find("rope").transform.localScale = new Vector3(1,0.01f,1);
		objectToGet = null;
		rotate = true;
		rope.returnToBoat = false;
		rope.scale = false;
		rope.gameObject.transform.localScale = new Vector3(1,0.01f,1);
		rope.escimoHand.GetComponent<Animator>().speed = 0f;
	}

	void SetNet() {
		// Each landed fish grows the shown net by 0.037 per axis; net03 stops growing at 1.2.
		float netGrowth = 0.037f;
		GameObject.Find("boat").GetComponent<AudioSource>().Play();

		// Net03 is preferred while enabled and under 1.2, so 1.19 still grows to 1.227. Otherwise
		// the first enabled of net02 and net01 grows, and its x scale is used for all three axes.
		if (gameMain.net03.enabled && gameMain.net03.gameObject.transform.localScale.x < 1.2f) {
			float tmpScale = gameMain.net03.gameObject.transform.localScale.x;
			gameMain.net03.gameObject.transform.DOScale (new Vector3 (tmpScale + netGrowth, tmpScale + netGrowth, tmpScale + netGrowth), 0.5f).SetEase (Ease.InExpo);
		} else if(gameMain.net02.enabled) {
			float tmpScale = gameMain.net02.gameObject.transform.localScale.x;
			gameMain.net02.gameObject.transform.DOScale (new Vector3(tmpScale+netGrowth,tmpScale+netGrowth,tmpScale+netGrowth), 0.5f).SetEase (Ease.InExpo);
		} else if(gameMain.net01.enabled) {
			float tmpScale = gameMain.net01.gameObject.transform.localScale.x;
			gameMain.net01.gameObject.transform.DOScale (new Vector3(tmpScale+netGrowth,tmpScale+netGrowth,tmpScale+netGrowth), 0.5f).SetEase (Ease.InExpo);
		}
	}

	/// <summary>
	/// Shows the label at the point stored at pickup, scaling in and then fading out.
	/// </summary>
	void SetScoreOnBoat(string score) {
		IslandsManager.Instance.currentGameObject.ShowText(score, pointForText, 0.15f, Color.white, Vector3.one / 1.2f, Minigame.TextAnimType.Scale, Minigame.TextAnimType.Fade);
	}
}
