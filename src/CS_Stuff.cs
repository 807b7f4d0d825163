/*
 * Drives one pooled scene object whose behaviour depends on id: 0 scrolls as a platform, 1 is the
 * forks, 3 gives 300 points when the hero touches it, and 4 starts the manager's pause on contact.
 * It reads speeds and the stop flag from the CS_GameManager on the object named game and writes
 * back to it: platforms leave its list, forks request a special platform, and pickups reset its
 * spawn timers. For platforms, InitData must run before Update, since it caches the sprite
 * renderer and sets speed and the special state.
 */
using UnityEngine;
using DG.Tweening;
using GamePack;
using static Minigame;

public class CS_Stuff : MonoBehaviour 
{
	public Sprite sprNormaln;
	public Sprite sprSpecial;

	/// <summary>
	/// With stop set, the object is never retired off screen. forStart also does this for platforms
	/// and leaves their sprite alone.
	/// </summary>
	public bool stop;
	public bool forStart;

	public int id;

	/// <summary>
	/// Set by InitData when the manager's special timer had run out. Such a platform moves at
	/// speedSpecialPlatform and keeps the special sprite.
	/// </summary>
	internal bool special;

	private CS_GameManager gameManager;
	private GameObject hero;
	private CS_Cow heroScript;
	private SpriteRenderer sprRen;

	private float width;
	private float speed;

	public bool platform;
	/// <summary>
	/// Makes the forks' special-platform request fire only once per placement.
	/// </summary>
	public bool specialPlatformsForForks;

	void Start () 
	{
		gameManager = GameObject.Find("game").GetComponent<CS_GameManager>();
		width = GetComponent<Collider2D>().bounds.size.x;
		hero = GameObject.Find("hero");
		speed = Random.Range(gameManager.speedPlatformMin, gameManager.speedPlatfromMax);
		heroScript = hero.GetComponent<CS_Cow>();
	}

	void Update () 
	{
        if (!IslandsManager.Instance.currentGameObject.isGamePaused)
        {
            if (gameManager.cowScrpit.start && this.gameObject.activeSelf)
            {
                if (id == 0)
                {
                    if (!stop)
                    {
                        // A platform more than its own width past the left edge is retired. Its
                        // poof child is dropped from the manager's list and hidden, then the
                        // platform is removed from the list and deactivated.
                        if (transform.position.x < Camera.main.transform.position.x - gameManager.cameraHalfWidth - width &&
                            !forStart)
                        {
                            if (transform.childCount > 0)
                            {
                                gameManager.poofs.Remove(transform.GetChild(0).gameObject);
                                transform.GetChild(0).gameObject.SetActive(false);
                                transform.DetachChildren();
                            }
                            gameManager.platforms.Remove(gameObject);
                            gameObject.SetActive(false);
                        }
                    }
                    if (special)
                    {
                        transform.Translate(Vector2.left * gameManager.speedSpecialPlatform * Time.deltaTime);
                    }
                    else
                    {
                        transform.Translate(Vector2.left * speed * Time.deltaTime);
                    }
                    // While the manager's pause is on, every ordinary platform shows the special
                    // sprite; afterwards, non-special platforms switch back.
                    if (!stop && !forStart)
                    {
                        if (!gameManager.stop)
                        {
                            if (sprRen.sprite != sprNormaln)
                            {
                                if (!special)
                                {
                                    sprRen.sprite = sprNormaln;
                                }
                            }
                        }
                        else
                        {
                            if (sprRen.sprite != sprSpecial)
                            {
                                sprRen.sprite = sprSpecial;
                            }
                        }
                    }
                }
                else if (id == 1)
                {
                    if (!gameManager.stop)
                    {
                        // The forks wait until they are left of the camera's right edge, then move
                        // at speedForks. On entering view they set the special timer to -1 and
                        // flag the manager, so its next spawn goes to band 2 and becomes special.
                        if (transform.position.x < Camera.main.transform.position.x + (Camera.main.orthographicSize *
                                                                                       Camera.main.aspect))
                        {
                            transform.Translate(Vector2.left * gameManager.speedForks * Time.deltaTime);
                            if (!specialPlatformsForForks)
                            {
                                gameManager.timeToSpawnSpecialPlatform = -1;
                                gameManager.specialPlatformForForks = true;
                                specialPlatformsForForks = true;
                            }
                        }
                    }
                    if (!stop)
                    {
                        // Hidden once two widths past the left edge; the manager places the forks
                        // again later.
                        if (transform.position.x < Camera.main.transform.position.x - gameManager.cameraHalfWidth -
                            width * 2)
                        {
                            gameObject.SetActive(false);
                        }
                    }


                }
            }
        }
    }

