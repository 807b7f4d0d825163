/*
 * Controls one dodo in a two-lane runner minigame. It switches between a full-size "dodo" child
 * and a "dodo_small" child, and each child has its own Animator. While the minigame runs, Update
 * calls these steps in a fixed order: jump timing, run-animation speed, the small dodo's distance
 * countdown, the death sequence, sound, the spawn timer and the hurt flash. Die counts the dead
 * dodos in this dodo's lane (game.dodosUp or game.dodosDown). When that count reaches three, it
 * stops the other lane and ends the game. Otherwise, the next dodo in the lane's array inherits
 * the big "dodo" child.
 */
using UnityEngine;
using DG.Tweening;
using static Minigame;

public class DODO_Dodo : MonoBehaviour {

	#region Properties
	public DODO_GameController game;
	public DODO_PlantsController plants;
	public int id;

	public bool jumping;
	public bool moving;
	public bool small;
	public bool up;
	public bool justSpawned = false;
	public float speed;

	public AudioClip jumpClip;
	public AudioClip runClip;
	public AudioClip deathClip;
	public AudioClip smallJumpClip;

	/// <summary>
	/// -100 means there is no pending jump. HandleDistance only counts down values above it, and it
	/// sets the value back to -100 when the jump fires.
	/// </summary>
	public float distanceToJump = -100;
	public float offset;

	/// <summary>
	/// Each timer's default is restored when its sequence finishes, and also in Reset.
	/// </summary>
	private float jumpTimer = 0.2f;
	private float deadTimer = 0.4f;
	private float hurtTimer = 0.3f;
	private float colliderTimer = 1;
	private AudioSource _audioSource;

	private float animationSpeed;

	private float stars;

	private bool dead;
	private bool hurt;

	private int fadeCounter = 0;

	#endregion

	public AudioSource DodoAudioSource {
		get { return _audioSource; }
	}

	public bool Dead {
		get { return dead; }
		set { dead = value; }
	}

	public bool Hurt {
		get { return hurt; }
		set { hurt = value; }
	}

	public float DeadTimer {
		get { return deadTimer; }
		set { deadTimer = value; }
	}

	public float HurtTimer {
		get { return hurtTimer; }
		set { hurtTimer = value; }
	}

	public float ColliderTimer {
		get { return colliderTimer; }
		set { colliderTimer = value; }
	}

	void Awake() {
		_audioSource = GetComponent<AudioSource>();
	}

	/// <summary>
	/// Registers the audio source with the manager so the manager can stop it. Both body variants
	/// start their idle animation at normal speed.
	/// </summary>
	void Start ()
	{
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(_audioSource, ManagedItemBehaviour.Stop);

		if (!this.small) {
			transform.FindChild("dodo").GetComponent<Animator>().speed = 1;
			transform.FindChild("dodo").GetComponent<Animator>().Play("idle");
		} else if (this.small) {
			transform.FindChild("dodo_small").GetComponent<Animator>().speed = 1;
			transform.FindChild("dodo_small").GetComponent<Animator>().Play("idle");
		}
	}

	void Update ()
	{
		// Keeps the animator at speed 1 before the game starts, because UpdateRunAnimationSpeed
		// may have left a different value.
		if (!IslandsManager.Instance.currentGameObject.isGameStarted) {
			if (!this.small) {
				if (transform.FindChild("dodo").GetComponent<Animator>().speed != 1) {
					transform.FindChild("dodo").GetComponent<Animator>().speed = 1;
				}
			} else {
				if (transform.FindChild("dodo_small").GetComponent<Animator>().speed != 1) {
					transform.FindChild("dodo_small").GetComponent<Animator>().speed = 1;
				}
			}
		}

		if (IslandsManager.Instance.currentGameObject.isRunning) {
			this.stars = IslandsManager.Instance.currentGameObject.GetStars();

			HandleJumping();
			UpdateRunAnimationSpeed();
			HandleDistance();
			HandleDeath();
			HandleSounds();
			HandleCollider();
			HurtFade();
		}
	}

