using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Runs one game: the wall of blocks, the balls and the paddle that the two cavemen carry, the
/// lifes, and a new wall when the last block breaks. A block gives points by its start colour
/// (magneta 1x, orange 2x, red 5x), a fireball blows up the blocks around the one it hits. A broken
/// block sometimes drops a power-up; the paddle catches it and it runs till its timer ends it.
/// </summary>
public class ARK_GameController : MonoBehaviour {

	public ARK_InputController input;
	public List<ARK_Ball> balls;
	public List<ARK_Block> currentBlocks;
	public List<GameObject> currentBoosts;
	public List<ARK_Timer> timers;

	public GameObject currentPlatform;
	public GameObject platformNormal;
	public GameObject platformShort;
	public GameObject platformExtended;
	public GameObject caveman1;
	public GameObject caveman2;
	public GameObject extraLife1;
	public GameObject extraLife2;
	public GameObject rope;

	public AudioSource ballSound;
	public AudioClip hitPlatform;
	public AudioClip hitGlue;
	public AudioClip hitBlock;
	public AudioClip hitWall;
	public AudioClip explode;

	public Sprite normalBall;
	public Sprite superBall;
	public Sprite fireBall;
	public Material normalTrail;
	public Material superTrail;
	public Material fireTrail;

	public ObjectsPool boostsPool;
	public ObjectsPool timersPool;
	/// <summary>
	/// A power-up's picture, falling and on its timer, in the order of ARK_Timer.BoostType.
	/// </summary>
	public Sprite[] boostSprites;
	public float boostChance = 0.2f;
	public float boostSpeed = 300f;
	public Vector2 firstTimerPos;
	public float timerOffset = 90f;

	public float speed = 1000f;
	public float normalPlatformLength = 350f;
	public float shortPlatformLength = 230f;
	public float extendedPlatformLength = 450f;
	public float explosionRadius = 200f;
	public int points = 10;
	public int lifes = 2;

	public bool speedUp;
	public bool slowDown;
	public bool shorten;
	public bool extended;
	public bool glued;
	public bool cannons;
	public bool superBalls;
	public bool fireBalls;

	private List<ARK_Block> allBlocks;
	private ARK_Ball firstBall;
	/// <summary>
	/// Where a ball waits on the paddle, from the paddle's centre.
	/// </summary>
	private Vector3 ballOffset;

	void Start () {
		IslandsManager.Instance.currentGameObject.RegisterManagedItem (ballSound, Minigame.ManagedItemBehaviour.Stop);
		allBlocks = new List<ARK_Block> (currentBlocks);
		firstBall = balls [0];
		ballOffset = firstBall.transform.position - currentPlatform.transform.position;
		BuildWall ();
	}

