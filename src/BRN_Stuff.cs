/*
 * Drives each spawned piece of a vertically scrolling course. The piece is one of a wall, gold,
 * barrier or boost, chosen by the id passed to InitData. InitData places the piece and takes
 * sorting orders from the manager's shared idLayerOrder counter. It randomly shows some attached
 * add-ons and may ask the manager to spawn a barrier beside a wall. While the game runs, Update
 * removes pieces that fall below the view and runs countdown timers for animation, explosion and
 * deactivation. While a piece is still above the view, Update raycasts for overlaps and nudges it
 * upward. Helper colliders pass overlaps to their parent, and OnTriggerEnter2D applies the boat's
 * pickup and hit effects.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class BRN_Stuff : MonoBehaviour
{
	// DECLARATIONS
	public List<GameObject> addObjectsOn = new List<GameObject>();
	public List<GameObject> particlesObjects = new List<GameObject>();
	/// <summary>
	/// When non-empty, these renderers take sorting orders instead of the sprite, one value each
	/// from the shared counter.
	/// </summary>
	public List<Renderer> rendererInOrder = new List<Renderer>();

	public Animator explo;
	public float getBoatLife;
	/// <summary>
	/// Marks an auxiliary collider object; it skips most of InitData and Update and forwards
	/// overlaps to its parent's FindBetterPos.
	/// </summary>
	public bool colliderHelper;
	public bool vikingObj;
	public bool addLife;
	public bool rockWithTrigger;
	public bool hasBird;
	public BRN_Stuff colliderHelperObjScript;
	public AudioClip exploAudio;

	private BRN_GameManager gameManager;
	private SpriteRenderer sprRen;
	/// <summary>
	/// Selects the manager list this piece lives in: 0 right walls, 1 left walls, other values
	/// below 3 center walls (all three also in walls), 3 golds, 4 barriers, 5 boosts; helpers get
	/// 10.
	/// </summary>
	private int idSide;
	private int countAdds;
	private int countAddsToShow;
	private int barrierTypeToSpawn;
	private int idAnim;
	private float height;
	private float widthHalf;
	/// <summary>
	/// The three timers below share one scheme: a positive value counts down, the first frame at or
	/// under 0 but above -10 fires the action, and -20 means idle.
	/// </summary>
	private float timeToExplode;
	private float timeToDeactivate;
	private float timeToSetAnim;
	private float coePosXBarrier1;
	private float coePosXBarrier2;
	/// <summary>
	/// Seconds of settling time; InitData resets it to 0 and Update moves the piece down until it
	/// reaches 2.
	/// </summary>
	private float coePosNewY;
	private bool setOnGame;
	private bool center;
	private bool isExplo;
	private bool beczkaMove;
	private Collider2D myCollider;
	private GameObject exploObj;

	// INITIALIZATION
	void Start()
	{

	}

	// UPDATING METHOD
	void Update()
	{
		if (IslandsManager.Instance.currentGameObject.isGameStarted && !IslandsManager.Instance.currentGameObject.isGamePaused) {
			if (!colliderHelper) {
				if (setOnGame) {
					// Example: camera y 10, cameraHeight 5, height 2 gives a limit of 10 - 5 - 2.6
					// = 2.4; below it the piece leaves its lists and is deactivated.
					if (transform.position.y < Camera.main.transform.position.y - gameManager.cameraHeight - height * 1.3f) {
						if (idSide < 3) {
							if (idSide == 0) {
								gameManager.rightWalls.Remove (gameObject);
							} else if (idSide == 1) {
								gameManager.leftWalls.Remove (gameObject);
							} else {
								gameManager.centerWalls.Remove (gameObject);
							}
							gameManager.walls.Remove (gameObject);
						} else if (idSide == 3) {
							gameManager.golds.Remove (gameObject);
						} else if (idSide == 4) {
							gameManager.barriers.Remove (gameObject);
						} else if (idSide == 5) {
							gameManager.boosts.Remove (gameObject);
						}
						setOnGame = false;
						// Runs before deactivation so the manager's birds list does not keep this
						// piece's bird.
						CheckIfBird();
						gameObject.SetActive (false);
					}
				}

				// Particles were hidden in InitData and come on once the piece is below the top
				// edge of the view plus 1.3 heights.
				if (transform.position.y < Camera.main.transform.position.y + gameManager.cameraHeight + height * 1.3f && particlesObjects.Count > 0) {
					foreach (GameObject particleGO in particlesObjects) {
						particleGO.SetActive (true);
					}
				}

				if (rockWithTrigger) {
					if (transform.position.y < Camera.main.transform.position.y + gameManager.cameraHeight) {
						// A rock stays a trigger until it drops below the top edge of the view,
						// then becomes solid.
						myCollider.isTrigger = false;
					}
				}

				if (coePosNewY < 2f) {
					coePosNewY += Time.deltaTime;
					// Each frame in the first 2 seconds after InitData, the piece moves 0.5 units
					// down.
					transform.position = new Vector2 (transform.position.x, transform.position.y - 0.5f);
				}

				if (timeToDeactivate > 0f) {
					timeToDeactivate -= Time.deltaTime;
				} else if (timeToDeactivate > -10f) {
					// Reached 0.7 seconds after an explosion fires, or by any other caller that
					// arms the timer.
					gameManager.barriers.Remove (gameObject);

					CheckIfBird();
					
					gameObject.SetActive (false);
				}

				if (timeToSetAnim > 0f) {
					timeToSetAnim -= Time.deltaTime;
				} else if (timeToSetAnim > -10f) {
					AnimatePos(idAnim);
					// Setting -20 stops this from firing again until AnimatePos arms a new delay.
					timeToSetAnim = -20f;
				}


				if (timeToExplode > 0f) {
					timeToExplode -= Time.deltaTime;
				} else if (timeToExplode > -10f) {
					// Hides the sprite by zeroing alpha so only the explosion child is visible,
					// then removal follows 0.7 seconds later.
					sprRen.color = new Color (1f, 1f, 1f, 0f);
					exploObj.SetActive (true);
					explo.Play(0);
					timeToExplode = -20f;
					timeToDeactivate = 0.7f;
					GetComponent<AudioSource> ().Play ();
				} else if (isExplo) {
					// An explosive piece that is idle arms its own explosion once it is less than
					// cameraHeight / 2.5 above the camera.
					if (transform.position.y - Camera.main.transform.position.y < gameManager.cameraHeight / 2.5f) {
						SetExplosion ();
					}
				}
			}

			// Overlap checks run only while the piece is still above the view, so any shift
			// happens off-screen. Each ray counts hits closer than the size divided by 1.75
			// (height 2 gives about 1.14 units). The first match moves the piece half a height up
			// and returns, so one shift happens per frame until nothing matches.
			if (transform.position.y > Camera.main.transform.position.y + gameManager.cameraHeight + height * 1.3f) {
				RaycastHit2D[] hits = Physics2D.RaycastAll (transform.position, Vector2.down);
				foreach (var hit in hits) {
					if (hit.collider.gameObject != gameObject) {
						if (Mathf.Abs (transform.position.y - hit.point.y) < GetHeight () / 1.75f) {
							// Non-helper pieces ignore the boat and their own helper, and need a
							// layer above 3 other than 11, or vikingObj. Both scales must be near
							// 1 (at most 1.01 own and 1.05 other). A viking piece without addLife
							// also ignores hits on layer 4.
							if (!colliderHelper && hit.collider.gameObject != gameManager.boatScript.boatCollider.gameObject) {
								if (colliderHelperObjScript == null ||
									(colliderHelperObjScript != null && colliderHelperObjScript.gameObject != hit.collider.gameObject)) {
									if ((gameObject.layer > 3 && gameObject.layer != 11) || vikingObj) {
										if (transform.localScale.x <= 1.01f) {
											if (hit.collider.gameObject.transform.localScale.x <= 1.05f) {
												if ((vikingObj && hit.collider.gameObject.layer != 4 && !addLife) ||
													(vikingObj && addLife) || !vikingObj) {
													FindBetterPos ();
													return;
												}
											}
										}
									}
								}
							}
							// A helper ignores the boat and its own parent; a near-1 scale hit
							// outside layer 3 moves the parent instead.
							if (colliderHelper && hit.collider.gameObject != gameManager.boatScript.boatCollider.gameObject && hit.collider.transform != transform.parent) {
								if (hit.collider.gameObject.transform.localScale.x <= 1.01f &&
									hit.collider.gameObject.layer != 3) {
									transform.parent.GetComponent<BRN_Stuff> ().FindBetterPos ();
									return;
								}
							}
						}
					}
				}
					
				// The left ray uses the same rules against half-widths.
				hits = Physics2D.RaycastAll (transform.position, Vector2.left);
				foreach (var hit in hits) {
					if (hit.collider.gameObject != gameObject) {
						if (Mathf.Abs (transform.position.x - hit.point.x) < GetWidth () / 1.75f) {
							if (!colliderHelper && hit.collider.gameObject != gameManager.boatScript.boatCollider.gameObject) {
								if (colliderHelperObjScript == null ||
									(colliderHelperObjScript != null && colliderHelperObjScript.gameObject != hit.collider.gameObject)) {
									if ((gameObject.layer > 3 && gameObject.layer != 11) || vikingObj) {
										if (transform.localScale.x <= 1.01f) {
											if (hit.collider.gameObject.transform.localScale.x <= 1.05f) {
												if ((vikingObj && hit.collider.gameObject.layer != 4 && !addLife) ||
													(vikingObj && addLife) || !vikingObj) {
													FindBetterPos ();
													return;
												}
											}
										}
									}
								}
							}
							if (colliderHelper && hit.collider.gameObject != gameManager.boatScript.boatCollider.gameObject && hit.collider.transform != transform.parent) {
								if (hit.collider.gameObject.transform.localScale.x <= 1.01f &&
									hit.collider.gameObject.layer != 3) {
									transform.parent.GetComponent<BRN_Stuff> ().FindBetterPos ();
									return;
								}
							}
						}
					}
				}

				// Rightward and upward hits count only when the hit object is on layer 11.
				hits = Physics2D.RaycastAll (transform.position, Vector2.right);
				foreach (var hit in hits) {
					if (hit.collider.gameObject != gameObject) {
						if (Mathf.Abs (transform.position.x - hit.point.x) < GetWidth () / 1.75f && hit.collider.gameObject.layer == 11) {
							if (!colliderHelper && hit.collider.gameObject != gameManager.boatScript.boatCollider.gameObject) {
								if (colliderHelperObjScript == null ||
									(colliderHelperObjScript != null && colliderHelperObjScript.gameObject != hit.collider.gameObject)) {
									if ((gameObject.layer > 3 && gameObject.layer != 11) || vikingObj) {
										if (transform.localScale.x <= 1.01f) {
											if (hit.collider.gameObject.transform.localScale.x <= 1.05f) {
												if ((vikingObj && hit.collider.gameObject.layer != 4 && !addLife) ||
													(vikingObj && addLife) || !vikingObj) {
													FindBetterPos ();
													return;
												}
											}
										}
									}
								}
							}
							if (colliderHelper && hit.collider.gameObject != gameManager.boatScript.boatCollider.gameObject && hit.collider.transform != transform.parent) {
								if (hit.collider.gameObject.transform.localScale.x <= 1.01f &&
									hit.collider.gameObject.layer != 3) {
									transform.parent.GetComponent<BRN_Stuff> ().FindBetterPos ();
									return;
								}
							}
						}
					}
				}
					
				hits = Physics2D.RaycastAll (transform.position, Vector2.up);
				foreach (var hit in hits) {
					if (hit.collider.gameObject != gameObject) {
						if (Mathf.Abs (transform.position.y - hit.point.y) < GetHeight () / 1.75f && hit.collider.gameObject.layer == 11) {
							if (!colliderHelper && hit.collider.gameObject != gameManager.boatScript.boatCollider.gameObject) {
								if (colliderHelperObjScript == null ||
									(colliderHelperObjScript != null && colliderHelperObjScript.gameObject != hit.collider.gameObject)) {
									if ((gameObject.layer > 3 && gameObject.layer != 11) || vikingObj) {
										if (transform.localScale.x <= 1.01f) {
											if (hit.collider.gameObject.transform.localScale.x <= 1.05f) {
												if ((vikingObj && !addLife) ||
													(vikingObj && addLife) || !vikingObj) {
													FindBetterPos ();
													return;
												}
											}
										}
									}
								}
							}
							if (colliderHelper && hit.collider.gameObject != gameManager.boatScript.boatCollider.gameObject && hit.collider.transform != transform.parent) {
								if (hit.collider.gameObject.transform.localScale.x <= 1.01f &&
									hit.collider.gameObject.layer != 3) {
									transform.parent.GetComponent<BRN_Stuff> ().FindBetterPos ();
									return;
								}
							}
						}
					}
				}
			}
		}
	}

	// RECTS METHOD
	internal float GetWidth()
	{
		// widthHalf is set in InitData, from collider bounds for helpers and from sprite bounds
		// otherwise; before that both sizes are 0.
		return widthHalf * 2f;
	}

	// RECTS METHOD
	internal float GetHeight()
	{
		return height;
	}

	// INIT METHOD
	internal void InitData(BRN_GameManager gameManagerScript, Vector2 newPos, int id)
	{
		gameManager = gameManagerScript;
		idSide = id;
		// Arms all timers as idle and marks no animation as pending (idAnim below 0).
		timeToDeactivate = -20f;
		timeToExplode = -20f;
		idAnim = -10;
		timeToSetAnim = -20f;
		coePosXBarrier1 = 1.5f;
		coePosXBarrier2 = 1.1f;
		myCollider = GetComponent<Collider2D> ();
		coePosNewY = 0f;

		if (rockWithTrigger) {
			myCollider.isTrigger = true;
		}

		if (colliderHelper) {
			// Helpers take their size from the collider and skip the rest of the setup.
			height = myCollider.bounds.size.y;
			widthHalf = myCollider.bounds.size.x / 2f;
		}

		if (!colliderHelper) {
			if (name.Contains ("beczka")) {
				// The audio source is registered with the current minigame so it is stopped by
				// that game's item handling.
				IslandsManager.Instance.currentGameObject.RegisterManagedItem(GetComponent<AudioSource>(), Minigame.ManagedItemBehaviour.Stop, true);
				transform.localScale = Vector3.one;
				isExplo = true;
				// The explosion object is the first child of the first child, so the prefab must
				// keep that hierarchy.
				exploObj = transform.GetChild (0).GetChild (0).gameObject;
				exploObj.SetActive (false);
				beczkaMove = true;
			} else {
				isExplo = false;
				if (name.Contains ("beka")) {
					beczkaMove = true;
				} else {
					beczkaMove = false;
				}
			}

			sprRen = GetComponent<SpriteRenderer> ();
			sprRen.color = new Color (1f, 1f, 1f, 1f);
			
			if (rendererInOrder.Count > 0) {
				foreach (Renderer ren in rendererInOrder)
				{
					// Each renderer gets the current counter, then the counter drops by one. For
					// example, counter 100 and three renderers give 100, 99 and 98 and leave 97,
					// so each later piece sorts lower.
					ren.sortingOrder = gameManager.idLayerOrder;
					gameManager.idLayerOrder -= 1;
				}
			} else {
				sprRen.sortingOrder = gameManager.idLayerOrder;
				gameManager.idLayerOrder -= 1;
			}


			transform.position = newPos;
			height = sprRen.sprite.bounds.size.y;
			widthHalf = sprRen.sprite.bounds.size.x / 2f;
			setOnGame = true;
		
			countAdds = addObjectsOn.Count;

			if (name.Contains ("Center")) {
				center = true;
			} else {
				center = false;
			}

			if (particlesObjects.Count > 0) {
				foreach (GameObject particleGO in particlesObjects) {
					particleGO.SetActive (false);
				}
			}

			if (countAdds > 0) {
				foreach (GameObject goAdd in addObjectsOn) {
					goAdd.SetActive (false);
				}

				// The integer max of Random.Range is exclusive, so this picks 0 through countAdds;
				// with 3 add-ons and a pick of 2, indices 0 and 1 are shown.
				countAddsToShow = Random.Range (0, countAdds + 1);

				for (int i = 0; i < countAddsToShow; i++) {
					if (addObjectsOn [i].name.Contains ("bird")) {
						// Add-ons named with bird are tracked by the manager; CheckIfBird removes
						// them again.
						gameManager.birds.Add (addObjectsOn [i]);
					}
					addObjectsOn [i].SetActive (true);
				}
			}

			if (gameObject.layer == 11 && gameManager.walls.Count > 1 && !center
				&& IslandsManager.Instance.currentGameObject.GetStars() > 0.01f) {
				// Measures the gap between this wall's bottom and the top of walls[Count - 2],
				// then compares it with 1.1 heights. Example: y 10, height 2, other y 5, other
				// height 2 gives 9 - 6 = 3, which is more than 2.2, so a barrier spawns.
				if (transform.position.y - height / 2f - gameManager.walls [gameManager.walls.Count - 2].transform.position.y - gameManager.walls [gameManager.walls.Count - 2].GetComponent<BRN_Stuff> ().GetHeight () / 2f
					> height * 1.1f) {
					barrierTypeToSpawn = gameManager.ChooseBarrierType ();
					SpawnBarrier ();
				}
			}

			if (idSide == 5) {
				// Boosts and viking golds initialize their helper collider with id 10 at the same
				// position, so its size and manager are set.
				colliderHelperObjScript.InitData (gameManager, transform.position, 10);
				transform.localScale = Vector2.one;
			}
			if (idSide == 3 && vikingObj) {
				colliderHelperObjScript.InitData (gameManager, transform.position, 10);
			}
		}
	}
	
	// COLLIDER
	private void OnTriggerEnter2D(Collider2D col)
	{
		// Non-helpers always pass. Helpers pass on boat contact, on a collider scaled above 1.01,
		// or once they are at or below the top of the view.
		if (!colliderHelper || (colliderHelper && col.gameObject == gameManager.boatScript.boatCollider.gameObject) ||
			(col.gameObject.transform.localScale.x > 1.01f || gameObject.transform.position.y <= Camera.main.transform.position.y + gameManager.cameraHeight))
		{
			if (col.gameObject == gameManager.boatScript.boatCollider.gameObject)
			{
				if (idSide == 3)
				{
					gameManager.PlayVikingSound (0);
					IslandsManager.Instance.currentGameObject.ChangeScore (125);
					// Gold gives 125 points and adds 100 to boat speed before it disappears.
					gameManager.boatScript.speed += 100;
					gameManager.golds.Remove (gameObject);
					gameManager.boatScript.ShowPoints ("+125");
					gameObject.SetActive (false);
				}
				else if (idSide == 4)
				{
					// Barrier contact does nothing while the boat reports a boost, checked on the
					// parent of the touched collider.
					if (!col.transform.parent.GetComponent<BRN_Boat> ().CheckIfBoost ()) {
						gameManager.boatScript.GetSomeLife (getBoatLife, gameManager.boatScript.gameObject.transform.position, 0);

						if (name.Contains ("beczka") && exploObj.activeSelf)
						{
							// An explosive barrier whose explosion object is already active starts
							// the timed explosion and stays in place until the timers remove it.
							SetExplosion ();
						} else if (name.Contains ("beka") || name.Contains("beczka"))
						{
							// Other barrels explode at once through the boat script and leave the
							// barriers list. Barriers with other names are not removed here.
							gameManager.boatScript.PlayExplosionAfterTrigger (transform.position);
							gameManager.barriers.Remove (gameObject);
							gameObject.SetActive (false);
						}
					}
				}
				else if (idSide == 5)
				{
					gameManager.PlayVikingSound (1);
					// A boost adds getBoatLife to the boat, then leaves the boosts list.
					gameManager.boatScript.AddSomeLife (getBoatLife);
					gameManager.boosts.Remove (gameObject);
					gameObject.SetActive (false);
				}
			}
		}
	}

	// COLLIDER
	void OnTriggerStay2D(Collider2D col)
	{}

	// METHOD FOR FIND BETTER POS
	void FindBetterPos()
	{
		// Shifts are allowed only when no animation is pending: either none was set, or the
		// delayed AnimatePos has already run.
		if (idAnim < 0 || (idAnim > 0 && timeToSetAnim < -10f))
		{
			transform.position = new Vector2 (transform.position.x, transform.position.y + (height / 2f));
			if (rendererInOrder.Count > 0) {
				foreach (Renderer ren in rendererInOrder)
				{
					// Re-draws sorting orders from the shared counter so the moved piece sorts
					// below those set earlier.
					ren.sortingOrder = gameManager.idLayerOrder;
					gameManager.idLayerOrder -= 1;
				}
			} else {
				sprRen.sortingOrder = gameManager.idLayerOrder;
				gameManager.idLayerOrder -= 1;
			}
		}
	}

	// METHOD FOR SPAWN BARRIER
	void SpawnBarrier()
	{
		barrierTypeToSpawn = gameManager.ChooseBarrierType ();
		barrierTypeToSpawn = 1;
		int id = gameManager.ChooseBarrierIdPos();
		id = 1;
		float posX, posY;

		if (center) {
			if (id == 0) {
				posX = Random.Range (transform.position.x - widthHalf * 1.5f, transform.position.x - widthHalf * 1.25f);
				posY = Random.Range(transform.position.y - height * 1.4f, transform.position.y - height / 1.3f);
			} else if (id == 1) {
				posX = Random.Range (transform.position.x - widthHalf * 2f, transform.position.x + widthHalf * 2f);
				posY = Random.Range (transform.position.y - height * 1.4f, transform.position.y - height / 1.3f);
			} else {
				posX = Random.Range (transform.position.x + widthHalf * 1.25f, transform.position.x + widthHalf * 1.5f);
				posY = Random.Range(transform.position.y - height * 1.5f, transform.position.y - height / 1.3f);
			}
		} else {
			// Side barriers take a horizontal band near the screen edge from the star-based
			// divisors. A positive x scale puts them left of the camera, a negative one mirrors
			// them to the right.
			SetCoePosX ();
			if (id == 0) {
				if (transform.localScale.x > 0f) {
					posX = Random.Range (Camera.main.transform.position.x - gameManager.cameraWidth / coePosXBarrier2, Camera.main.transform.position.x - gameManager.cameraWidth / coePosXBarrier1);
				} else {
					posX = Random.Range (Camera.main.transform.position.x + gameManager.cameraWidth / coePosXBarrier1, Camera.main.transform.position.x + gameManager.cameraWidth / coePosXBarrier2);
				}
				posY = Random.Range (transform.position.y - height * 1.3f, transform.position.y - height / 1.15f);
			} else if (id == 1) {
				if (transform.localScale.x > 0f) {
					posX = Random.Range (Camera.main.transform.position.x - gameManager.cameraWidth / coePosXBarrier2, Camera.main.transform.position.x - gameManager.cameraWidth / coePosXBarrier1);
				} else {
					posX = Random.Range (Camera.main.transform.position.x + gameManager.cameraWidth / coePosXBarrier1, Camera.main.transform.position.x + gameManager.cameraWidth / coePosXBarrier2);
				}
				// This case keeps the barrier within a quarter height of the wall's centre
				// vertically.
				posY = Random.Range (transform.position.y - height / 4f, transform.position.y + height / 4f);
			} else {
				if (transform.localScale.x > 0f) {
					posX = Random.Range (Camera.main.transform.position.x - gameManager.cameraWidth / coePosXBarrier2, Camera.main.transform.position.x - gameManager.cameraWidth / coePosXBarrier1);
				} else {
					posX = Random.Range (Camera.main.transform.position.x + gameManager.cameraWidth / coePosXBarrier1, Camera.main.transform.position.x + gameManager.cameraWidth / coePosXBarrier2);
				}
				posY = Random.Range (transform.position.y - height * 1.3f, transform.position.y - height / 1.15f);
			}
		}
		
		gameManager.SpawnBarrier (posX, posY);
	}

	// METHOD TO SET ANIM
	internal void AnimatePos(int id)
	{
		// Only pieces whose names contain becz or beka animate. Running DOTween tweens on the
		// transform are killed first.
		if (name.Contains ("becz") || name.Contains ("beka")) {
			transform.DOKill();
			idAnim = id;
			if (timeToSetAnim < -10f) {
				// Arms a 1 second delay only if none is pending; when it expires, Update calls
				// this method again with the stored id.
				timeToSetAnim = 1f;
			}
		}
	}
	
	// METHOD TO SET ANIM
	internal void ChangePosition(Vector2 newPos)
	{
		transform.position = newPos;
		// An id above 0 means an animation was requested, so moving the piece re-arms it.
		if (idAnim > 0) {
			AnimatePos (idAnim);
		}
	}
	
	// METHOD FOR EXPLOSION
	internal void SetExplosion()
	{
		timeToExplode = 1.4f;
		// The piece grows to 1.25 over 1.5 seconds, but the explosion fires at 1.4 seconds. The
		// tween is registered so the minigame can stop it.
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(transform.DOScale (Vector3.one * 1.25f, 1.5f),
			Minigame.ManagedItemBehaviour.Stop);
	}
	
	/// <summary>
	/// Passes this piece's getBoatLife, with the caller's position and id, to the boat.
	/// </summary>
	internal void GetLifeFromBoat(Vector2 pos, int id)
	{
		gameManager.boatScript.GetSomeLife (getBoatLife, pos, id);
	}

	void SetCoePosX()
	{
		// More stars give larger divisors, which put barriers nearer the centre. Example: stars 2
		// gives 1.23 and 1.21. With cameraWidth 10 and camera x 0, a left barrier then lands
		// between -10/1.21, about -8.26, and -10/1.23, about -8.13.
		if (IslandsManager.Instance.currentGameObject.GetStars () > 2.5f) {
			coePosXBarrier1 = 1.25f;
			coePosXBarrier2 = 1.23f;
		} else if (IslandsManager.Instance.currentGameObject.GetStars () > 1.5f) {
			coePosXBarrier1 = 1.23f;
			coePosXBarrier2 = 1.21f;
		} else if (IslandsManager.Instance.currentGameObject.GetStars () > 0.5f) {
			coePosXBarrier1 = 1.21f;
			coePosXBarrier2 = 1.19f;
		} else if (IslandsManager.Instance.currentGameObject.GetStars () > 0.1f) {
			coePosXBarrier1 = 1.19f;
			coePosXBarrier2 = 1.17f;
		} else {
			coePosXBarrier1 = 1.17f;
			coePosXBarrier2 = 1.13f;
		}
	}

	internal void CheckIfBird()
	{
		if (hasBird) {
			// Expects a child named birdy whenever hasBird is set.
			gameManager.birds.Remove (transform.FindChild ("birdy").gameObject);
		}
	}
}