	/// <summary>
	/// A big dodo keeps the "jumping" animator flag for 0.2 seconds and then clears it. A small
	/// dodo plays its jump clip once and clears its pending distance in the same frame. Because
	/// this runs before HandleDistance, a jump that HandleDistance triggers is played on the next
	/// frame.
	/// </summary>
	void HandleJumping() {
		if (jumping) {
			if (!small) {
				if (transform.FindChild("dodo")) {
					if (jumpTimer > 0) {
						jumpTimer -= Time.deltaTime;
					} else {
						jumpTimer = 0.2f;
						jumping = false;
						transform.FindChild("dodo").GetComponent<Animator>().SetBool("jumping", jumping);
					}
				}
			} else if (small) {
				transform.FindChild("dodo_small").GetComponent<Animator>().Play("jump");
				_audioSource.clip = smallJumpClip;
				_audioSource.Play();
				jumping = false;
				distanceToJump = -100;
			}
		}

		// At game end, every jump is cancelled so the dodo does not hang in a jump pose.
		if (game.endGame) {
			if (!small) {
				if (transform.FindChild("dodo")) {
					jumping = false;
					transform.FindChild("dodo").GetComponent<Animator>().SetBool("jumping", jumping);
				}
			} else if (small) {
				transform.FindChild("dodo_small").GetComponent<Animator>().Play("idle");
				jumping = false;
			}
		}
	}

	/// <summary>
	/// Runs as three stages driven by deadTimer, which starts at 0.4. Stage one decrements the
	/// timer and then clamps it to exactly 0.2, which makes the equality test match on the next
	/// frame. Stage two hands the big body over once and then drops the timer below 0.2. Stage
	/// three counts down to 0, then hides the "death" child, stops the audio and restores 0.4.
	/// </summary>
	void HandleDeath() {
		if (!small && dead) {
			if (transform.FindChild("death").gameObject.activeSelf) {
				if (deadTimer > 0.2f) {
					deadTimer -= Time.deltaTime;
					deadTimer = 0.2f;
				} else if (deadTimer == 0.2f) {
					if (up && !game.endGame) {
						if (transform.FindChild("dodo")) {
							// The next dodo in the lane takes over the big body. It hides its own
							// small sprite, reparents this dodo's "dodo" child and grows it from
							// half scale to full with DOTween.
							DODO_Dodo otherDodo = game.dodosUp[id + 1];
							
							otherDodo.small = false;
							otherDodo.transform.FindChild("dodo_small").gameObject.SetActive(false);
							transform.FindChild("dodo").parent = otherDodo.transform;
							otherDodo.transform.FindChild("dodo").localScale = new Vector3(0.5f, 0.5f, 0.5f);
							otherDodo.transform.FindChild("dodo").localPosition = Vector3.zero;
							otherDodo.transform.FindChild("dodo").gameObject.SetActive(true);
							otherDodo.transform.FindChild("dodo").DOScale(1f, 0.5f);
							
							game.bigDodoUp = otherDodo;
							// Starts the one-second countdown in HandleCollider for the new
							// leader.
							game.bigDodoUp.justSpawned = true;
							game.bigDodoUp.transform.FindChild("dodo").GetComponent<Animator>().SetBool("jumping", game.bigDodoUp.jumping);
							game.bigDodoUp.transform.FindChild("dodo").GetComponent<Animator>().SetBool("moving", game.bigDodoUp.moving);
							game.bigDodoUp.transform.FindChild("dodo").GetComponent<Animator>().Play("run");
						}
					} else if (!up && !game.endGame) {
						if (transform.FindChild("dodo")) {
							DODO_Dodo otherDodo = game.dodosDown[id + 1];
							
							otherDodo.small = false;
							otherDodo.transform.FindChild("dodo_small").gameObject.SetActive(false);
							transform.FindChild("dodo").parent = otherDodo.transform;
							otherDodo.transform.FindChild("dodo").localScale = new Vector3(0.5f, 0.5f, 0.5f);
							otherDodo.transform.FindChild("dodo").localPosition = Vector3.zero;
							otherDodo.transform.FindChild("dodo").gameObject.SetActive(true);
							// The lower lane grows the body over 1 second, compared with 0.5
							// seconds in the upper lane.
							otherDodo.transform.FindChild("dodo").DOScale(1f, 1f);
							
							game.bigDodoDown = otherDodo;
							game.bigDodoDown.justSpawned = true;
							game.bigDodoDown.transform.FindChild("dodo").GetComponent<Animator>().SetBool("jumping", game.bigDodoDown.jumping);
							game.bigDodoDown.transform.FindChild("dodo").GetComponent<Animator>().SetBool("moving", game.bigDodoDown.moving);
							game.bigDodoDown.transform.FindChild("dodo").GetComponent<Animator>().Play("run");
						}
					} else {
						if (transform.FindChild("dodo")) {
							transform.FindChild("dodo").gameObject.SetActive(false);
						}
					}

					deadTimer -= Time.deltaTime;
				} else {
					if (deadTimer > 0) {
						deadTimer -= Time.deltaTime;
					} else {
						deadTimer = 0.4f;
						transform.FindChild("death").gameObject.SetActive(false);
						_audioSource.Stop();
					}
				}
			}
		}
	}