	/// <summary>
	/// Looks up the manager, hero and width again, so the object is ready even if this is called
	/// before Start.
	/// </summary>
	internal void InitData(Vector2 pos)
	{
		gameManager = GameObject.Find("game").GetComponent<CS_GameManager>();
		width = GetComponent<Collider2D>().bounds.size.x;
		hero = GameObject.Find("hero");
		special = false;
		specialPlatformsForForks = false;

		sprRen = GetComponent<SpriteRenderer>();

		if (id == 0)
		{
			transform.DOScale(Vector3.one, 0.1f);
			// The physics engine ignores contacts between the hero's collider and this platform's.
			Physics2D.IgnoreCollision(hero.GetComponent<Collider2D>(), GetComponent<Collider2D>());
			if (gameManager.timeToSpawnSpecialPlatform > 0)
			{
				GetComponent<SpriteRenderer>().sprite = sprNormaln;
				if (gameManager.slow)
				{
					// Example with min 30 and max 250: the slow range is 30–190 and the fast range
					// is 140–300.
					speed = Random.Range(gameManager.speedPlatformMin, gameManager.speedPlatfromMax - ((gameManager.speedPlatfromMax - gameManager.speedPlatformMin - 100) / 2));
					gameManager.slow = false;
				}else
				{
					speed = Random.Range(gameManager.speedPlatformMin + ((gameManager.speedPlatfromMax - gameManager.speedPlatformMin) / 2), gameManager.speedPlatfromMax + 50);
					gameManager.slow = true;
				}

			}else
			{
				// With the special timer at or below zero, the platform becomes special and the
				// timer is restarted.
				GetComponent<SpriteRenderer>().sprite = sprSpecial;
				speed = gameManager.speedSpecialPlatform;
				special = true;
				gameManager.timeToSpawnSpecialPlatform = Random.Range(gameManager.timeSpecialMin, gameManager.timeSpecialMax);
				gameManager.SetStartValues();
			}
			transform.position = pos;
			platform = true;
			// Takes the manager's rising counter so this platform draws over earlier ones.
			GetComponent<SpriteRenderer>().sortingOrder = gameManager.idLayerPlatform;	
		}else if (id == 1)
		{
			// Restarts the manager's forks timer, then places and reactivates the forks with their
			// collider on.
			gameManager.SetForksTime();
			transform.position = pos;
			transform.localScale = new Vector2(-0.9f, 0.9f);
			GetComponent<Collider2D>().enabled = true;
			gameObject.SetActive(true);
		}
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		if (id == 3)
		{
			if (col.gameObject == hero)
			{
			    IslandsManager.Instance.currentGameObject.ChangeScore(300);
				gameManager.timeToCreateAnkh = Random.Range(10, 20);
				gameManager.textPoints.GetComponent<TextMesh>().text = "+300";
				gameManager.textPoints.SetActive(true);
				gameManager.textPoints.transform.position = transform.position;
				gameManager.textPoints.transform.localScale = Vector2.zero;
				// Example: the text pops from scale 0 to 1.5 and back over 1.5 s while rising 100
				// units in 1 s.
				gameManager.textPoints.transform.DOScale(Vector2.one * 1.5f, 0.75f).SetLoops(2, LoopType.Yoyo);
				gameManager.textPoints.transform.DOMoveY(gameManager.textPoints.transform.position.y + 100, 1f);
				
				gameManager.cowScrpit.PlayProperSound(0);
				gameManager.cowScrpit.PoofTheStuff(transform.position);
				gameObject.SetActive(false);
			}
		}else if (id == 4)
		{
			if (col.gameObject == hero)
			{
				// Skipped while a pause is already running, so a second contact cannot restart or
				// extend it.
				if (!gameManager.stop)
				{
					gameManager.cowScrpit.PlayProperSound(1);
					gameManager.StopPlatform();
					gameManager.timeToCreateGhost = Random.Range(15, 22);
					transform.DOScale(Vector3.zero, 1.5f);
					gameManager.cowScrpit.PoofTheStuff(transform.position);
					gameObject.SetActive(false);
					
				}
			}
		}
	}
}
