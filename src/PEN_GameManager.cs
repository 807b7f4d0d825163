/*
 * Keeps the camera, scenery and hazards in step with the hero, and resets a level when a run
 * starts. Each frame it moves the camera anchors, end marker, background and fog to follow the
 * hero or their marker objects. It picks platform-count and gap tables from the score and switches
 * the follow camera's target and mode by the hero's height. While a run is active it also flies a
 * bat across the view and recycles a rock. InitData runs from Start and RestartGame: it caches
 * scene objects by name, which Update then uses without null checks, and clears tracked objects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Linq;
using UnityEngine.Advertisements;
using DG.Tweening;
using PDollarGestureRecognizer;
using UnityStandardAssets._2D;

public class PEN_GameManager : MonoBehaviour {
	
	/// <summary>
	/// InitData deactivates each entry and empties the list; PEN_Harpoon scans it to flag every
	/// platform sharing the caught platform's id as shaking.
	/// </summary>
	internal List<GameObject> platforms = new List<GameObject>();
	internal List<GameObject> bonuses = new List<GameObject>();
	internal List<GameObject> spikes = new List<GameObject>();

		public ObjectsPool platformLeft;
		public ObjectsPool platformRight;
		public ObjectsPool platformCenter;
		public ObjectsPool bonusPoints;
		public ObjectsPool spike01;
		public ObjectsPool spike02;
		public ObjectsPool spike03;
		public ObjectsPool arrow;
		/// <summary>
		/// InitData gives both tables starting values and shuffles them; from a score of 1500 up,
		/// Update replaces them with new, unshuffled arrays each frame.
		/// </summary>
		internal int[] countCenterPlatform;
		internal int[] countSpacePlatform;
		internal int[] numberOfChains = {12, 13, 14, 15, 16, 17};

		internal bool firstShoot;

		internal bool firstPlatform;
		internal int idCenterPlatform;
		internal int countDisplayPlatforms;
		internal int idPlatform;
		/// <summary>
		/// Starts at 5 in InitData. PEN_Harpoon lowers it by 0.087 per catch below a score of 3750
		/// and uses it minus 1 as a particle delay; after 10 catches it is 4.13.
		/// </summary>
		internal float timeToFall;
		internal float spikesCount;
		/// <summary>
		/// Bottom edge of the camera view when InitData ran: camera y minus orthographicSize.
		/// </summary>
		internal float yMaxPosY;
		GameObject heroTransform;
		GameObject startPos;
		GameObject endPos;
		GameObject cameraGame;
		GameObject endGame;
		GameObject bg;
		GameObject bat;
		GameObject chainInGame;
		GameObject rock;
		GameObject bgPos;
		GameObject fog;
		GameObject fogPoint;
		/// <summary>
		/// Seconds left until the next bat pass; counts down only while stars exceed 0.25.
		/// </summary>
		float timeToCreateBat;

		PEN_Yeti hero;


		void Start () {

		InitData ();

	}
		void Update () {
			// These anchors take the hero's x but keep their own y, so the camera's vertical
			// limits travel with him.
			startPos.transform.position = new Vector2 (heroTransform.transform.position.x, startPos.transform.position.y);
			endPos.transform.position = new Vector2 (heroTransform.transform.position.x, endPos.transform.position.y);
			endGame.transform.position = new Vector2 (heroTransform.transform.position.x, endGame.transform.position.y);
			// Background and fog keep their own x and copy only their marker's y.
			bg.transform.position = new Vector2 (bg.transform.position.x, bgPos.transform.position.y);
			fog.transform.position = new Vector2 (fog.transform.position.x, fogPoint.transform.position.y);
			// Score bands, for example 1600, give center {1,2,3,4} and space {3,5,7}. Below 1500
			// the InitData tables stay. Above 6000 only the space table changes, so the center
			// table keeps its last value.
			if (IslandsManager.Instance.currentGameObject.GetScore () >= 1500 &&
			IslandsManager.Instance.currentGameObject.GetScore () <= 1700) {
			countCenterPlatform = new int[] { 1, 2, 3, 4 };
			countSpacePlatform = new int[] { 3, 5, 7 };
		} else if (IslandsManager.Instance.currentGameObject.GetScore () > 1700 && IslandsManager.Instance.currentGameObject.GetScore () <= 3750) {
			countCenterPlatform = new int[] { 0, 1, 2 };
			countSpacePlatform = new int[] { 5, 7, 9 };
		} else if (IslandsManager.Instance.currentGameObject.GetScore () > 3750 && IslandsManager.Instance.currentGameObject.GetScore () <= 5000) {
			countCenterPlatform = new int[] { 0, 1 };
			countSpacePlatform = new int[] { 7, 9 };
		} else if (IslandsManager.Instance.currentGameObject.GetScore () > 5000 && IslandsManager.Instance.currentGameObject.GetScore () <= 6000) {
			// new int[1] is the single-element array {0}.
			countCenterPlatform = new int[1];
			countSpacePlatform = new int[] { 12, 16 };

		} else if (IslandsManager.Instance.currentGameObject.GetScore () > 6000 && IslandsManager.Instance.currentGameObject.GetScore () <= 6500) {
			countSpacePlatform = new int[] { 17, 25 };

		} else if (IslandsManager.Instance.currentGameObject.GetScore () > 6500) {
			countSpacePlatform = new int[] { 25, 35 };

		}
			// Above startPos the camera locks to startPos, below endPos to endPos, otherwise back
			// to the hero; the hero component and heroTransform share one transform.
			if (heroTransform.transform.position.y >= startPos.transform.position.y) {
				cameraGame.GetComponent<Camera> ().GetComponent<Camera2DFollow> ().target = startPos.transform;
			} else if (heroTransform.transform.position.y <= endPos.transform.position.y) {
				cameraGame.GetComponent<Camera> ().GetComponent<Camera2DFollow> ().target = endPos.transform;
			} else if (cameraGame.GetComponent<Camera2DFollow> ().target != hero.transform) {
				cameraGame.GetComponent<Camera> ().GetComponent<Camera2DFollow> ().target = heroTransform.transform;
			}

			// Below the saved bottom edge the camera follows vertically too. On return, the flag
			// check makes the 0.5 s tween of camera y back to 0 start only once.
			if (heroTransform.transform.position.y < yMaxPosY) {
				cameraGame.GetComponent<Camera> ().GetComponent<Camera2DFollow> ().horizontalonly = false;
			} else if (!cameraGame.GetComponent<Camera> ().GetComponent<Camera2DFollow> ().horizontalonly) {
				cameraGame.GetComponent<Camera> ().GetComponent<Camera2DFollow> ().horizontalonly = true;
				Camera.main.transform.DOMoveY (0, 0.5f);
			}
		
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			if (IslandsManager.Instance.currentGameObject.GetStars () > 0.25f) {
				if (timeToCreateBat <= 0f) {
					float posX;
					// Random.Range with ints excludes the max, so rnd is 0 or 1. For 0 the bat
					// starts off the left side by two orthographic sizes plus its width and flies
					// right; for 1 it starts right.
					int rnd = UnityEngine.Random.Range (0, 2);
					if (rnd == 0) {
						posX = Camera.main.transform.position.x - Camera.main.orthographicSize * 2f - bat.GetComponent<SpriteRenderer> ().bounds.size.x;
					} else {
						posX = Camera.main.transform.position.x + Camera.main.orthographicSize * 2f + bat.GetComponent<SpriteRenderer> ().bounds.size.x;
					}
					// Height is random between start_cliff's y and that y plus the bat's height.
					bat.transform.position = new Vector2 (posX, UnityEngine.Random.Range (GameObject.Find ("start_cliff").transform.position.y,
						                        GameObject.Find ("start_cliff").transform.position.y +
						                        bat.GetComponent<SpriteRenderer> ().bounds.size.y));
					if (rnd == 0) {
						bat.transform.localScale = new Vector3 (1.5f, 1.5f, 1.5f);
						bat.transform.DOLocalMoveX (Camera.main.transform.position.x + Camera.main.orthographicSize * 3f, 10f);
					} else {
						// Negative x scale mirrors the sprite for the right-to-left flight.
						bat.transform.localScale = new Vector3 (-1.5f, 1.5f, 1.5f);
						bat.transform.DOLocalMoveX (Camera.main.transform.position.x - Camera.main.orthographicSize * 4f, 10f);
					}
					bat.GetComponent<Animation> ().Play ();
					bat.GetComponent<AudioSource> ().Play ();
					// Integer Range, so the next pass comes in 10 to 14 whole seconds.
					timeToCreateBat = UnityEngine.Random.Range (10, 15);
				} else {
					timeToCreateBat -= Time.deltaTime;
				}
				// Once past either bound the tween is stopped, the bat is parked at endGame and
				// its sound stopped.
				if (bat.transform.position.x < Camera.main.transform.position.x - Camera.main.orthographicSize * 4f ||
				    bat.transform.position.x > Camera.main.transform.position.x + Camera.main.orthographicSize * 3f) {
					bat.transform.DOKill ();
					bat.transform.position = GameObject.Find ("endGame").transform.position;
					bat.GetComponent<AudioSource> ().Stop ();
				}

			}
			// The rock is recycled when it is more than seven orthographic sizes behind the
			// camera. With size 5 and camera x 100 that is below 65; it moves to 115 under two
			// stars, else 110, at startSpike's height.
			if (rock.transform.position.x < Camera.main.transform.position.x - Camera.main.orthographicSize * 7f && IslandsManager.Instance.currentGameObject.GetStars () > 0.25f) {
				if (IslandsManager.Instance.currentGameObject.GetStars () < 1f) {
					rock.transform.position = new Vector2 (Camera.main.transform.position.x + Camera.main.orthographicSize * 3f,
						GameObject.Find ("startSpike").transform.position.y);
				} else if (IslandsManager.Instance.currentGameObject.GetStars () < 2f) {
					rock.transform.position = new Vector2 (Camera.main.transform.position.x + Camera.main.orthographicSize * 3f,
						GameObject.Find ("startSpike").transform.position.y);
				} else if (IslandsManager.Instance.currentGameObject.GetStars () < 3f) {
					rock.transform.position = new Vector2 (Camera.main.transform.position.x + Camera.main.orthographicSize * 2f,
						GameObject.Find ("startSpike").transform.position.y);
				} else {
					rock.transform.position = new Vector2 (Camera.main.transform.position.x + Camera.main.orthographicSize * 2f,
						GameObject.Find ("startSpike").transform.position.y);
				}
			}

		}
		}


		void RestartGame () {
		
		InitData ();

		}

	/// <summary>
	/// Order matters here. Objects must be found before SetChain and the camera setup use them, and
	/// pooled objects are deactivated before new spawns. StartGame is called last, after every
	/// reset.
	/// </summary>
	void InitData () {
		heroTransform = GameObject.Find ("hero");
		hero = heroTransform.GetComponent<PEN_Yeti> ();
		startPos = GameObject.Find ("startPosCam");
		endPos = GameObject.Find ("endPosCam");
		endGame = GameObject.Find ("endGame");
		cameraGame = GameObject.Find ("camera");
		bg = GameObject.Find ("bgGame");
		bgPos = GameObject.Find ("bgPos");
		bat = GameObject.Find ("bat");
		chainInGame = GameObject.Find ("chainInGame");
		rock = GameObject.Find ("rock");
		fog = GameObject.Find ("fog");
		fogPoint = GameObject.Find ("fogPoint");
		GameObject.Find ("addPoints").transform.position = hero.transform.position;

//		Chain
		SetChain(GameObject.Find ("chainStart").transform.position);
		rock.transform.position = chainInGame.transform.position;
		// Integer Range: the first bat comes in 6 to 14 seconds.
		timeToCreateBat = UnityEngine.Random.Range (6, 15);
		bg.transform.position = new Vector2 (bg.transform.position.x, GameObject.Find ("bgPos").transform.position.y);
		endGame.transform.position = new Vector2 (Camera.main.transform.position.x, endGame.transform.position.y);
		GameObject.Find ("start_cliff").GetComponent<Collider2D> ().enabled = true;
		countCenterPlatform = new int[] { 2, 4, 5, 6};
		countSpacePlatform = new int[] { 2, 3, 4, 5, 7 };
		// Each platform's arrow is hidden and unlinked before the platform itself is deactivated.
		if (platforms.Count > 0) {
			foreach (GameObject platform in platforms) {
				if (platform.GetComponent<PEN_Platform> ().arrow != null) {
					platform.GetComponent<PEN_Platform> ().arrow.SetActive (false);
					platform.GetComponent<PEN_Platform> ().arrow = null;
				}

				platform.SetActive (false);
			}
			platforms.Clear ();
		}

		if (bonuses.Count > 0) {
			foreach (GameObject bonus in bonuses) {
				bonus.SetActive (false);
			}
			bonuses.Clear ();
		}
		if (spikes.Count > 0) {
			foreach (GameObject spike in spikes) {
				spike.SetActive (false);
			}
			spikes.Clear ();
		}


		firstShoot = true;

		firstPlatform = true;
		idCenterPlatform = 0;
		countDisplayPlatforms = 0;
		idPlatform = 0;
		timeToFall = 5f;
		spikesCount = 0;
		// Shuffle the starting tables so each restart uses a different order.
		GamePackExtensions.Shuffle<int>(countCenterPlatform);
		GamePackExtensions.Shuffle<int>(countSpacePlatform);
		hero.InitData ();
		hero.harpoon.GetComponent<PEN_Harpoon> ().InitData ();
		platformLeft.Spawn ();
		bonusPoints.Spawn ();

		hero.harpoon.transform.position = GameObject.Find ("startPointHarpoon").transform.position;
		// Follow is disabled until PEN_Harpoon's first catch, which checks firstShoot and
		// re-enables it.
		cameraGame.GetComponent<Camera2DFollow> ().enabled = false;
		cameraGame.transform.position = GameObject.Find ("startForCam").transform.position;
		cameraGame.GetComponent<Camera> ().GetComponent<Camera2DFollow> ().target = heroTransform.transform;
		cameraGame.GetComponent<Camera> ().GetComponent<Camera2DFollow> ().horizontalonly = true;
		// Saved for Update's vertical-follow check.
		yMaxPosY = Camera.main.transform.position.y - Camera.main.orthographicSize;
		GameObject.Find ("rope").GetComponent<AudioSource> ().Stop ();
		GameObject.Find ("ropeController").GetComponent<AudioSource> ().Stop ();
		IslandsManager.Instance.currentGameObject.StartGame ();

	}

	void CreatePlatform () {
	}

	/// <summary>
	/// Colliders and hinges are switched off, and links made kinematic, while the root moves, so
	/// the links move as a group rather than being pulled by their joints. The chain_part child
	/// only has its collider toggled. It then swings from -30 to 30 degrees every 3 s, endlessly.
	/// </summary>
	void SetChain (Vector2 pos) {
		chainInGame.transform.FindChild ("chain_part").transform.DOKill ();
		foreach (Transform chainObj in chainInGame.transform) {
			chainObj.GetComponent<Collider2D> ().enabled = false;
			if (chainObj.name != "chain_part") {
				chainObj.GetComponent<Rigidbody2D> ().isKinematic = true;
				chainObj.GetComponent<HingeJoint2D> ().enabled = false;
			}
		}
		chainInGame.transform.position = pos;
		foreach (Transform chainObj in chainInGame.transform) {
			chainObj.GetComponent<Collider2D> ().enabled = true;
			if (chainObj.name != "chain_part") {
				chainObj.GetComponent<HingeJoint2D> ().enabled = true;
				chainObj.GetComponent<Rigidbody2D> ().isKinematic = false;
			}
		}
		chainInGame.transform.FindChild("chain_part").transform.localEulerAngles = new Vector3 (0, 0, -30f);
		chainInGame.transform.FindChild ("chain_part").transform.DOLocalRotate (new Vector3 (0, 0, 30f), 3f).SetLoops (-1, LoopType.Yoyo);
	}

	

}