	/// <summary>
	/// The decrement is scaled by Time.deltaTime * 60, so it equals the per-frame amount at 60 fps.
	/// Example: a distance of 20 with plants.speed 5 at 1/60 s loses 5.35 per frame, giving 14.65,
	/// 9.3, 3.95 and then -1.4. The jump therefore fires on the fifth frame.
	/// </summary>
	void HandleDistance() {
		if (small && !jumping) {
			if (distanceToJump > -100 && !dead) {
				if (distanceToJump > 0) {
					distanceToJump -= Mathf.Abs((plants.speed * 1.07f) * Time.deltaTime * 60);
				} else {
					jumping = true;
					distanceToJump = -100;
				}
			}
		}
	}

	void HandleCollider() {
		if (justSpawned) {
			if (colliderTimer > 0) {
				colliderTimer -= Time.deltaTime;
			} else {
				justSpawned = false;
				colliderTimer = 1;
			}
		}
	}

	/// <summary>
	/// Only the first matching branch of the chain runs. Audio is disabled once no visible body
	/// remains and nothing is playing. A visible small body stops a leftover run loop. A moving big
	/// body starts the looping run clip.
	/// </summary>
	void HandleSounds() {
		if (!transform.FindChild("dodo") && transform.FindChild("dodo_small") && !transform.FindChild("dodo_small").gameObject.activeSelf && !_audioSource.isPlaying) {
			_audioSource.enabled = false;
		} else if (transform.FindChild("dodo_small") && transform.FindChild("dodo_small").gameObject.activeSelf && _audioSource.clip == runClip) {
			_audioSource.enabled = true;
			_audioSource.loop = false;
			_audioSource.Stop();
		} else if (!transform.FindChild("dodo") && !transform.FindChild("dodo_small") && !_audioSource.isPlaying) {
			_audioSource.enabled = false;
		} else if (transform.FindChild("dodo") && !_audioSource.isPlaying && moving) {
			_audioSource.enabled = true;
			_audioSource.loop = true;
			// Pitch follows game.speed, so a speed of 10 gives a pitch of 1.
			_audioSource.pitch = game.speed / 10;
			_audioSource.clip = runClip;
			_audioSource.Play();
		}

		if (_audioSource.clip != runClip && !_audioSource.isPlaying && moving && !this.small && _audioSource.enabled) {
			_audioSource.loop = true;
			_audioSource.pitch = game.speed / 10;
			_audioSource.clip = runClip;
			_audioSource.Play();
		}

		// This runs every frame so the running sound keeps tracking game.speed changes.
		if (_audioSource.clip == runClip) {
			_audioSource.pitch = game.speed / 10;
		}
	}

	/// <summary>
	/// The animator speed is speed / 5, so a speed of 5 plays the run at normal rate.
	/// </summary>
	void UpdateRunAnimationSpeed() {
		if (moving && !jumping) {
			animationSpeed = speed / 5;

			if (!small && !dead) {
				transform.FindChild("dodo").GetComponent<Animator>().SetFloat("speed", animationSpeed);
			} else if (small && !dead) {
				transform.FindChild("dodo_small").GetComponent<Animator>().SetFloat("speed", animationSpeed);
			}
		}

		if (!small && !dead) {
			if (transform.FindChild("dodo")) {
				// Maps the star count to three animator levels: below 1 gives 0, from 1 up to but
				// not including 2 gives 1, and anything higher gives 2. For example, 1.5 stars
				// gives level 1.
				if(stars < 1) {
					transform.FindChild("dodo").GetComponent<Animator>().SetInteger("stars", 0);
				} else if(stars >= 1 && stars < 2) {
					transform.FindChild("dodo").GetComponent<Animator>().SetInteger("stars", 1);
				} else {
					transform.FindChild("dodo").GetComponent<Animator>().SetInteger("stars", 2);
				}
			}
		}
	}

