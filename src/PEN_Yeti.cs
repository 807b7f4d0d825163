/*
 * Controls the player character. Each frame, while the current game is running and no legacy
 * Animation is playing, it scores rightward movement, aims the arm at the pressed point, fires the
 * harpoon rope on press and retracts it on release. It also keeps the rope texture and harpoon
 * scale in step with the rope controller's X scale, and shows or hides the shadow. InitData fills
 * the scene references that Update, ReturnRope and the trigger handler dereference, so it must run
 * first. ReturnRope is the shared reset path for release, obstacle hits, game stop and
 * initialisation. When the game stops, the body is frozen and its height is pinned.
 */
using UnityEngine;
using DG.Tweening;
using Satsuma;
using TowerBuilder;

public class PEN_Yeti : MonoBehaviour {

	/// <summary>
	/// Filled by InitData through scene lookups by name; the shadow and arm are reparented there as
	/// well.
	/// </summary>
	internal GameObject 
	gameManager, 
	rightHand, 
	face, 
	ropeController, 
	harpoon, 
	scaredFace, 
	happyFace, 
	shadow, 
	startCliff, 
	shadowEnd, 
	particles, 
	harpoonSprite;

	private RopeScroller rope;
	private PEN_GameManager gameManagerData;

	public Sprite idle, happy, scared;

	/// <summary>
	/// button is true while the rope is out and being aimed. catchCailing blocks a new shot, except
	/// on the first shot, until the rope controller's X scale is back at 1.
	/// </summary>
	internal bool
	catchCailing,
	scale, 
	button,
	startAnimation,
	setKinematic,
	onlyY;

	/// <summary>
	/// lastPosX uses -10000 as an "unset" marker, so the first measured frame yields a zero
	/// difference.
	/// </summary>
	private float
	coe,
	orgParentLastScale,
	orgChildLastScale,
	posY,
	lastPosX = -10000f;

	private Vector2
	orgScaleRopeController,
	endGamePos,
	startIcePos;

	private Vector3
	mousePos,
	lookPos,
	mousePosInWorld;

	/// <summary>
	/// A positive value counts down. -10000 is a sentinel that ReturnRope will not overwrite.
	/// </summary>
	internal float
	timeToKinematic;

	private float
	difference;

	internal bool
	firstAnimation = true;

	private GameObject
	scoreText;

	public AudioClip
	happy1,
	happy2, 
	happy3,
	sad1,
	sad2,
	steps,
	wow,
	eat,
	snowSlide;

	/// <summary>
	/// Clears firstAnimation, so InitData plays startAnimation2 unless the flag is set true again
	/// after Start.
	/// </summary>
	void Start (){
		firstAnimation = false;
	}

