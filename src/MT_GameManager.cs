/*
 * Runs the lane game: spawns enemies from pools on a timer, picks each one's symbol and enemy type
 * by weighted random choice, and scales those weights with the star rating from GetStars. Update
 * counts the spawn timer down and calls SpawnJotun while fewer than `maxCountSymbol` enemies are
 * listed. AddPoints (called per defeated enemy) raises score, speed and spawn rate and retunes the
 * weights; GetVikingLife removes a life, fades a head icon and either ends the game or clears the
 * nearest enemies with puffs. InitData resets everything and starts the game again.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class MT_GameManager : MonoBehaviour 
{
	public ObjectsPool[] jotunsSpawners;
	public ObjectsPool lightinigBigSpawner;
	public ObjectsPool lightiningSmallSpawner;
	public ObjectsPool puffSpawner;

	public List<GameObject> jotuns;
	public List<GameObject> lightiningsBig;
	public List<GameObject> lightiningsSmall;
	public List<GameObject> puffs;
	/// <summary>
	/// Holds a copy of `jotuns` sorted by x while a life is lost.
	/// </summary>
	public List<GameObject> jotunsSort;

	public List<SpriteRenderer> vikingBodiesDying;

	public List<Image> lifesHeads;

	public List<Sprite> spritesVikingDying1;
	public List<Sprite> spritesVikingDying2;
	public List<Sprite> spritesVikingDying3;

	public Sprite[] symbolsSprites;

	public GameObject dyingPieces;
	public GameObject vikingBody;
	public MT_TouchManager touchManager;

	public int idNewSymbol;

	public Animator vikingExplo;
	public ParticleSystem particles;

	public List<AudioClip> lightiningClips;
	public List<AudioSource> lightiningAudioSource;

	public SpriteRenderer vikingSprRen;

	public Transform startPointUp;
	public Transform startPointDown;
	public Transform startPointMiddleUp;
	public Transform startPointMiddleDown;

	internal float startPointX;
	internal float endPointX;
	internal float startPosY;
	internal float timeToWalk;
	internal float timeToSpawnJotun;
	internal float timerForJotun;
	internal float lightPointY;

	internal float speedJotuns;
	internal float speedJotunsAnim;

	internal float vikingWidth;

	internal int lifes;
	internal int maxCountSymbol;
	internal int symbolCount;
	internal int lastSymbolId;

	internal int orderIdDown;
	internal int orderIdMiddle;
	internal int orderIdUp;

	bool start = false;

	/// <summary>
	/// Symbol weights for indices 0 to 4, built from `s1` to `s5`; they are float copies, so they
	/// must be rebuilt after SetProp.
	/// </summary>
	float[] symbolsProp;
	float[] jotunTypeProp;

	float s1;
	float s2;
	float s3;
	float s4;
	float s5;

	float jotunEasy;
	float jotunNormal;
	float jotunHard;

	float startPointYUp;
	float startPointYDown;
	float startPointYMiddleUp;
	float startPointYMiddleDown;

	int[] posYareas;
	int maxJotunCount;

	void Start()
	{
		// The list must exist before InitData, which reads `jotuns.Count`.
		jotuns = new List<GameObject>();
		// The three lane ids shuffled by SpawnJotun: 0 is down, 1 is middle down, 2 is up.
		posYareas = new int[]{0,1,2};
	
		InitData();
	}

	void Update () 
	{ 		
		if(IslandsManager.Instance.currentGameObject.isGameStarted && !IslandsManager.Instance.currentGameObject.tutorialObject.isActiveAndEnabled
		   					&& !IslandsManager.Instance.currentGameObject.isGamePaused)
		{	
			// Spawning is blocked only while the timer is zero or above; InitData sets it to -20
			// so the first enemy comes on the first active frame.
			if(timeToSpawnJotun >= 0)
			{
				timeToSpawnJotun -= Time.deltaTime;
			}
			else if(jotuns.Count < maxCountSymbol)
			{
				SpawnJotun();
				// The next delay falls between 70% and 120% of `timerForJotun`; at 1.45 that is
				// 1.015 to 1.74 seconds.
				timeToSpawnJotun = UnityEngine.Random.Range(timerForJotun - timerForJotun * 0.3f, timerForJotun + timerForJotun * 0.2f);
				start = true;
			}
			if(jotuns.Count == 0 && start)
			{		
				// Once spawning has begun, an empty list forces a spawn on the next frame.
				timeToSpawnJotun = -10;
			}
		}
	}

	void InitData()										//Zainicjowanie niezbędnych danych
	{	 
		if(jotuns.Count > 0)															//Wyłączenie Jotunów i usunięcie z listy
		{
			foreach(GameObject jotun in jotuns)
			{
				jotun.SetActive(false);
			}
		}

		// Orthographic size shrinks as aspect grows; at 16:9 (aspect ≈ 1.778) it comes to about
		// 537.
		Camera.main.orthographicSize = (-363.636f) * (Camera.main.aspect) + 1183.6357f;	//Korekta rozmiaru kamery w celu skalowania szerokości ekranu
		jotuns.Clear();

		// One and a half half-widths left of the camera, so new enemies appear off screen;
		// `endPointX` is the same distance to the right.
		startPointX = Camera.main.transform.position.x - Camera.main.orthographicSize * Camera.main.aspect * 1.5f;		//Stworzenie punktu startowego dla jotuna				
		endPointX = Camera.main.transform.position.x + Camera.main.orthographicSize * Camera.main.aspect * 1.5f;		//Stworzenie punktu końca dla jotuna				
		startPosY = GameObject.Find("startPoint").transform.position.y;
		
		startPointYDown = startPointDown.position.y;
		startPointYUp = startPointUp.position.y;
		startPointYMiddleUp = startPointMiddleUp.position.y;
		startPointYMiddleDown = startPointMiddleDown.position.y;	

		foreach(Image g in lifesHeads)
		{			
			// Running fades are killed before the icons are set back to full alpha, or an
			// unfinished fade could hide them again.
			DOTween.Kill(g);
			DOTween.Kill(g.transform.GetChild(0).GetComponent<Image>());
			g.color = new Color(1,1,1,1);			
			g.transform.GetChild(0).GetComponent<Image>().color = new Color(1,1,1,1);
		}
		
		lifes = 3;
		timerForJotun = 1.45f;
		timeToSpawnJotun = -20;
		start = false;

		speedJotuns = 300;
		speedJotunsAnim = 1.15f;	

		maxCountSymbol = 2;
		symbolCount = 0;
		lastSymbolId = -1;

		orderIdUp = 5;
		orderIdMiddle = 46;
		orderIdDown = 86;

		// This later value of 10 is the one in use; it caps both the live enemy count and the run
		// of one symbol.
		maxCountSymbol = 10;

		vikingWidth = vikingSprRen.bounds.size.x;
		
		s1 = 0.25f;			
		s2 = 0;	
		s3 = 0;	
		s4 = 0.4f;
		s5 = 0.35f;
		symbolsProp = new float[5]
		{
			s1,s2,s3,s4,s5
		};

		jotunEasy = 1;			
		jotunNormal = 0;	
		jotunHard = 0;	
		jotunTypeProp = new float[3]
		{
			jotunEasy,jotunNormal,jotunHard
		};
				
		foreach(GameObject light in lightiningsBig)
		{
			light.GetComponent<Animator>().speed = 0;
			light.SetActive(false);
		}
		lightiningsBig.Clear();
		foreach(GameObject light in lightiningsSmall)
		{
			light.GetComponent<Animator>().speed = 0;
			light.SetActive(false);
		}
		lightiningsSmall.Clear();

		touchManager.InitData();		

		for(int i = 0; i < vikingBodiesDying.Count; i++)
		{
			// The dying sprites are indexed in step with `vikingBodiesDying`, so each sprite list
			// needs at least as many entries.
			vikingBodiesDying[i].sprite = spritesVikingDying1[i];
		}

		vikingBody.SetActive(true);
		dyingPieces.SetActive(false);
		vikingExplo.gameObject.SetActive(false);

		// Every reset ends by starting a new game.
		IslandsManager.Instance.currentGameObject.StartGame();
	}

	void RestartGame()
	{		
		InitData();
	}
	
	void SpawnJotun()											//Stworzenie Jotuna
	{		
		// Weights are first set to the current tier's base set before the symbol is drawn.
		ChangeSymbolsProp(false, -1);		
		idNewSymbol = SetSymbol();

		// `symbolCount` counts repeats of the same symbol; when it reaches `maxCountSymbol`, the
		// symbol is redrawn from the alternate weight set that ChangeSymbolsProp picks for that
		// index, and the count starts over.
		if(idNewSymbol == lastSymbolId)
		{
			if(symbolCount >= maxCountSymbol)
			{
				ChangeSymbolsProp(true, idNewSymbol);
				idNewSymbol = SetSymbol();		
				symbolCount = 0;
			}		
			else
			symbolCount++;
		}
		else
		{
			symbolCount = 0;
		}

		lastSymbolId = idNewSymbol;		
		
		GameObject jotun = 
			jotunsSpawners[Mathf.CeilToInt(Choose(jotunTypeProp))].Spawn();  		//Wybór czy ma to być Jotun 3

		GamePackExtensions.Shuffle(posYareas);

		// After the shuffle, the first element picks the lane and so the start height.
		if(posYareas[0] == 0)
		{							
			startPosY = startPointYDown;
		}
		else if(posYareas[0] == 1)
		{	
			startPosY = startPointYMiddleDown;
		}		
		else
		{			
			startPosY = startPointYUp;
		}
		
		// The manager, start point, symbol and lane id are handed to the enemy, which uses the
		// manager for later callbacks.
		jotun.GetComponent<MT_Jotun>().InitData(gameObject.GetComponent<MT_GameManager>(), new Vector2(startPointX, startPosY), idNewSymbol, posYareas[0]);	 //Zainicjowanie Jotuna

		jotuns.Add(jotun);					
	}

	#region Lightning

	internal int SetSymbol()
	{
		return Mathf.CeilToInt(Choose(symbolsProp));
	}

	internal void SetLightining(bool big, float posX)
	{
		GamePackExtensions.Shuffle(lightiningClips);
		// The shuffled first clip plays on the first of three sources that is silent; if all three
		// are busy, no sound plays.
		if(!lightiningAudioSource[0].isPlaying)
			lightiningAudioSource[0].PlayOneShot(lightiningClips[0]);
		else if(!lightiningAudioSource[1].isPlaying)
			lightiningAudioSource[1].PlayOneShot(lightiningClips[0]);
		else if(!lightiningAudioSource[2].isPlaying)
			lightiningAudioSource[2].PlayOneShot(lightiningClips[0]);
		
		GameObject light;
		if(big)
		{
			light = lightinigBigSpawner.Spawn();
			lightiningsBig.Add(light);
			light.SetActive(true);
			// Lightning sits a quarter of the orthographic size above the camera centre.
			light.transform.position = new Vector2(posX, Camera.main.transform.position.y + Camera.main.orthographicSize/4);
			light.GetComponent<Animator>().Play("light", 0, 0f);
			light.GetComponent<Animator>().speed = 0.6f;
		}
		else
		{
			light = lightiningSmallSpawner.Spawn();
			lightiningsSmall.Add(light);
			light.SetActive(true);
			light.transform.position = new Vector2(posX, Camera.main.transform.position.y + Camera.main.orthographicSize/4);
			light.GetComponent<Animator>().Play("light", 0, 0f);
			light.GetComponent<Animator>().speed = 0.6f;
		}
	}

	#endregion

	/// <summary>
	/// Returns an index with chance proportional to its weight. With {0.25, 0, 0, 0.4, 0.35} and a
	/// draw of 0.5: 0.5 ≥ 0.25 leaves 0.25, the two zeros are skipped, and 0.25 &lt; 0.4 returns 3.
	/// A zero weight is never chosen since the draw is never below 0; the last index is returned if
	/// rounding leaves the draw at the total.
	/// </summary>
	float Choose(float[] probs) 
	{
		float totalWeight = 0.0f;
 
		foreach (float item in probs) 
		{
			totalWeight += item;
		}
 
		float randVal = UnityEngine.Random.value * totalWeight;
		for (int i = 0; i < probs.Length; ++i)
		{
			if (randVal < probs[i])
				return i;
			else
				randVal -= probs[i];
		}
 
		return probs.Length - 1;
	}

	internal void AddPoints()								//Dodanie punktów po walce z Jotunem
	{
		IslandsManager.Instance.currentGameObject.ChangeScore(60);	

		speedJotuns += 0.002f;
		speedJotunsAnim += 0.003f;

		// The spawn interval shrinks by a tiny step per point and stops shrinking once it is no
		// longer above 0.5.
		if(timerForJotun > 0.5f)
		{
			timerForJotun -= 0.000045f;
		}

		ChangeSymbolsProp(false, -1);
		ChangeJotunsProp();
	}

	internal void ChangeSymbolsProp(bool change, int actSymbol)
	{
		// The bands are checked from the lowest star value up, so the first match wins; with
		// `change` false the band's base set is used, otherwise a set picked by the repeated
		// symbol's index.
		if(IslandsManager.Instance.currentGameObject.GetStars() < 0.1f)
		{
			if(change)
			{
				// actSymbol is the index (0..4) of the repeated symbol.
				if(actSymbol == 3)
				{
					SetProp(0.4f,0,0,0,0.6f);
				}
				else if(actSymbol == 4)
				{
					SetProp(0.4f,0,0,0.6f,0);
				}
				else		// s3
				{
					SetProp(0.4f,0,0,0.6f,0);
				}
			}
			else
			{
				SetProp(0.25f,0,0,0.4f,0.35f);
			}
		}
		else if(IslandsManager.Instance.currentGameObject.GetStars() < 0.5f)
		{
			if(change)
			{
				if(actSymbol == 3)
				{
					SetProp(0.45f,0,0,0,0.55f);
				}
				else if(actSymbol == 4)
				{
					SetProp(0.45f,0,0,0.55f,0);
				}
				else		// s3
				{
					SetProp(0.45f,0,0,0.55f,0);
				}
			}
			else
			{
				SetProp(0.3f,0,0,0.35f,0.35f);
			}
		}
		else if(IslandsManager.Instance.currentGameObject.GetStars() < 0.8f)
		{
			if(change)
			{
				if(actSymbol == 0)
				{
					SetProp(0,0,0,0.4f,0.6f);
				}
				else if(actSymbol == 3)
				{
					SetProp(0.5f,0,0,0,0.5f);
				}
				else	// s5
				{
					SetProp(0.5f,0,0,0.5f,0);
				}
			}
			else
			{
				SetProp(0.33f,0,0,0.34f,0.33f);
			}
		}
		else if(IslandsManager.Instance.currentGameObject.GetStars() < 1)
		{
			if(change)
			{
				if(actSymbol == 0)
				{
					SetProp(0,0.2f,0,0.4f,0.4f);
				}				
				else if(actSymbol == 1)
				{
					SetProp(0.3f,0,0,0.35f,0.35f);
				}	
				else if(actSymbol == 3)
				{
					SetProp(0.3f,0.2f,0,0,0.5f);
				}
				else	//s5
				{
					SetProp(0.3f,0.2f,0,0.5f,0);
				}
			}
			else
			{
				SetProp(0.2f,0.1f,0,0.35f,0.35f);
			}
		}
		else if(IslandsManager.Instance.currentGameObject.GetStars() < 1.5f)
		{
			if(change)
			{
				if(actSymbol == 0)
				{
					SetProp(0,0.3f,0,0.35f,0.35f);
				}				
				else if(actSymbol == 1)
				{
					SetProp(0.3f,0,0,0.35f,0.35f);
				}	
				else if(actSymbol == 2)
				{
					SetProp(0.2f,0.2f,0,0.3f,0.3f);
				}	
				else if(actSymbol == 3)
				{
					SetProp(0.25f,0.25f,0.15f,0,0.35f);
				}	
				else // s5
				{
					SetProp(0.25f,0.25f,0.15f,0.35f,0);
				}
			}
			else
			{
				SetProp(0.2f,0.2f,0.1f,0.25f,0.25f);
			}
		}
		else
		{
			if(change)
			{
				if(actSymbol == 0)
				{
					SetProp(0,0.25f,0.25f,0.25f,0.25f);
				}				
				else if(actSymbol == 1)
				{
					SetProp(0.25f,0,0.25f,0.25f,0.25f);
				}	
				else if(actSymbol == 2)
				{
					SetProp(0.25f,0.25f,0,0.25f,0.25f);
				}	
				else if(actSymbol == 3)
				{
					SetProp(0.25f,0.25f,0.25f,0,0.25f);
				}	
				else // s5
				{
					SetProp(0.25f,0.25f,0.25f,0.25f,0);
				}
			}
			else
			{
				SetProp(0.2f,0.2f,0.2f,0.2f,0.2f);
			}
		}
		
		// Needed because `symbolsProp` holds copies; without it SetProp would not change the draw.
		symbolsProp = new float[5]
		{
			s1,s2,s3,s4,s5
		};
	}

	internal void ChangeJotunsProp()
	{
		// Harder pools gain weight as stars rise; from 3.75 stars up the easy pool is never
		// chosen.
		if(IslandsManager.Instance.currentGameObject.GetStars() < 0.1f)
		{
			SetJotunProp(1,0,0);
		}
		else if(IslandsManager.Instance.currentGameObject.GetStars() < 0.3f)
		{
			SetJotunProp(0.6f,0.4f,0);
		}
		else if(IslandsManager.Instance.currentGameObject.GetStars() < 1.2f)
		{
			SetJotunProp(0.55f,0.45f,0);
		}
		else if(IslandsManager.Instance.currentGameObject.GetStars() < 1.6f)
		{
			SetJotunProp(0.4f,0.6f,0);
		}
		else if(IslandsManager.Instance.currentGameObject.GetStars() < 2.45f)
		{
			SetJotunProp(0.45f,0.35f,0.2f);
		}
		else if(IslandsManager.Instance.currentGameObject.GetStars() < 3)
		{
			SetJotunProp(0.4f,0.3f,0.3f);
		}
		else if(IslandsManager.Instance.currentGameObject.GetStars() < 3.75f)
		{
			SetJotunProp(0.3f,0.3f,0.4f);
		}
		else
		{
			SetJotunProp(0,0.3f,0.7f);
		}
		jotunTypeProp = new float[3]
		{
			jotunEasy,jotunNormal,jotunHard
		};
	}

	void SetProp(float s1New, float s2New, float s3New, float s4New, float s5New)
	{
		s1 = s1New;
		s2 = s2New;
		s3 = s3New;
		s4 = s4New;
		s5 = s5New;
	}

	void SetJotunProp(float jotun1New, float jotun2New, float jotun3New)
	{
		jotunEasy = jotun1New;
		jotunNormal = jotun2New;
		jotunHard = jotun3New;
	}

	#region Get Viking Life

	internal void GetVikingLife()
	{
		vikingExplo.gameObject.SetActive(true);
		vikingExplo.Play(0,0,0);

		// `lifes` is lowered first, so with 3 lives the icon at index 2 fades.
		lifes--;

		lifesHeads[lifes].DOFade(0, 0.5f);
		lifesHeads[lifes].transform.GetChild(0).GetComponent<Image>().DOFade(0, 0.5f);	
		
		if(lifes == 0)
		{
			vikingBody.SetActive(false);
			dyingPieces.SetActive(true);

			IslandsManager.Instance.currentGameObject.EndGame(false);
		}
		else
		{
			if(lifes > 2)
			{
				for(int i = 0; i < vikingBodiesDying.Count; i++)
				{
					vikingBodiesDying[i].sprite = spritesVikingDying2[i];
				}
			}
			else
			{	
				for(int i = 0; i < vikingBodiesDying.Count; i++)
				{					
					vikingBodiesDying[i].sprite = spritesVikingDying2[i];
				}
			}

			jotunsSort = new List<GameObject>();
			jotunsSort = jotuns;

			// OrderBy with ToList builds a new list, so `jotuns` keeps its order.
			jotunsSort = jotunsSort.OrderBy(jotun => jotun.transform.position.x).ToList();

			// Walks at most the three right-most enemies, from the right.
			for (int i = jotunsSort.Count - 1; i >= 0 && i > jotunsSort.Count - 4;i--)
			{
				// Only those right of a point one third of the half-width left of the camera
				// centre are hit; each gets a puff raised by `vikingWidth` and a body change.
				if(jotunsSort[i].transform.position.x > Camera.main.transform.position.x - Camera.main.orthographicSize*Camera.main.aspect/3)
				{
					CreatePuff(new Vector2(jotunsSort[i].transform.position.x, jotunsSort[i].transform.position.y + vikingWidth));
					jotunsSort[i].GetComponent<MT_Jotun>().ChangeBody();
				}			      
			}
		}
	}

	#endregion

	internal void PlayPuff(Vector2 newPos)
	{
		particles.transform.position = newPos;  			
		particles.Play();     			
	}

	#region Puff

	internal void CreatePuff(Vector2 pos)
	{
		// Each puff is kept in `puffs` and replays its animation from the start at 0.6 speed.
		GameObject puff = puffSpawner.Spawn();
		puffs.Add(puff);
		puff.SetActive(true);
		puff.transform.position = pos;  	 			
		puff.GetComponent<Animator>().Play("vikingPuff", 0, 0f);
		puff.GetComponent<Animator>().speed = 0.6f;
	}

	#endregion
}
