/*
 * Drives the player mummy: while the game runs it walks up or down, turns at fixed heights, swaps
 * its front and back sprites, blinks while immortal, and ends the game one second after dying.
 * Trigger contacts are sorted by tag into bounces, coins that add score and speed, deadly hits,
 * and the boost pickup that clears fireballs. OnContinue grants a short immortality that Pulse
 * counts down, while Reset returns position, speed and sprite to their start values.
 */
using UnityEngine;
using DG.Tweening;

public class SPL_Mummy : MonoBehaviour {

	public SPL_GameController game;
	public SPL_FireballSpawner fireballSpawner;
	public ParticleSystem deathParticles;
	public float speed = 10.0f;
	public bool movingUp = true;
	float speedfactor = 60.0f;
	public bool moving;
    public Sprite front;
    public Sprite back;
	SpriteRenderer _renderer;
	SpriteRenderer[] _renderers;
	Animator _animator;
    Vector3 startPos;
	/// <summary>
	/// Doubles as the blink alpha while immortal.
	/// </summary>
	float immortalTimer = 1.0f;
	bool immortal = false;
	int fadeCounter = 0;
	float dieTimer = 1.0f;
	bool dead;
	float startSpeed;
	int pointsForCoin = 100;

    public SpriteRenderer Renderer
    {
        get { return _renderer; }
    }

    public Animator Anim
    {
        get { return _animator; }
    }

    void Awake () {
		startSpeed = speed;
		startPos = transform.position;
		_animator = transform.FindChild ("body").GetComponent<Animator> ();
		_renderer = transform.FindChild ("body").GetComponent<SpriteRenderer> ();
		_renderers = GetComponentsInChildren<SpriteRenderer> ();
	}

	void Update () {
		if (!IslandsManager.Instance.currentGameObject.isGamePaused && _animator.speed != 1.0f) {
			_animator.speed = 1.0f;		
		}
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			Move ();
			FixSprite ();
			Pulse ();
			Die ();
			// Walk pitch follows speed: the start value 10 gives 1.25, and each coin adds 0.0125.
			game.walkSound.pitch = speed / 8.0f;
		}
	}

	void Move () {
		if (moving) {
			_animator.SetFloat ("speed", speed / 7.5f);
			if (movingUp) {
				// Distance is speed × 60 per second, so speed 10 covers 600 units a second.
				transform.position = new Vector3 (transform.position.x, transform.position.y + speed * Time.deltaTime * speedfactor);
			} else {
				transform.position = new Vector3 (transform.position.x, transform.position.y - speed * Time.deltaTime * speedfactor);
			}
			if (movingUp) {
				// Turns are checked after the step, so the mummy can pass 400 or -650 by up to one
				// frame's distance.
				if (transform.position.y > 400.0f) {
					movingUp = false;
				}
			}
			if (!movingUp) {
				if (transform.position.y < -650.0f) {
					movingUp = true;
				}
			}
		}
	}

	void FixSprite () {
		if (movingUp) {
			if (_renderer.sprite == front) {
				_renderer.sprite = back;
			}
		} else {
			if (_renderer.sprite == back) {
				_renderer.sprite = front;
			}
		}
	}

	void OnTriggerEnter2D (Collider2D other) {
		if (other.tag == "Safe") {
			movingUp = !movingUp;
			other.GetComponent<Animator> ().Play ("bounce", 0, 0.0f);
			game.otherSound.clip = game.tapeClip;
			game.otherSound.Play ();
		}
		if (other.tag == "PointsObject") {
			game.SpawnCoin (other.gameObject);
			IslandsManager.Instance.currentGameObject.ChangeScore (pointsForCoin);
			other.gameObject.SetActive (false);
			IncreaseSpeed ();
			game.mummySound.clip = game.coinClip;
			game.mummySound.Play ();
		}
		// Immortality after a continue ignores fireballs; a death stops walking, shrinks the mummy
		// to zero over one second and sets dead so Die ends the game.
		if (!immortal && other.tag == "Deadly") {
			moving = false;
			game.walkSound.Stop ();
			dead = true;
			_animator.SetBool ("moving", moving);
			transform.DOScale (0.0f, 1.0f);
			deathParticles.transform.position = transform.position;
			deathParticles.Emit (30);
			// Restarts the fire clip only when it is not already playing, so overlapping hits do
			// not cut it off.
			if (!game.otherSound.isPlaying || (game.otherSound.isPlaying && game.otherSound.clip != game.fireClip)) {
				game.otherSound.clip = game.fireClip;
				game.otherSound.Play ();
			}
			fireballSpawner.currentFireballs.Remove (other.gameObject);
			other.gameObject.SetActive (false);
		}
		if (other.tag == "Interactive") {
			other.gameObject.SetActive (false);
			fireballSpawner.HideAll ();
			game.mummySound.clip = game.boostClip;
			game.mummySound.Play ();
			game.BoostTween.Kill ();
		}
	}

	void IncreaseSpeed () {
		speed += 0.1f;
	}

	void Pulse () {
		if (immortal) {
			// Even fadeCounter values fade alpha down past 0.4 and odd ones back up to 1, at 2 per
			// second, and each turn bumps the counter. Counts 0 to 5 give three dips; count 6
			// fades down once more, then the else branch ends immortality at full white.
			if (immortalTimer > 0.4f && fadeCounter % 2 == 0) {
				immortalTimer -= 2.0f * Time.deltaTime;
				foreach (SpriteRenderer renderer in _renderers) {
					renderer.color = new Color (1.0f, 1.0f, 1.0f, immortalTimer);
				}
			} else if (immortalTimer < 1.0f && fadeCounter % 2 != 0) {
				immortalTimer += 2.0f * Time.deltaTime;
				foreach (SpriteRenderer renderer in _renderers) {
					renderer.color = new Color (1.0f, 1.0f, 1.0f, immortalTimer);
				}
			} else if (fadeCounter < 6) {
				fadeCounter++;
			} else {
				immortal = false;
				immortalTimer = 1.0f;
				fadeCounter = 0;
				foreach (SpriteRenderer renderer in _renderers) {
					renderer.color = Color.white;
				}
			}
		}
	}

	void Die () {
		if (dead) {
			if (dieTimer > 0.0f) {
				dieTimer -= Time.deltaTime;
			} else {
				dead = false;
				dieTimer = 1.0f;
				IslandsManager.Instance.currentGameObject.EndGame (false);
			}
		}
	}

	public void OnPause () {
		_animator.speed = 0.0f;
	}

	public void OnResume () {
		_animator.speed = 1.0f;
	}

	public void Reset () {
		transform.position = startPos;
		_renderer.sprite = back;
		speed = startSpeed;
		_animator.speed = 1.0f;
		movingUp = true;
		deathParticles.Clear ();
		transform.localScale = Vector2.one;
	}

	/// <summary>
	/// Scale returns to 1 because a death shrank it to zero.
	/// </summary>
	public void OnContinue () {
		moving = true;
		game.walkSound.Play ();
		_animator.SetBool ("moving", moving);
		immortal = true;
		deathParticles.Clear ();
		transform.localScale = Vector2.one;
	}
}