	void Update () {
		if (IslandsManager.Instance.currentGameObject.isRunning && !GetComponent<Animation>().isPlaying) {
			// Scoring uses the X displacement over one frame, rounded. It needs 17 units while the
			// harpoon holds a catch and 10 otherwise, and counts only right of x=0. For example, a
			// 12.4 step rounds to 12 and scores 1 only when nothing is caught.
			if (lastPosX <= -10000f) lastPosX = transform.position.x;
			difference = transform.position.x - lastPosX;
			if (transform.position.x - lastPosX > 0) {
				if (transform.position.x > 0) {
					if (harpoon.GetComponent<PEN_Harpoon> ().catchIt) {
						if (Mathf.RoundToInt (difference) >= 17) {
							IslandsManager.Instance.currentGameObject.ChangeScore (1);
						}
					} else {
						if (Mathf.RoundToInt (difference) >= 10){
							IslandsManager.Instance.currentGameObject.ChangeScore (1);
						}
					}
					difference = 0;
				}
			}
			lastPosX = transform.position.x;

			if (button) {
				if (harpoon.GetComponent<PEN_Harpoon> ().catchIt == false) {
					// Re-aims every frame at the world point stored on press. On the first shot
					// the angle is clamped to [-90, 90]. A fixed 70 degrees is added before it is
					// applied to the arm.
					Vector3 dir = mousePosInWorld - rightHand.transform.position;
					float angle = Mathf.Atan2 (dir.y, dir.x) * Mathf.Rad2Deg;

					if (gameManagerData.firstShoot) {
						if (angle > 90) angle = 90;
						else if (angle < -90) angle = -90;
					}

					rightHand.transform.rotation = Quaternion.Euler (0, 0, angle + 70);
					// SetBigRope tweens toward 110, so reaching 100 without a catch retracts the
					// rope automatically.
					if (ropeController.transform.localScale.x >= 100) {
						ReturnRope ();
					}
				}
			}else {
				// The clip != sad1 check stops sad1 from restarting once it has finished. It plays
				// only below bgPos.
				if (!GetComponent<AudioSource> ().isPlaying && GetComponent<AudioSource> ().clip != sad1) {
					if (transform.position.y < GameObject.Find ("bgPos").transform.position.y) {
						GetComponent<AudioSource> ().clip = sad1;
						GetComponent<AudioSource> ().volume = 0.3f;
						GetComponent<AudioSource> ().Play ();
					}
				}
			}

			// setKinematic is raised by the stopped-game branch below. On the first running frame
			// afterwards, the body is made kinematic once and the flag is cleared.
			if (setKinematic) {
				GetComponent<Rigidbody2D> ().isKinematic = true;
				setKinematic = false;
			}

			bool shotFired = false;
			// A shot needs a press outside the pause button, either the first shot or no rope out,
			// and a height strictly between endGamePos.y and startIcePos.y.
			if (Input.GetMouseButtonDown (0) && !IslandsManager.Instance.currentGameObject.IsOverPauseButton ()) {				
				if (gameManagerData.firstShoot || !catchCailing) {
					if (transform.position.y > endGamePos.y) {
						if (transform.position.y < startIcePos.y) {
							catchCailing = true;
							button = true;

							mousePos = Input.mousePosition;
							mousePosInWorld = Camera.main.ScreenToWorldPoint (mousePos);

							Vector3 dir = mousePosInWorld - rightHand.transform.position;
							float angle = Mathf.Atan2 (dir.y, dir.x) * Mathf.Rad2Deg;

							if (gameManagerData.firstShoot) {
								if (angle > 90) angle = 90;
								else if (angle < -90) angle = -90;
							}

							rightHand.transform.rotation = Quaternion.AngleAxis (angle + 70, Vector3.forward);
							// Stretching starts 0.1 s after the arm has been turned.
							Invoke ("SetBigRope", 0.1f);
							harpoon.GetComponent<PEN_Harpoon>().startRayPoint = transform.position;
							harpoon.GetComponent<AudioSource> ().clip = harpoon.GetComponent<PEN_Harpoon> ().gunGo;
							harpoon.GetComponent<AudioSource> ().Play ();
							shotFired = true;
						}
					}
				}
			}


			// shotFired stops a release in the same frame as the press from retracting the rope
			// that was just fired.
			if (!shotFired && Input.GetMouseButtonUp (0)) {
				ReturnRope ();
			}

			if (ropeController.transform.localScale.x == 1) {
				catchCailing = false;
			}

				// Tiling follows the current stretch. ScaleRope then counter-scales the harpoon.
				rope.SetRope (ropeController);

			ScaleRope ();

			if (!gameManagerData.firstShoot && harpoon.GetComponent<PEN_Harpoon> ().mirror) {
				if (transform.position.x <= shadowEnd.transform.position.x) {
					shadow.transform.position = new Vector2 (transform.position.x, transform.position.y - GetComponent<SpriteRenderer> ().bounds.size.y);
					shadow.GetComponent<SpriteRenderer> ().enabled = true;
				} else {
					if (shadow.GetComponent<SpriteRenderer> ().enabled) {
						shadow.GetComponent<SpriteRenderer> ().enabled = false;
					}
				}
			} else {
				if (transform.position.x > shadowEnd.transform.position.x) {
					if (shadow.GetComponent<SpriteRenderer> ().enabled) {
						shadow.GetComponent<SpriteRenderer> ().enabled = false;
					}
				}
			}
			// After the countdown, the timer is pinned at -10000 while the body is kinematic,
			// outside the first shot and with nothing caught. From then on ReturnRope stops
			// re-arming it until InitData sets it to 0.
			if (timeToKinematic > 0) {
				timeToKinematic -= Time.deltaTime;
			} else {
				if (GetComponent<Rigidbody2D> ().isKinematic && !gameManagerData.firstShoot && !harpoon.GetComponent<PEN_Harpoon> ().catchIt) {
					if (timeToKinematic > -10000) {
						timeToKinematic = -10000;
					}
				}
			}

			// Snaps the arm and harpoon sprite to named anchors each frame, after the physics and
			// rope changes above.
			rightHand.transform.position = transform.FindChild ("posForHand").transform.position;
			harpoonSprite.transform.position = GameObject.Find ("roundPoint").transform.position;
			harpoonSprite.transform.rotation = GameObject.Find ("gun").transform.rotation;
		} else {
			// This branch is also reached while an Animation plays, but it acts only when the game
			// is stopped. The first stopped frame records y, freezes the body and retracts the
			// rope. Every later frame holds that y.
			if (!IslandsManager.Instance.currentGameObject.isRunning) {
				if(!setKinematic){
					posY = transform.position.y;
					GetComponent<Rigidbody2D> ().isKinematic = true;
					GetComponent<Rigidbody2D> ().velocity = Vector2.zero;
					setKinematic = true;
					ReturnRope ();
				}
				harpoonSprite.transform.position = harpoon.GetComponent<PEN_Harpoon>().roundPoint.transform.position;
				transform.position = new Vector2 (transform.position.x, posY);
			}
		}
	}