	void Update () {
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			// A block broken since the last frame drops a power-up at boostChance.
			foreach (ARK_Block block in currentBlocks) {
				if (block.lifes <= 0 && Random.value < boostChance) {
					DropBoost (block.transform.position);
				}
			}
			// A broken block leaves the wall at once; its object goes when its clip ends.
			currentBlocks.RemoveAll (block => block.lifes <= 0);
			if (currentBlocks.Count == 0) {
				BuildWall ();
				foreach (ARK_Ball ball in balls) {
					ball.gameObject.SetActive (false);
				}
				balls.Clear ();
			}
			// The last ball is lost but a life is left: a new one waits on the paddle.
			if (balls.Count == 0 && lifes >= 0) {
				PutBallOnPlatform (firstBall);
			}
			MoveBoosts ();
		}
	}

	void RestartGame () {
		lifes = 2;
		extraLife1.SetActive (true);
		extraLife2.SetActive (true);
		// The last game's power-ups end while its balls are still listed, so they get their look back.
		foreach (ARK_Timer timer in timers.ToArray ()) {
			timer.DeactivateBoost (timer.boost);
		}
		timers.Clear ();
		foreach (GameObject boost in currentBoosts) {
			boost.SetActive (false);
		}
		currentBoosts.Clear ();
		foreach (ARK_Ball ball in balls) {
			ball.gameObject.SetActive (false);
		}
		balls.Clear ();
		BuildWall ();
		PutBallOnPlatform (firstBall);
	}

	/// <summary>
	/// Every block back in the wall with the lifes of its start colour.
	/// </summary>
	void BuildWall () {
		currentBlocks.Clear ();
		foreach (ARK_Block block in allBlocks) {
			block.lifes = block.startColor == "red" ? 3 : block.startColor == "orange" ? 2 : 1;
			block.gameObject.SetActive (true);
			block.GetComponent<BoxCollider2D> ().enabled = true;
			block.transform.FindChild ("nextBlockSprite").gameObject.SetActive (true);
			block.GetComponent<Animator> ().Play (block.startColor, 0, 0);
			currentBlocks.Add (block);
		}
	}

	void PutBallOnPlatform (ARK_Ball ball) {
		ball.gameObject.SetActive (true);
		ball.transform.parent = currentPlatform.transform;
		ball.transform.position = currentPlatform.transform.position + ballOffset;
		ball.GetComponent<Rigidbody2D> ().velocity = Vector2.zero;
		ball.GetComponent<Rigidbody2D> ().isKinematic = true;
		ball.moving = false;
		ball.transform.FindChild ("trail").gameObject.SetActive (false);
		balls.Add (ball);
	}

	/// <summary>
	/// A hit takes one life; the last one breaks the block for its points.
	/// </summary>
	public void DamageBlock (ARK_Block block) {
		block.lifes--;
		if (block.lifes > 0) {
			block.GetComponent<Animator> ().Play (block.lifes == 2 ? "orange" : "magneta", 0, 0);
		} else {
			BreakBlock (block, "destroy_magneta");
		}
	}

	/// <summary>
	/// The fireball breaks the block it hits and every block within explosionRadius of it.
	/// </summary>
	public void Explode (ARK_Block hit) {
		foreach (ARK_Block block in currentBlocks) {
			if (block.lifes > 0 && Vector2.Distance (block.transform.position, hit.transform.position) <= explosionRadius) {
				BreakBlock (block, block.lifes > 2 ? "destroy_red" : block.lifes == 2 ? "destroy_orange" : "destroy_magneta");
			}
		}
	}

	void BreakBlock (ARK_Block block, string clip) {
		block.lifes = 0;
		block.transform.FindChild ("nextBlockSprite").gameObject.SetActive (false);
		block.GetComponent<Animator> ().Play (clip, 0, 0);
		// The collider goes first, so the block takes no more hits while its clip plays.
		block.GetComponent<BoxCollider2D> ().enabled = false;
		if (block.startColor == "magneta") {
			IslandsManager.Instance.currentGameObject.ChangeScore (points);
		} else if (block.startColor == "orange") {
			IslandsManager.Instance.currentGameObject.ChangeScore (points * 2);
		} else if (block.startColor == "red") {
			IslandsManager.Instance.currentGameObject.ChangeScore (points * 5);
		}
	}

	/// <summary>
	/// A power-up of a random kind, named after it, falls from there.
	/// </summary>
	void DropBoost (Vector3 position) {
		ARK_Timer.BoostType type = (ARK_Timer.BoostType) Random.Range (0, boostSprites.Length);
		GameObject boost = boostsPool.Spawn ();
		boost.name = type.ToString ();
		boost.GetComponent<SpriteRenderer> ().sprite = boostSprites [(int) type];
		boost.transform.position = position;
		currentBoosts.Add (boost);
	}

	/// <summary>
	/// The power-ups fall; the paddle catches one in the band where it bounces a ball, one that falls
	/// past it goes at the bottom of the screen.
	/// </summary>
	void MoveBoosts () {
		float length = shorten ? shortPlatformLength : extended ? extendedPlatformLength : normalPlatformLength;
		foreach (GameObject boost in currentBoosts.ToArray ()) {
			boost.transform.position += Vector3.down * boostSpeed * Time.deltaTime;
			Vector3 distance = boost.transform.position - currentPlatform.transform.position;
			if (distance.y < 70 && distance.y > -10 && Mathf.Abs (distance.x) < length / 2) {
				boost.SetActive (false);
				currentBoosts.Remove (boost);
				StartBoost ((ARK_Timer.BoostType) System.Enum.Parse (typeof (ARK_Timer.BoostType), boost.name));
			} else if (boost.transform.position.y < Camera.main.ScreenToWorldPoint (Vector3.zero).y) {
				boost.SetActive (false);
				currentBoosts.Remove (boost);
			}
		}
	}

	/// <summary>
	/// Does what ARK_Timer.DeactivateBoost undoes, and shows the power-up's timer.
	/// </summary>
	void StartBoost (ARK_Timer.BoostType type) {
		if (type == ARK_Timer.BoostType.superball) {
			foreach (ARK_Ball ball in balls) {
				ball.super = true;
				ball.GetComponent<SpriteRenderer> ().sprite = superBall;
				ball.transform.FindChild ("trail").GetComponent<TrailRenderer> ().material = superTrail;
			}
			superBalls = true;
		} else if (type == ARK_Timer.BoostType.fireball) {
			foreach (ARK_Ball ball in balls) {
				ball.fire = true;
				ball.GetComponent<SpriteRenderer> ().sprite = fireBall;
				ball.transform.FindChild ("trail").GetComponent<TrailRenderer> ().material = fireTrail;
			}
			fireBalls = true;
		} else if (type == ARK_Timer.BoostType.cannons) {
			currentPlatform.transform.FindChild ("cannon_left").gameObject.SetActive (true);
			currentPlatform.transform.FindChild ("cannon_right").gameObject.SetActive (true);
			cannons = true;
		} else if (type == ARK_Timer.BoostType.extended || type == ARK_Timer.BoostType.shorten) {
			// The resting balls, the glue and the cannons go over to the new paddle.
			GameObject platform = type == ARK_Timer.BoostType.extended ? platformExtended : platformShort;
			currentPlatform.transform.FindChild ("glue").gameObject.SetActive (false);
			currentPlatform.transform.FindChild ("cannon_left").gameObject.SetActive (false);
			currentPlatform.transform.FindChild ("cannon_right").gameObject.SetActive (false);
			currentPlatform.SetActive (false);
			platform.SetActive (true);
			platform.transform.FindChild ("glue").gameObject.SetActive (glued);
			platform.transform.FindChild ("cannon_left").gameObject.SetActive (cannons);
			platform.transform.FindChild ("cannon_right").gameObject.SetActive (cannons);
			foreach (ARK_Ball ball in balls) {
				if (!ball.moving) {
					ball.transform.parent = platform.transform;
				}
			}
			currentPlatform = platform;
			if (type == ARK_Timer.BoostType.shorten) {
				caveman1.transform.position = new Vector2 (currentPlatform.transform.position.x + input.shortXCaveman1, caveman1.transform.position.y);
				caveman2.transform.position = new Vector2 (currentPlatform.transform.position.x + input.shortXCaveman2, caveman2.transform.position.y);
			}
			extended = type == ARK_Timer.BoostType.extended;
			shorten = type == ARK_Timer.BoostType.shorten;
		} else if (type == ARK_Timer.BoostType.speedUp) {
			speed *= 1.5f;
			foreach (ARK_Ball ball in balls) {
				ball.transform.FindChild ("trail").GetComponent<TrailRenderer> ().time = 0.2f;
				ball.GetComponent<Rigidbody2D> ().velocity *= 1.5f;
			}
			speedUp = true;
		} else if (type == ARK_Timer.BoostType.slowDown) {
			speed /= 2;
			foreach (ARK_Ball ball in balls) {
				ball.transform.FindChild ("trail").GetComponent<TrailRenderer> ().time = 0.6f;
				ball.GetComponent<Rigidbody2D> ().velocity /= 2;
			}
			slowDown = true;
		} else if (type == ARK_Timer.BoostType.glue) {
			currentPlatform.transform.FindChild ("glue").gameObject.SetActive (true);
			glued = true;
		}

		GameObject holder = timersPool.Spawn ();
		ARK_Timer timer = holder.transform.FindChild ("timer").GetComponent<ARK_Timer> ();
		timer.id = timers.Count;
		timer.boost = type;
		timer.boostTimer = timer.time;
		timer.deactivated = false;
		timer.transform.FindChild ("boost").GetComponent<Image> ().sprite = boostSprites [(int) type];
		// Three in the first column, the next ones in the second, as ARK_Timer.MoveTimers places them.
		if (timer.id > 2) {
			holder.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (firstTimerPos.x + timerOffset, firstTimerPos.y + timerOffset * (timer.id - 2));
		} else {
			holder.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (firstTimerPos.x, firstTimerPos.y + timerOffset * timer.id);
		}
		timers.Add (timer);
	}

	/// <summary>
	/// The vector turned by the angle in degrees, counter-clockwise.
	/// </summary>
	public Vector2 RotateVector2 (Vector2 vector, float degrees) {
		return vector.RotatedAround (Vector2.zero, degrees * Mathf.Deg2Rad);
	}
}
