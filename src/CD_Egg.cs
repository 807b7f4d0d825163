/*
 * Runs one falling egg in the catching game. SetIdSprite picks the egg type, and then InitData
 * finds the scene objects, sets the sprite, points value and a random tilt, and works out the
 * constants used later. Each frame, Update freezes or restores the Rigidbody2D around pauses,
 * keeps a shadow under the egg on either the tray or the ground line, and casts rays down to hand
 * the egg to a CD_Nest. OnCollisionEnter2D bounces the egg off the tray, a mask or the ceiling,
 * advancing a crack counter that swaps sprites. When the counter runs out, or the egg hits the
 * ground, the egg breaks: it moves from the manager's eggs list to eggsBroken and RemoveLifes is
 * called.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CD_Egg : MonoBehaviour 
{
	/// <summary>
	/// Shadow object that Update moves and scales under the egg; it is hidden once the egg breaks.
	/// </summary>
	public GameObject shadow;

	public Sprite eggSpr;
	public Sprite eggGoodSpr;
	public Sprite eggBadSpr;

	public Sprite eggSprBroken;
	public Sprite eggBrokenBadSpr;

	/// <summary>
	/// Crack-stage sprites indexed by breakCounter, so each list needs at least three entries
	/// (indices 0 to 2).
	/// </summary>
	public List<Sprite> eggBrokenSprites;
	public List<Sprite> eggGolgBrokenSprites;
	public List<Sprite> eggBadBrokenSprites;

	GameObject cock; 
	GameObject trayRight;
	GameObject trayLeft;
	GameObject tray;

	Collider2D cockTrayCollider;

	/// <summary>
	/// After Shuffle, the first element picks a clockwise or counter-clockwise tilt or spin.
	/// </summary>
	int[] randomizer = new int[]{0,1};

	/// <summary>
	/// Points for catching this egg: set by egg type in InitData, then lowered by 10 per bounce
	/// while above 20.
	/// </summary>
	internal int scoreMax;

	CD_GameManager gameManager;

	Rigidbody2D eggRigidBody;
	/// <summary>
	/// Velocity saved when a pause begins, so it can be restored when play resumes.
	/// </summary>
	Vector2 velocityBeforePause;

	Sprite eggSprite;

	SpriteRenderer shadowSprite;

	AudioSource audioSource;

	float camAspect;
	float ortoSize;
	float camPosX;

	float velMaxX;
	float velMinX;
	float velMinY;

	float camPosY;
	float shadowUpLength;

	/// <summary>
	/// Shadow scale for this frame, taken from the egg's height through the line held in a and b.
	/// </summary>
	float newScale;

	//y = ax + b
	float a;
	float b;

	float controlLeft;
	float controlRight;
	float controlY;

	/// <summary>
	/// Negative curve factor for the tray bounce, -400 divided by the squared tray width, so
	/// horizontal bounce speed grows with distance from leftPoint.
	/// </summary>
	float aParabolPlus;

	float aParabolMinus;

	float addForceX;

	/// <summary>
	/// Half the egg sprite's width, used to keep the shadow on the tray only when the whole egg is
	/// over it.
	/// </summary>
	float eggWidth;

	int idSpr;//0-prosto, 1-zolota, 2-nezjdana

	/// <summary>
	/// Hit counter; it starts at -2, and reaching 3 on a tray hit breaks the egg. Gold and bad eggs
	/// add an extra step per hit.
	/// </summary>
	int breakCounter;

	bool pause;
	/// <summary>
	/// Set once the egg has broken, so that resuming from a pause does not turn physics back on.
	/// </summary>
	bool broken;

	void Start () 
	{
		
	}
	

	/// <summary>
	/// Freezes the egg while the game is paused, or stopped after it has started, and otherwise
	/// places the shadow, fades it at the side limits and checks for nest catches.
	/// </summary>
	void Update () 
	{
		if (IslandsManager.Instance.currentGameObject.isGamePaused || (!IslandsManager.Instance.currentGameObject.isRunning && IslandsManager.Instance.currentGameObject.isGameStarted))
		{
			if (!pause)
			{
				// Only the first paused frame saves the velocity; pause stops later frames from
				// overwriting it with zero.
				velocityBeforePause = eggRigidBody.velocity;
				eggRigidBody.velocity = Vector2.zero;
				eggRigidBody.isKinematic = true;
				pause = true;
			}
		}
		else
		{
			if (pause)
			{
				eggRigidBody.velocity = velocityBeforePause;
				if (!broken)
					eggRigidBody.isKinematic = false;
				pause = false;
			}

			if (shadow.activeSelf)
			{
				// A shadow faded below 0.05 alpha is left where it is until it fades back in.
				if (shadow.GetComponent<SpriteRenderer> ().color.a >= 0.05f) 
				{
					
					// The tray's leftPoint and rightPoint swap sides when the cock is mirrored
					// (negative x scale), so each facing checks the range between them in its own
					// order.
					if ((gameManager.cock.transform.localScale.x > 0 
						&& (shadow.transform.position.x < trayRight.transform.position.x - eggWidth && 
							shadow.transform.position.x > trayLeft.transform.position.x + eggWidth))
						||
						(gameManager.cock.transform.localScale.x < 0
							&& shadow.transform.position.x > trayRight.transform.position.x + eggWidth && 
							shadow.transform.position.x < trayLeft.transform.position.x - eggWidth))
					{
						// Changing layer fades the shadow out and back to 0.6 alpha, so the jump
						// between tray and ground is hidden.
						if ((shadow.GetComponent<SpriteRenderer> ()).sortingLayerName != "Default") {
							((shadow.GetComponent<SpriteRenderer> ()).sortingOrder) = 6;
							(shadow.GetComponent<SpriteRenderer> ()).sortingLayerName = "Default";
							shadow.GetComponent<SpriteRenderer>().DOFade (0, 0.1f);
							shadow.GetComponent<SpriteRenderer>().DOFade (0.6f, 0.1f).SetDelay(0.1f);
						}
							

						shadow.transform.position = new Vector2 (transform.position.x, tray.transform.position.y);
					}
					else
					{
						if ((shadow.GetComponent<SpriteRenderer> ()).sortingLayerName != "Background") {
							(shadow.GetComponent<SpriteRenderer> ()).sortingOrder = 6;
							(shadow.GetComponent<SpriteRenderer> ()).sortingLayerName = "Background";
							shadow.GetComponent<SpriteRenderer>().DOFade (0, 0.5f);
							shadow.GetComponent<SpriteRenderer>().DOFade (0.6f, 0.5f).SetDelay(0.1f);
						}
							
							
						shadow.transform.position = new Vector2 (transform.position.x, gameManager.eggShadowPosY);
					}
						


					shadow.transform.eulerAngles = Vector3.zero;

					// The line hits scale 0.1 at camera height and 0.2 at eggShadowPosY. Example:
					// with camPosY 0 and eggShadowPosY -4, a is -40 and b is 4; an egg at y -4
					// gives |(-4-4)/-40| = 0.2.
					newScale = Mathf.Abs((transform.position.y - b) / a);

					shadow.transform.localScale = new Vector2 (newScale, newScale);
				}
			}

			// Past either control point the shadow fades out. Inside them it fades back in, unless
			// the egg is broken or its counter has run out.
			if(transform.position.x < controlLeft || transform.position.x > controlRight)
			{
				shadow.GetComponent<SpriteRenderer>().DOFade (0, 0.5f);
			}
			else if (shadow.GetComponent<SpriteRenderer> ().color.a < 0.05f && breakCounter < 3 && !broken) 
			{
				shadow.GetComponent<SpriteRenderer>().DOFade (0.6f, 0.5f);
			}


			// The 2.5 gravity set by a tray bounce only lasts while the egg rises; once it falls,
			// the manager's gravity is used again.
			if (eggRigidBody.velocity.y < 0 && eggRigidBody.gravityScale > 2)
				eggRigidBody.gravityScale = gameManager.gravityScale;

			if (eggRigidBody.velocity.y < 0)
			{
				// Below raycastDownControl only colliders named with nest1 can catch; between the
				// two controls only nest2 can. The first match ends the search.
				if (transform.position.y < gameManager.raycastDownControl)
				{
					RaycastHit2D[] hit;
					hit = Physics2D.RaycastAll (transform.position, -Vector2.up);
					foreach (RaycastHit2D rayhit in hit) 
					{
						if (rayhit.collider.name.Contains ("nest1"))
						{
							rayhit.collider.gameObject.GetComponent<CD_Nest>().CatchTheEgg (gameObject.GetComponent<Collider2D>());
							break;
						}
					}
				}
				else if (transform.position.y < gameManager.raycastUpControl)
				{
					RaycastHit2D[] hit;
					hit = Physics2D.RaycastAll (transform.position, -Vector2.up);
					foreach (RaycastHit2D rayhit in hit) 
					{
						if (rayhit.collider.name.Contains ("nest2"))
						{
							rayhit.collider.gameObject.GetComponent<CD_Nest>().CatchTheEgg (gameObject.GetComponent<Collider2D>());
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Must run after SetIdSprite, because the sprite and scoreMax are chosen from idSpr here. It
	/// also resets the state, so a reused egg starts fresh.
	/// </summary>
	internal void InitData()
	{
		gameManager = GameObject.Find ("game").GetComponent<CD_GameManager> ();

		eggRigidBody = GetComponent<Rigidbody2D> ();
		eggRigidBody.isKinematic = false;
		eggRigidBody.gravityScale = gameManager.gravityScale;

		tray = GameObject.Find ("tray");
		GetComponent<Collider2D> ().enabled = true;
		pause = false;
		// Starting at -2 gives two extra tray hits before the crack sprites start counting up from
		// index 0.
		breakCounter = -2;

		cock = GameObject.Find ("cock");
		cockTrayCollider = cock.transform.FindChild ("tray").GetComponent<Collider2D> ();
		transform.parent = gameManager.gameObject.transform;
		transform.localScale = Vector3.one * 1.5f;
		// Kills any running fade and sets full opacity, because a broken egg is left faded out.
		GetComponent<SpriteRenderer> ().DOKill();
		GetComponent<SpriteRenderer> ().color = new Color (1f, 1f, 1f, 1f);
		broken = false;

		velMaxX = 1000; 
		velMinX = 600;

		controlLeft = GameObject.Find ("controlEggLeft").transform.position.x;
		controlRight = GameObject.Find ("controlEggRight").transform.position.x;
		controlY = GameObject.Find ("nest1l_front").transform.position.y;

		audioSource = GetComponent<AudioSource> ();

		eggWidth = GetComponent<SpriteRenderer> ().bounds.size.x/2;

		trayLeft = cock.transform.FindChild("tray").FindChild("leftPoint").gameObject;
		trayRight = cock.transform.FindChild("tray").FindChild("rightPoint").gameObject;

		shadow.SetActive (true);
		shadowSprite = shadow.GetComponent<SpriteRenderer> ();
		// The shadow starts invisible and at zero scale, then fades in to 0.6 alpha.
		shadowSprite.color = new Color (1, 1, 1, 0f);
		shadow.transform.localScale = Vector2.zero;
		shadowSprite.DOFade (0.6f, 0.5f);

		randomizer.Shuffle ();

		// Random.Range with ints leaves out the max, so the start tilt is 30 to 179 degrees or
		// -180 to -31.
		if (randomizer [0] == 0)
			transform.eulerAngles = new Vector3 (0, 0, Random.Range (30, 180));
		else
			transform.eulerAngles = new Vector3 (0, 0, Random.Range (-180, -30));

		// idSpr 0 is worth 100, 1 is worth 200, and any other value is worth 80.
		if (idSpr == 0)
		{
			GetComponent<SpriteRenderer> ().sprite = eggSpr;
			scoreMax = 100;
		}
		else if (idSpr == 1)
		{
			GetComponent<SpriteRenderer> ().sprite = eggGoodSpr;
			scoreMax = 200;
		}
		else
		{
			GetComponent<SpriteRenderer> ().sprite = eggBadSpr;
			scoreMax = 80;
		}


		GetComponent<SpriteRenderer> ().sortingOrder = 9;

		camAspect = Camera.main.aspect;
		ortoSize = Camera.main.orthographicSize;
		camPosX = Camera.main.transform.position.x;
		camPosY = Camera.main.transform.position.y;

		shadowUpLength = camPosY + ortoSize - gameManager.eggShadowPosY;

		//y = ax + b;

		a = (camPosY - gameManager.eggShadowPosY) / -0.1f;
		b = camPosY - 0.1f * a;

		aParabolPlus = (velMinX - velMaxX) / ( (trayRight.transform.position.x - trayLeft.transform.position.x) * (trayRight.transform.position.x - trayLeft.transform.position.x));

		aParabolMinus = (velMinX - velMaxX) / ((trayLeft.transform.position.x - trayRight.transform.position.x) * (trayLeft.transform.position.x - trayRight.transform.position.x));


		// Eggs pass through each other; the egg's own collider is skipped.
		foreach (GameObject egg in gameManager.eggs) 
		{	
			if (egg != gameObject)
				Physics2D.IgnoreCollision (egg.GetComponent<Collider2D>(), GetComponent<Collider2D> ());
		}
	}

	void OnCollisionEnter2D(Collision2D col)
	{



		// The ground breaks the egg at once, whatever breakCounter holds.
		if (col.gameObject.name == "ground")
		{
			shadow.SetActive (false);
			broken = true;
			eggRigidBody.isKinematic = true;
			GetComponent<Collider2D> ().enabled = false;

			transform.rotation = new Quaternion (0, 0, 0, 0);

			if (idSpr == 0 || idSpr == 1)
				GetComponent<SpriteRenderer> ().sprite = eggSprBroken;
			else 
			{
				GetComponent<SpriteRenderer> ().sprite = eggBrokenBadSpr;
				// A broken bad egg turns on the manager's badEggMode, plays the what animation and
				// sound, and tints the running sprites green.
				gameManager.badEggMode = true;
				gameManager.ShowTips ();
				gameManager.cockAnimRun.Play ("what");
				gameManager.cockBadEggAudio.Play ();
				foreach (SpriteRenderer sprite in gameManager.cockRunSprites)
				{
					sprite.DOColor (new Color (0.25f, 0.45f, 0.2f, 1f), 0.5f);
				}
			}



			GetComponent<SpriteRenderer> ().sortingOrder = 1;


			gameManager.eggs.Remove (gameObject);
			gameManager.eggsBroken.Add (gameObject);

			gameManager.RemoveLifes ();

			// With no eggs left, and if timeForEgg is below timeToCreateEgg - 1, timeForEgg is
			// raised to timeToCreateEgg.
			if (gameManager.eggs.Count == 0 && gameManager.timeForEgg < gameManager.timeToCreateEgg - 1)
				gameManager.timeForEgg = gameManager.timeToCreateEgg;
			
			transform.DOKill ();
			transform.rotation = new Quaternion (0, 0, 0, 0);
			if (!gameManager.groundAudio.isPlaying)
				gameManager.groundAudio.Play ();

			// The broken egg stays visible for 3 seconds, then fades out over 1 second.
			gameObject.GetComponent<SpriteRenderer> ().DOFade (0,1).SetDelay (3f);
		}
		else if (col.gameObject.name.Contains("egg"))
		{
			Physics2D.IgnoreCollision (col.gameObject.GetComponent<Collider2D>(), GetComponent<Collider2D> ());
		}
		else if (col.gameObject.name.Contains("tray"))
		{
			// Raises gravity for the rise after the bounce; Update lowers it again once the egg
			// falls.
			if (eggRigidBody.gravityScale < 2)
				eggRigidBody.gravityScale = 2.5f;
			breakCounter++;

			if (breakCounter < 3) 
			{
				float velX = eggRigidBody.velocity.x;
				float velY = eggRigidBody.velocity.y;
				var contactPoint = col.contacts [0].point;


				if (cock.transform.localScale.x > 0) 
				{
					if (contactPoint.x > col.transform.position.x)
						addForceX = 50;
					else
						addForceX = 90;

					// This works out to -aParabolPlus*(dx)^2 + addForceX, with dx the distance
					// from leftPoint. Example: facing right, contact at rightPoint past the tray
					// centre gives 400+50 = 450, and velY = 1000-450+300 = 850, which becomes 1190
					// after the 1.4 boost.
					velX = velMaxX - (aParabolPlus * (contactPoint.x - trayLeft.transform.position.x) * (contactPoint.x - trayLeft.transform.position.x) + velMaxX) + addForceX;

					if (velX < 0)
						velX = -velX;

					if (contactPoint.x > col.transform.position.x)
						velY = velMaxX - Mathf.Abs (velX) + 300;
					else
						velY = velMaxX - Mathf.Abs (velX) + 500;

					if (gameManager.cockAnimRun.GetCurrentAnimatorStateInfo (0).IsName ("run"))
					{
						velX += 20;
						velY += 10;
					}
				} 
				else 
				{
					// When mirrored, the distance is still taken from leftPoint, and the result is
					// forced negative below so the egg goes left.
					if (contactPoint.x < col.transform.position.x)
						addForceX = 150;
					else
						addForceX = 200;
				
					velX = velMaxX - (aParabolPlus * (contactPoint.x - trayLeft.transform.position.x) * (contactPoint.x - trayLeft.transform.position.x) + velMaxX) + addForceX;

					if (contactPoint.x < col.transform.position.x)
						velY = velMaxX - Mathf.Abs (velX) + 300;
					else
						velY = velMaxX - Mathf.Abs (velX) + 500;

					if (gameManager.cockAnimRun.GetCurrentAnimatorStateInfo (0).IsName ("run"))
					{
						velX += 20;
						velY += 10;
					}
						
					if (velX > 0)
						velX = -velX;
				}

				velY *= 1.4f;
				eggRigidBody.velocity = new Vector2 (velX, velY);

				if (!gameManager.cockAudio.isPlaying)
				{
					gameManager.cockAudio.Play ();
				}

				if (scoreMax > 20)
					scoreMax -= 10;
				
				// A value of -1 here (the first tray hit from the -2 start) shows stage 0. Higher
				// values show their own stage, and gold or bad eggs skip a step. With tray hits
				// only, a plain egg breaks on the fifth hit, a gold one on the fourth and a bad
				// one on the third.
				if (breakCounter > -1) 
				{
					if (idSpr == 0 && breakCounter < 3) 
					{
						GetComponent<SpriteRenderer> ().sprite = eggBrokenSprites [breakCounter];
					} 
					else if (idSpr == 1 && breakCounter < 3)
					{
						GetComponent<SpriteRenderer> ().sprite = eggGolgBrokenSprites [breakCounter];
						breakCounter++;
					}
					else if (breakCounter < 3)
					{
						GetComponent<SpriteRenderer> ().sprite = eggBadBrokenSprites [breakCounter];
						breakCounter++;
					}
					else
					{
						
					}
				}
				else 
				{
					if (idSpr == 0) 
					{
						GetComponent<SpriteRenderer> ().sprite = eggBrokenSprites [0];
					} 
					else if (idSpr == 1)
					{
						GetComponent<SpriteRenderer> ().sprite = eggGolgBrokenSprites [0];
					}
					else
					{
						GetComponent<SpriteRenderer> ().sprite = eggBadBrokenSprites [0];
						breakCounter++;
					}
				}
			} 
			else 
			{
				// The counter ran out: physics stops, the egg is broken and it stays on the tray.
				eggRigidBody.isKinematic = true;
				GetComponent<Collider2D> ().enabled = false;
				eggRigidBody.velocity = Vector2.zero;
				transform.DOKill ();

				if (idSpr == 0 || idSpr == 1)
					GetComponent<SpriteRenderer> ().sprite = eggSprBroken;
				else 
				{
					GetComponent<SpriteRenderer> ().sprite = eggBrokenBadSpr;
					gameManager.badEggMode = true;
					gameManager.ShowTips ();
					gameManager.cockAnimRun.Play ("what");
					gameManager.cockBadEggAudio.Play ();
					foreach (SpriteRenderer sprite in gameManager.cockRunSprites)
					{
						sprite.DOColor (new Color (0.25f, 0.45f, 0.2f, 1f), 0.5f);
					}
				}

				shadow.SetActive (false);

				GetComponent<SpriteRenderer> ().sortingOrder = 20;

				gameManager.eggs.Remove (gameObject);
				gameManager.eggsBroken.Add (gameObject);

				gameManager.RemoveLifes ();

				if (gameManager.eggs.Count == 0 && gameManager.timeForEgg < gameManager.timeToCreateEgg - 1)
					gameManager.timeForEgg = gameManager.timeToCreateEgg;
				transform.rotation = new Quaternion (0, 0, 0, 0);

				// The egg is parented to the tray so it moves with it, then placed on the tray's
				// position.
				transform.SetParent(col.gameObject.transform, false);
				transform.position = gameManager.cock.transform.FindChild("tray").transform.position;

				if (!gameManager.groundAudio.isPlaying)
					gameManager.groundAudio.Play ();

				GetComponent<SpriteRenderer>().DOFade (0, 1);
			}
		}
		else if (col.gameObject.name.Contains("maska"))
		{
			float velX = eggRigidBody.velocity.x;
			float velY = eggRigidBody.velocity.y;
			breakCounter++;

			// The mask sends the egg sideways at 200 to 399 units in its current direction. If the
			// egg is rising faster than 100, it also gets a small downward speed.
			if (eggRigidBody.velocity.x > 0)
			{
				velX = Random.Range (200, 400);
			}
			else if (eggRigidBody.velocity.x <= 0)
			{
				velX = Random.Range (-400, -200);
			}
			if (eggRigidBody.velocity.y > 100)
			{
				velY = Random.Range (-5, -50);
			}
				

				eggRigidBody.velocity = new Vector2 (velX, velY);
				if (scoreMax > 20)
					scoreMax -= 10;
				
				if (breakCounter > -1) 
				{
				if (idSpr == 0 && breakCounter < 3) 
					{
					GetComponent<SpriteRenderer> ().sprite = eggBrokenSprites [breakCounter];
					} 
				else if (idSpr == 1 && breakCounter < 3)
				{
					GetComponent<SpriteRenderer> ().sprite = eggGolgBrokenSprites [breakCounter];
					breakCounter++;
				}
				else if (breakCounter < 3)
				{
					GetComponent<SpriteRenderer> ().sprite = eggBadBrokenSprites [breakCounter];
					breakCounter++;
				}
				else
				{

				}
				}
				else 
				{
				if (idSpr == 0) 
					{
					GetComponent<SpriteRenderer> ().sprite = eggBrokenSprites [0];
					} 
				else if (idSpr == 1)
				{
					GetComponent<SpriteRenderer> ().sprite = eggGolgBrokenSprites [0];
				}
				else
					{
						GetComponent<SpriteRenderer> ().sprite = eggBadBrokenSprites [0];
						breakCounter++;
					}
				}
		}
		else if (col.gameObject.name.Contains("ceiling"))
		{
			float velX = eggRigidBody.velocity.x;
			// The ceiling keeps the horizontal speed and sends the egg down at 50.
			float velY = -50;
			breakCounter++;

			eggRigidBody.velocity = new Vector2 (velX, velY);
			if (scoreMax > 20)
				scoreMax -= 10;
				
			if (breakCounter > -1) 
			{
				if (idSpr == 0 && breakCounter < 3) 
				{
					GetComponent<SpriteRenderer> ().sprite = eggBrokenSprites [breakCounter];
				} 
				else if (idSpr == 1 && breakCounter < 3)
				{
					GetComponent<SpriteRenderer> ().sprite = eggGolgBrokenSprites [breakCounter];
					breakCounter++;
				}
				else if (breakCounter < 3)
				{
					GetComponent<SpriteRenderer> ().sprite = eggBadBrokenSprites [breakCounter];
					breakCounter++;
				}
				else
				{

				}
			}
			else 
			{
				if (idSpr == 0) 
				{
					GetComponent<SpriteRenderer> ().sprite = eggBrokenSprites [0];
				} 
				else if (idSpr == 1)
				{
					GetComponent<SpriteRenderer> ().sprite = eggGolgBrokenSprites [0];
				}
				else
				{
					GetComponent<SpriteRenderer> ().sprite = eggBadBrokenSprites [0];
					breakCounter++;
				}
			}
		}

		// After any non-ground hit, an egg that is still whole gets a new random spin of 30 to 399
		// degrees, in either direction, over 0.5 to 1.5 seconds.
		if (!col.gameObject.name.Contains ("ground") && breakCounter < 3) 
		{
			transform.DOKill ();

			randomizer.Shuffle ();

			if (randomizer [0] == 0)
				transform.DORotate(new Vector3 (0, 0, Random.Range (30, 400)), Random.Range (0.5f, 1.5f));
			else
				transform.DORotate(new Vector3 (0, 0, Random.Range (-400, -30)), Random.Range (0.5f, 1.5f));
		}
	}

	internal void SetIdSprite(int id)
	{
		// Above 6000 points every egg is a bad egg, whatever id is asked for.
		if (IslandsManager.Instance.currentGameObject.GetScore() > 6000)
			idSpr = 2;
		else
			idSpr = id;		
			
	}

	internal int GetIdSprite()
	{
		return idSpr;
	}
}