	internal void InitData () {
		catchCailing = false;
		button = false;
		startAnimation = true;
		setKinematic = false;
		onlyY = false;

		// Kills running DOTween tweens before repositioning, so an unfinished rotation cannot
		// override the reset pose.
		transform.DOKill ();
		transform.eulerAngles = Vector3.zero;
		transform.position = GameObject.Find ("startForHero").transform.position;
		GetComponent<Rigidbody2D> ().isKinematic = true;

		gameManager = GameObject.Find ("game");
		gameManagerData = gameManager.GetComponent<PEN_GameManager> ();

		face = transform.FindChild ("face").gameObject;
		rightHand = GameObject.Find ("r_arm").gameObject;

		rope = new RopeScroller (GameObject.Find ("rope").GetComponent<SpriteRenderer> ());
		ropeController = GameObject.Find ("ropeController");

		harpoon = GameObject.Find ("harpoon");
		happyFace = GameObject.Find ("happy_face");
		scaredFace = GameObject.Find ("scared_face");
		shadow = GameObject.Find ("yeti_shadow");
		startCliff = GameObject.Find ("start_cliff");
		shadowEnd = GameObject.Find ("shadowEnd");
		endGamePos = GameObject.Find ("endPosCam").transform.position;
		startIcePos = GameObject.Find ("startPoint").transform.position;

		particles = GameObject.Find ("particles");
		scoreText = GameObject.Find ("addPoints");
		harpoonSprite = GameObject.Find ("harpoonSprite");

		face.GetComponent<SpriteRenderer> ().sprite = idle;

		rightHand.transform.localEulerAngles = new Vector3 (0, 0, 11);
		rightHand.transform.parent = GameObject.Find ("hero").transform;
		rightHand.transform.localPosition = new Vector2 (0, 0);

		// Baselines that ScaleRope divides by on its next call.
		orgParentLastScale = ropeController.transform.localScale.x;
		orgChildLastScale = harpoon.transform.localScale.x;

		ropeController.transform.DOKill ();
		ropeController.transform.localScale = new Vector3 (1, 1, 1);
		ropeController.transform.FindChild ("rope").localScale = new Vector3 (1.02f, 1, 1);
		ropeController.transform.FindChild ("harpoon").localScale = new Vector3 (1, 1, 1);

		shadow.transform.parent = transform;

		GetComponent<Animator>().speed = 0;

		// Clears the marker so the first running frame measures from the new start position.
		lastPosX = -10000f;
		if (!firstAnimation) {
			GetComponent<Animation> ().Play ("startAnimation2");
			GetComponent<AudioSource> ().clip = snowSlide;
			GetComponent<AudioSource> ().Play ();
		} else {
			GetComponent<Animation> ().Play ("startAnimation");
			GetComponent<AudioSource> ().clip = steps;
			GetComponent<AudioSource> ().Play ();
		}

		shadow.transform.position = new Vector2 (transform.position.x + GetComponent<SpriteRenderer> ().bounds.size.x / 2, shadowEnd.transform.position.y);
		shadow.transform.parent = transform;
		shadow.GetComponent<SpriteRenderer> ().enabled = true;
		timeToKinematic = 0;
		// The rope and harpoon are reset before the game is started.
		ReturnRope ();
		IslandsManager.Instance.currentGameObject.Start();
	}

