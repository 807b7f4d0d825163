/*
 * Drives one pooled enemy ship that flies toward the player's ship, fires bullets from a loaded
 * template and dies by explosion or by being pulled into the scope. InitData resets the enemy on
 * each use and must run before the update loops, since they read the references and flags it sets.
 * FixedUpdate moves the enemy, plays the death sequences and then deactivates it, and runs the
 * shot countdown. Collision callbacks start those sequences and update score, difficulty and the
 * comet button. Enemies share PM_GameManager state: the enemies list, the single shooter slot, the
 * last spawn side and the speed values.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

/// <summary>
/// Objects named "enemy" skip movement, button filling and placement, so only named copies act as
/// live enemies.
/// </summary>
public class PM_Enemy : MonoBehaviour 
{
    /// <summary>
    /// The body sprite chosen from these three decides which two colours its bullets can take.
    /// </summary>
    public Sprite spr1;
    public Sprite spr2;
    public Sprite spr3;
    public Sprite comButtonFinal;
    public Sprite comButtonFinalBg;

	/// <summary>
	/// Seconds left before the next shot; a large negative value ends the countdown at once.
	/// </summary>
	private float timeToShoot;

	/// <summary>
	/// Target fillAmount of the comet button that Update eases toward while fill is set.
	/// </summary>
	private float nextFillButton;
	/// <summary>
	/// Lerp parameter for that easing, growing by 10 per second, so it reaches 1 after about 0.1 s.
	/// </summary>
	private float timeFilling;

	/// <summary>
	/// Current speed; it starts high on entry and drops by 100 per second until it reaches
	/// globalSpeed.
	/// </summary>
	public float speed;
    public float globalSpeed;

    public float lastSpeed;

	/// <summary>
	/// The "sparks" child, detached during a scope pull-in and set back to null once it is
	/// returned.
	/// </summary>
	private GameObject sparksEnd;
	private GameObject explosion;
	private GameObject bullet;
	private GameObject ship;
	private GameObject cometButtonMain;
	private GameObject cometIcon;

	private SpriteRenderer shipRenderer;
	private PM_GameManager gameManager;

    /// <summary>
    /// Spawn side ids 1 to 6; it is filled once and keeps its order across reuse.
    /// </summary>
    private List<int> idPos = new List<int>();

	private Image cometButton; 

    public AudioClip fire;
    public AudioClip die;
    public AudioClip hole;

	public bool fill;

	private Animation tailAnim;

	private SpriteRenderer sprRen;

	private PM_Ship shipScript;

	/// <summary>
	/// Set by a hit; FixedUpdate waits for the explosion animation to end, then pools the enemy.
	/// </summary>
	public bool stop;
	/// <summary>
	/// Set when the enemy touches the scope; FixedUpdate then runs the sparks sequence.
	/// </summary>
	public bool stopScope;
    /// <summary>
    /// True during phase one of the scope sequence (sparks growing) and false during phase two
    /// (sparks shrinking).
    /// </summary>
    public bool scaleBig;

    /// <summary>
    /// Set when the first enemy in the list comes within two sprite widths of the ship; it may then
    /// fire whatever the shared shoot flag says.
    /// </summary>
    public bool close;

    /// <summary>
    /// True until the renderer is first seen by a camera; it blocks shooting and allows overlap
    /// respawns.
    /// </summary>
    public bool notSeen;

	// Use this for initialization
	void Start () 
    {
		InitData ();
	}

	void FixedUpdate ()
	{
		// Keeps running while the ship is hidden and its animation flag is off, so the death
		// sequences still end after the game stops.
		if (IslandsManager.Instance.currentGameObject.isRunning || (!shipRenderer.enabled && !shipScript.anim))
        {
			if (name != "enemy")
            {
			if (sprRen.enabled && !tailAnim.isPlaying) {
				tailAnim.Play ();
				}

            if (!stop && !stopScope)
				{
                    // Entry burst: speed 220 with globalSpeed 60 falls back to 60 after 1.6 s of
                    // physics steps.
                    if (speed > globalSpeed)
                    {
                        speed -= Time.deltaTime * 100;
                        // Translation is in local space, and SetEnemyPosition turns local left
                        // toward the ship.
                        transform.Translate(Vector3.left * speed * Time.deltaTime);
					}
					else
					{
                        transform.Translate(Vector3.left * globalSpeed * Time.deltaTime);
					}
				}
				else if (stop)
				{
					if (!explosion.GetComponent<Animation>().isPlaying)
					{
						// Removing from the list before deactivation keeps shooting checks that
						// use enemies[0] on live enemies.
						gameManager.enemies.Remove (gameObject);
						stop = false;
						gameObject.SetActive (false);
					}
				}
				else
				{
					if (sparksEnd == null)
					{
						// The sparks are moved under the game manager so they can grow while the
						// enemy scales to zero.
						sparksEnd = transform.Find ("sparks").gameObject;
						sparksEnd.GetComponent<SpriteRenderer> ().enabled = true;
						sparksEnd.transform.SetParent (gameManager.gameObject.transform);
						scaleBig = true;
						foreach (SpriteRenderer sprite in explosion.GetComponentsInChildren<SpriteRenderer>())
						{
							sprite.color = Color.black;
						}
					}

					// Each physics step below 0.9 starts fresh tweens, and the phase ends once the
					// sparks' scale passes 0.9.
					if (sparksEnd.transform.localScale.x <= 0.9f && scaleBig)
					{
						gameObject.transform.DOScale(Vector3.zero, 0.5f);
						sparksEnd.transform.DOScale (new Vector3 (1f, 1f, 1f), 0.5f);
						sparksEnd.transform.DORotate (new Vector3 (0, 0, -360), 0.5f);

					}
					else if (scaleBig)
					{
						scaleBig = false;
					}
					else
					{
						if (!scaleBig)
						{

							// Phase two: the sparks shrink and spin. Once their scale is at or
							// below 0.05, they go back under the ship, hidden, for its next pull-in,
							// and the ship returns to the pool.
							// scaleBig is set back to true first, so the next use starts at phase
							// one.
							if (sparksEnd.transform.localScale.x > 0.05f)
							{
								sparksEnd.transform.DOScale (new Vector3 (0f, 0f, 0f), 1f);
								sparksEnd.transform.DORotate (new Vector3 (0, 0, 2000), 1f);
							}
						}

						    // Only when both the phase flag and the scale test agree are the
						    // sparks reparented, so the pooled enemy still holds them for its next
						    // use.
						    if (!scaleBig && sparksEnd.transform.localScale.x <= 0.05f)
						    {
							    scaleBig = true;
							    sparksEnd.GetComponent<SpriteRenderer> ().enabled = false;
							    sparksEnd.transform.SetParent (transform, false);
							    sparksEnd.transform.localPosition = Vector3.zero;
							    sparksEnd = null;
							    gameManager.enemies.Remove (gameObject);
							    stop = false;
							    gameObject.SetActive (false);
						    }
					}
				}

               
				
				// Enemies that are exploding or being pulled in never shoot.
				if (!stop && !stopScope)
				{

                    // Only the enemy first in the list, and not the current shooter, can become
                    // close, and only while its countdown still runs.
                    if (!close && gameManager.enemyShooter != gameObject && timeToShoot > 0)
                    {
                        if ((Vector2.Distance(transform.position, ship.transform.position) <= sprRen.bounds.size.x * 2) && gameManager.enemies[0] == gameObject)
                        {
                            timeToShoot = -10000;
                            close = true;

                        }
                    }

					if (timeToShoot >= 0)
					{
						timeToShoot -= Time.deltaTime;
					}
					else if ((!gameManager.shoot && !close && gameManager.enemyShooter != gameObject) || close)
					{
						// A bullet that already has PM_Bullet has been fired, so this waits until
						// a fresh template is loaded.
						if (transform.childCount > 0 && bullet != null && bullet.GetComponent<PM_Bullet> () == null && shipRenderer.enabled && !explosion.GetComponent<Animation> ().isPlaying && !notSeen)
						{
							gameManager.enemyShooter = gameObject;
							gameManager.shoot = true;
							transform.Find ("gase").GetComponent<ParticleSystem> ().Play ();
                            // sound
                            if (GetComponent<AudioSource>())
                            {
                                GetComponent<AudioSource>().clip = fire;
                                GetComponent<AudioSource>().Play();
                            }
							// The clone becomes the next hidden, kinematic, collider-free loaded
							// round, and the current template is launched by enabling it and
							// adding PM_Bullet.
							GameObject clone = Instantiate(bullet);
							clone.GetComponent<Rigidbody2D> ().isKinematic = true;
							clone.GetComponent<Collider2D> ().enabled = false;
							clone.transform.SetParent (gameObject.transform);
							clone.transform.position = bullet.gameObject.transform.position;
							clone.transform.rotation = bullet.gameObject.transform.rotation;
							clone.GetComponent<SpriteRenderer> ().enabled = false;
							bullet.GetComponent<SpriteRenderer>().enabled = true;
							bullet.GetComponent<Rigidbody2D> ().isKinematic = true;
							bullet.GetComponent<Collider2D>().enabled = true;
							bullet.gameObject.AddComponent<PM_Bullet>();
							bullet = clone;   
                            clone.name = "bullet";
                            // The integer overload excludes the maximum, so a is 1 or 2 and picks
                            // one of the two colours that ChooseSprite pairs with the body sprite.
                            int a = Random.Range(1, 3);
                            if (GetComponent<SpriteRenderer>().sprite == spr1)
                            {
                                if (a == 1)
                                {
                                    bullet.GetComponent<SpriteRenderer>().color = Color.red;
                                    bullet.GetComponent<TrailRenderer>().material.SetColor("_Color", Color.red);
                                }
                                else
                                {
                                    bullet.GetComponent<SpriteRenderer>().color = Color.cyan;
                                    bullet.GetComponent<TrailRenderer>().material.SetColor("_Color", Color.cyan);
                                }
                            }
                            else if (GetComponent<SpriteRenderer>().sprite == spr2)
                            {
                                if (a == 1)
                                {
                                    bullet.GetComponent<SpriteRenderer>().color = Color.yellow;
                                    bullet.GetComponent<TrailRenderer>().material.SetColor("_Color", Color.yellow);
                                }
                                else
                                {
                                    bullet.GetComponent<SpriteRenderer>().color = Color.red;
                                    bullet.GetComponent<TrailRenderer>().material.SetColor("_Color", Color.red);
                                }
                            }
                            else
                            {
                                if (a == 1)
                                {
                                    bullet.GetComponent<SpriteRenderer>().color = Color.blue;
                                    bullet.GetComponent<TrailRenderer>().material.SetColor("_Color", Color.blue);
                                }
                                else
                                {
                                    bullet.GetComponent<SpriteRenderer>().color = Color.magenta;
                                    bullet.GetComponent<TrailRenderer>().material.SetColor("_Color", Color.magenta);
                                }
                            }

							// A shot reschedules the countdown from the current star rating.
							ChooseTimeToShoot ();
						}
					}
					else
					{
						// An expired countdown with the shot blocked by another shooter starts a
						// new countdown.
						ChooseTimeToShoot ();
					}
				}
			}
		}
		else if (!IslandsManager.Instance.currentGameObject.isRunning)
		{
			tailAnim.Stop ();
		}
	}

	void Update ()
	{
        if (IslandsManager.Instance.currentGameObject.isRunning || !shipRenderer.enabled)
		{
			if (name != "enemy")
			{
				// Because Lerp clamps t to 1, fillAmount reaches the target exactly, and the else
				// branch then clears the fill state.
				if (cometButton.fillAmount < nextFillButton && fill)
				{
					timeFilling += Time.deltaTime * 10;
					cometButton.fillAmount = Mathf.Lerp (cometButton.fillAmount, nextFillButton, timeFilling);

				}
				else
				{
					timeFilling = 0;
					fill = false;
				}
			}
		}
    }

    /// <summary>
    /// Picks one of three body sprites at equal odds and colours the given bullet with one of that
    /// sprite's two colours; the pairs must match those used when firing.
    /// </summary>
    Sprite ChooseSprite(GameObject bullet)
    {
        int a = Random.Range(1, 4);
        int b = Random.Range(1, 3);
        if (a == 1)
        {
            if (b == 1)
            {
                bullet.GetComponent<SpriteRenderer>().color = Color.red;
                bullet.GetComponent<TrailRenderer>().material.SetColor("_Color", Color.red);
            }
            else
            {
                bullet.GetComponent<SpriteRenderer>().color = Color.cyan;
                bullet.GetComponent<TrailRenderer>().material.SetColor("_Color", Color.cyan);
            }
            return spr1;
        }
        else if (a == 2)
        {
            if (b == 1)
            {
                bullet.GetComponent<SpriteRenderer>().color = Color.yellow;
                bullet.GetComponent<TrailRenderer>().material.SetColor("_Color", Color.yellow);
            }
            else
            {
                bullet.GetComponent<SpriteRenderer>().color = Color.red;
                bullet.GetComponent<TrailRenderer>().material.SetColor("_Color", Color.red);
            }
            return spr2;
        }
        else
        {
            if (b == 1)
            {
                bullet.GetComponent<SpriteRenderer>().color = Color.blue;
                bullet.GetComponent<TrailRenderer>().material.SetColor("_Color", Color.blue);
            }
            else
            {
                bullet.GetComponent<SpriteRenderer>().color = Color.magenta;
                bullet.GetComponent<TrailRenderer>().material.SetColor("_Color", Color.magenta);
            }
        }

        return spr3;
    }

	void OnTriggerEnter2D (Collider2D col)
	{
        // The stop guard keeps an enemy that is already exploding from a hit from being pulled in
        // as well.
        if (col.name.Contains("scope") && !stop)
		{
			var inputManager = GameObject.Find("ship").transform.Find ("dzialko").gameObject;
            inputManager.GetComponent<PM_InputManager>().scaleScope = true;
            // The input manager scales the scope to 0.1 below the scope's current x scale.
            inputManager.GetComponent<PM_InputManager>().scaleValue = col.gameObject.transform.localScale.x - 0.1f;
			
            transform.Find("tail").GetComponent<Animation>().Stop();

            foreach (SpriteRenderer sprite in transform.Find("tail").GetComponentsInChildren<SpriteRenderer>())
			{
				sprite.enabled = false;
			}
			
			GetComponent<SpriteRenderer>().enabled = false;
			// The enemy jumps to its "point" child so the explosion plays at that spot.
			transform.position = transform.Find ("point").transform.position;
			explosion.GetComponent<Animation>().Stop();
			explosion.GetComponent<Animation>().Play();
            // sound
            if (GetComponent<AudioSource>())
            {
                GetComponent<AudioSource>().clip = hole;
                GetComponent<AudioSource>().Play();
            }
            stopScope = true;
		}
		else if (col.name.Contains("bullet") || col.name.Contains("comet"))
		{
            // A comet kills on any contact; a bullet kills only if it has PM_Bullet with its
            // return flag set, and not during a pull-in or a running explosion.
            if (col.name == "comet" || (col.gameObject.GetComponent<PM_Bullet>() && col.gameObject.GetComponent<PM_Bullet>().GetReturnFlag() && !stopScope && !explosion.GetComponent<Animation> ().isPlaying))
            {
				GetComponent<SpriteRenderer>().enabled = false;
				explosion.GetComponent<Animation>().Stop();
				explosion.GetComponent<Animation>().Play();
                // sound
                if (GetComponent<AudioSource>())
                {
                    GetComponent<AudioSource>().clip = die;
                    GetComponent<AudioSource>().Play();
                }

                transform.Find("tail").GetComponent<Animation>().Stop();


                foreach (SpriteRenderer sprite in transform.Find("tail").GetComponentsInChildren<SpriteRenderer>())
                {
                    sprite.enabled = false;
                }

                gameManager.bullets.Remove(col.gameObject);

                stop = true;

                // Each kill by bullet or comet adds 70 points.
                IslandsManager.Instance.currentGameObject.ChangeScore(70);

                // Only bullets fill the comet button and change difficulty; comets do not.
                if (col.name.Contains("bullet"))
                {
                    // Each kill raises the target by 0.06; at 0.12 the button eases to 0.18. A
                    // full button instead swaps to its final sprites and plays its animation.
                    if (cometButton.fillAmount < 1)
                    {
                        nextFillButton = cometButton.fillAmount + 0.06f;
                        fill = true;
                        cometIcon.transform.DOPlay();

                    }
                    else
                    {
                        cometButton.sprite = comButtonFinalBg;
                        cometButtonMain.transform.Find("comButtonFrame").GetComponent<Image>().sprite = comButtonFinal;
                        cometButtonMain.transform.GetChild(0).transform.GetChild(0).GetComponent<Animation>().

                        Play();
                    }

                    // Stars and starsState are both rounded to the nearest half: stars 1.3 gives
                    // 1.5 against 1.2 giving 1.0, so one more enemy is allowed. This check runs
                    // before starsState is updated below.
                    if ((float)System.Math.Round((IslandsManager.Instance.currentGameObject.GetStars() * 2)) / 2 >
                    (float)System.Math.Round((GameObject.Find ("game").GetComponent<PM_GameManager>().starsState * 2)) / 2)
                    {
                        gameManager.maxEnemyCount++;
                    }

                    // Compared at one decimal: any rise in rating speeds up enemies by 1 and
                    // bullets by 0.5, and records the new rating.
                    if ((float)System.Math.Round(IslandsManager.Instance.currentGameObject.GetStars(), 1) > GameObject.Find ("game").GetComponent<PM_GameManager>().starsState)
                    {
                        gameManager.enemySpeed += 1;
                        globalSpeed = GameObject.Find("game").GetComponent<PM_GameManager>().enemySpeed;
                        gameManager.bulletSpeed += 0.5f;
                        gameManager.starsState = (float)System.Math.Round(IslandsManager.Instance.currentGameObject.GetStars(), 1);
                    }

                   

                    // A bullet that was in the scope gives back one count, never below zero.
                    if (GameObject.Find("dzialko").GetComponent<PM_InputManager>().countBullets > 0 && col.gameObject.GetComponent<PM_Bullet>().inScope)
                    {
                        GameObject.Find("dzialko").GetComponent<PM_InputManager>().countBullets--;
                    }

                   

                    gameManager.bullets.Remove(col.gameObject);
                    Destroy(col.gameObject);
                }
            }
		}
        else if (col.gameObject.name.Contains("enemyShip") && speed > (globalSpeed + 50) && (Vector2.Distance(gameObject.transform.position, ship.transform.position) > Vector2.Distance(col.gameObject.transform.position, ship.transform.position)) && notSeen )
        {
            SetEnemyPosition();
        }
	}

    void OnBecameVisible()
    {
        // From the first sighting on, the enemy may shoot and no longer respawns on overlap.
        notSeen = false;
    }

	/// <summary>
	/// Resets the enemy for a new life; Start calls it, and it is internal so a pool can call it on
	/// reuse.
	/// </summary>
	internal void InitData ()
	{
		speed = 200f;
		// Sparks that a restart left detached mid pull-in go back under the ship, hidden.
		if (sparksEnd != null)
		{
			sparksEnd.GetComponent<SpriteRenderer> ().enabled = false;
			sparksEnd.transform.SetParent (transform, false);
			sparksEnd.transform.localPosition = Vector3.zero;
		}
		sparksEnd = null;
		scaleBig = true;
		fill = false;
        notSeen = true;
		
		explosion = transform.Find ("explosion").gameObject;
		bullet = transform.Find ("bullet").gameObject;
		gameManager = GameObject.Find ("game").GetComponent<PM_GameManager>();
        globalSpeed = gameManager.enemySpeed;
		ship = GameObject.Find ("ship");
		shipScript = ship.GetComponent<PM_Ship>();
        close = false;
		timeFilling = 0;

		tailAnim = transform.Find ("tail").GetComponent<Animation> ();
		sprRen = GetComponent<SpriteRenderer>();

        // The list survives reuse, so it is filled only on the first call.
        if (idPos.Count == 0)
        {
            for (int i = 1; i < 7; i++)
            {
                idPos.Add(i);
            }
        }
		  
		cometButtonMain = GameObject.Find("cometButton");
		cometButton = cometButtonMain.GetComponent<Image>(); 

        // The sprite has to be set before SetEnemyPosition, which offsets by its width; the bullet
        // and ship references found above must also be ready.
        GetComponent<SpriteRenderer>().sprite = ChooseSprite(bullet);

		explosion.GetComponent<Animation> ().Stop ();
        if (name != "enemy")
        {
            SetEnemyPosition();
        }
			
		shipRenderer = GameObject.Find ("ship").GetComponent<SpriteRenderer> ();
		bullet = bullet.gameObject;
		// The integer overload with maximum 4 excluded gives a first delay of 3 s.
		timeToShoot = Random.Range(3,4);
		stop = false;
		stopScope = false;
        cometIcon = cometButtonMain.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        // Pulse to 0.8 and back, kept paused and alive for the DOPlay call on each bullet kill.
        cometIcon.transform.DOScale(0.8f, 0.25f).SetLoops(2, LoopType.Yoyo).SetAutoKill(false).Pause<Tweener>();
		GetComponent<SpriteRenderer>().enabled = true;
	}
	
	void OnBecameInvisible ()
	{
		// Leaving view while the game is stopped deactivates the enemy at once.
		if (!IslandsManager.Instance.currentGameObject.isRunning && name != "enemy")
		{
			stop = false;
			gameObject.SetActive (false);
        }
	}

	/// <summary>
	/// A higher star rating gives longer gaps between shots: 1.2 stars gives 3.5 to 5.0 s, and 2 or
	/// more gives 4.5 to 6.0 s.
	/// </summary>
	private void ChooseTimeToShoot ()
	{
		if (IslandsManager.Instance.currentGameObject.GetStars() < 0.5f)
		{
			timeToShoot = Random.Range (1.5f, 2.5f);
		}
		else if (IslandsManager.Instance.currentGameObject.GetStars() < 1.0f)
		{
			timeToShoot = Random.Range (2.0f, 3.5f);
		}
		else if (IslandsManager.Instance.currentGameObject.GetStars() < 1.5f)
		{
			timeToShoot = Random.Range (3.5f, 5.0f);
		}
		else if (IslandsManager.Instance.currentGameObject.GetStars() < 2.0f)
		{
			timeToShoot = Random.Range (4.0f, 5.5f);
		}
		else
		{
			timeToShoot = Random.Range (4.5f, 6.0f);
		}
	}

    /// <summary>
    /// Places the enemy just off screen on one of six sides and aims it at the ship. Sides: 1 above
    /// and left of the scope, 2 right, 3 below and left, 4 left, 5 above and right, 6 below and
    /// right.
    /// </summary>
    private void SetEnemyPosition()
    {
        bool condition = true;
        
            // Shuffles until the first id is allowed after the previous choice: the same side
            // never repeats, and, for example, after 4 the sides 1 and 3 are rejected too.
            do
            {
                idPos.Shuffle();
                switch (idPos[0])
                {
                    case 1:
                        if (gameManager.choosenId != 1 && gameManager.choosenId != 4)
                        {
                            condition = false;
                        }
                        break;
                    case 2:
                        if (gameManager.choosenId != 2 && gameManager.choosenId != 5 && gameManager.choosenId != 6)
                        {
                            condition = false;
                        }
                        break;
                    case 3:
                        if (gameManager.choosenId != 3 && gameManager.choosenId != 4)
                        {
                            condition = false;
                        }
                        break;
                    case 4:
                        if (gameManager.choosenId != 4 && gameManager.choosenId != 1 && gameManager.choosenId != 4)
                        {
                            condition = false;
                        }
                        break;
                    case 5:
                        if (gameManager.choosenId != 5 && gameManager.choosenId != 2)
                        {
                            condition = false;
                        }
                        break;
                    default:
                        if (gameManager.choosenId != 6 && gameManager.choosenId != 2)
                        {
                            condition = false;
                        }
                        break;
                }
            }
            while (condition);
        
        gameManager.choosenId = idPos[0];
        int randPosX;
        int randPosY;

        if (idPos[0] == 1)
        {
            randPosX = (int)Random.Range(Camera.main.transform.position.x - Camera.main.orthographicSize / 2 * Camera.main.aspect,
                Camera.main.transform.position.x - GameObject.Find("scope").GetComponent<SpriteRenderer>().bounds.size.x / 2);
            // Adding the sprite width puts the spawn point past the screen edge, and casting to
            // int truncates toward zero.
            randPosY = (int)(Camera.main.transform.position.y + Camera.main.orthographicSize + GetComponent<SpriteRenderer>().sprite.bounds.size.x);
        }
        else if (idPos[0] == 2)
        {
            randPosX = (int)(Camera.main.transform.position.x + Camera.main.orthographicSize * Camera.main.aspect + GetComponent<SpriteRenderer>().sprite.bounds.size.x);
            randPosY = (int)Random.Range(Camera.main.transform.position.y + Camera.main.orthographicSize * Camera.main.aspect/ 3,
                Camera.main.transform.position.y - Camera.main.orthographicSize / 3);
        }
        else if (idPos[0] == 3)
        {
            randPosX = (int)Random.Range(Camera.main.transform.position.x - Camera.main.orthographicSize / 2 * Camera.main.aspect,
                Camera.main.transform.position.x - GameObject.Find("scope").GetComponent<SpriteRenderer>().bounds.size.x/2);
            randPosY = (int)(Camera.main.transform.position.y - Camera.main.orthographicSize - GetComponent<SpriteRenderer>().sprite.bounds.size.x);
        }
        else if (idPos[0] == 4)
        {
            randPosX = (int)(Camera.main.transform.position.x - Camera.main.orthographicSize * Camera.main.aspect - GetComponent<SpriteRenderer>().sprite.bounds.size.x);
            randPosY = (int)Random.Range(Camera.main.transform.position.y + Camera.main.orthographicSize / 3,
                Camera.main.transform.position.y - Camera.main.orthographicSize / 3);
        }
        else if (idPos[0] == 5)
        {
            randPosX = (int)Random.Range(Camera.main.transform.position.x + GameObject.Find("scope").GetComponent<SpriteRenderer>().bounds.size.x,
                 Camera.main.transform.position.x + Camera.main.orthographicSize / 3 * Camera.main.aspect);
            randPosY = (int)(Camera.main.transform.position.y + Camera.main.orthographicSize + GetComponent<SpriteRenderer>().sprite.bounds.size.x);
        }
        else
        {
            randPosX = (int)Random.Range(Camera.main.transform.position.x + GameObject.Find("scope").GetComponent<SpriteRenderer>().bounds.size.x,
                Camera.main.transform.position.x + Camera.main.orthographicSize / 3 * Camera.main.aspect);
            randPosY = (int)(Camera.main.transform.position.y - Camera.main.orthographicSize - GetComponent<SpriteRenderer>().sprite.bounds.size.x);
        }

        transform.position = new Vector2(randPosX, randPosY);
        transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        GetComponent<Collider2D>().enabled = true;
        // The angle from the ship to the enemy, in radians times degrees per radian, makes local
        // +x point away from the ship, so moving left heads straight at it.
        float angleRadien = Mathf.Atan2((transform.position.y - ship.transform.position.y), (transform.position.x - ship.transform.position.x));
        float angleDegree = 57.295776f * angleRadien;
        transform.rotation = Quaternion.Euler(0.0f, 0.0f, angleDegree);
        // The loaded bullet template takes the same heading, so shots fly along the approach line.
        bullet.transform.rotation = transform.rotation;
        // Fresh entry burst; FixedUpdate decays it to globalSpeed.
        speed = 220f;
    }
}
