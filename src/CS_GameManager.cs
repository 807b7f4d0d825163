/*
 * Runs a side-scrolling level. Each frame while the hero's start flag is set, it spawns pooled
 * platforms ahead of the camera on a timer, moves scenery that has scrolled off the left back
 * ahead (flames, torch, column, signs), and times the forks, bat, ankh and ghost. InitData resets
 * every timer, speed and scene object to named start markers; Start and RestartGame call it.
 * CS_Stuff objects read its public speeds and flags each frame and also write into it: forks set
 * specialPlatformForForks, platforms flip slow and restart the special timer, and an id 4 trigger
 * calls StopPlatform, which Update undoes when timeToMove runs out.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using GamePack;
using static Minigame;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CS_GameManager : MonoBehaviour 
{
	public GameObject cow;
	public GameObject torch;
	public GameObject column;
	public GameObject sign;
	public GameObject signLong;
	public GameObject flames1;
	public GameObject flames2;
	public GameObject ankh;
	public GameObject ghost;
	public GameObject stopSymbol;
	public GameObject textPoints;
	public GameObject forks;
	public GameObject bat;
	public GameObject boundsUp;
	public GameObject boundsCenterUp;

	public Image stopFront;

	public CS_Cow cowScrpit;

	public List<GameObject> platforms;
	public List<GameObject> lights;
	public List<GameObject> ankhs;
	public List<GameObject> poofs;
	
	public List<Image> stopIcons;
    
	public ObjectsPool spawnerPlatform;
	public ObjectsPool spawnerForks;
	public ObjectsPool spawnerPoof;



	public float speedPlatform;
	public float speedSpecialPlatform;

	public float speedForks;

	public float cameraHalfWidth;

	public float timeToSpawnSpecialPlatform;

	public float boundHigh;
	public float boundLow;
	public float boundCenterUp;
	public float boundCenterDown;

	public float speedPlatformMin;
	public float speedPlatfromMax;

	public float timeToSpawnPlatform;

	public float timeSpecialMin;
	public float timeSpecialMax;

	public float timeSpawnMin;
	public float timeSpawnMax;

	public float timeToSpawnForks;

	public float timeForksMin;
	public float timeForksMax;

	public float timeToCreateAnkh;
	public float timeToCreateGhost;

	public float timeToMove;

	public float timeToShowBat;

	/// <summary>
	/// Upper limit on live platforms. It starts at 6 and drops to 5, then 4, as the score passes
	/// 6000 and 7000.
	/// </summary>
	internal int maxCountPlatform;
	/// <summary>
	/// Sorting order for the next platform. It starts at 2 and rises by one per spawn, so newer
	/// platforms draw over older ones.
	/// </summary>
	internal int idLayerPlatform;

	public bool stop;
	/// <summary>
	/// True for the first five spawns after a reset, which use a 0.3–0.8 s gap instead of
	/// timeSpawnMin–timeSpawnMax.
	/// </summary>
	public bool firstPlatforms;
	/// <summary>
	/// Set by the forks when they come into view. It forces the next spawned platform into band 2,
	/// and that spawn clears it.
	/// </summary>
	public bool specialPlatformForForks;
	/// <summary>
	/// Flipped by each normal platform's InitData, so platform speeds alternate between a slower
	/// and a faster range.
	/// </summary>
	public bool slow;

	private Vector2 newPos;

	private int[] platformsCountToSpawn;

	/// <summary>
	/// Band ids 0, 1 and 2 are the upper, middle and lower height bands. Shuffling makes zonesId[0]
	/// a random pick.
	/// </summary>
	private int[] zonesId;
	private int[] zonesIdNext;
	private int[] zonesIdFirstLast;
	private int[] zonesIdCenterLast;
	
	/// <summary>
	/// Band of the previous platform and how often it has been kept in a row. SpawnPlatform forces
	/// a change when the same band comes up again with a nonzero count.
	/// </summary>
	private int lastzoneId;
	private int countPlatformsForZone;

	private int actualId;
	
    private int countFirstPlatform;

	private float columnWidth;

	private float newTorchPosX;

	/// <summary>
	/// Half the height of the upper, middle and lower bands, used to split each band into a high
	/// part and a low part.
	/// </summary>
	private float posYHighMiddle;
	private float posYMiddleUpDown;
	private float posYMiddleLow;

	/// <summary>
	/// Per-band toggles. Each spawn in a band flips that band's flag, so successive platforms in
	/// one band alternate between its high and low part.
	/// </summary>
	private bool downUp;
	private bool middleUp;
	private bool highUp;

    // Use this for initialization
    void Start () 
	{
		// Half the visible world width of the orthographic camera. It must be set before InitData,
		// which places flames2 one full width (two halves) right of flames1.
		cameraHalfWidth = Camera.main.orthographicSize * Camera.main.aspect;

		zonesId = new int[]{0, 1, 2};
		zonesIdNext = new int[]{0, 1};
		zonesIdFirstLast = new int[]{0, 2};
		zonesIdCenterLast = new int[]{1, 2};

		boundLow = GameObject.Find("boundLow").transform.position.y;
		boundHigh = GameObject.Find("boundHigh").transform.position.y;

		boundCenterUp = GameObject.Find("boundCenterUp").transform.position.y;
		boundCenterDown = GameObject.Find("boundCenterDown").transform.position.y;

		// Example: boundCenterUp 200 and boundHigh 600 give posYHighMiddle 200, the offset of the
		// upper band's midpoint.
		posYHighMiddle = (boundHigh - boundCenterUp) / 2;
		posYMiddleUpDown = (boundCenterUp - boundCenterDown) / 2;
		posYMiddleLow = (boundCenterDown - boundLow) / 2;

		InitData();
    }

    // Update is called once per frame
    void Update () 
	{
        
        if (cowScrpit.start)

        {
            // With three or fewer platforms the timer is bypassed, so one platform spawns per
            // frame until a fourth exists. After that, a new one comes only when the timer runs
            // out and the cap allows.
            if (timeToSpawnPlatform > 0 && platforms.Count > 2)
			{
				timeToSpawnPlatform -= Time.deltaTime;
			}else if (platforms.Count < maxCountPlatform)
			{
				SpawnPlatform();
				if (firstPlatforms)
				{
					countFirstPlatform++;
					if (countFirstPlatform >= 5)
					{
						firstPlatforms = false;
					}
				}
				if (firstPlatforms)
				{
					timeToSpawnPlatform = Random.Range(0.3f, 0.8f);
				}else
				{
					timeToSpawnPlatform = Random.Range(timeSpawnMin, timeSpawnMax);
				}
			}
			if (timeToSpawnForks > 0)
			{
				timeToSpawnForks -= Time.deltaTime;
			}else if (forks.transform.position.x < Camera.main.transform.position.x - (cameraHalfWidth * 3))
			{
				forks.GetComponent<CS_Stuff>().InitData(new Vector2(Camera.main.transform.position.x + (cameraHalfWidth *2), GameObject.Find("startForksPoint").transform.position.y));
				timeToSpawnForks = Random.Range(timeForksMin, timeForksMax);
			}
			// Example: at score 6500 with cap 6, the first test lowers the cap to 5. At 7500 the
			// next frame's first test fails because the cap is no longer above 5, so the second
			// test lowers it to 4.
			if (IslandsManager.Instance.currentGameObject.GetScore() > 6000 && maxCountPlatform > 5)
			{
				maxCountPlatform = 5;
			}else if (IslandsManager.Instance.currentGameObject.GetScore() > 7000 && maxCountPlatform > 4)
			{
				maxCountPlatform = 4;
			}
			if (timeToSpawnSpecialPlatform > 0)
			{
				timeToSpawnSpecialPlatform -= Time.deltaTime;
			}
			// Every 20–29 s the bat is placed beyond the right edge at a random height between the
			// two bound markers, then tweened past the left edge over 6 s. The integer
			// Random.Range excludes 30.
			if (timeToShowBat > 0)
			{
				timeToShowBat -= Time.deltaTime;
			}else
			{
				bat.SetActive(true);
				bat.transform.position = new Vector2(Camera.main.transform.position.x + (cameraHalfWidth * 3), Random.Range(boundsUp.transform.position.y, boundsCenterUp.transform.position.y));
				bat.transform.DOMoveX(Camera.main.transform.position.x - (cameraHalfWidth * 2), 6);
				timeToShowBat = Random.Range(20, 30);
			}

			// Counts down the pause started by StopPlatform and, when it expires, does what
			// MovePlatform does. InitData sets it to -20 so no pause is pending after a reset.
			if (timeToMove > 0)
			{
				timeToMove -= Time.deltaTime;
			}else
			{
				if (stop)
				{
					stop = false;
					forks.GetComponent<Collider2D>().enabled = true;
					stopSymbol.SetActive(false);
				}
			}
			// Once its timer ends, the ankh appears 1.25 half-widths right of the camera at a
			// random middle-band height. It is hidden at the same distance left, and the timer is
			// then set to 10–19 s; a pickup in CS_Stuff also resets it.
			if (timeToCreateAnkh > 0)
			{
				timeToCreateAnkh -= Time.deltaTime;
			}else
			{
				if (!ankh.activeSelf)
				{
					ankh.SetActive(true);
					ankh.transform.position = new Vector2(Camera.main.transform.position.x + (cameraHalfWidth * 1.25f), Random.Range(boundCenterDown, boundCenterUp));
				}
			}if (ankh.transform.position.x < Camera.main.transform.position.x - (cameraHalfWidth *1.25f))
			{
				if (ankh.activeSelf)
				{
					ankh.SetActive(false);
					timeToCreateAnkh = Random.Range(10, 20);
						    }
            }

            // The ghost works like the ankh, with a 2 half-width margin, a 0.5 s scale-in and a
            // 10–14 s delay.
            if (timeToCreateGhost > 0)
			{
				timeToCreateGhost -= Time.deltaTime;
			}else
			{
				if (!ghost.activeSelf)
				{
					ghost.SetActive(true);
					ghost.transform.DOScale(Vector3.one, 0.5f);
					ghost.transform.position = new Vector2(Camera.main.transform.position.x + (cameraHalfWidth *2), Random.Range(boundCenterDown, boundCenterUp));
				}
			}if (ghost.transform.position.x < Camera.main.transform.position.x - (cameraHalfWidth *2))
			{
				if (ghost.activeSelf)
				{
					ghost.SetActive(false);
					timeToCreateGhost = Random.Range(10, 15);
				}
			}

			// The two flame objects leapfrog: whichever falls two half-widths behind the camera
			// moves one screen width past the other, so they tile without a gap.
			if (flames1.transform.position.x < Camera.main.transform.position.x - (cameraHalfWidth *2))
			{
				flames1.transform.position = new Vector2(flames2.transform.position.x + (cameraHalfWidth * 2), flames1.transform.position.y);
			}
			if (flames2.transform.position.x < Camera.main.transform.position.x - (cameraHalfWidth *2))
			{
				flames2.transform.position = new Vector2(flames1.transform.position.x + (cameraHalfWidth * 2), flames2.transform.position.y);
			}
			// Example: with the column at x 1000 and width 80, a new torch x of 1050 falls inside
			// 920–1080, so the torch moves to 1210, clear of the column.
			if (torch.transform.position.x < Camera.main.transform.position.x - (cameraHalfWidth *2))
			{
				newTorchPosX = Camera.main.transform.position.x + (cameraHalfWidth * Random.Range(2f, 2.6f));
				if (newTorchPosX > column.transform.position.x - columnWidth)
				{
					if (newTorchPosX < column.transform.position.x + columnWidth)
					{
						newTorchPosX += columnWidth * 2;
					}
				}
				torch.transform.position = new Vector2(newTorchPosX, torch.transform.position.y);
			}
			// Signs come back further ahead than the torch and column (6–7 and 4.5–6 half-widths),
			// so they stay off screen longer before returning.
			if (sign.transform.position.x < Camera.main.transform.position.x - (cameraHalfWidth *2))
			{
				sign.transform.position = new Vector2(Camera.main.transform.position.x + (cameraHalfWidth * Random.Range(6f, 7f)), sign.transform.position.y);
			}
			if (signLong.transform.position.x < Camera.main.transform.position.x - (cameraHalfWidth *2))
			{
				signLong.transform.position = new Vector2(Camera.main.transform.position.x + (cameraHalfWidth * Random.Range(4.5f, 6f)), signLong.transform.position.y);
			}
			// Same overlap check against the torch, but the window is only half a column width
			// either side; newTorchPosX is reused as scratch.
			if (column.transform.position.x < Camera.main.transform.position.x - (cameraHalfWidth *2))
			{
				newTorchPosX = Camera.main.transform.position.x + (cameraHalfWidth * Random.Range(1.5f, 3f));
				if (newTorchPosX > torch.transform.position.x - (columnWidth / 2))
				{
					if (newTorchPosX < torch.transform.position.x + (columnWidth / 2))
					{
						newTorchPosX += columnWidth * 1.5f;
					}
				}
				column.transform.position = new Vector2(newTorchPosX, column.transform.position.y);
			}
	   }
	}

	/// <summary>
	/// Returns the level to its start state, in an order where values depend on each other.
	/// timeForksMin/Max are set before SetForksTime reads them, zonesId is shuffled before
	/// lastzoneId takes its first entry, and objects reach their start markers before the camera is
	/// reset and StartGame is called.
	/// </summary>
	void InitData()
	{
		cowScrpit.InitData();
		GameObject.Find("start").GetComponent<Collider2D>().enabled = true;
        
        stop = false;
		forks.GetComponent<Collider2D>().enabled = true;

		firstPlatforms = true;
		specialPlatformForForks = false;

		timeToSpawnPlatform = 1f;
		timeToSpawnSpecialPlatform = 4f;

		timeSpecialMin = 10;
		timeSpecialMax = 15;
		timeSpawnMin = 0.4f;
		timeSpawnMax = 0.5f;
		timeForksMin = 10;
		timeForksMax = 15;

		timeToCreateAnkh = 1f;
		timeToCreateGhost = 7f;
		timeToMove = -20f;
		timeToShowBat = Random.Range(15, 20);
		SetForksTime();

		speedPlatform = 100f;
		speedSpecialPlatform = 200f;
		speedForks = 2f;
		speedPlatformMin = 30f;
		speedPlatfromMax = 250f;
		
		downUp = false;
		middleUp = false;
		highUp = false;

		slow = false;

		textPoints.SetActive(false);
		maxCountPlatform = 6;
        
        zonesId.Shuffle();

		lastzoneId = zonesId[0];
		countPlatformsForZone = 0;
		countFirstPlatform = 0;

		flames1.transform.position = GameObject.Find("startFlames1").transform.position;
		flames2.transform.position = new Vector2(flames1.transform.position.x + (cameraHalfWidth * 2), flames1.transform.position.y);
		torch.transform.position = GameObject.Find("startTorch").transform.position;
		sign.transform.position = GameObject.Find("startSign").transform.position;
		signLong.transform.position = GameObject.Find("startSignLong").transform.position;
		column.transform.position = GameObject.Find("startColumn").transform.position;

		forks.transform.position = GameObject.Find("startForksPoint").transform.position;
		forks.transform.localScale = new Vector2(-0.9f, 0.9f);

		columnWidth = column.GetComponent<SpriteRenderer>().bounds.size.x;

		idLayerPlatform = 2;

        stopSymbol.SetActive(false);
        bat.SetActive(false);

		// Live platforms and poofs are hidden before their lists are cleared, so nothing spawned
		// in the last run stays on screen.
		if (platforms.Count > 0)
		{
			foreach (var platform in platforms)
			{
				platform.SetActive(false);
			}
		}
		if (poofs.Count > 0)
		{
			foreach(var poof in poofs)
			{
				poof.SetActive(false);
			}
		}
		platforms.Clear();
		poofs.Clear();
		textPoints.GetComponent<MeshRenderer>().sortingLayerName = "Foreground";
		textPoints.GetComponent<MeshRenderer>().sortingOrder = 20;
		textPoints.SetActive(false);
		ankh.SetActive(false);
		ghost.SetActive(false);
		// Unparents anything attached to the podest object during the last run.
		GameObject.Find("podest").transform.DetachChildren();


		Camera.main.transform.position = new Vector3(GameObject.Find("startCamera").transform.position.x, GameObject.Find("startCamera").transform.position.y, -10);
	    IslandsManager.Instance.currentGameObject.StartGame ();
	}

	void RestartGame()
	{
		InitData();
	}

	/// <summary>
	/// Picks a new special-platform delay from timeSpecialMin–timeSpecialMax. CS_Stuff calls it
	/// right after making a special platform.
	/// </summary>
	internal void SetStartValues()
	{
		timeToSpawnSpecialPlatform = Random.Range(timeSpecialMin, timeSpecialMax);
	}

	/// <summary>
	/// Picks a new forks delay. It runs on reset and again each time CS_Stuff places the forks.
	/// </summary>
	internal void SetForksTime()
	{
		timeToSpawnForks = Random.Range(timeForksMin, timeForksMax);
	}

	/// <summary>
	/// Chooses a height band, then a point in it, and takes a platform from the pool. A pending
	/// fork request forces band 2. Otherwise the shuffled zonesId[0] is used, unless it repeats the
	/// last band after at least one repeat; then the band moves on in the cycle 0→1→2→0 and the
	/// repeat count resets.
	/// </summary>
	void SpawnPlatform()
	{
		idLayerPlatform++;
		// The first spawn keeps InitData's shuffle, which lastzoneId already matches, so the first
		// platform lands in the band InitData picked.
		if (platforms.Count > 0)
		{
			zonesId.Shuffle();
		}
		if (specialPlatformForForks)
		{
            actualId = 2;
			specialPlatformForForks = false;
		}else if (lastzoneId == zonesId[0])
		{
			if (countPlatformsForZone > 0)
			{
				zonesIdNext.Shuffle();
				if (lastzoneId == 0)
				{
					zonesIdCenterLast.Shuffle();
					actualId = 1;
				}else if (lastzoneId == 2)
				{
					actualId = zonesIdNext[0];
					actualId = 0;
				}else
				{
					zonesIdFirstLast.Shuffle();
					actualId = zonesIdFirstLast[0];
					actualId = 2;
				}
				countPlatformsForZone = 0;
			}else
			{
				countPlatformsForZone++;
				actualId = zonesId[0];
			}
		}else if (lastzoneId == zonesId[0] && lastzoneId == 2)
		{
			zonesIdNext.Shuffle();
			actualId = zonesIdNext[0];
		}else
		{
			actualId = zonesId[0];
			countPlatformsForZone++;
		}


		// X is 1.35–1.7 half-widths right of the camera, just past the visible edge.
		if (actualId == 0)
		{
			if (highUp)
			{
				// Example: with boundCenterUp 200 and boundHigh 600, this picks 500–600 and the
				// other branch picks 200–400.
				newPos = new Vector2(Camera.main.transform.position.x  + (cameraHalfWidth * Random.Range(1.35f, 1.7f)), Random.Range(boundCenterUp + posYHighMiddle + 100, boundHigh));
				highUp = false;
			}else
			{
				newPos = new Vector2(Camera.main.transform.position.x  + (cameraHalfWidth * Random.Range(1.35f, 1.7f)), Random.Range(boundCenterUp, boundHigh - posYHighMiddle));
				highUp = true;
			}
		}else if (actualId == 1)
		{
			if (middleUp)
			{
				// Middle and lower band ranges end at least 200 units below the band above. Their
				// low part also subtracts half a band and a further 50 units.
				newPos = new Vector2(Camera.main.transform.position.x  + (cameraHalfWidth * Random.Range(1.35f, 1.7f)), Random.Range(boundCenterDown+posYMiddleUpDown, boundCenterUp - 200));
				middleUp = false;
			}else
			{
				newPos = new Vector2(Camera.main.transform.position.x  + (cameraHalfWidth * Random.Range(1.35f, 1.7f)), Random.Range(boundCenterDown, boundCenterUp - 200 - posYMiddleUpDown - 50));
				middleUp = true;
			}
		}else
		{
			if (downUp)
			{
				newPos = new Vector2(Camera.main.transform.position.x  + (cameraHalfWidth * Random.Range(1.35f, 1.7f)), Random.Range(boundLow + posYMiddleLow, boundCenterDown - 200));
				downUp = false;
			}else
			{
				newPos = new Vector2(Camera.main.transform.position.x  + (cameraHalfWidth * Random.Range(1.35f, 1.7f)), Random.Range(boundLow, boundCenterDown - 200 - posYMiddleLow - 50));
				downUp = true;
			}
		}
        
		// The platform is added to the list before InitData, so it counts toward maxCountPlatform
		// at once. InitData decides whether it becomes special.
		platforms.Add(spawnerPlatform.Spawn());
		platforms[platforms.Count-1].GetComponent<CS_Stuff>().InitData(newPos);
		         
		// Recorded after placement so the next call can detect a repeated band.
		lastzoneId = actualId;
    }

	/// <summary>
	/// Takes a poof particle from the pool and parents it to par so it travels along; CS_Stuff
	/// later finds it as the platform's first child. The world position is set after parenting,
	/// then the particle plays.
	/// </summary>
	internal void EmittPlatformPoof(Vector2 pos, Transform par)
	{
		poofs.Add(spawnerPoof.Spawn());
		poofs[poofs.Count-1].transform.SetParent(par,true);
		poofs[poofs.Count-1].transform.position = pos;
		poofs[poofs.Count-1].GetComponent<ParticleSystem>().Play();
	}

	/// <summary>
	/// Starts a 6 s pause. It resets the hero's jump counter, shows the stop symbol and tweens its
	/// fill from full to empty over the same 6 s, and registers that tween with the current game
	/// object. The forks collider stays off until Update or MovePlatform turns it back on.
	/// </summary>
	internal void StopPlatform()
	{
		cowScrpit.jumpCounter = 0;
		stop = true;
		timeToMove = 6f;
		stopSymbol.SetActive(true);
		stopSymbol.transform.FindChild("stopFront").GetComponent<Image>().fillAmount = 1f;
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(stopSymbol.transform.FindChild("stopFront").GetComponent<Image>().DOFillAmount(0f, 6f),ManagedItemBehaviour.Stop);
	    forks.GetComponent<Collider2D>().enabled = false;
	}

	/// <summary>
	/// Ends the pause at once with the same steps Update takes when timeToMove runs out. The timer
	/// itself is left unchanged.
	/// </summary>
	internal void MovePlatform()
	{
		stop = false;
		forks.GetComponent<Collider2D>().enabled = true;
		stopSymbol.SetActive(false);
	}
}
