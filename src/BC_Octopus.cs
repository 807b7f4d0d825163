/*
 * Controls the player character of a climbing round. Update ends the game when the character drops
 * below the camera's lower edge, counts down the death, shield and mouth-animation timers, and
 * awards score for new height. Wall collisions bounce it sideways, and some barrier collisions
 * kill it unless the shield is up. InitData has to run before play, because it fetches the
 * Animator, shield child and particle system that Update, BumpX and the collision handler use.
 * Each timer follows one pattern: a positive value counts down, the first frame at or below zero
 * runs its action once, and the value is then set to -20 so the "> -10" branch stays skipped.
 */
using UnityEngine;
using DG.Tweening;

public class BC_Octopus : MonoBehaviour
{

	public BC_GameManager gameManager;

	//particle on start
	[HideInInspector]
	internal ParticleSystem particleBubble;

	//timer for play animation bumping
	[HideInInspector]
	internal float timerForEnd;

	private Animator octoAnim;

	public float cameraSizeY;

	public float lastPosY;

	public float difference;

	[HideInInspector]
	internal bool shieldProtection = false;

	public float timeForShield;

	private GameObject shield;

	public float additionalValue;

	public float animTimerMouth;

	void Start()
	{
	}

	void Update()
	{	
		if (IslandsManager.Instance.currentGameObject.isGameStarted)
		{
		
			// The camera's y minus its orthographic size is the bottom edge of the view. The
			// kinematic check keeps this from firing while the body is still kinematic, as
			// InitData and a deadly barrier hit both leave it.
			if (transform.position.y < Camera.main.transform.position.y - cameraSizeY && !GetComponent<Rigidbody2D>().isKinematic)
			{
				IslandsManager.Instance.currentGameObject.EndGame(false);
				gameObject.SetActive(false);
				
				GetComponent<AudioSource>().PlayOneShot(gameManager.clipEnd);

			}
		
		
			
			//if timerForEnd has some value - play anim death and bump up
			if (timerForEnd > 0)
				timerForEnd -= Time.deltaTime;
			else if (timerForEnd > -10)
			{	
			
				// Reached on the first frame after the 1.5 s countdown started by a deadly barrier
				// hit. InitData leaves the timer at -20, so this does not fire at the start of a
				// round.
				IslandsManager.Instance.currentGameObject.EndGame(false);
				
				//octo is dead once and forever =D
				timerForEnd = -20;
			}



			//score counting
			if (lastPosY < transform.position.y)
			{
				// lastPosY keeps the highest y reached, so falling and then climbing back to an
				// old height earns nothing.
				difference = transform.position.y - lastPosY;
				lastPosY = transform.position.y;
			} else
			{
				difference = 0;
			}
			
			if (difference > 0)
			{
				// One point per frame that sets a new height, however far the character rose in
				// that frame.
				IslandsManager.Instance.currentGameObject.ChangeScore(1);
			}



			if (timeForShield > 0)
				timeForShield -= Time.deltaTime;
			else if (timeForShield > -10)
			{
				// ShieldActivate sets timeForShield to 10, so the shield lasts 10 s of
				// started-game time.
				ShieldDeactivate();
				
				//to make this undone
				timeForShield = -20;
			}


			//for play animation of biting
			if (animTimerMouth > 0)
				animTimerMouth -= Time.deltaTime;
			else if (animTimerMouth > -10)
			{
				// Undoes BumpX's mouth pose 0.5 s after the bump: layer 1 gets weight 0 again, and
				// speedChanger, which BumpX lowered to 0.1, goes back to 1.
				octoAnim.SetLayerWeight(1, 0.0f);
				
				//to make this undone
				animTimerMouth = -20;

				//for replaying
				octoAnim.SetFloat("speedChanger", 1f);
			}
		}
	}

	//bumping
	void OnCollisionEnter2D(Collision2D col)
	{
		// Walls are matched by an object name containing "wall". additionalValue grows by 1.5 per
		// hit while under 300, so it tops out at exactly 300 after 200 hits, making BumpX's
		// sideways speed range from 500 to 800.
		if (col.gameObject.name.Contains("wall"))
		{
			if (additionalValue < 300)
				additionalValue += 1.5f;
			
			BumpX();
			gameManager.Bump(true);
			
			//deactivate possibility of using super-jump
			gameManager.showSuperJump = false;
			gameManager.touchCounter = 0;
			
			gameManager.audioOcto.PlayOneShot(gameManager.clipWall);

			// Pulses the scale to 1.1 and back, two yoyo loops of 0.3 s each.
			transform.DOScale (new Vector3 (1.1f, 1.1f, 1.1f), 0.3f).SetLoops (2, LoopType.Yoyo);

		} else if (col.gameObject.GetComponent<BC_Barrier>())
		{
			//if octo hits one of... 
			if (col.gameObject.GetComponent<BC_Barrier>().idBarrier < 2 || (col.gameObject.GetComponent<BC_Barrier>().idBarrier > 3 && col.gameObject.GetComponent<BC_Barrier>().idBarrier < 7))
			{
				//... then if octo wasn't protected by the shield
				if (!shieldProtection)
				{
					// Ids below 2 and ids 4 to 6 are deadly; ids 2, 3 and 7 or higher do nothing
					// here. Without the shield, the body is made kinematic so physics stops moving
					// it, the death animation plays, and 4 bubbles are emitted, with EndGame
					// following through timerForEnd.
					timerForEnd = 1.5f;
					
					GetComponent<AudioSource>().PlayOneShot(gameManager.clipEnd);
					
					GetComponent<Rigidbody2D>().isKinematic = true;
					GetComponent<Animator>().Play("death");
					particleBubble.Emit(4);
					
				} else //bump
				{
					//deactivate possibility of using super-jump
					gameManager.showSuperJump = false;
					gameManager.touchCounter = 0;
					
					// With the shield up, a deadly barrier only pushes the character sideways,
					// without raising additionalValue or calling gameManager.Bump.
					BumpX();
				}
			}
		}
	}

