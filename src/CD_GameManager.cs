/*
 * Runs one round of an egg-catching minigame, in which a touch-steered rooster carrying a tray
 * runs left and right beneath five chickens that lay pooled eggs. Each frame, while the shared
 * game object reports running, Update reads touches through TouchManager and counts down the
 * reversed-control, gold-egg, bad-egg and tips timers. It also sequences laying: timeForEgg fills
 * up to timeToCreateEgg, then a chicken is chosen and animated, and timeToLayEgg delays the call
 * to LayAnEgg by one second. InitData must run first, because it looks up scene markers by name,
 * resets lists, lives and tweens, and only then calls StartGame. AddScore, RemoveLifes, AddLifes
 * and ShowTips are the internal entry points that change difficulty, lives and reversed-control
 * mode.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using CymeRix;

using Random = UnityEngine.Random;
using DG.Tweening;


public class CD_GameManager : MonoBehaviour
{
	public GameObject cock;
	public GameObject cockIdle;
	public GameObject cockRun;
	public GameObject treeLeft;
	public GameObject treeRight;
	public GameObject tips;
	public GameObject cockShadow;

	public GameObject cloudUp;
	public GameObject cloudDown;

	/// <summary>
	/// Indexed by lastChickenId, which ranges from 0 to 4, so at least five chickens are needed.
	/// </summary>
	public List<GameObject> chickens;
	/// <summary>
	/// Eggs currently in play; LayAnEgg is only reached while this count is below maxEggsCount.
	/// </summary>
	public List<GameObject> eggs;
	/// <summary>
	/// Life icons indexed by the lifes value, which starts at 4, so at least four entries are
	/// needed.
	/// </summary>
	public List<GameObject> counter;
	public List<GameObject> eggsBroken;
	public List<GameObject> nests;
	public List<SpriteRenderer> cockRunSprites;
	public List<AudioSource> ropeAudioSources;
	public List<AudioClip> ropeAudioClips;
	public Sprite egg;
	public Sprite eggGold;
	public Sprite eggBad;
	public ObjectsPool eggSpawner;

	public int scoreMax;
	public int scoreMaxGold;
	public int scoreMaxBad;

	internal Vector3 trayPos;
	internal int lifes;
	internal float timeForEgg;
	internal float timeForGoldEgg;
	internal float timeForBadEgg;
	internal float timeToCreateEgg;
	internal float trayWorldPosX;
	internal float eggShadowPosY;
	internal bool badEggMode;

	internal Animator cockAnimRun;
	internal AudioSource cockAudio;
	internal AudioSource cockBadEggAudio;
	internal AudioSource groundAudio;
	internal AudioSource ropeSource;

	private Rigidbody2D cockRigid;
	private float cameraPosX;
	private float cockSpeed;
	private float cockMaxSpeed;
	private float cockAcceleration;
	private float cockDeceleration;
	private float controlPointLeft;
	private float controlPointRight;
	private float timeToHideTips;
	private float cockWidthHalf;
	/// <summary>
	/// Sentinel timer: -10 means no lay is pending, 1 is set when a lay animation starts, and it
	/// then counts down to zero before the egg spawns.
	/// </summary>
	private float timeToLayEgg;
	private float cockChangeTime;
	/// <summary>
	/// Positive while reversed controls run; parked at -10 once the mode has been cleared.
	/// </summary>
	private float timeBadEggMode;
	private float cloudControlLeft;
	private float cloudControlRight;

	private float cockOriginY;

	internal float gravityScale;
	internal float raycastDownControl;
	internal float raycastUpControl;

	private int eggsCounter;
	private int maxEggsCount;
	private int lastChickenId;
	private int randomizer;

	/// <summary>
	/// Weights shuffled into the probsN arrays that steer which chicken lays next.
	/// </summary>
	internal float p1 = 0.1f;
	internal float p2 = 0.2f;
	internal float p3 = 0.3f;
	internal float p4 = 0.4f;

	float[] probs1;
	float[] probs2;
	float[] probs3;
	float[] probs4;
	float[] probs5;

	float[] probs = { 0.2f, 0.3f, 0.4f, 0.1f };

	/// <summary>
	/// Finger ids in the order they were first seen; the last entry picks the touch that steers the
	/// rooster.
	/// </summary>
	private List<int> touchesIDQueue = new List<int>();

	void Start ()
	{
		InitData();
	}

	void RestartGame()
	{
		InitData();
	}

	void Update( )
	{
		if (IslandsManager.Instance.currentGameObject.isRunning)
		{
			TouchManager();

			// BAD NEST

			if (timeBadEggMode > 0f)
			{
				// ShowTips sets this to 5, so reversed controls last about five seconds.
				timeBadEggMode -= Time.deltaTime;
			}
			else if (timeBadEggMode > -9f)
			{
				// The -9 test lets this branch run only on the frame the timer passes zero;
				// parking at -10 stops it repeating.
				badEggMode = false;
				ShowTipsDeactivate();
				timeBadEggMode = -10f;
			}

			// CHICKEN LAY EGG

			if (timeForEgg < timeToCreateEgg)
			{
				// Once timeForEgg reaches timeToCreateEgg, the branch below may start a lay, but
				// only while timeToLayEgg is in its -10 idle state.
				if (timeForEgg >= 0f)
				{
					timeForEgg += Time.deltaTime;
				}
			}
			else if (timeToLayEgg <= -5f)
			{
				// At the egg limit nothing happens; timeForEgg stays at its threshold and the
				// check repeats each frame.
				if (eggs.Count < maxEggsCount)
				{
					if (lastChickenId == -1)
					{
						// The first lay of a round picks any of the five chickens uniformly,
						// because the integer upper bound is exclusive.
						lastChickenId = Random.Range(0, 5); 
					}
					else
					{
						int rand;

						if (lastChickenId == 0)
						{
							// From chicken 0, weighted index 0..3 maps to chickens 1..4, so
							// chicken 0 never lays twice in a row; probs1 gives index 1 (chicken
							// 2) weight 0.4.
							rand = Mathf.RoundToInt(Choose(probs1));
							lastChickenId = rand + 1;
						}
						else if (lastChickenId == 1)
						{
							// From chicken 1, index 0 keeps chicken 0 and indices 1..3 shift up to
							// 2..4, skipping 1; for example, index 2 gives chicken 3.
							rand = Mathf.RoundToInt(Choose(probs2));
							if (rand == 0)
							{
								lastChickenId = rand;
							}
							else
							{
								lastChickenId = rand + 1;
							}
						}
						else if (lastChickenId == 2)
						{
							// From chicken 2 the weighted draw is not used; a coin flip picks
							// chicken 0 or chicken 4.
							rand = Mathf.RoundToInt(Choose(probs3));
							int rand2 = Random.Range(0, 2);
							if (rand2 == 0)
							{
								lastChickenId = 0;
							}
							else
							{
								lastChickenId = 4;
							}
						}
						else if (lastChickenId == 3)
						{
							// From chicken 3, indices 0..2 map directly and index 3 becomes
							// chicken 4, skipping 3.
							rand = Mathf.RoundToInt(Choose(probs4));
							if (rand < 3)
							{
								lastChickenId = rand;
							}
							else
							{
								lastChickenId = rand + 1;
							}
						}
						else
						{
							// From chicken 4, index 0..3 is used directly, giving chickens 0..3.
							rand = Mathf.RoundToInt(Choose(probs5));
							lastChickenId = rand;
						}
					}
					chickens[lastChickenId].GetComponent<Animator>().Play("layEgg");
					// Starts the one-second countdown below, which then calls LayAnEgg for this
					// same chicken.
					timeToLayEgg = 1f;
				}

			}
			else if (timeToLayEgg > 0f)
			{
				timeToLayEgg -= Time.deltaTime;
			}
			else
			{
				// Back to idle before spawning; LayAnEgg sets timeForEgg to 0, which restarts the
				// fill-up cycle.
				timeToLayEgg = -10f;
				LayAnEgg();
			}

			// -10 means bad eggs are off; after AddScore sets 2, this counts down to zero and
			// waits there until LayAnEgg emits a bad egg.
			if (timeForBadEgg > -10f)
			{
				if (timeForBadEgg > 0f)
				{
					timeForBadEgg -= Time.deltaTime;
				}
			}

			// When this reaches zero or below, the next egg LayAnEgg spawns is gold.
			if (timeForGoldEgg > 0f)
			{
				timeForGoldEgg -= Time.deltaTime;
			}

			if (timeToHideTips > 0f)
			{
				timeToHideTips -= Time.deltaTime;
			}
			else if (timeToHideTips > -8f && tips.activeSelf)
			{
				// Shrinks the tips to nothing over half a second; the -10 park prevents the tween
				// from restarting.
				tips.transform.DOScale(Vector3.zero, 0.5f);
				timeToHideTips = -10f;
			}
		}
		else if (IslandsManager.Instance.currentGameObject.isGamePaused)
		{
			// A pause caught mid-run stops the rooster, clears its speed and kills its bobbing
			// tween.
			if (cockAnimRun.GetCurrentAnimatorStateInfo(0).IsName("run"))
			{
				cockAnimRun.Play("watch");
				cockSpeed = 0f;
				cock.transform.DOKill();
			}
		}
	}

	/// <summary>
	/// Called from Start and RestartGame; each name passed to GameObject.Find must exist in the
	/// scene, because Find returns null otherwise.
	/// </summary>
	private void InitData()
	{
		cameraPosX = Camera.main.transform.position.x;
		cockRigid = cock.GetComponent<Rigidbody2D>();
		cockSpeed = 0f;
		cockMaxSpeed = 600f;
		cockAcceleration = 15f;
		cockDeceleration = 70f;
		cockOriginY = GameObject.Find("cockOriginY").transform.position.y;
		cockAnimRun = cockRun.GetComponent<Animator>();
		cock.transform.localScale = Vector3.one * 1f;
		cock.transform.position = new Vector2(cameraPosX, cockOriginY);

		// Half the body sprite width; TouchManager treats touches within this distance of the
		// rooster as the slow-down zone.
		cockWidthHalf = cockRun.transform.FindChild("body").GetComponent<SpriteRenderer>().bounds.size.x / 2f;
		cockChangeTime = -10f;
		trayWorldPosX = cock.transform.FindChild("tray").transform.position.x;
		trayPos = cock.transform.FindChild("tray").transform.position;
		eggShadowPosY = GameObject.Find("eggShadowPos").transform.position.y;

		timeBadEggMode = -10f;
		lastChickenId = -1;
		ropeSource = GameObject.Find("rope").GetComponent<AudioSource>();
		ropeSource.Play();
		raycastDownControl = GameObject.Find("rayCastDown").transform.position.y;
		raycastUpControl = GameObject.Find("rayCastUp").transform.position.y;

		gravityScale = 1.05f;

		p1 = 0.1f;
		p2 = 0.2f;
		p3 = 0.3f;
		p4 = 0.4f;

		// Each array sums to 1.0; the position gives the chance of that index in Choose, e.g.
		// probs4 picks index 1 with 0.4.
		probs1 = new float[] { p2, p4, p3, p1 };
		probs2 = new float[] { p2, p3, p4, p1 };
		probs3 = new float[] { p2, p3, p4, p1 };
		probs4 = new float[] { p1, p4, p3, p2 };
		probs5 = new float[] { p1, p3, p4, p2 };

		cockRun.SetActive(false);
		cockIdle.SetActive(true);

		// The round starts with one egg at a time; AddScore raises the limit up to 4.
		maxEggsCount = 1;
		badEggMode = false;
		timeForBadEgg = -10f;
		// The integer overload returns 30..44 seconds until the first gold egg.
		timeForGoldEgg = Random.Range(30, 45);
		timeToHideTips = -10f;
		timeToLayEgg = -10f;

		scoreMax = 200;
		scoreMaxGold = 250;
		scoreMaxBad = 300;

		controlPointLeft = GameObject.Find("controlPointLeft").transform.position.x;
		controlPointRight = GameObject.Find("controlPointRight").transform.position.x;
		cloudControlLeft = GameObject.Find("cloudControlLeft").transform.position.x;
		cloudControlRight = GameObject.Find("cloudControlRight").transform.position.x;

		cockAudio = cock.GetComponent<AudioSource>();
		cockBadEggAudio = cockRun.GetComponent<AudioSource>();
		groundAudio = GameObject.Find("ground").GetComponent<AudioSource>();

		timeToCreateEgg = 2.2f;
		// Starting at 1 of 2.2 puts the first lay about 1.2 seconds into the round.
		timeForEgg = 1f;
		lifes = 4;

		// Pooled eggs are deactivated rather than destroyed, then forgotten.
		if (eggs.Count > 0)
		{
			foreach (GameObject eggElement in eggs)
			{
				eggElement.SetActive(false);
			}
			eggs.Clear();
		}

		if (eggsBroken.Count > 0)
		{
			foreach (GameObject eggElement in eggsBroken)
			{
				eggElement.SetActive(false);
			}
			eggsBroken.Clear();
		}
			
		foreach (GameObject element in counter)
		{
			// Killing any running fade before forcing opaque white keeps a half-finished life fade
			// from overwriting the reset.
			element.transform.GetChild(0).GetComponent<SpriteRenderer>().DOKill();
			element.transform.GetChild(0).GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
		}
		foreach (SpriteRenderer element in cockRunSprites)
		{
			element.DOKill();
			element.color = new Color(1, 1, 1, 1);
		}
		foreach (GameObject element in nests)
		{
			element.transform.eulerAngles = Vector3.zero;
		}

		// Clouds restart at the right marker and drift left forever, taking 90 and 110 seconds per
		// pass.
		DOTween.Kill(cloudDown.transform);
		DOTween.Kill(cloudUp.transform);

		cloudDown.transform.position = new Vector2(cloudControlRight, cloudDown.transform.position.y);
		cloudUp.transform.position = new Vector2(cloudControlRight, cloudUp.transform.position.y);

		cloudDown.transform.DOMoveX(cloudControlLeft, 90f).SetLoops(-1);
		cloudUp.transform.DOMoveX(cloudControlLeft, 110f).SetLoops(-1);

		// Called last, once every field above is ready.
		IslandsManager.Instance.currentGameObject.StartGame();
	}

	internal void RemoveLifes()
	{
		// The icon at the new index fades out: with 4 lives, counter[3] fades and 3 remain;
		// reaching 0 ends the game with false.
		lifes--;
		counter[lifes].transform.GetChild(0).GetComponent<SpriteRenderer>().DOFade(0, 1f);
		if (lifes <= 0)
		{
			IslandsManager.Instance.currentGameObject.EndGame(false);
		}
	}

	internal void AddLifes()
	{
		if (lifes < 4)
		{
			// Mirrors RemoveLifes by fading in the icon at the current index before incrementing;
			// the total is capped at 4.
			counter[lifes].transform.GetChild(0).GetComponent<SpriteRenderer>().DOFade(1, 1f);
			lifes++;
		}
	}

	internal void AddScore(int score)
	{
		IslandsManager.Instance.currentGameObject.ChangeScore(score);

		// The else-if chain makes at most one difficulty step per call. For example, a score of
		// 250 with a limit of 1 sets the limit to 2; a later call at 2.0 stars sets it to 3; the
		// following call enables bad eggs. The 2.8-star step needs the limit already at 3 and bad
		// eggs enabled.
		if (IslandsManager.Instance.currentGameObject.GetScore() > 200 && maxEggsCount < 2)
		{
			maxEggsCount = 2;
		}
		else if (IslandsManager.Instance.currentGameObject.GetStars() > 1.9f && maxEggsCount < 3)
		{
			maxEggsCount = 3;
		}
		else if (IslandsManager.Instance.currentGameObject.GetStars() > 1f && timeForBadEgg <= -8f)
		{
			// The -8 test matches only the -10 'off' state, so bad eggs are switched on just once.
			timeForBadEgg = 2f;
		}
		else if (IslandsManager.Instance.currentGameObject.GetStars() >= 2.8f && maxEggsCount < 4)
		{
			maxEggsCount = 4;
		}
		if (IslandsManager.Instance.currentGameObject.GetScore() > 7000)
		{
			// Above 7000 points the wait between eggs drops to 0.1 s, leaving maxEggsCount as the
			// main limit on the egg count.
			timeToCreateEgg = 0.1f;
		}
	}

	private void HideTips()
	{
		tips.SetActive(false);
	}

	private void LayAnEgg()
	{
		// The new egg is the last list entry, and eggsCounter indexes it for the rest of this
		// method.
		eggs.Add(eggSpawner.Spawn());
		eggsCounter = eggs.Count - 1;

		// The rope sound plays on whichever of two sources is free; if both are busy, this egg
		// makes no sound.
		if (!ropeAudioSources[0].isPlaying)
		{
			ropeAudioSources[0].PlayOneShot(ropeAudioClips[Random.Range(0, 2)]);
		}
		else if (!ropeAudioSources[1].isPlaying)
		{
			ropeAudioSources[1].PlayOneShot(ropeAudioClips[Random.Range(0, 2)]);
		}

		// Gold takes precedence over bad; a bad egg needs the timer enabled and expired, after
		// which it resets to 10..14 s and the tips are hidden.
		if (timeForGoldEgg <= 0f)
		{
			eggs[eggsCounter].GetComponent<CD_Egg>().SetIdSprite(1);
			timeForGoldEgg = Random.Range(30, 45);
		}
		else if (timeForBadEgg > -10f)
		{
			if (timeForBadEgg <= 0f)
			{
				eggs[eggsCounter].GetComponent<CD_Egg>().SetIdSprite(2);
				timeForBadEgg = Random.Range(10, 15);
				if (tips.activeSelf)
				{
					tips.SetActive(false);
				}
			}
			else
			{
				eggs[eggsCounter].GetComponent<CD_Egg>().SetIdSprite(0);
			}
		}
		else
		{
			eggs[eggsCounter].GetComponent<CD_Egg>().SetIdSprite(0);
		}

		// The sprite id is set before InitData, then the egg is placed at the eggPoint of the
		// chicken whose animation played.
		eggs[eggsCounter].GetComponent<CD_Egg>().InitData();
		eggs[eggsCounter].transform.position = chickens[lastChickenId].transform.FindChild("eggPoint").transform.position;
		timeForEgg = 0f;
	}

	internal void ShowTips()
	{
		// Update counts this down and, when it expires, clears badEggMode and fades the rooster
		// sprites back to white.
		timeBadEggMode = 5f;
	}

	internal void ShowTipsDeactivate()
	{
		foreach (SpriteRenderer element in cockRunSprites)
		{
			element.DOColor(new Color(1, 1, 1, 1), 0.5f);
		}
	}

	/// <summary>
	/// Roulette-wheel pick of an index weighted by probs. With probs1 {0.2,0.4,0.3,0.1} and a
	/// random point of 0.65, it passes 0.2 (0.45 left) and 0.4 (0.05 left), then returns 2. The
	/// final return covers a point equal to the total. The index comes back as a float, and callers
	/// round it.
	/// </summary>
	float Choose(float[] probs)
	{
		float total = 0;

		foreach (float elem in probs)
		{
			total += elem;
		}

		float randomPoint = Random.value * total;

		for (int i = 0; i < probs.Length; i++)
		{
			if (randomPoint < probs[i])
			{
				return i;
			}
			else
			{
				randomPoint -= probs[i];
			}
		}
		return probs.Length - 1;
	}

	/// <summary>
	/// The newest tracked finger steers: a touch beyond the rooster's right edge runs it right, one
	/// beyond the left edge runs it left, and badEggMode swaps the two sides. A touch over its body
	/// slows or stops it.
	/// </summary>
	void TouchManager()
	{
		var currentTouches = TouchCreator.GetMultiplatformTouches().ToArray();

		if (currentTouches.Length > 0 && !IslandsManager.Instance.currentGameObject.IsOverPauseButton())
		{
			if (IslandsManager.Instance.currentGameObject.isGameStarted && !IslandsManager.Instance.currentGameObject.isPlayingTutorial && !IslandsManager.Instance.currentGameObject.isGamePaused)
			{
				foreach (Touch touch in currentTouches)
				{
					// A finger that begins and ends in the same frame is added and removed again
					// in this same pass.
					if (!touchesIDQueue.Contains(touch.fingerId))
					{
						touchesIDQueue.Add(touch.fingerId);
					}

					if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
					{
						touchesIDQueue.Remove(touch.fingerId);
					}
				}

				//This fixes the bug where a Touch ID is missed somewhere, and never removed from the queue
				//This happens when the first touch registered starts with a Touch phase besides Began, which happens
				//when starting using the Unity Editor, and you touch in the first frame.
				if (Input.touchCount < touchesIDQueue.Count)
				{
					touchesIDQueue.RemoveAll(touch => currentTouches.FirstOrDefault(t => t.fingerId == touch).IsDefault());
				}

				if (touchesIDQueue.Count > 0) //If there's at least one touch
				{
					Touch lastTouch = currentTouches.FirstOrDefault(t => t.fingerId == touchesIDQueue.Last()); //Get the most recent touch

					if ((!badEggMode && Camera.main.ScreenToWorldPoint(lastTouch.position).x > cock.transform.position.x + cockWidthHalf) || (badEggMode && Camera.main.ScreenToWorldPoint(lastTouch.position).x <= cock.transform.position.x - cockWidthHalf))
					{
						// controlPointRight is the right limit; at or beyond it, the else branch
						// stops the run.
						if (cock.transform.position.x < controlPointRight)
						{
							// A vertical yoyo bob of 5 units starts when moving from rest or
							// turning around.
							if (cockSpeed == 0 || cock.transform.localScale.x < 0)
							{
								cock.transform.DOMoveY(cock.transform.position.y + 5, 1f).SetLoops(-1, LoopType.Yoyo);
							}

							if (cock.transform.localScale.x < 0)
							{
								cock.transform.localScale = Vector3.one * 1f;
							}

							// Speed is a per-frame step: at 60 fps, 600 × 1/60 gives 10 units per
							// frame.
							cockSpeed = cockMaxSpeed * Time.deltaTime;
							cockAnimRun.speed = 2f;

							if (cockAnimRun.GetCurrentAnimatorStateInfo(0).IsName("run"))
							{
								// Position only advances while the animator is in its run state.
								cock.transform.position = new Vector3(cock.transform.position.x + cockSpeed, cock.transform.position.y, 0);
							}

							// The first move swaps the idle object for the running one.
							if (!cockRun.activeSelf)
							{
								cockRun.SetActive(true);
								cockIdle.SetActive(false);
							}
							else
							{
								if (cockAnimRun.GetCurrentAnimatorStateInfo(0).IsName("watch"))
								{
									if (!cockAnimRun.GetCurrentAnimatorStateInfo(0).IsName("what"))
									{
										cockAnimRun.Play("run");
										cockAnimRun.speed = 1f;
									}
									// Leaving the watch state restarts run at normal speed and
									// keeps cockSpeed non-zero.
									cockSpeed = 0.01f;
								}
							}
						}
						else
						{
							if (cockAnimRun.GetCurrentAnimatorStateInfo(0).IsName("run"))
							{
								if (!cockAnimRun.GetCurrentAnimatorStateInfo(0).IsName("what"))
								{
									// At the limit the rooster freezes in watch, its tweens stop,
									// and its height snaps back to the origin line to undo the
									// bob.
									cockAnimRun.Play("watch");
									cockAnimRun.speed = 0f;
								}
								cockSpeed = 0f;
								cock.transform.DOKill();
								cock.transform.position = new Vector2(cock.transform.position.x, cockOriginY);
							}
						}

					}
					else if ((!badEggMode && Camera.main.ScreenToWorldPoint(lastTouch.position).x <= cock.transform.position.x - cockWidthHalf || (badEggMode && Camera.main.ScreenToWorldPoint(lastTouch.position).x > cock.transform.position.x + cockWidthHalf)))
					{
						if (cock.transform.position.x > controlPointLeft)
						{
							if (cockSpeed == 0 || cock.transform.localScale.x > 0)
							{
								// The left-run bob uses a 0.1 s tween, against 1 s when running
								// right.
								cock.transform.DOMoveY(cock.transform.position.y + 5, 0.1f).SetLoops(-1, LoopType.Yoyo);
							}

							if (cock.transform.localScale.x > 0)
							{
								// Negative x scale mirrors the sprite; the rest of the code reads
								// the facing direction from the sign of this scale.
								cock.transform.localScale = new Vector3(-1f, 1f, 1f);
							}

							cockSpeed = -cockMaxSpeed * Time.deltaTime;
							cockAnimRun.speed = 2f;

							if (cockAnimRun.GetCurrentAnimatorStateInfo(0).IsName("run"))
							{
								cock.transform.position = new Vector3(cock.transform.position.x + cockSpeed, cock.transform.position.y, 0);
							}

							if (!cockRun.activeSelf)
							{
								cockRun.SetActive(true);
								cockIdle.SetActive(false);
							}
							else
							{
								if (cockAnimRun.GetCurrentAnimatorStateInfo(0).IsName("watch"))
								{
									if (!cockAnimRun.GetCurrentAnimatorStateInfo(0).IsName("what"))
									{
										cockAnimRun.Play("run");
										cockAnimRun.speed = 1f;
									}
									cockSpeed = 0.01f;
								}
							}
						}
						else
						{
							if (cockAnimRun.GetCurrentAnimatorStateInfo(0).IsName("run"))
							{
								if (!cockAnimRun.GetCurrentAnimatorStateInfo(0).IsName("what"))
								{
									cockAnimRun.Play("watch");
									cockAnimRun.speed = 0f;
								}
								cockSpeed = 0f;
								cock.transform.DOKill();
								cock.transform.position = new Vector2(cock.transform.position.x, cockOriginY);
							}
						}
					}
					else
					{
						if (cockSpeed > 0)
						{
							// Touch inside the body band while moving right: the rooster slows by
							// 70 units/s each second (about 1.17 per frame at 60 fps) and the
							// animation by 0.05 per frame, until the touch is no longer right of
							// the tray.
							if (cock.transform.localScale.x > 0 && trayWorldPosX < controlPointRight)
							{
								if (trayWorldPosX < Camera.main.ScreenToWorldPoint(lastTouch.position).x)
								{
									cockSpeed -= cockDeceleration * Time.deltaTime;
									cockAnimRun.speed -= 0.05f;
									cock.transform.position = new Vector3(cock.transform.position.x + cockSpeed, cock.transform.position.y, 0);
								}
								else
								{
									if (cockAnimRun.GetCurrentAnimatorStateInfo(0).IsName("run"))
									{
										cockSpeed = 0f;
										cock.transform.DOKill();
										cock.transform.position = new Vector2(cock.transform.position.x, cockOriginY);
										if (!cockAnimRun.GetCurrentAnimatorStateInfo(0).IsName("what"))
										{
											cockAnimRun.Play("watch");
										}
									}
								}
							}
							else
							{
								if (cockAnimRun.GetCurrentAnimatorStateInfo(0).IsName("run"))
								{
									cockSpeed = 0f;
									cock.transform.DOKill();
									cock.transform.position = new Vector2(cock.transform.position.x, cockOriginY);
									if (!cockAnimRun.GetCurrentAnimatorStateInfo(0).IsName("what"))
									{
										cockAnimRun.Play("watch");
									}
								}
							}
						}
						else if (cockSpeed < 0)
						{
							// Mirror of the rightward slow-down for leftward motion, where speed
							// rises toward zero.
							if (cock.transform.localScale.x < 0 && trayWorldPosX > controlPointLeft)
							{
								if (trayWorldPosX > Camera.main.ScreenToWorldPoint(lastTouch.position).x)
								{
									cockSpeed += cockDeceleration * Time.deltaTime;
									cockAnimRun.speed -= 0.05f;
									cock.transform.position = new Vector3(cock.transform.position.x + cockSpeed, cock.transform.position.y, 0);
								}
								else
								{
									if (cockAnimRun.GetCurrentAnimatorStateInfo(0).IsName("run"))
									{
										cockSpeed = 0f;
										cock.transform.DOKill();
										cock.transform.position = new Vector2(cock.transform.position.x, cockOriginY);
										if (!cockAnimRun.GetCurrentAnimatorStateInfo(0).IsName("what"))
										{
											cockAnimRun.Play("watch");
										}
									}
								}
							}
							else
							{
								if (cockAnimRun.GetCurrentAnimatorStateInfo(0).IsName("run"))
								{
									cockSpeed = 0f;
									cock.transform.DOKill();
									cock.transform.position = new Vector2(cock.transform.position.x, cockOriginY);
									if (!cockAnimRun.GetCurrentAnimatorStateInfo(0).IsName("what"))
									{
										cockAnimRun.Play("watch");
									}
								}
							}
						}
						else
						{
							// At zero speed with the touch over the body, a running rooster simply
							// stops.
							if (cockAnimRun.GetCurrentAnimatorStateInfo(0).IsName("run"))
							{
								cockSpeed = 0f;
								cock.transform.DOKill();
								cock.transform.position = new Vector2(cock.transform.position.x, cockOriginY);
								if (!cockAnimRun.GetCurrentAnimatorStateInfo(0).IsName("what"))
								{
									cockAnimRun.Play("watch");
								}
							}
						}
					}
				}
				else
				{
					// With no tracked touches, any motion stops and the height resets, and a
					// running animation switches to watch.
					if (cockSpeed != 0)
					{
						cockSpeed = 0f;
						cock.transform.DOKill();
						cock.transform.position = new Vector2(cock.transform.position.x, cockOriginY);
					}

					if (cockAnimRun.GetCurrentAnimatorStateInfo(0).IsName("run"))
					{
						cockSpeed = 0f;
						cock.transform.DOKill();
						cock.transform.position = new Vector2(cock.transform.position.x, cockOriginY);
						if (!cockAnimRun.GetCurrentAnimatorStateInfo(0).IsName("what"))
						{
							cockAnimRun.Play("watch");
						}
					}
				}
			}
		}
	}
}
