/*
 * Runs one round of the ship mini-game each frame while the current island game reports it is
 * running. After an intro phase that grows the scope, gradient and tail with tweens, it spawns
 * pooled enemies on a randomized timer, counts down the shot cooldown and the post-comet slowdown,
 * and moves the comet across the camera view while draining the comet button's fill. UseComet
 * works only when the fill is full: it resets the button and zeroes createComet, so the next
 * MoveComet launches a comet and spawning slows for 10 seconds. InitData must run before Update,
 * since it looks up ship, comet and cometButton by name and resets the other managers. While the
 * game is not running, comet and button tweens and animations are paused or stopped.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;

public class PM_GameManager : MonoBehaviour {

	internal int choosenId;
	public Sprite comButtonStart;
	public Sprite comButtonStartBg;
	/// <summary>
	/// Spawning is skipped while enemies.Count has reached this cap; InitData sets it to 2.
	/// </summary>
	internal int maxEnemyCount;
	internal float enemySpeed;
	/// <summary>
	/// InitData destroys these with Destroy, unlike enemies, which are only deactivated.
	/// </summary>
	internal List<GameObject> bullets = new List<GameObject>();
	internal float bulletSpeed;
	internal float bgSpeed;
	/// <summary>
	/// Snapshot of GetStars taken at reset; the spawn delays below read GetStars live instead.
	/// </summary>
	internal float starsState;

	internal List<GameObject> enemies  = new List<GameObject>();
	 
	/// <summary>
	/// Seconds until the next spawn attempt; it counts down only after the intro phase ends.
	/// </summary>
	private float timeToCreate;
    
	/// <summary>
	/// Counted down only while shoot is true; once it reaches zero, shoot is cleared.
	/// </summary>
	internal float timeToNextShoot;
    /// <summary>
    /// When this is zero or less and stars exceed 0.3, MoveComet launches a comet and sets it back
    /// to 10; nothing in this class decrements it, so in this class only UseComet sets it to zero.
    /// </summary>
    internal float createComet;
    /// <summary>
    /// Lerp factor for draining the button fill; it grows while the comet falls and resets whenever
    /// a comet starts or leaves the screen.
    /// </summary>
    internal float timeUnfilling;
	/// <summary>
	/// Seconds left of slowed spawning after UseComet.
	/// </summary>
	internal float timeAfterComet;
	internal bool shoot;

	private GameObject ship;
	private GameObject scope;
	private GameObject tail;
	private GameObject dzialko;

	public List<ObjectsPool> enemiesSpawner;
	public ObjectsPool enemyToSpawn;

	private GameObject comet;
	private GameObject cometButtonMain;
	private Vector2 cometFinalpos;
	private Vector2 dir;
	private Image cometButton;
	/// <summary>
	/// Sorting order for the next enemy: its body uses orderId and its tail orderId-1, then orderId
	/// grows by 2, so from 3 the first enemy gets 3/2 and the next 5/4, and no enemy's parts
	/// interleave with another's.
	/// </summary>
	private int orderId;

	/// <summary>
	/// True during the intro grow animation; Update clears it once the tail reaches full scale.
	/// </summary>
	internal bool begin;
	/// <summary>
	/// Guards the pulse tween so it is started once, not every frame.
	/// </summary>
	internal bool buttonPlaying;

	public AudioClip gas;
	public AudioClip startGas;

	internal GameObject enemyShooter;

	// Use this for initialization
	void Start () 
	{
        RestartGame();
	}
	
	// Update is called once per frame
	void Update () 
	{		
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			// Main play phase; the else branch further down is the intro.
			if (!begin) {
                timeToCreate -= Time.deltaTime;
                // Loops the gas clip whenever the source is idle, so after the one-shot startGas
                // ends it switches to the loop.
                if (GetComponent<AudioSource>() && !GetComponent<AudioSource>().isPlaying)
                {
                    GetComponent<AudioSource>().clip = gas;
                    GetComponent<AudioSource>().loop = true;
                    GetComponent<AudioSource>().Play();
                }
                if (timeAfterComet > 0) {
					timeAfterComet -= Time.deltaTime;
				}

				if (timeToCreate <= 0 && enemies.Count < maxEnemyCount) {
					// No enemy spawns while the comet animation plays; the timer is instead
					// re-armed with a short retry delay below.
					if (!comet.GetComponent<Animation> ().isPlaying) {
						GameObject go = enemyToSpawn.Spawn ();
						go.name = "enemyShip";
						go.GetComponent<SpriteRenderer> ().sortingOrder = orderId;
						if (go.transform.Find ("sparks")) {
							go.transform.Find ("sparks").GetComponent<SpriteRenderer> ().sortingOrder = orderId;
						}
						go.transform.Find ("gase").GetComponent<Renderer> ().sortingOrder = orderId;
						foreach (SpriteRenderer child in go.transform.Find ("explosion").GetComponentsInChildren<SpriteRenderer> ()) {
							child.sortingOrder = orderId;
						}
						foreach (SpriteRenderer child in go.transform.Find ("tail").GetComponentsInChildren<SpriteRenderer> ()) {
							child.sortingOrder = orderId-1;
						}
						orderId += 2;

						enemies.Add (go);
						go.GetComponent<PM_Enemy> ().InitData ();
						// Lower star counts give shorter delays: e.g. GetStars 0.7 with no comet
						// cooldown falls in the second branch, giving 1 to 1.5 seconds; during the
						// 10 s after UseComet it is 2 to 2.3 s regardless.
						if (timeAfterComet > 0) {
							timeToCreate = Random.Range (2f, 2.3f);
						} else if (IslandsManager.Instance.currentGameObject.GetStars () < .5f) {
							timeToCreate = Random.Range (.3f, 1f);
						} else if (IslandsManager.Instance.currentGameObject.GetStars () < 1) {
							timeToCreate = Random.Range (1f, 1.5f);
						} else {
							timeToCreate = Random.Range (1.2f, 1.8f);
						}
					} else {
						if (timeAfterComet > 0) {
							timeToCreate = Random.Range (2f, 2.3f);
						} else {
							timeToCreate = Random.Range (0.1f, 0.5f);
						}
					}
				}
				if (shoot) {
					if (timeToNextShoot > 0)
						timeToNextShoot -= Time.deltaTime;
					else {
						shoot = false;
					}
				}
				MoveComet ();
				//play button 
				if (cometButton.sprite != comButtonStartBg && !buttonPlaying) {
					cometButtonMain.transform.DOPlay ();
					buttonPlaying = true;
					if (!cometButtonMain.transform.GetChild (0).transform.GetChild (0).GetComponent<Animation> ().isPlaying) {
						cometButtonMain.transform.GetChild (0).transform.GetChild (0).GetComponent<Animation> ().Play ();
					}
				} else if (cometButton.sprite == comButtonStartBg && buttonPlaying) {
					buttonPlaying = false;
				}
			} else {
				// Intro: the scope starts at scale 0 from InitData, so the below-0.01 check issues
				// the 2 s grow tweens only on the first frame; between 0.01 and 0.95 it just
				// waits.
				if (scope.transform.localScale.x < .95f) {
					if (scope.transform.localScale.x < .01f) {
						scope.transform.DOScale (new Vector3 (1f, 1f, 1f), 2);
						dzialko.transform.Find("gradient").DOScale (new Vector3 (1.25f, 1.25f, 1.25f), 2);						
					}
				} else {
					if (tail.transform.localScale.x < 1) {
						// IsTweening keeps the tail stretch and startGas sound from being reissued
						// every frame; when the tail's x reaches 1 the intro ends.
						if (!DOTween.IsTweening (tail.transform)) {
							tail.transform.DOScaleX (1.1f, 2f);
	                        if (GetComponent<AudioSource>())
	                        {
	                            GetComponent<AudioSource>().clip = startGas;
	                            GetComponent<AudioSource>().loop = false;
	                            GetComponent<AudioSource>().Play();
	                        }
						}
                    } else {
						begin = false;
					}
				}
			}
		} else {
			// A visible ship means a plain pause, so the comet freezes; once the ship renderer is
			// hidden by PM_InputManager's explosion sequence, the comet keeps moving.
			if (ship.GetComponent<SpriteRenderer> ().enabled) {
				if (comet.GetComponent<Animation> ().isPlaying) {
					comet.GetComponent<Animation> ().Stop ();
				}
				comet.transform.DOPause ();
			} else {
				MoveComet ();
			}
			if (cometButtonMain.transform.GetChild (0).transform.GetChild (0).GetComponent<Animation> ().isPlaying) {
				cometButtonMain.transform.GetChild (0).transform.GetChild (0).GetComponent<Animation> ().Stop ();
			}
			cometButtonMain.transform.DOPause ();
			// Cleared so the pulse restarts when the game resumes.
			buttonPlaying = false;
		}
	}

	//reset data
    private void InitData()
    {
        //enemies to delete
        if (enemies.Count > 0)
        {
            // Enemies are only deactivated here, not destroyed.
            foreach (GameObject go in enemies)
            {
                go.SetActive(false);
            }
        }
        enemies.Clear();

        //bullets to delete
        if (bullets.Count > 0)
        {
            foreach (GameObject go in bullets)
            {
                Destroy(go);
            }
        }
        bullets.Clear();

        // GameObject.Find returns only active objects, so these must be active when InitData runs.
        ship = GameObject.Find("ship");
		scope = ship.transform.Find("scope").gameObject;
		dzialko = ship.transform.Find("dzialko").gameObject;
		tail = ship.transform.Find("tail").gameObject;
		comet = GameObject.Find ("comet");
		GameObject cometButtonObject = GameObject.Find ("cometButton");
		cometButtonMain = cometButtonObject;
		cometButton = GameObject.Find ("cometButton").GetComponent<Image>();
		// Empties the button and shows only the child image named "1".
		cometButton.fillAmount = 0;
		comet.GetComponent<Animation> ().Stop ();
		cometButton.sprite = comButtonStartBg;
		cometButton.transform.Find ("comButtonFrame").GetComponent<Image> ().sprite = comButtonStart;
		cometButtonObject.transform.GetChild (0).transform.GetChild (0).GetComponent<Animation> ().Stop ();
		foreach (Image child2 in cometButtonObject.transform.GetChild (0).transform.GetChild (0).GetComponentsInChildren<Image> ()) {
			child2.enabled=false;
		}
		cometButtonObject.transform.GetChild (0).transform.GetChild (0).transform.Find ("1").GetComponent<Image> ().enabled = true;
		timeToCreate = Random.Range (2, 3);
        GameObject.Find("dzialko").GetComponent<PM_InputManager>().InitData();
		GameObject.Find ("ship").GetComponent<PM_Ship>().InitData();
		GameObject.Find ("enemy").GetComponent<PM_Enemy>().InitData();
		GameObject.Find ("scope").GetComponent<SpriteRenderer> ().enabled=true;
        //default values 
		ship.transform.Find("scope").localScale = new Vector3(0, 0, 0);
		ship.transform.Find("dzialko").transform.Find("gradient").localScale = new Vector3(0, 0, 0);
		ship.transform.Find("tail").localScale = new Vector3(0, 1, 1);
		ship.transform.Find("dzialko").transform.rotation = new Quaternion(0, 0, 0, 0);
		ship.transform.Find("dzialkoGrafika").transform.rotation = new Quaternion(0, 0, 0, 0);
        ship.transform.Find("dzialko").transform.Find("gradient").GetComponent<SpriteRenderer>().color = Color.white;
		choosenId = 0;
		orderId = 3;
		enemySpeed = 15;
		bulletSpeed = 40;
		bgSpeed = .008f;
		starsState = IslandsManager.Instance.currentGameObject.GetStars();
		shoot = false;
        begin = true;
        maxEnemyCount = 2;
		// 10 keeps MoveComet from launching a comet until UseComet sets it to zero.
		createComet = 10;
        timeUnfilling = 0;
        timeAfterComet = 0;
		buttonPlaying = false;
		// Builds a paused, endless yoyo pulse to 0.22 scale over 0.5 s; SetAutoKill(false) keeps
		// it alive for the later DOPlay, DOPause and DOSmoothRewind calls.
		cometButtonMain.transform.DOScale (.22f, .5f).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false).Pause();
        IslandsManager.Instance.currentGameObject.StartGame();
    }

	//restart game
	private void RestartGame()
    {
        InitData();
	}

	public void UseComet() {
		// Only a completely full button triggers a comet.
		if (cometButton.fillAmount == 1) {
			cometButton.sprite = comButtonStartBg;
            cometButton.transform.Find("comButtonFrame").GetComponent<Image>().sprite = comButtonStart;
            cometButtonMain.transform.DOSmoothRewind ();
			cometButtonMain.transform.GetChild (0).transform.GetChild (0).GetComponent<Animation> ().Stop ();
			if (comet.GetComponent<AudioSource> ()) {
				comet.GetComponent<AudioSource> ().Play ();
			}
			foreach (Image child2 in cometButtonMain.transform.GetChild (0).transform.GetChild (0).GetComponentsInChildren<Image> ()) {
				child2.enabled=false;
			}
			cometButtonMain.transform.GetChild (0).transform.GetChild (0).transform.Find ("1").GetComponent<Image> ().enabled = true;
			// Zero makes the next MoveComet launch a comet; timeAfterComet gives 10 s of slower
			// spawns.
			createComet = 0;
            timeAfterComet = 10;
        }
	}

	//comet moving animation
	private void MoveComet() {
		if (IslandsManager.Instance.currentGameObject.GetStars () > .3f) {
			if (createComet <= 0) {
				// Random x within the visible width, truncated to int: e.g. camera x 0,
				// orthographic size 5, aspect 1.6 gives -8 to 8. The right half flies toward the
				// lower left with scale 7; the left half uses -7 to mirror the sprite.
				int pos = (int)Random.Range (Camera.main.transform.position.x - Camera.main.orthographicSize * Camera.main.aspect, Camera.main.transform.position.x + Camera.main.orthographicSize * Camera.main.aspect);
				if (pos >= Camera.main.transform.position.x) {
					comet.transform.localScale = new Vector3 (7, 7, 7);
					//right to left
					cometFinalpos = new Vector2 (Camera.main.transform.position.x - Camera.main.orthographicSize * Camera.main.aspect - comet.GetComponent<BoxCollider2D> ().bounds.size.y * 2, Camera.main.transform.position.y - Camera.main.orthographicSize * 2 - comet.GetComponent<BoxCollider2D> ().bounds.size.y);
				} else {
					//left to right
					comet.transform.localScale = new Vector3 (-7, 7, 7);
					cometFinalpos = new Vector2 (Camera.main.transform.position.x + Camera.main.orthographicSize * Camera.main.aspect + comet.GetComponent<BoxCollider2D> ().bounds.size.y * 2, Camera.main.transform.position.y - Camera.main.orthographicSize * 2 - comet.GetComponent<BoxCollider2D> ().bounds.size.y);
				}
				// Starts two collider heights above the top edge. The target lies half a screen
				// height plus one collider height below the bottom edge.
				comet.transform.position = new Vector2 (pos, (int)(Camera.main.transform.position.y + Camera.main.orthographicSize + comet.GetComponent<BoxCollider2D> ().bounds.size.y * 2));	
				comet.GetComponent<Animation> ().Play ();
				timeUnfilling = 0;
				createComet = 10;
			}
			// While the comet is above the bottom edge, a 7-second DOMove toward cometFinalpos is
			// started on each such frame.
			if (comet.transform.position.y > Camera.main.transform.position.y - Camera.main.orthographicSize - comet.GetComponent<BoxCollider2D> ().bounds.size.y) {
				if (!comet.GetComponent<Animation> ().isPlaying) {
					comet.GetComponent<Animation> ().Play ();
					comet.transform.DOPlay ();
				}
				comet.transform.DOMove (cometFinalpos, 7);
				if (cometButton.fillAmount > 0) {
					// The factor grows by 1.5 per second and Lerp clamps it at 1, so the fill
					// reaches 0 after about 0.67 s of falling; after 0.33 s the fill is halved
					// toward zero each frame.
					timeUnfilling += Time.deltaTime * 1.5f;
					cometButton.fillAmount = Mathf.Lerp (cometButton.fillAmount, 0, timeUnfilling);
				}
			} else {
				// Below the bottom edge the comet is stopped and hidden by scaling it to zero.
				comet.transform.DOPause ();
				comet.GetComponent<Animation> ().Stop ();
				comet.transform.localScale = new Vector3 (0, 0, 0);
				timeUnfilling = 0;
			}
		}
	}

	/// <summary>
	/// Resumes the paused pulse tween built in InitData.
	/// </summary>
	private void PlayButton() {
		cometButtonMain.transform.DOPlay ();
	}
}
