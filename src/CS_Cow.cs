/*
 * Drives a player character that bounces automatically off platforms and is steered left or right
 * by holding the pointer on either half of the screen. InitData must run before the first Update,
 * because it fetches the Rigidbody2D and the child used for the second landing ray, and it sets
 * the fall-death height. Update handles pausing, landing detection, death, input, scoring and the
 * difficulty ramp on the game manager. FixedUpdate turns the flags that Update sets into a jump
 * impulse and a horizontal velocity. JumpFromPlatform re-arms the jump and triggers effects and
 * sounds through PlayProperSound.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CS_Cow : MonoBehaviour
{
	internal int jumpCounter;

	public CS_GameManager gameManager;

	public Animator animCow;

	public ParticleSystem poofNose1;

	public ParticleSystem poofNose2;

	public ParticleSystem poofStuff;

	public Collider2D colCow;

	public List<AudioClip> audioPlatform;

	public AudioClip cowPoints;

	public AudioClip cowDie;

	public AudioClip cowStop;

	public AudioClip platformSuperJump;

	public AudioSource audioPlayCow;

	public AudioSource audioPlayCow2;

	public AudioSource audioPlayPlatform;

	public GameObject shieldCow;

	public Image buttonLeft;

	public Image buttonRight;

	internal bool jump;

	internal bool jumpSpecial;

	internal bool start;

	internal bool right;

	internal bool click;

	internal bool die;

	internal Rigidbody2D cowBody;

	private float jumpSpeed;

	private float jumpSpeedSpecial;

	private float speedX;

	private float deadPosition;

	private float difference;

	private float lastPosX;

	private float cowScore;

	public float cowWay;

	private bool onPlatform;

	private bool pause;

	private bool notMove;

	private Vector2 veloLast;

	private SpriteRenderer shieldCowSpriteRen;

	private GameObject cowBelly;

	private void Start()
	{
	}

	private void Update()
	{
		if (IslandsManager.Instance.currentGameObject.isGamePaused)
		{
			if (!pause)
			{
				// The velocity is stored only once per pause, so freezing does not overwrite it
				// with zero; it is restored on resume.
				veloLast = cowBody.velocity;
				cowBody.isKinematic = true;
				cowBody.velocity = Vector2.zero;
				pause = true;
			}
			return;
		}
		if (pause)
		{
			cowBody.isKinematic = false;
			GetComponent<Rigidbody2D>().velocity = veloLast;
			pause = false;
		}
		// A hit counts as a landing only on layer 11, within 25 units below, and while not rising.
		// The early return skips the rest of Update for that frame.
		RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position, -Vector2.up);
		bool landed = false;
		foreach (RaycastHit2D hit in hits)
		{
			if (hit.collider.gameObject.layer != 11)
			{
				continue;
			}
			if (Mathf.Abs(transform.position.y - hit.point.y) < 25f && cowBody.velocity.y <= 0f)
			{
				JumpFromPlatform(hit.collider.gameObject);
				landed = true;
				return;
			}
		}
		if (!landed)
		{
			// A second ray from the cowBelly child catches landings that the pivot ray misses.
			hits = Physics2D.RaycastAll(cowBelly.transform.position, -Vector2.up);
			foreach (RaycastHit2D hit in hits)
			{
				if (hit.collider.gameObject.layer == 11 && Mathf.Abs(cowBelly.transform.position.y - hit.point.y) < 25f && cowBody.velocity.y <= 0f)
				{
					JumpFromPlatform(hit.collider.gameObject);
					return;
				}
			}
		}
		// This does not return, so input and scoring still run during the frame the game ends.
		if (transform.position.y < deadPosition)
		{
			cowBody.isKinematic = true;
			cowBody.velocity = Vector2.zero;
			IslandsManager.Instance.currentGameObject.EndGame(false);
		}
		if (!IslandsManager.Instance.currentGameObject.IsOverPauseButton() && !die)
		{
			// The first press starts the game. Later holds choose a direction by comparing the
			// pointer with the camera centre. Holding left while past the camera's left edge sets
			// notMove, which stops leftward drift off-screen.
			if (Input.GetMouseButtonDown(0) && !start)
			{
				start = true;
				click = true;
				cowBody.isKinematic = false;
				GameObject.Find("start").GetComponent<Collider2D>().enabled = false;
				IslandsManager.Instance.currentGameObject.CanStartGame();
			}
			else if (Input.GetMouseButtonUp(0))
			{
				click = false;
			}
			else if (jump && Input.GetMouseButton(0))
			{
				click = true;
				if (Camera.main.ScreenToWorldPoint(Input.mousePosition).x >= Camera.main.transform.position.x)
				{
					right = true;
					notMove = false;
				}
				else
				{
					if (transform.position.x < Camera.main.transform.position.x - gameManager.cameraHalfWidth)
					{
						notMove = true;
					}
					else
					{
						notMove = false;
					}
					right = false;
				}
			}
		}
		if (start)
		{
			// Each rightward frame adds 1.5, and every time the total exceeds 2 it awards 2
			// points. Starting from 1.5, the totals run 3.0, 2.5, 2.0, 3.5, so three of every four
			// frames award.
			difference = transform.position.x - lastPosX;
			lastPosX = transform.position.x;
			if (difference > 0f)
			{
				cowScore += 1.5f;
				if (cowScore > 2f)
				{
					cowScore -= 2f;
					IslandsManager.Instance.currentGameObject.ChangeScore(2);
					// Alpha is 1 - cowWay/500, which fades the buttons to fully transparent after
					// 500 awards; then cowWay reaches 501 and the fading stops.
					if (cowWay <= 500f)
					{
						buttonLeft.color = new Color(1f, 1f, 1f, 1f - cowWay / 500f);
						buttonRight.color = new Color(1f, 1f, 1f, 1f - cowWay / 500f);
						cowWay += 1f;
					}
					// Every award speeds up the platforms, by twice as much when GetStars()
					// exceeds 1.
					if (IslandsManager.Instance.currentGameObject.GetStars() > 1f)
					{
						gameManager.speedPlatform += 0.2f;
						gameManager.speedPlatformMin += 0.2f;
						gameManager.speedPlatfromMax += 0.2f;
						gameManager.speedSpecialPlatform += 0.2f;
					}
					else
					{
						gameManager.speedPlatform += 0.1f;
						gameManager.speedPlatformMin += 0.1f;
						gameManager.speedPlatfromMax += 0.1f;
						gameManager.speedSpecialPlatform += 0.1f;
					}
					speedX += 1f;
					// The threshold is checked before subtracting, so these times can end slightly
					// below their limits.
					if (gameManager.timeSpawnMin > 0.001f)
					{
						gameManager.timeSpawnMin -= 0.00015f;
						gameManager.timeSpawnMax -= 0.00015f;
					}
					if (gameManager.timeSpecialMin > 0.1f)
					{
						gameManager.timeSpecialMin -= 0.001f;
						gameManager.timeSpecialMax -= 0.001f;
					}
					if (gameManager.timeForksMin > 8f)
					{
						gameManager.timeForksMin -= 0.001f;
						gameManager.timeForksMax -= 0.001f;
					}
					gameManager.speedForks += 0.01f;
				}
			}
		}
		// Gravity is stronger while falling than while rising.
		if (cowBody.velocity.y >= 0f)
		{
			cowBody.gravityScale = 2.5f;
		}
		else
		{
			cowBody.gravityScale = 3.5f;
		}
	}

	private void FixedUpdate()
	{
		if (IslandsManager.Instance.currentGameObject.isGamePaused)
		{
			return;
		}
		// jump is false only after JumpFromPlatform, so the impulse fires once per landing. It
		// uses the larger force after a special platform or in stop mode.
		if (!jump && start && !die)
		{
			jump = true;
			if (jumpSpecial || gameManager.stop)
			{
				cowBody.AddForce(Vector2.up * jumpSpeedSpecial * Time.fixedDeltaTime, ForceMode2D.Impulse);
				jumpSpecial = false;
			}
			else
			{
				cowBody.AddForce(Vector2.up * jumpSpeed * Time.fixedDeltaTime, ForceMode2D.Impulse);
			}
			animCow.Play("run");
		}
		// The horizontal speed is speedX times fixedDeltaTime. With the initial 30000 and a 0.02 s
		// step, that is 600 units per second. Flipping localScale.x turns the sprite to face the
		// direction of travel.
		if (click && !die)
		{
			if (!onPlatform)
			{
				if (right)
				{
					cowBody.velocity = new Vector2(speedX * Time.fixedDeltaTime, cowBody.velocity.y);
					if (base.transform.localScale.x < 0f)
					{
						base.transform.localScale = Vector3.one;
					}
				}
				else
				{
					if (notMove)
					{
						cowBody.velocity = new Vector2(0f, cowBody.velocity.y);
					}
					else
					{
						cowBody.velocity = new Vector2((0f - speedX) * Time.fixedDeltaTime, cowBody.velocity.y);
					}
					if (base.transform.localScale.x > 0f)
					{
						base.transform.localScale = new Vector3(-1f, 1f, 1f);
					}
				}
			}
			else if (notMove)
			{
				cowBody.velocity = new Vector2(0f, cowBody.velocity.y);
			}
		}
		else
		{
			// With no press, only horizontal motion stops and the bounce continues.
			cowBody.velocity = new Vector2(0f, cowBody.velocity.y);
		}
	}

	internal void InitData()
	{
		base.transform.position = GameObject.Find("startHeroPoint").transform.position;
		cowBody = GetComponent<Rigidbody2D>();
		colCow.enabled = true;
		cowBody.isKinematic = true;
		jumpSpeed = 90000f;
		jumpSpeedSpecial = 115000f;
		jump = false;
		start = false;
		right = true;
		click = false;
		die = false;
		onPlatform = false;
		jumpSpecial = false;
		notMove = false;
		speedX = 30000f;
		// The death height depends on aspect as well as orthographicSize, so it varies with screen
		// shape.
		deadPosition = Camera.main.transform.position.y - Camera.main.orthographicSize * Camera.main.aspect * 2.5f;
		lastPosX = base.transform.position.x;
		base.transform.eulerAngles = Vector3.zero;
		animCow.Play("idle");
		base.transform.localScale = Vector3.one;
		jumpCounter = 0;
		buttonLeft.color = new Color(1f, 1f, 1f, 1f);
		buttonRight.color = new Color(1f, 1f, 1f, 1f);
		cowWay = 0f;
		cowScore = 0f;
		cowBelly = transform.FindChild("cow_anim").FindChild("body").FindChild("head_0").gameObject;
	}

	/// <summary>
	/// Ids 0–2 are character sounds, which fall back to the second source when the first is busy.
	/// Ids 3–4 play only if the platform source is idle. Id 3 plays the first clip after Shuffle
	/// reorders the list.
	/// </summary>
	internal void PlayProperSound(int id)
	{
		if (id < 3)
		{
			if (!audioPlayCow.isPlaying)
			{
				switch (id)
				{
				case 0:
					audioPlayCow.PlayOneShot(cowPoints);
					break;
				case 1:
					audioPlayCow.PlayOneShot(cowStop);
					break;
				case 2:
					audioPlayCow.PlayOneShot(cowDie);
					break;
				}
			}
			else
			{
				switch (id)
				{
				case 0:
					audioPlayCow2.PlayOneShot(cowPoints);
					break;
				case 1:
					audioPlayCow2.PlayOneShot(cowStop);
					break;
				case 2:
					audioPlayCow2.PlayOneShot(cowDie);
					break;
				}
			}
		}
		else if (!audioPlayPlatform.isPlaying)
		{
			switch (id)
			{
			case 3:
				audioPlatform.Shuffle();
				audioPlayPlatform.PlayOneShot(audioPlatform[0]);
				break;
			case 4:
				audioPlayPlatform.PlayOneShot(platformSuperJump);
				break;
			}
		}
	}

	internal void PoofTheStuff(Vector2 pos)
	{
		poofStuff.transform.position = pos;
		poofStuff.gameObject.SetActive(value: true);
		poofStuff.Play();
	}

	/// <summary>
	/// Acting only while jump is true ignores repeat hits during a single landing. Zeroing the
	/// velocity keeps each bounce the same height. The platform dips 25 units and returns over two
	/// 0.1 s yoyo loops. In stop mode, the first three landings count up: counts 1 and 2 fade icons
	/// 0 and 1, and every later landing calls MovePlatform. The collider's object must carry
	/// CS_Stuff.
	/// </summary>
	internal void JumpFromPlatform(GameObject col)
	{
		if (jump)
		{
			jump = false;
			cowBody.velocity = Vector2.zero;
			col.transform.DOMoveY(col.transform.position.y - 25f, 0.1f).SetLoops(2, LoopType.Yoyo);
			if (gameManager.stop)
			{
				if (jumpCounter < 3)
				{
					if (jumpCounter > 0)
					{
						gameManager.stopIcons[jumpCounter - 1].DOFade(0f, 1f);
					}
					jumpCounter++;
				}
				else
				{
					gameManager.MovePlatform();
				}
			}
			if (!poofNose1.isPlaying)
			{
				poofNose1.Play();
				poofNose2.Play();
			}
			if (col.gameObject.GetComponent<CS_Stuff>().special || gameManager.stop)
			{
				jumpSpecial = true;
				if (!audioPlayPlatform.isPlaying)
				{
					PlayProperSound(4);
				}
			}
			else if (!audioPlayPlatform.isPlaying)
			{
				PlayProperSound(3);
			}
		}
	}
}
