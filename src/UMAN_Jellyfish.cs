using UnityEngine;

/// <summary>
/// The player's jellyfish: swims along its up direction once the first tap sets it moving, turns
/// while the player holds the left or the right half of the screen, picks up collects and dies on
/// an obstacle. The camera follows it.
/// </summary>
public class UMAN_Jellyfish : MonoBehaviour {

	public UMAN_GameController game;
	public ParticleSystem bubbles;

	public float speed = 6f;
	public float startSpeed = 6f;
	public float turnSpeed = 120f;
	public int collectPoints = 10;

	public bool moving;
	public bool left;
	public bool right;
	public bool dead;

	public Vector3 direction = new Vector3 (0f, 1f);

	/// <summary>
	/// Scales per-second speed to the per-frame units of the other swimmers, as in UMAN_Background.
	/// </summary>
	private float speedFactor = 60f;
	private float turning;
	private Animator _animator;

	public Animator Anim {
		get { return _animator; }
	}

	void Awake () {
		_animator = GetComponent<Animator> ();
		startSpeed = speed;
	}

	void Update () {
		if (IslandsManager.Instance.currentGameObject.isRunning && !dead) {
			HandleInput ();
			Move ();
		}
	}

	void LateUpdate () {
		Camera.main.transform.position = new Vector3 (transform.position.x, transform.position.y, Camera.main.transform.position.z);
	}

	void HandleInput () {
		bool holding = Input.GetMouseButton (0) && !IslandsManager.Instance.currentGameObject.IsOverPauseButton ();
		// The first tap starts the swim; a bubble burst marks each new stroke.
		if (Input.GetMouseButtonDown (0) && holding) {
			if (!moving) {
				moving = true;
				Anim.SetBool ("moving", moving);
			}
			bubbles.Emit (5);
		}
		bool wantLeft = holding && Input.mousePosition.x < Screen.width / 2f;
		bool wantRight = holding && !wantLeft;
		if (wantLeft != left || wantRight != right) {
			SetAngles (wantLeft ? "left" : wantRight ? "right" : "none");
		}
	}

	void Move () {
		if (moving) {
			transform.Rotate (0f, 0f, turning * Time.deltaTime);
			direction = transform.up;
			// The swim speeds up with the game's difficulty, 0.1 a second at difficulty 1.
			speed += 0.1f * game.Difficulty * Time.deltaTime;
			transform.position += direction * speed * Time.deltaTime * speedFactor;
		}
	}

	/// <summary>
	/// Sets the side the jellyfish turns to ("left", "right" or "none") and the tentacles' pose.
	/// </summary>
	public void SetAngles (string side) {
		left = side == "left";
		right = side == "right";
		turning = left ? turnSpeed : right ? -turnSpeed : 0f;
		Anim.SetBool ("left", left);
		Anim.SetBool ("right", right);
	}

	void OnTriggerEnter2D (Collider2D other) {
		if (dead) {
			return;
		}
		UMAN_Collect collect = other.GetComponent<UMAN_Collect> ();
		if (collect != null) {
			game.currentCollects.Remove (collect);
			other.gameObject.SetActive (false);
			IslandsManager.Instance.currentGameObject.ChangeScore (collectPoints);
			game.SpawnPoints (other.transform.position);
			game.gameSound.PlayOneShot (game.collectClip);
		} else if (other.GetComponent<UMAN_Obstacle> () != null) {
			dead = true;
			moving = false;
			SetAngles ("none");
			Anim.SetBool ("moving", moving);
			Anim.SetBool ("dead", dead);
			game.gameSound.PlayOneShot (game.dieClip);
		}
	}
}
