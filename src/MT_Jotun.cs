/*
 * Drives one walking enemy in a minigame. InitData resets a pooled instance and picks its speed,
 * shield look, draw order and scale from idType and the row it spawns in. Update then walks it
 * right each frame while the game runs unpaused, and a 0.4 s timer armed by SetSymbolShining
 * either swaps its shield symbol or, once steps drops below zero, shows the remains through
 * SetRestOfJotun. The remains fade and are deactivated after timeToDie; passing the camera's right
 * edge also removes the jotun from the manager's jotuns list.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class MT_Jotun : MonoBehaviour
{

	public Animator jotunAnim;
	public SpriteRenderer shieldRenderer;
	public SpriteRenderer shieldMainRenderer;
	public int idType;
	public Transform shieldPos;
	public SpriteRenderer kupaRen;
	public SpriteRenderer kupaPowiekaRen;
	public GameObject jotunBody;
	public ParticleSystem shieldParticles;
	public SpriteRenderer[] childrensSprRen;
	public Sprite[] shields;

	internal int idShieldSymbol;


	MT_GameManager gameManager;
	float endPointXWalk;
	float dyingPoint;
	internal bool death;
	float timeToDie;
	float coeScale;
	float timeToChangeBody;

	float speedForJotun;
	float actualSpeed;

	bool startWalk;

	Transform vikingTransform;
	int steps;
	int lastIdSymbol;


	bool first;



	void Start()
	{

	}


	void Update()
	{

		if (IslandsManager.Instance.currentGameObject.isGameStarted && !IslandsManager.Instance.currentGameObject.isGamePaused)
		{
			if (startWalk)
			{
				// While this branch is taken the jotun does not move, so GetVikingLife is called
				// again every frame it stays within vikingWidth of the viking, until lifes reaches
				// zero.
				if (transform.position.x > vikingTransform.position.x - gameManager.vikingWidth && gameManager.lifes > 0 && !kupaRen.gameObject.activeSelf)
				{
					gameManager.GetVikingLife();
				}
				else if (transform.position.x > Camera.main.transform.position.x + Camera.main.orthographicSize * Camera.main.aspect)
				{
					DestroyJotun();
				}
				else if (!kupaRen.gameObject.activeSelf)
				{
					// A playing "hit" state on animator layer 1 freezes movement, so the jotun
					// stops while its shield changes.
					if (!jotunAnim.GetCurrentAnimatorStateInfo(1).IsName("hit"))
					{
						if (jotunAnim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.1f)
						{
							if (jotunAnim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.9f)
							{
								// Speed follows the walk cycle as a raised cosine: at
								// normalizedTime 0.1 it is about 0.66 × speedForJotun, at 0.5
								// about 1.0 ×. Outside the 0.1–0.9 window actualSpeed keeps its
								// last value.
								actualSpeed = ((-1f * Mathf.Cos(19.048f * jotunAnim.GetCurrentAnimatorStateInfo(0).normalizedTime) + 1) * speedForJotun) / 2f;
							}
						}
						transform.Translate(Vector3.right * actualSpeed * Time.deltaTime);
						jotunAnim.speed = gameManager.speedJotunsAnim;
					}
				}
			}
			// timeToDie sits at -20 until SetRestOfJotun sets it to 3, so only the remains ever
			// count down to DestroyJotun.
			if (timeToDie >= 0)
			{
				timeToDie -= Time.deltaTime;
			}
			else
			{
				if (kupaRen.gameObject.activeSelf)
				{
					DestroyJotun();
				}
			}
			// -20 is the idle value. After the 0.4 s set by SetSymbolShining runs out, the value
			// lands between 0 and -10, so the switch below fires exactly once before being reset.
			if (timeToChangeBody >= 0)
			{
				timeToChangeBody -= Time.deltaTime;
			}
			else if (timeToChangeBody > -10)
			{
				timeToChangeBody = -20;
				if (steps < 0)
				{
					gameManager.SetLightining(true, transform.position.x);
					SetRestOfJotun();
				}
				else
				{
					gameManager.SetLightining(false, transform.position.x);
					SetNewSymbol();
					jotunAnim.Play("hit", 1, 0);
				}
			}
		}
		else
		{
			jotunAnim.speed = 0;
		}
	}

	internal void InitData(MT_GameManager game, Vector2 newPos, int idChosenSymbol, int idAreaY)
	{
		gameManager = game;
		transform.position = newPos;
		jotunAnim.Play(0, 0, 0);
		endPointXWalk = gameManager.endPointX - 20.0f;
		dyingPoint = GameObject.Find("viking").transform.position.x;
		startWalk = true;
		// Stops any flash or scale tween from SetSymbolShining still running on this reused
		// object.
		DG.Tweening.ShortcutExtensions.DOKill(shieldRenderer, false);
		DG.Tweening.ShortcutExtensions.DOKill(shieldRenderer.transform, false);
		shieldRenderer.sprite = game.symbolsSprites[idChosenSymbol];
		idShieldSymbol = idChosenSymbol;
		vikingTransform = gameManager.touchManager.vikingTransform;
		jotunBody.SetActive(true);
		kupaRen.gameObject.SetActive(false);
		timeToDie = -20;
		timeToChangeBody = -20;
		shieldPos.localScale = Vector2.one;
		death = false;
		shieldParticles.Clear();
		actualSpeed = 0;
		shieldMainRenderer.sprite = shields[0];
		if (gameManager.jotuns.Count == 1)
		{
			first = true;
		}

		// Tougher types get more shield steps and slower speeds. With speedJotuns 100, type 0
		// walks at 90–120, type 1 at 50–80, and type 2 at 20–40.
		if (idType == 0)
		{
			shieldRenderer.color = Color.white;
			steps = 0;
			speedForJotun = UnityEngine.Random.Range(gameManager.speedJotuns - 10f, gameManager.speedJotuns + 20f);
		}
		else if (idType == 1)
		{
			shieldRenderer.color = new Color(0.5f, 1, 0.5f);
			steps = 1;
			speedForJotun = UnityEngine.Random.Range(gameManager.speedJotuns - 50f, gameManager.speedJotuns - 20f);
		}
		else
		{
			shieldRenderer.color = Color.green;
			steps = 2;
			speedForJotun = UnityEngine.Random.Range(gameManager.speedJotuns - 80f, gameManager.speedJotuns - 60f);

		}
		if (idAreaY == 0)
		{
			// Each child sprite takes the next sortingOrder in the row's band. The counter wraps
			// only after the loop, so one jotun's orders can run a few past the limit.
			foreach (SpriteRenderer sr in childrensSprRen)
			{
				sr.sortingOrder = gameManager.orderIdDown;
				gameManager.orderIdDown++;
			}
			if (gameManager.orderIdDown >= 120)
			{
				gameManager.orderIdDown = 86;
			}
			coeScale = UnityEngine.Random.Range(1, 1.1f);
		}
		else if (idAreaY == 1)
		{
			foreach (SpriteRenderer sr in childrensSprRen)
			{
				sr.sortingOrder = gameManager.orderIdMiddle;
				gameManager.orderIdMiddle++;
			}
			if (gameManager.orderIdMiddle >= 85)
			{
				gameManager.orderIdMiddle = 46;
			}
			coeScale = UnityEngine.Random.Range(0.9f, 0.95f);
		}
		else
		{
			foreach (SpriteRenderer sr in childrensSprRen)
			{
				sr.sortingOrder = gameManager.orderIdUp;
				gameManager.orderIdUp++;
			}
			if (gameManager.orderIdUp >= 45)
			{
				gameManager.orderIdUp = 5;
			}
			// Higher rows are drawn smaller: 1–1.1 for row 0, 0.9–0.95 for row 1, and 0.82–0.85
			// otherwise.
			coeScale = UnityEngine.Random.Range(0.82f, 0.85f);
		}
		transform.localScale = Vector2.one * coeScale;

	}

	internal void SetSymbolShining()
	{
		timeToChangeBody = 0.4f;
		// Two 0.19 s yoyo loops take 0.38 s, ending just before the 0.4 s timer triggers the
		// change.
		DG.Tweening.ShortcutExtensions43.DOColor(shieldRenderer, Color.yellow, 0.19f).SetLoops(2, DG.Tweening.LoopType.Yoyo);
		shieldRenderer.transform.DOScale(Vector2.one * 1.1f, 0.19f).SetLoops(2, DG.Tweening.LoopType.Yoyo);
		shieldParticles.Play();
	}

	internal void ChangeBody()
	{
		SetRestOfJotun();
	}

	internal void SetRestOfJotun()
	{
		// The integer overload returns 0 or 1, so the eyelid overlay shows half the time.
		int idJotun = Random.Range(0, 2);

		if (idJotun == 0)
		{
			DG.Tweening.ShortcutExtensions.DOKill(kupaPowiekaRen, false);
			kupaPowiekaRen.gameObject.SetActive(true);
			kupaPowiekaRen.color = new Color(1, 1, 1, 1);
			IslandsManager.Instance.currentGameObject.RegisterManagedItem(DG.Tweening.TweenSettingsExtensions.SetDelay(DG.Tweening.ShortcutExtensions43.DOFade(kupaPowiekaRen, 0, timeToDie - 1.1f), 1), Minigame.ManagedItemBehaviour.Stop);
		}
		else
		{
			kupaPowiekaRen.gameObject.SetActive(false);
		}
		kupaRen.gameObject.SetActive(true);
		jotunBody.SetActive(false);
		timeToDie = 3;
		death = true;
		DG.Tweening.ShortcutExtensions.DOKill(kupaRen, false);
		kupaRen.color = new Color(1, 1, 1, 1);
		// With timeToDie at 3, the fade waits 1 s and lasts 1.9 s, finishing just before Update
		// deactivates the jotun.
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(DG.Tweening.TweenSettingsExtensions.SetDelay(DG.Tweening.ShortcutExtensions43.DOFade(kupaRen, 0, timeToDie - 1.1f), 1), Minigame.ManagedItemBehaviour.Stop);
	}

	internal void DestroyJotun()
	{
		// Removes the jotun from the list before deactivating it, so the manager's list only holds
		// live jotuns.
		gameManager.jotuns.Remove(gameObject);
		SetDeath();
	}

	internal void SetDeath()
	{
		startWalk = false;
		gameObject.SetActive(false);
	}

	internal int CheckSteps()
	{
		// A type-2 jotun starts at 2, so three calls bring it to -1, the value Update treats as
		// defeated.
		steps--;
		return steps;
	}

	void SetNewSymbol()
	{
		lastIdSymbol = idShieldSymbol;
		idShieldSymbol = gameManager.SetSymbol();
		// On a repeat symbol, a second draw is made between the two ChangeSymbolsProp calls, and
		// the manager's state is restored afterwards.
		if (idShieldSymbol == lastIdSymbol)
		{
			gameManager.ChangeSymbolsProp(true, lastIdSymbol);
			idShieldSymbol = gameManager.SetSymbol();
			gameManager.ChangeSymbolsProp(false, -1);
		}
		shieldRenderer.sprite = gameManager.symbolsSprites[idShieldSymbol];
		gameManager.PlayPuff(shieldPos.position);
		// Type 2 shows a green-tinted symbol on shields[1] while steps remain, then switches to
		// white on shields[2].
		if (idType == 2)
		{
			if (steps > 0)
			{
				shieldRenderer.color = new Color(0.5f, 1, 0.5f);
				shieldMainRenderer.sprite = shields[1];
			}
			else
			{
				shieldRenderer.color = Color.white;
				shieldMainRenderer.sprite = shields[2];
			}
		}
		else
		{
			shieldRenderer.color = Color.white;
			shieldMainRenderer.sprite = shields[1];
		}
	}
}