	//init of game
	internal void InitData()
	{
		gameObject.SetActive(true);

		// The last line of this method overwrites this with the start point's height, so scoring
		// counts from there.
		lastPosY = -20000;

		timeForShield = -20;

		//move octo in start position
		transform.position = GameObject.Find("startPoint").transform.position;
		
		//save camera borders 
		cameraSizeY = Camera.main.orthographicSize;
		
		Camera.main.transform.position = GameObject.Find("cameraStart").transform.position;

		GetComponent<Rigidbody2D>().isKinematic = true;
		
		GetComponent<Animator>().Play("idle");

		// The shield child is found by name. ShieldActivate and ShieldDeactivate use this field,
		// so they need InitData to have run first.
		shield = transform.FindChild("shieldOcto").gameObject;
		shield.SetActive(false);
		shieldProtection = false;

		additionalValue = 0;
		
		animTimerMouth = -20;
		octoAnim = GetComponent<Animator>();
		octoAnim.SetLayerWeight(1, 0.0f);
		octoAnim.SetFloat("speedChanger", 1f);
		// Stops running scale and rotation tweens so that none of them overrides the reset
		// rotation and scale that follow.
		transform.DOKill();
		transform.eulerAngles = Vector3.zero;

		particleBubble = GetComponent<ParticleSystem>();
		particleBubble.Clear();

		transform.DOKill();
		transform.localScale = Vector3.one;

		timerForEnd = -20f;
		
		lastPosY = transform.position.y;
	}

	internal void ShieldActivate()
	{
		// Calling this again while the shield is active restarts the 10 s timer. The DOKill calls
		// drop the previous fade and fill tweens before new ones start.
		timeForShield = 10;

		shield.SetActive(true);
		shield.GetComponent<SpriteRenderer>().DOKill ();
		shield.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
		// The sprite fades over timeForShield + 11 = 21 s, so it is not fully transparent when
		// Update hides it at 10 s.
		shield.GetComponent<SpriteRenderer>().DOFade(0, timeForShield + 11);


		gameManager.shieldTimer.SetActive(true);
		gameManager.shieldTimer.transform.FindChild("timer_front").GetComponent<UnityEngine.UI.Image>().DOKill ();
		gameManager.shieldTimer.transform.FindChild("timer_front").GetComponent<UnityEngine.UI.Image>().fillAmount = 1;
		// The UI fill drains from 1 to 0 over the same 10 s as the shield timer.
		gameManager.shieldTimer.transform.FindChild("timer_front").GetComponent<UnityEngine.UI.Image>().DOFillAmount(0, timeForShield);

		shieldProtection = true;

		shield.GetComponent<Animator>().Play("shield");

		//play sound
		gameManager.audioOcto.PlayOneShot(gameManager.clipShield);
	}

	/// <summary>
	/// Called only from Update, when timeForShield runs out.
	/// </summary>
	private void ShieldDeactivate()
	{
		shieldProtection = false;

		gameManager.shieldTimer.SetActive(false);
		
		shield.SetActive(false);

	}

	//function for velocity
	private void BumpX()
	{
		// Pushes the character toward the camera's centre. Left of centre gives velX = 500 +
		// additionalValue and a -8 degree tilt; right of centre gives the mirror. Example:
		// additionalValue 30 on the right side gives velX = -530.
		if (transform.position.x < Camera.main.transform.position.x)
		{
			gameManager.velX = 500 + additionalValue;
			transform.DORotate(new Vector3(0, 0, -8), 0.35f);
		} else
		{
			gameManager.velX = -500 - additionalValue;
			transform.DORotate(new Vector3(0, 0, 8), 0.35f);
		}
		
		// Shows the mouth layer and slows speedChanger for 0.5 s; Update restores both when
		// animTimerMouth runs out.
		octoAnim.Play("other_mouth", octoAnim.GetLayerIndex("Mouth"));

		octoAnim.SetLayerWeight(1, 1.0f);

		animTimerMouth = 0.5f;

		octoAnim.SetFloat("speedChanger", 0.1f);
		
		octoAnim.Play("idle");
	}
	
}