	/// <summary>
	/// Cancels each change of the parent X scale in the harpoon's X scale, so the product of the
	/// two stays constant. For example, a parent going 1→110 gives coe 110 and a harpoon going
	/// 1→1/110. A parent scale of 0 would divide by zero.
	/// </summary>
	internal void ScaleRope() {
		coe = ropeController.transform.localScale.x / orgParentLastScale;
		harpoon.transform.localScale = new Vector2 (orgChildLastScale / coe, 1);
		orgChildLastScale = harpoon.transform.localScale.x;
		orgParentLastScale = ropeController.transform.localScale.x;
	}

	/// <summary>
	/// Tiles the rope texture 4 times per unit of controller X scale, so scale 110 gives 440
	/// repeats and the pattern is not stretched.
	/// </summary>
	private class RopeScroller : SpriteScroller
	{
		private SpriteRenderer ropeRenderer;

		internal RopeScroller(SpriteRenderer render)
		{
			ropeRenderer = render;
		}

		internal void SetRope(GameObject ropeCont)
		{
			ropeRenderer.material.SetTextureScale (
				"_MainTex", new Vector2 (
					ropeCont.transform.localScale.x * 4, 
					1));
		}
	}

	/// <summary>
	/// Dispatches on substrings of the collider name. The first match wins in this order: endGame,
	/// bonus, then spike/platform/rock/bat.
	/// </summary>
	void OnTriggerEnter2D(Collider2D col){
		if (col.name.Contains ("endGame")) {
			GetComponent<Rigidbody2D> ().isKinematic = true;
			IslandsManager.Instance.currentGameObject.EndGame (false);
		}else if(col.name.Contains("bonus")) {
			IslandsManager.Instance.currentGameObject.ChangeScore (100);
			SetScoreOnFood ("+100", col.transform.position);
			GameObject.Find ("collect").transform.position = col.transform.position;
			GameObject.Find ("collect").GetComponent<Animation> ().Play ();
			col.gameObject.SetActive (false);
			GameObject.Find ("game").GetComponent<PEN_GameManager> ().bonusPoints.Spawn ();
			// The score is read after the +100 is added. The harpoon speed and fall-time
			// increments stop once it reaches 5000 and 3750 respectively.
			if (IslandsManager.Instance.currentGameObject.GetScore () < 5000) {
				harpoon.GetComponent<PEN_Harpoon> ().coeVelocityX += 0.02f;
			}
			if (IslandsManager.Instance.currentGameObject.GetScore () < 3750) {
				gameManagerData.timeToFall -= 0.087f;
			}
			GetComponent<AudioSource> ().clip = eat;
			GetComponent<AudioSource> ().volume = 0.8f;
			GetComponent<AudioSource> ().Play ();
		} else if (col.name.Contains ("spike") || col.name.Contains ("platform") || col.name.Contains ("rock") || col.name.Contains("bat")) {
			ReturnRope ();
			onlyY = true;
			// Spikes only retract the rope and set onlyY. The other obstacles also set the harpoon
			// speed and play the hit sounds.
			if (!col.name.Contains ("spike")) {
				harpoon.GetComponent<PEN_Harpoon> ().speedX = 0;
				harpoon.GetComponent<PEN_Harpoon> ().speedY = -100;
			}
			if (!col.name.Contains ("spike")) {
				GetComponent<AudioSource> ().clip = wow;
				GetComponent<AudioSource> ().volume = 0.4f;
				GetComponent<AudioSource> ().Play ();
				harpoon.GetComponent<AudioSource> ().clip = harpoon.GetComponent<PEN_Harpoon> ().pain;
				harpoon.GetComponent<AudioSource> ().Play ();
			}
		}
	}

