/*
 * Rotates the cannon and its graphic while the mouse button is held: counterclockwise when the
 * pointer is left of the camera centre, clockwise otherwise. The speed eases from 100 toward 400,
 * and the left/right button images fade to show the direction. Trigger callbacks capture bullets
 * into the cannon, parenting them, stopping them and counting them in countBullets, and release
 * those flagged returnToEnemy; any positive count tints the gradient red. On the object named
 * dzialko, after the intro, scaleScope shrinks the scope and cannon, explodes and hides the ship,
 * then calls EndGame(false). InitData, called from Start and by PM_GameManager, resets counters
 * and finds scene objects again by name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PM_InputManager : MonoBehaviour {

	internal float timeToDelete;
	internal float scaleTime;
	internal float timeColor;
	internal float rotateTime;
	/// <summary>
	/// Target scale for the scope shrink; it is not assigned in this class.
	/// </summary>
	internal float scaleValue;
	internal float count;
	/// <summary>
	/// Captured bullets; Update clamps it back to 0 if it goes negative.
	/// </summary>
	internal int countBullets;

    /// <summary>
    /// Degrees per second, eased by rotateTimeInter while the button is held.
    /// </summary>
    private float rotateSpeed;
    private float rotateTimeInter;
    internal static float threshold = 35f;

    private Image buttonL;
    private Image buttonR;

    private GameObject dzialkoGrafika;
    private GameObject gradient;

    private PM_GameManager gameManager;

	internal List<Vector2> vectors = new List<Vector2>();

	/// <summary>
	/// Running total of SetLength values; InitData resets it to 0.
	/// </summary>
	private float length;
	internal bool scaleScope;

	private float newAngle;
	
	private Vector3 mousePos;
	private Quaternion newQuat;

	private GameObject scope;
	private GameObject explosion;
	private GameObject ship;

	void Start () {
		InitData ();
	}

	//update manager
	void Update () {
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			//scope and dzialko color change when more then 0 bullets are caught
			if (countBullets > 0) {
				// The green channel picks the target: red has green 0.2, so the red fade is
				// reissued until green drops below 0.2, and the white fade until green reaches 1.
				if (gradient.GetComponent<SpriteRenderer>().color.g >= .2f) {
					gradient.GetComponent<SpriteRenderer>().DOColor(new Color(1f, .2f, .2f, 1), 1);
				}
			} else {
				if (gradient.GetComponent<SpriteRenderer>().color.g < 1f) {
					gradient.GetComponent<SpriteRenderer>().DOColor(Color.white, 1);
				}
			}
			//rotate system - buttons
            if (Input.GetMouseButton(0) && !IslandsManager.Instance.currentGameObject.IsOverPauseButton())
            {
                // The factor grows 0.25 per second and also feeds Lerp, so the speed approaches
                // 400 and the easing stops after about 4 s of holding.
                if (rotateTimeInter < 1)
                {
                    rotateTimeInter += Time.deltaTime * .25f;
                    rotateSpeed = Mathf.Lerp(rotateSpeed, 400, rotateTimeInter);
                }
                //move left
                if (Camera.main.ScreenToWorldPoint(Input.mousePosition).x < Camera.main.transform.position.x)
                {
                    transform.Rotate(new Vector3(0, 0, rotateSpeed * Time.deltaTime));
                    dzialkoGrafika.transform.Rotate(new Vector3(0, 0, rotateSpeed * Time.deltaTime));
                    // Full alpha marks the active side and 0.6 the idle one; DOKill stops a
                    // running fade so two fades never overlap.
                    if (buttonL.color.a <= .6f)
                    {
                        buttonL.DOKill();
                        buttonL.DOFade(1f, .25f);
                    }
                    if (buttonR.color.a >= 1)
                    {
                        buttonR.DOKill();
                        buttonR.DOFade(.6f, .25f);
                    }
                }
                else
                {
                    //move right
                    transform.Rotate(new Vector3(0, 0, -rotateSpeed * Time.deltaTime));
                    dzialkoGrafika.transform.Rotate(new Vector3(0, 0, -rotateSpeed * Time.deltaTime));
                    if (buttonR.color.a <= .6f)
                    {
                        buttonR.DOKill();
                        buttonR.DOFade(1f, .25f);
                    }
                    if (buttonL.color.a >= 1)
                    {
                        buttonL.DOKill();
                        buttonL.DOFade(.6f, .25f);
                    }
                }
            }
			else
			{
				// Releasing the button resets the speed to 100 and dims both buttons.
				rotateTimeInter = 0;
                rotateSpeed = 100f;
                if (buttonR.color.a >= 1) {
					buttonR.DOKill();
					buttonR.DOFade(.6f, .25f);
				}
				if (buttonL.color.a >= 1) {
					buttonL.DOKill();
					buttonL.DOFade(.6f, .25f);
				}
			}


			// Only the object named dzialko runs the shrink and end sequence, and only once the
			// intro has finished.
			if (name == "dzialko" && !gameManager.begin) {
				if (scaleScope) {
					// Stage one shrinks the scope toward scaleValue while the scope is above 0.5.
					// scaleTime grows 0.025 per second and accumulates, so each frame moves it a
					// little further.
					if (scope.transform.localScale.x > .5f) {
						if (scope.transform.localScale.x > scaleValue) {
							scaleTime += Time.deltaTime * 0.025f; 
							scope.transform.localScale = Vector2.Lerp (scope.transform.localScale, new Vector2 (scaleValue, scaleValue), scaleTime);
							transform.localScale = Vector2.Lerp (transform.localScale, new Vector2 (scaleValue, scaleValue), scaleTime);
						} else {
							scaleScope = false;
						}
					} else {
						// At or below 0.5 it shrinks toward zero until 0.05, then explodes and
						// hides the ship. It also disables the colliders so no further triggers
						// arrive.
						if (scope.transform.localScale.x > .05f) {
							scaleTime += Time.deltaTime * 0.025f; 
							scope.transform.localScale = Vector2.Lerp (scope.transform.localScale, new Vector2 (0, 0), scaleTime);
							transform.localScale = Vector2.Lerp (transform.localScale, new Vector2 (0, 0), scaleTime);
						} else {
							if (!explosion.GetComponent<Animation> ().isPlaying) {
								foreach (Transform child in explosion.transform) {
									child.transform.localScale = new Vector3 (4, 4, 4);
								}
								explosion.GetComponent<Animation> ().Play ();
							}
							ship.transform.Find ("tail").GetComponent<Animation> ().Stop ();
							foreach (SpriteRenderer child in ship.transform.Find ("tail").GetComponentsInChildren<SpriteRenderer> ()) {
								child.enabled = false;
							}
							scope.transform.Find ("dust").GetComponent<Renderer> ().enabled = false;
							ship.transform.Find ("dzialko").GetComponent<Collider2D> ().enabled = false;
							ship.GetComponent<SpriteRenderer> ().enabled = false;
							scope.GetComponent<SpriteRenderer> ().enabled = false;
							foreach (SpriteRenderer child in GameObject.Find ("ship").GetComponentsInChildren<SpriteRenderer> ()) {
								child.enabled = false;
							}
							scope.GetComponent<Collider2D> ().enabled = false;
							scaleScope = false;
						}
					}
				}

				// The game ends only once the explosion has stopped, no shrink is running and the
				// scope is at or below 0.5; e.g. with scaleValue 0.7 the shrink stops at 0.7 and
				// the game goes on.
				if (!ship.transform.Find ("explosion").GetComponent<Animation> ().isPlaying && !scaleScope) {
					if (scope.transform.localScale.x <= .5f) {
						IslandsManager.Instance.currentGameObject.EndGame(false);
					}
				}
			}

			if (countBullets < 0) {
				countBullets = 0;
			}
		}
	}

	internal void InitData() {
		count = 1;
		timeToDelete = 10;
		scaleScope = false;
		scaleTime = 0;
		length = 0;
		vectors.Clear();
		timeColor = 100;
		rotateTime = -1;
		countBullets = 0;
		ship = GameObject.Find ("ship");
		scope = GameObject.Find ("scope");
        rotateSpeed = 100f;
        rotateTimeInter = 0f;
        dzialkoGrafika = GameObject.Find("dzialkoGrafika");
        gradient = GameObject.Find ("dzialko").transform.Find ("gradient").gameObject;
		buttonL = GameObject.Find ("buttonL").GetComponent<Image> ();
		buttonR = GameObject.Find ("buttonR").GetComponent<Image> ();
		// 0.6 is the idle alpha the fade checks in Update expect.
		buttonL.color = new Color(1, 1, 1, .6f);
		buttonR.color = new Color(1, 1, 1, .6f);
		gameManager = GameObject.Find ("game").GetComponent<PM_GameManager> ();
		transform.localScale = new Vector3 (1, 1, 1);
		explosion = GameObject.Find ("ship").transform.Find ("explosion").gameObject;
		// Restores the dust renderer and collider that the death sequence disabled.
		scope.transform.Find ("dust").GetComponent<Renderer> ().enabled = true;
		scope.GetComponent<CircleCollider2D> ().enabled = true;
	}

	void OnTriggerStay2D(Collider2D col) {
		//add bullet to cannon
		if (col.gameObject.name == "bullet" && col.gameObject.GetComponent<PM_Bullet>() != null && !col.gameObject.GetComponent<PM_Bullet>().inScope) {
			GameObject go = col.gameObject;
			// The scale is saved before reparenting to the cannon.
			go.GetComponent<PM_Bullet>().orgScale = go.transform.localScale;
			go.transform.SetParent (gameObject.transform);
			GameObject.Find ("ice").transform.position = col.gameObject.transform.position;
			GameObject.Find ("ice").GetComponent<ParticleSystem> ().Play();
			// Stopping the body, making it a trigger and setting the trail time to 0 freezes the
			// bullet in place without a trail.
			go.GetComponent<Rigidbody2D> ().velocity = new Vector2 (0, 0);
			go.GetComponent<Rigidbody2D> ().angularVelocity = 0;
			go.GetComponent<Collider2D> ().isTrigger = true;
			go.GetComponent<PM_Bullet> ().inScope = true;
			go.GetComponent<TrailRenderer> ().time = 0;
			countBullets += 1;
			if (!GetComponent<AudioSource> ().isPlaying) {
				GetComponent<AudioSource> ().Play ();
			}
		}
	}

	void OnTriggerExit2D(Collider2D col) {
		if(col.gameObject.name == "bullet" && col.gameObject.GetComponent<PM_Bullet>() != null) {
			// Only bullets flagged returnToEnemy are released: they are unparented, get their
			// trail back and leave the count.
			if (col.gameObject.GetComponent<PM_Bullet>().returnToEnemy) {
				col.gameObject.transform.SetParent(null);
				col.gameObject.GetComponent<TrailRenderer>().time = 0.15f;
				countBullets -= 1;
			}
		}
	}

	internal void SetLength(float value) {
		length += value;
	}
}