	/// <summary>
	/// The dead flag guards against a second call. Because it is set before counting, this dodo is
	/// included in the lane count.
	/// </summary>
	public void Die() {
		if (!dead) {
			dead = true;
			
			if (up) {
				int upCounter = 0;
				
				foreach (DODO_Dodo dodo in game.dodosUp) {
					if (dodo.dead) {
						upCounter++;
					}
				}
				
				if (upCounter == 3) {
					moving = false;
					
					foreach (DODO_Dodo dodo in game.dodosDown) {
						dodo.moving = false;
						
						if (dodo.small) {
							dodo.transform.FindChild("dodo_small").GetComponent<Animator>().Play("idle");
						} else if (!dodo.small) {
							if (dodo.transform.FindChild("dodo")) {
								dodo.transform.FindChild("dodo").GetComponent<Animator>().SetBool("moving", moving);
							}
						}
					}
					
					game.speed = 0;
					game.endGame = true;
				} else {
					// Surviving dodos are flagged as hurt by fixed array slots. Two deaths flag
					// slot 2; one death flags slots 1 and 2.
					if (upCounter == 2) {
						game.dodosUp[2].hurt = true;
					} else if (upCounter == 1) {
						game.dodosUp[1].hurt = true;
						game.dodosUp[2].hurt = true;
					}
				}
			} else {
				int downCounter = 0;
				
				foreach (DODO_Dodo dodo in game.dodosDown) {
					if (dodo.dead) {
						downCounter++;
					}
				}
				
				if (downCounter == 3) {
					moving = false;
					
					foreach (DODO_Dodo dodo in game.dodosUp) {
						dodo.moving = false;

						if (dodo.small) {
							dodo.transform.FindChild("dodo_small").GetComponent<Animator>().Play("idle");
						} else if (!dodo.small) {
							if (dodo.transform.FindChild("dodo")) {
								dodo.transform.FindChild("dodo").GetComponent<Animator>().SetBool("moving", moving);
							}
						}
					}
					
					game.speed = 0;
					game.endGame = true;
				} else {
					if (downCounter == 2) {
						game.dodosDown[2].hurt = true;
					} else if (downCounter == 1) {
						game.dodosDown[1].hurt = true;
						game.dodosDown[2].hurt = true;
					}
				}
			}
			
			// Plays the death animation and the non-looping death clip at pitch 1. This replaces
			// any run loop that was playing.
			transform.FindChild("death").gameObject.SetActive(true);
			transform.FindChild("death").GetComponent<Animator>().Play("death");
			_audioSource.loop = false;
			_audioSource.pitch = 1;
			_audioSource.clip = deathClip;
			_audioSource.Play();
		}
	}

	/// <summary>
	/// fadeCounter runs through phases 0, 1 and 2. Even phases lower HurtTimer from 0.3 to 0, with
	/// alpha = 2·t + 0.4, going from 1 to 0.4. The odd phase raises it back, with alpha = 1 − 2·t,
	/// also going from 1 to 0.4. At 0.15 both formulas give 0.7. After phase 2, full opacity is
	/// restored and the counters reset.
	/// </summary>
	void HurtFade() {
		if (hurt) {
			if (HurtTimer > 0 && fadeCounter%2 == 0) {
				HurtTimer -= Time.deltaTime;

				ChangeColor(new Color(1, 1, 1, (HurtTimer*2) + 0.4f), transform);
			} else if (HurtTimer < 0.3f && fadeCounter%2 != 0) {
				HurtTimer += Time.deltaTime;
				
				ChangeColor(new Color(1, 1, 1, 1 - (HurtTimer*2)), transform);
			} else if (fadeCounter < 2) {
				fadeCounter++;
			} else {
				hurt = false;
				HurtTimer = 0.3f;
				fadeCounter = 0;
				
				ChangeColor(new Color(1, 1, 1, 1), transform);
			}
		}
	}

	/// <summary>
	/// Recurses through every descendant and tints each SpriteRenderer it finds. The transform that
	/// is passed in is not tinted itself.
	/// </summary>
	void ChangeColor(Color newColor, Transform t) {
		if (t.childCount > 0) {
			foreach (Transform child in t) {
				if (child.GetComponent<SpriteRenderer>()) {
					child.GetComponent<SpriteRenderer>().color = newColor; 
				}

				ChangeColor(newColor, child);
			}
		}
	}

	/// <summary>
	/// Re-enables the audio source, because HandleSounds may have disabled it.
	/// </summary>
	public void Reset() {
		this.jumpTimer = 0.2f;
		this.deadTimer = 0.4f;
		this.HurtTimer = 0.3f;
		this.distanceToJump = -100;

		this.jumping = false;
		this.moving = false;
		this.dead = false;

		_audioSource.enabled = true;
		_audioSource.Stop();
	}

}
