using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Runs one game: the wall of blocks, the balls and the paddle that the two cavemen carry, the
/// lifes, and a new wall when the last block breaks. A block gives points by its start colour
/// (magneta 1x, orange 2x, red 5x), a fireball blows up the blocks around the one it hits.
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
		}
	}

	void RestartGame () {
		lifes = 2;
		extraLife1.SetActive (true);
		extraLife2.SetActive (true);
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
	/// The vector turned by the angle in degrees, counter-clockwise.
	/// </summary>
	public Vector2 RotateVector2 (Vector2 vector, float degrees) {
		return vector.RotatedAround (Vector2.zero, degrees * Mathf.Deg2Rad);
	}
}
