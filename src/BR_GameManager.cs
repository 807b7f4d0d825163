/*
 * Runs a river feeding minigame while the current minigame from IslandsManager is running. Update
 * spawns boats from a pool on a countdown and turns clicks on shelf food icons into a queue of
 * food ids. A click on dinosaurs sends EatFromBoat to the one nearest the click. Update also keeps
 * the dino count topped up, animates the river, waves and a passing stegosaur, and ends the game
 * once the fill bar is empty. Start caches the camera edges and calls the shelf's InitData before
 * this class's InitData, which resets all state, registers looping tweens with the minigame,
 * starts the game and spawns the first two dinos.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.Sprites;
using UnityEngine.UI;

public class BR_GameManager : MonoBehaviour
{
		public List<ObjectsPool> dinosSpawner;
		public List<GameObject> boats;
		public List<GameObject> dinos;
		public List<GameObject> startPositions;
		public ObjectsPool boatSpawner;
		public Image bar;
		public ParticleSystem waterParticles;
		public GameObject leafRiver, shell;
		public GameObject waves;
		public GameObject stegosaur;
		public GameObject shelfs;
		public GameObject eatLine;
		public GameObject tips;
		public GameObject happy, angry;
		public Animation mlask;
		internal float timeToMoveBoat;
		internal float timeForBoat;
		/// <summary>
		/// Starts at -1000 so the spawn check in Update, which needs a value strictly between -1000
		/// and 0, stays off until InitData sets a real countdown.
		/// </summary>
		internal float timeToCreateBoat = -1000;
		internal float timeToBackDino;
		internal GameObject lastFood;
	internal List<GameObject> choosenFood = new List<GameObject>();
	public List<GameObject> boatFood = new List<GameObject>();
		internal List<int> foodToSpawn = new List<int>();
		internal List<int> idsRandomizer = new List<int>();
		internal List<int> positionsFlags = new List<int>();
		internal List<int> randomizerPos = new List<int>();
		internal List<int> randomizerDino = new List<int>();
		private float mousePosX;
		private float newPosX;
		private float endBoatX;
		private float startBoatX;
		/// <summary>
		/// Countdown in seconds for the stegosaur. At zero or below a crossing starts and the value
		/// is reset to 100. Once it falls under 40 the stegosaur is hidden, so a crossing shows for
		/// at most about 60 seconds.
		/// </summary>
		private float showStego;
		private float cameraStart;
		private float cameraEnd;
		private float stegoStartY;
		private float timeToShowTips;
		internal AudioSource mlaskAudio;
		internal AudioSource riverAudio;
		internal int idLayerDino = 3;
		/// <summary>
		/// Cap on active dinos, checked by Update and SpawnDino; InitData resets it to 2.
		/// </summary>
		internal int maxDinosCount = 2;
		internal int lifes = 3;
		private GameObject river;
		private GameObject foodClicked;
		/// <summary>
		/// Dinos hit by the current click; filled and emptied within one Update call.
		/// </summary>
		private List<GameObject> dinosRay = new List<GameObject>();
		private int repeat;
		private int countRepeats;
		private int counterNewDino;
		private int dinoCounterRepeats;
		private SpriteScroller wavesScroller;
		private Animator leafAnimator;
		private bool spawnFirstDino;
		private bool orderFirstFood;
		private SpriteRenderer stegoSpriter;
		private Vector2 mousePos;

		// Use this for initialization
		void Start ()
		{
			boats = new List<GameObject>(); 
			dinos = new List<GameObject>();
			foodToSpawn = new List<int>();
			cameraStart = Camera.main.transform.position.x - Camera.main.orthographicSize * Camera.main.aspect;
			cameraEnd = Camera.main.transform.position.x + Camera.main.orthographicSize * Camera.main.aspect;
			stegoStartY = stegosaur.transform.position.y;
			stegoSpriter = stegosaur.GetComponent<SpriteRenderer>();
			shelfs.GetComponent<BR_Shelf>().InitData();
			InitData();
		}
	
		// Update is called once per frame
		void Update ()
		{
			if (IslandsManager.Instance.currentGameObject.isRunning)
			{
				// A boat spawns once the countdown has passed zero and fewer than five boats
				// exist. Otherwise the countdown keeps falling, so a boat appears at once when a
				// slot frees up.
				if (timeToCreateBoat < 0 && timeToCreateBoat > -1000 && boats.Count < 5)
				{
					boats.Add(boatSpawner.Spawn());
					boats[boats.Count - 1].GetComponent<BR_Boat>().InitData();
					timeToCreateBoat = timeForBoat;
				}
				else
				{
					timeToCreateBoat -= Time.deltaTime;
				}
				if(Input.GetMouseButtonDown(0))
				{	
					Vector2 mousePos = new Vector2(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y);
					// All 2D colliders under the cursor are collected so that overlapping dinos
					// can be compared by horizontal distance below.
					var rays = Physics2D.GetRayIntersectionAll(Camera.main.ScreenPointToRay(Input.mousePosition));
					foreach (RaycastHit2D ray in rays)
					{
						if (ray.collider != null)
						{
							if (ray.collider.name.Contains("dino"))
							{
								dinosRay.Add(ray.collider.gameObject);
							}
							else if (ray.collider.name.Contains("Icon") && foodToSpawn.Count < 5)
							{
								// Queues the clicked icon's foodId, with at most five queued. It
								// raises the icon's own count shown in its child TextMesh and
								// pulses the parent to 1.1x and back. DOKill and the scale reset
								// stop an earlier pulse from compounding.
								foodClicked = ray.transform.gameObject;
								foodToSpawn.Add(foodClicked.GetComponent<BR_Food>().foodId);
								foodClicked.transform.parent.DOKill();
								foodClicked.transform.parent.localScale = Vector3.one;
								foodClicked.transform.parent.DOScale(Vector3.one * 1.1f, 0.15f).SetLoops(2, LoopType.Yoyo);
								foodClicked.GetComponent<BR_Food>().count += 1;
								foodClicked.transform.GetChild(0).GetComponent<TextMesh>().text =
									foodClicked.GetComponent<BR_Food>().count.ToString();
								if (!orderFirstFood)
								{
									orderFirstFood = true;
								}

								if (tips.activeSelf)
								{
									HideTips();
								}
							}
						}
					}

					if (dinosRay.Count > 0)
					{
						int counter = 0;
						int newIdOfDino = 0;
						// Picks the dino closest in x to the click. For example, hits at x 2 and 5
						// with the click at 4 give distances 2 and 1, so the second one eats. On a
						// tie the earlier hit wins because the test is strict.
						float distanceToDino = Mathf.Abs(mousePos.x - dinosRay[0].transform.position.x);
						foreach (var dino in dinosRay)
						{
							if (Mathf.Abs(mousePos.x - dino.transform.position.x) < distanceToDino)
							{
								distanceToDino = Mathf.Abs(mousePos.x - dino.transform.position.x);
								newIdOfDino = counter;
							}

							counter += 1;
							
						}
						dinosRay[newIdOfDino].GetComponent<BR_Dino>().EatFromBoat();
						dinosRay.Clear();
					}
				}

				// At scores up to 4500 the refill goes through SpawnDinoController with a random
				// delay; above that it happens at once.
				if (dinos.Count < maxDinosCount && spawnFirstDino)
				{
					if (IslandsManager.Instance.currentGameObject.GetScore() <= 4500)
					{
						StartCoroutine("SpawnDinoController");
					}
					else
					{
						SpawnDino();

					}
				}

				// Restarts the wave scroll, leaf animation and river sound on the first running
				// frame after they were stopped by the else branch at the end.
				if (wavesScroller.Speed.x == 0)
				{
					wavesScroller.Speed = new Vector2(-0.2f, 0);
					leafAnimator.speed = 0.3f;
					riverAudio.Play();
				}

				if (showStego > 0)
				{
					showStego -= Time.deltaTime;
					if (showStego < 40)
					{
						if (stegosaur.activeSelf)
						{
							stegosaur.transform.DOKill();
							stegosaur.SetActive(false);
						}
					}
				}
				else
				{
					stegosaur.SetActive(true);
					// The side the stegosaur starts from sets its direction. Left of the camera,
					// it is flipped with scale x -1 and moves past the right edge over 60 seconds;
					// otherwise it moves past the left edge. A separate endless yoyo on Y bobs it
					// down by a fifteenth of its height.
					if (stegosaur.transform.position.x < cameraStart)
					{
						stegosaur.transform.localScale = new Vector3(-1, 1, 1);
						IslandsManager.Instance.currentGameObject.RegisterManagedItem(stegosaur.transform.DOMoveX(
						           cameraEnd + stegoSpriter.bounds.size.x * 2, 60f), Minigame.ManagedItemBehaviour.Stop);
					}
					else
					{
						stegosaur.transform.localScale = new Vector3(1, 1, 1);
						IslandsManager.Instance.currentGameObject.RegisterManagedItem(stegosaur.transform.DOMoveX(
						           cameraStart - stegoSpriter.bounds.size.x * 2, 60f), Minigame.ManagedItemBehaviour.Stop);
					}

					IslandsManager.Instance.currentGameObject.RegisterManagedItem(stegosaur.transform.DOMoveY(stegoStartY - stegoSpriter.bounds.size.y / 15, 1)
						.SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuint), Minigame.ManagedItemBehaviour.Stop);
					showStego = 100f;
				}

				// With the bar empty, RemoveLifes(0) takes its low branch and calls
				// EndGame(false).
				if (bar.fillAmount <= 0)
				{
					RemoveLifes(0);
				}

				// Before any food is ordered, the tip appears after 4 seconds. While it stays
				// visible the same timer runs on: between 10 and 11 seconds it shrinks, and past
				// 11 it is hidden.
				if (!orderFirstFood)
				{
					if (timeToShowTips < 4)
					{
						timeToShowTips += Time.deltaTime;
					}
					else
					{
						orderFirstFood = true;
						ShowTips();
					}
				}
				else
				{
					if (tips.gameObject.activeSelf)
					{
						if (timeToShowTips < 10)
						{
							timeToShowTips += Time.deltaTime;
						}
						else if (timeToShowTips < 11)
						{
							// This branch repeats every frame for a second, so DOKill keeps the
							// shrink tweens from stacking.
							tips.transform.DOKill();
							tips.transform.DOScale(Vector3.zero, 0.5f);
						}
						else
						{
							HideTips();
						}
					}
				}
			}
			else
			{
				if (leafAnimator.speed != 0f)
				{
					wavesScroller.Speed = new Vector2(0f, 0);
					leafAnimator.speed = 0;
					riverAudio.Stop();
				}
				
			}
		}

		private void RestartGame()
		{
			InitData();
		}

		/// <summary>
		/// Resets a round; called from Start and RestartGame. It relies on the camera edges and
		/// stegoSpriter cached in Start to place the stegosaur.
		/// </summary>
		private void InitData()
		{
			spawnFirstDino = false;
			orderFirstFood = false;
			timeToShowTips = 0;
			timeToMoveBoat = 4.5f;
			// Boat interval and first countdown are both 0.75 seconds.
			timeToCreateBoat = 0.75f;
			timeForBoat = timeToCreateBoat;
			river = GameObject.Find("river");
			lifes = 3;
			maxDinosCount = 2;
			wavesScroller = waves.GetComponent<SpriteScroller>();
			endBoatX = GameObject.Find("endBoat").transform.position.x;
			startBoatX = GameObject.Find("startBoat").transform.position.x;
			leafAnimator = leafRiver.GetComponent<Animator>();
			mlaskAudio = mlask.gameObject.GetComponent<AudioSource>();
			riverAudio = river.GetComponent<AudioSource>();
			bar.fillAmount = 0.5f;
			// The first stegosaur crossing starts when this 35 second countdown runs out.
			showStego = 35;
			choosenFood.Clear();
			Camera cameraMain = Camera.main;
			// Pins the shelf to the top-left corner of the camera view, and the tip anchor is
			// moved to the same point.
			shelfs.transform.position = new Vector2(Camera.main.transform.position.x - cameraMain.aspect * cameraMain.orthographicSize,
				Camera.main.transform.position.y + cameraMain.orthographicSize);
			GameObject.Find("tipsPos").transform.position = shelfs.transform.position;
			timeToBackDino = 10;
			happy.transform.DOKill();
			angry.transform.DOKill();
			happy.transform.localScale = Vector3.one * 0.8f;
			angry.transform.localScale = Vector3.one * 0.8f;
			tips.GetComponent<MeshRenderer>().sortingLayerName = "Foreground";
			foreach (Transform shelf in shelfs.transform)
			{
				shelf.transform.GetChild(0).GetComponent<BR_Food>().InitData();
			}

			if (dinos.Count > 0)
			{
				// Iterates a copy of the list; dinos and boats are deactivated with tweens killed,
				// not destroyed.
				foreach (var dino in dinos.ToArray())
				{
					dino.transform.DOKill();
					dino.SetActive(false);
				}
				dinos.Clear();
			}

			if (boats.Count > 0)
			{
				foreach (var boat in boats)
				{
					boat.transform.DOKill();
					boat.SetActive(false);
				}
				boats.Clear();
			}
			boatFood.Clear();
			foodToSpawn.Clear();
			if (idsRandomizer.Count > 0)
			{
				idsRandomizer.Clear();
			}

			// These index lists are filled only when empty, so they carry over between restarts:
			// four zero flags, positions 0 to 3 and dino indexes 0 to 4.
			if (positionsFlags.Count == 0)
			{
				for (int i = 0; i < 4; i++)
				{
					positionsFlags.Add(0);
				}
			}
			if (randomizerPos.Count == 0)
			{
				for (int i = 0; i < 4; i++)
				{
					randomizerPos.Add(i);
				}
			}
			if (randomizerDino.Count == 0)
			{
				for (int i = 0; i < 5; i++)
				{
					randomizerDino.Add(i);
				}
			}
			leafRiver.transform.DOKill();
			leafRiver.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -5));
			leafRiver.transform.position =
				new Vector2(startBoatX, leafRiver.transform.position.y);
			// The leaf rocks between -5 and +5 degrees every 5 seconds and drifts from start to
			// end in 45 seconds, looping. The shell makes the same trip in 180 seconds.
			IslandsManager.Instance.currentGameObject.RegisterManagedItem(leafRiver.transform.DORotate(new Vector3(0, 0, 5), 5)
				.SetLoops(-1, LoopType.Yoyo), Minigame.ManagedItemBehaviour.Stop);
			IslandsManager.Instance.currentGameObject.RegisterManagedItem(leafRiver.transform.DOMoveX(endBoatX, 45).SetLoops(-1), Minigame.ManagedItemBehaviour.Stop);

			shell.transform.position = new Vector2(startBoatX, shell.transform.position.y);
			IslandsManager.Instance.currentGameObject.RegisterManagedItem(shell.transform.DOMoveX(endBoatX, 180).SetLoops(-1), Minigame.ManagedItemBehaviour.Stop);
			stegosaur.SetActive(false);
			stegosaur.transform.localScale = new Vector3(1, 1, 1);
			stegosaur.transform.position = new Vector2(cameraEnd + stegoSpriter.bounds.size.x * 2, stegoStartY);
			// The game starts before the first two dinos spawn, and those two get 4 extra seconds
			// on timeToBack. spawnFirstDino is set last so Update does not refill dinos during
			// setup.
			IslandsManager.Instance.currentGameObject.StartGame();
			SpawnDino();
			SpawnDino();
			foreach (var item in dinos)
			{
				item.GetComponent<BR_Dino>().timeToBack += 4;
			}

			spawnFirstDino = true;
		}

		/// <summary>
		/// Drains the bar by (timeToBackDino - timeToBack) * 0.06 over half a second; with
		/// timeToBackDino 10 and timeToBack 4 it drops 0.36. Below 0.33 it tweens to zero, but the
		/// game ends only if the bar is already at zero when this is called, as from Update's check
		/// on a later frame.
		/// </summary>
		internal void RemoveLifes(float timeToBack)
		{
			if (bar.fillAmount >= 0.33f)
			{ 
				bar.DOFillAmount(bar.fillAmount - (timeToBackDino - timeToBack) * 0.06f, 0.5f);
			}
			else
			{
				bar.DOFillAmount(0, 0.5f);
				if (bar.fillAmount <= 0)
				{
					bar.DOKill();
					bar.fillAmount = 0;
					IslandsManager.Instance.currentGameObject.EndGame(false);
				}
			}
		}
		
		private IEnumerator SpawnDinoController()
		{
			// Below two stars the delay is 0.3 to 1 second, otherwise 0.01 to 0.08 seconds.
			// SpawnDino then checks the cap again.
			if (IslandsManager.Instance.currentGameObject.GetStars() < 2)
			{
				yield return new WaitForSeconds(UnityEngine.Random.Range(0.3f, 1));
			}
			else
			{
				yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f, 0.08f));	
			}
			
			SpawnDino();
		}
		
		/// <summary>
		/// Chooses a start position, after shuffling, whose x matches no current dino. If every
		/// position is taken, newPosX stays 0 and nothing spawns.
		/// </summary>
		internal void SpawnDino()
		{
			counterNewDino = 0;
			newPosX = 0;
			startPositions.Shuffle();
			if (dinos.Count < maxDinosCount)
			{
				foreach (var pos in startPositions)
				{
					countRepeats = 0;
					foreach (var dino in dinos)
					{
						if (pos.transform.position.x == dino.transform.position.x)
						{
							countRepeats += 1;
						}
					}
					if (countRepeats == 0)
					{
						newPosX = pos.transform.position.x;
						break;
					}
				}
				// counterNewDino advances while each dino in turn equals the spawner object at
				// that index, stopping at the first mismatch. That index picks the pool to spawn
				// from.
				dinosSpawner.Shuffle();
				foreach (var dino in dinos)
				{
					if (dino != dinosSpawner[counterNewDino].gameObject)
					{
						break;
					}

					counterNewDino += 1;
				}

				if (newPosX != 0 && dinos.Count < maxDinosCount)
				{
					dinos.Add(dinosSpawner[counterNewDino].Spawn());
					BR_Dino dino = dinos[dinos.Count - 1].GetComponent<BR_Dino>();
					dino.InitData();
					dino.SetPosition(newPosX, dinos.Count);
					// The layer is the z of the first shuffled start position, truncated to int;
					// idLayerDino is counted up separately.
					dino.idLayer = (int) startPositions[0].transform.position.z;
					idLayerDino += 1;
				}
			}
		}

		private void ShowTips()
		{
			// The text comes from TranslationManager. It pops from zero to full size in 0.5
			// seconds, then from 0.45 seconds on pulses between 1 and 1.1 endlessly.
			tips.GetComponent<TextMesh>().text =
				TranslationManager.Instance.GetTranslation("burger", "tips");
			tips.transform.localScale = Vector3.zero;
			tips.transform.DOScale(Vector3.one, 0.5f);
			tips.transform.DOScale(Vector3.one * 1.1f, 0.75f).SetLoops(-1, LoopType.Yoyo).SetDelay(0.45f);
			tips.SetActive(true);
		}
		
		public void HideTips()
		{
			// Setting orderFirstFood keeps Update's 4 second timer from showing the tip again.
			orderFirstFood = true;
			tips.SetActive(false);
		}
}