	/// <summary>
	/// Stretches the rope to X scale 110 over 0.3 s. CheckHitPoint runs as the tween starts, not
	/// when it ends.
	/// </summary>
	void SetBigRope() {
		ropeController.transform.DOScaleX (110, 0.3f).SetEase (Ease.Linear);
		harpoon.GetComponent<PEN_Harpoon>().CheckHitPoint();
	}

	/// <summary>
	/// Reparents with world positions kept, so the hero and arm do not jump. Tweens are killed
	/// before the rope shrinks back to 1 almost instantly.
	/// </summary>
	internal void ReturnRope() {
		gameObject.transform.SetParent (GameObject.Find ("game").transform, true);
		rightHand.transform.SetParent (GameObject.Find ("hero").transform, true);
		transform.DOKill ();
		button = false;
		ropeController.transform.DOKill ();
		harpoon.GetComponent<PEN_Harpoon> ().roundPoint.transform.DOKill ();
		ropeController.transform.DOScaleX (1, 0.001f).SetEase (Ease.Linear);
		harpoon.GetComponent<PEN_Harpoon> ().roundPoint.transform.SetParent (harpoon.transform, true);
		harpoon.GetComponent<PEN_Harpoon> ().roundPoint.transform.position = GameObject.Find ("orgRoundPoint").transform.position;
		harpoonSprite.transform.position = harpoon.GetComponent<PEN_Harpoon> ().roundPoint.transform.position;

		// Rewinds the "yeti" state to its first frame, then freezes and disables the Animator.
		GetComponent <Animator>().Play("yeti",0,0);
		GetComponent<Animator>().speed = 0;
		GetComponent <Animator>().enabled = false;
		// catchIt is read before it is cleared below. Retracting during a catch, outside the first
		// shot, switches to the scared face and rotates the hero upright over 1 s.
		if (!gameManagerData.firstShoot) {
			if (harpoon.GetComponent<PEN_Harpoon> ().catchIt) {
				happyFace.GetComponent<SpriteRenderer> ().enabled = false;
				scaredFace.GetComponent<SpriteRenderer> ().enabled = true;
				transform.DOLocalRotate (Vector3.zero, 1);
			}
		}
		harpoon.GetComponent<PEN_Harpoon> ().catchIt = false;
		harpoon.GetComponent<PEN_Harpoon> ().hitRay = false;
		harpoon.GetComponent<PEN_Harpoon> ().roundPoint.transform.position = GameObject.Find ("roundPointPos").transform.position;
		harpoon.transform.position = GameObject.Find ("startPointHarpoon").transform.position;
		particles.GetComponent<ParticleSystem> ().Stop ();

		if (!gameManagerData.firstShoot) {
			GameObject.Find ("l_leg").transform.DOLocalRotate (new Vector3 (0, 0, 60), 0.5f);
			GameObject.Find ("r_leg").transform.DOLocalRotate (new Vector3 (0, 0, 60), 0.5f);
		}
		// Re-arms the 0.1 s countdown unless the sentinel has been set.
		if (timeToKinematic != -10000) {
			timeToKinematic = 0.1f;
		}

		harpoon.GetComponent<AudioSource> ().clip = harpoon.GetComponent<PEN_Harpoon> ().gunBack;
		harpoon.GetComponent<AudioSource> ().Play ();
	}

	/// <summary>
	/// Kills earlier tweens so repeated pickups restart the pop. The text grows from 0 to 15 in 0.5
	/// s and shrinks back after a 0.7 s delay.
	/// </summary>
	void SetScoreOnFood(string score, Vector2 pos) {
		scoreText.transform.DOKill ();
		scoreText.transform.localScale = Vector2.zero;
		scoreText.transform.position = pos;
		scoreText.GetComponent<TextMesh> ().text = "+100";
		scoreText.transform.DOScale (Vector2.one * 15, 0.5f);
		scoreText.transform.DOScale (Vector2.zero, 0.5f).SetDelay (0.7f);
	}
}
