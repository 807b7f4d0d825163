/*
 * Runs a star-sequence memory minigame in which six constellations are picked per game, each is
 * spawned as numbered pooled stars, and the player taps them in id order while lines are drawn
 * between the stars already found. Update drives the flow through countdown fields that hold
 * -10000 when idle and fire once on reaching zero. A completed constellation passes through
 * scaleStars, then createNext, then SetConstellate. A wrong tap goes to repeat, which either ends
 * the game or trims the chain back to the last found star. showStars is the shared input lock:
 * taps are read only while it is false, and RestartConstellate clears it.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using DG.Tweening;

public class RS_GameManager : MonoBehaviour
{

	/// <summary>
	/// Pools that hand out star sprites and line objects; spent ones are hidden with
	/// SetActive(false) here rather than destroyed.
	/// </summary>
	public ObjectsPool star, pointerPref;

	//dane do generowania
	public List<GameObject> stars, constalations, starsSimple, starsMedium, starsHard, pointers;
	public Sprite spriteStar;
	public GameObject constellate, pointer, pointerEnd, cloud1, cloud2, plane, fail1, fail2, fail3, green, red, blue, fail, tablica, badStar;
	/// <summary>
	/// showStars doubles as the input lock, since taps are only read while it is false; when
	/// waitForTap is true, a tap on empty space calls RestartConstellate.
	/// </summary>
	public bool showStars, waitForTap, newConstellate;
	/// <summary>
	/// timeToShowStars, createNext, repeat and scaleStars use -10000 as an idle marker: each counts
	/// down while positive, its branch in Update runs once when it reaches zero or below, and the
	/// branch then sets it back to -10000.
	/// </summary>
	internal float timeToShowStars, showNextStar, createNext, repeat, scaleStars;
	internal TextMesh text, textWatch;
	/// <summary>
	/// findStars counts stars found in order; constalation indexes constalations; chance is the
	/// number of wrong taps left, starting at 3; idLastStar is the stars index of the latest
	/// correct tap and marks how much of the chain survives a mistake.
	/// </summary>
	int findStars, constalation, pointForStar, pointForConstelation, chance, allStars, idLastStar;

	[Space(20)]
	public Material line1, line2, line3;

	[Space(20)]
	public AudioClip star01, star02, star03, star04, star05;
	/// <summary>
	/// Filled by InitData with the five clips in order.
	/// </summary>
	internal List<AudioClip> starClips;

	void Start()
	{
		InitData();
	}

	/// <summary>
	/// resizeLineRenderers is a 0 to 1 progress for widening lines after a constellation is
	/// completed; any value of 1 or more leaves widths alone, which is why InitData sets 2.
	/// duratation is the widening time in seconds.
	/// </summary>
	private float resizeLineRenderers, duratation = 1.5f;
    /// <summary>
    /// Set while scanning a tap when the star found last lies under the finger, so that tap is
    /// ignored instead of counting as a mistake.
    /// </summary>
    private bool doNothing = false;
	void Update()
	{
		// Everything up to the cloud movement runs only while the current game is running; the
		// background scrolling below runs every frame.
		if (IslandsManager.Instance.currentGameObject.isRunning)
		{
			//wyswietlanie
			if (constellate != null)
			{
				// The -10000 check keeps this idle while the timer is unset, and setting showStars
				// first makes it fire once per countdown.
				if (!showStars && timeToShowStars <= 0f && timeToShowStars > -10000f)
				{
					showStars = true;
					ShowConstellate(constellate.name);
				}
			}

			if (resizeLineRenderers < 1f)
			{
				foreach (GameObject p in pointers)
				{
					// Width grows linearly from 4 to 10, so a progress of 0.5 gives 7.
					p.GetComponent<LineRenderer>().SetWidth(Mathf.Lerp(4f, 10f, resizeLineRenderers), Mathf.Lerp(4f, 10f, resizeLineRenderers));
				}
				resizeLineRenderers += Time.deltaTime / duratation;

			}
			if (timeToShowStars > 0f)
			{
				timeToShowStars -= Time.deltaTime;
			}

			if (scaleStars > 0f)
			{
				scaleStars -= Time.deltaTime;
			}
			else if (scaleStars > -10000f)
			{

				// constalation runs from 0 to 5 over the six picked constellations, so finishing
				// the one at index 5 ends the game; otherwise the next one is queued two seconds
				// later through createNext.
				if (constalation < 5)
				{
					createNext = 2f;
					constalation++;
				}
				else
				{

					IslandsManager.Instance.currentGameObject.EndGame(false);
				}

				// Stars and lines fade over 2 s while the camera pans and zooms back out,
				// overlapping the createNext delay.
				foreach (GameObject s in stars)
				{
					s.GetComponent<Collider2D>().enabled = true;
					s.GetComponent<SpriteRenderer>().DOFade(0f, 2f);
				}
				foreach (GameObject p in pointers)
				{
					p.gameObject.GetComponent<LineRenderer>().DOColor(new Color2(Color.white, Color.white), new Color2(new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 0f)), 2f);
				}

				GameObject.Find("camera").transform.DOMove(GameObject.Find("cameraStart").transform.position, 1f);
				GameObject.Find("camera").GetComponent<Camera>().DOOrthoSize(540f, 1f);
				scaleStars = -10000f;
			}

			if (repeat > 0f)
			{
				repeat -= Time.deltaTime;
			}
			else if (repeat > -10000f)
			{
				// Fires 1.2 s after a wrong tap, or 1.4 s when the last chance was spent; the red
				// star is reset to white before the replay.
				newConstellate = false;

				if (badStar != null)
				{
					badStar.GetComponent<SpriteRenderer>().color = Color.white;
				}

				if (chance > 0)
				{
					fail.SetActive(false);
					textWatch.text = TranslationManager.Instance.GetTranslation("remembersequence", "observe");
					textWatch.gameObject.GetComponent<MeshRenderer>().enabled = true;
					tablica.transform.FindChild("tablica01").GetComponent<Animation>().Play();

					int i = 0;

					//lines
					for (int l = pointers.Count - 1; l > idLastStar; l--)
					{
						pointers[l].GetComponent<LineRenderer>().DOKill();
						pointers[l].GetComponent<LineRenderer>().SetColors(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 1f));
						pointers[l].SetActive(false);
						pointers.Remove(pointers[l]);
					}


					//stars
					for (int s = stars.Count - 1; s > idLastStar; s--)
					{
						stars[s].GetComponent<SpriteRenderer>().sprite = stars[s].GetComponent<RS_Star>().spr1;
						stars[s].GetComponent<SpriteRenderer>().color = Color.white;
						// Constellation children are looked up by name, so they must be named with
						// the 1-based star number; stars[s] pairs with child s+1.
						constellate.transform.FindChild((s + 1).ToString()).GetComponent<SpriteRenderer>().enabled = true;
						constellate.transform.FindChild((s + 1).ToString()).GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
						stars[s].GetComponent<Collider2D>().enabled = true;
						stars[s].GetComponent<RS_Star>().showMe = false;
						stars[s].GetComponent<RS_Star>().showLine = false;
						stars[s].GetComponent<RS_Star>().timeToShowNextStar = -10000f;
						// Undoes the z negation applied when the star was tapped, restoring its
						// spawn depth.
						if (stars[s].transform.position.z < 0f)
						{
							stars[s].transform.position = new Vector3(stars[s].transform.position.x, stars[s].transform.position.y, -stars[s].transform.position.z);
						}
						i++;
					}

					// With part of the chain kept, SetTimeToShow is called on the star after the
					// last found one; otherwise every star is reset, a fresh one-vertex line is
					// spawned, and stars[0] gets the call.
					if (idLastStar > 0)
					{
						stars[idLastStar + 1].GetComponent<RS_Star>().SetTimeToShow();
					}
					else
					{
						GameObject p = pointerPref.Spawn();
						pointers.Add(p);
						p.GetComponent<LineRenderer>().SetWidth(4f, 4f);
						p.GetComponent<LineRenderer>().SetVertexCount(1);

						int pp = 1;
						foreach (GameObject s in stars)
						{
							s.GetComponent<SpriteRenderer>().sprite = s.GetComponent<RS_Star>().spr1;
							s.GetComponent<SpriteRenderer>().color = Color.white;
							constellate.transform.FindChild((pp).ToString()).GetComponent<SpriteRenderer>().enabled = true;
							constellate.transform.FindChild((pp).ToString()).GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
							s.GetComponent<Collider2D>().enabled = true;
							s.GetComponent<RS_Star>().showMe = false;
							s.GetComponent<RS_Star>().showLine = false;
							s.GetComponent<RS_Star>().timeToShowNextStar = -10000f;
							if (s.transform.position.z < 0f)
							{
								s.transform.position = new Vector3(s.transform.position.x, s.transform.position.y, -s.transform.position.z);
							}
							pp++;
						}
						stars[0].GetComponent<RS_Star>().SetTimeToShow();

					}
					stars[0].GetComponent<SpriteRenderer>().color = Color.white;
				}
				else
				{
					IslandsManager.Instance.currentGameObject.EndGame(false);
				}
				repeat = -10000f;
			}


			if (createNext > 0f)
			{
				createNext -= Time.deltaTime;
			}
			else if (createNext > -10000f)
			{
				// The guard keeps the index inside constalations; the finished constellation's
				// lines and stars are hidden and both lists cleared before the next is spawned.
				if (constalation < constalations.Count)
				{
					foreach (GameObject p in pointers)
					{
						p.gameObject.SetActive(false);
					}
					pointers.Clear();
					foreach (GameObject s in stars)
					{
						s.SetActive(false);
						s.GetComponent<SpriteRenderer>().sprite = s.GetComponent<RS_Star>().spr1;
					}
					stars.Clear();
					findStars = 0;
					SetConstellate(constalations[constalation].name);
				}
				createNext = -10000f;
			}

			if (!showStars)
			{
				if (Input.GetMouseButtonDown(0) && !IslandsManager.Instance.currentGameObject.IsOverPauseButton())
				{
					if (tablica.GetComponent<AudioSource>().isPlaying)
					{
						tablica.GetComponent<AudioSource>().Stop();
					}

					// A zero-direction raycast reports only colliders containing the tap point;
					// hit is one of them, while detected lists them all, because stars can share a
					// spot.
					Vector2 tapPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
					RaycastHit2D hit = Physics2D.Raycast(tapPoint, Vector2.zero);

					//wszystko co aktualnie jest wykrywane
					RaycastHit2D[] detected = Physics2D.RaycastAll(tapPoint, Vector2.zero);

					bool right = false;
					GameObject goStar = null;


                    doNothing = false;

					//jesli jest cokolwiek
					if (detected.Length > 0)
					{
						//sprawdza czy trafiona gwiazda jest prawidlowa
						for (int d = 0; d < detected.Length; d++)
						{
                            // Assumes every collider under the tap carries RS_Star. Id findStars+1
                            // is the star wanted next; id findStars is the one just found, which
                            // may overlap it.
                            if (detected[d].collider.GetComponent<RS_Star>().id == findStars + 1)
							{
								right = true;
								goStar = detected[d].collider.gameObject;
							}else if (detected[d].collider.GetComponent<RS_Star>().id == findStars)
                            {
                                doNothing = true;
                            }
						}
					}

					// Only a tap on a spawned star, named "star" plus its id by SetConstellate, is
					// judged.
					if (hit.collider != null && hit.collider.name.Contains("star") && !doNothing)
					{
						if (right)
						{
							pointerEnd.GetComponent<AudioSource>().Play();
							// Tapping the star with id 1 runs RestartConstellate first, which
							// reopens input and hides the observe text.
							if (goStar.GetComponent<RS_Star>().id == 1)
							{
								RestartConstellate();
							}
							goStar.GetComponent<SpriteRenderer>().sprite = goStar.GetComponent<RS_Star>().spr2;

							// findStars only advances on a match, and each found star scores
							// pointForStar.
							if (goStar.GetComponent<RS_Star>().id == findStars + 1)
							{
								findStars++;
								IslandsManager.Instance.currentGameObject.ChangeScore(pointForStar);
							}

							if (findStars > 1)
							{
								// Index id-2 is the previous star in the sequence, which is pushed
								// to the Background layer.
								stars[goStar.GetComponent<RS_Star>().id - 2].GetComponent<SpriteRenderer>().sortingLayerName = "Background";
							}
							if (pointers.Count > 0)
							{
								// idLastStar becomes this star's index in stars, so id 4 gives 3.
								idLastStar = goStar.GetComponent<RS_Star>().id - 1;
							}

							goStar.GetComponent<SpriteRenderer>().color = Color.green;
							//zmiana koloru dla pierwszej
							if (findStars == 1)
							{
								foreach (GameObject l in pointers)
								{
									l.gameObject.GetComponent<LineRenderer>().DOKill();
									l.gameObject.GetComponent<LineRenderer>().SetColors(Color.white, Color.white);
									l.SetActive(false);
								}
								pointers.Clear();
								// A new chain starts with one line whose two vertices both sit on
								// the first star; the next correct tap moves its end onto that
								// star.
								GameObject p = pointerPref.Spawn();
								pointers.Add(p);
								p.GetComponent<LineRenderer>().SetVertexCount(2);
								p.GetComponent<LineRenderer>().SetWidth(4f, 4f);
								p.GetComponent<LineRenderer>().SetPosition(0, goStar.transform.position);
								p.GetComponent<LineRenderer>().SetPosition(1, goStar.transform.position);
								p.GetComponent<LineRenderer>().SetColors(Color.white, Color.white);
								p.transform.position = goStar.transform.position;
							}
							else
							{
								if (pointers.Count > 0)
								{
									// Closes the open line onto this star and starts a new
									// zero-length one from it, so pointers always ends at the
									// latest star.
									pointers[pointers.Count - 1].GetComponent<LineRenderer>().SetVertexCount(2);
									pointers[pointers.Count - 1].GetComponent<LineRenderer>().SetPosition(1, goStar.transform.position);
								}

								GameObject p = pointerPref.Spawn();
								pointers.Add(p);
								p.GetComponent<LineRenderer>().SetVertexCount(2);
								p.GetComponent<LineRenderer>().SetWidth(4f, 4f);
								p.GetComponent<LineRenderer>().SetPosition(0, goStar.transform.position);
								p.GetComponent<LineRenderer>().SetPosition(1, goStar.transform.position);
								p.transform.position = goStar.transform.position;
								p.GetComponent<LineRenderer>().SetColors(Color.white, Color.white);

								// Tints the chain from white toward orange along its length. With
								// 4 lines, greenStep = 0.125 and blueStep = 0.25, so the colours step from
								// (1,1,1) to (1,0.5,0).
								int lineCount = pointers.Count;
								float greenStep = 0.5f / lineCount;
								float green = 1f;
								float blueStep = 1f / lineCount;
								float blue = 1f;
								foreach (GameObject point in pointers)
								{
									point.GetComponent<LineRenderer>().SetColors(new Color(1f, green, blue, 1f), new Color(1f, green - greenStep, blue - blueStep, 1f));
									green -= greenStep;
									blue -= blueStep;
								}

								// The star found before this one loses its green mark.
								stars[findStars - 2].GetComponent<SpriteRenderer>().color = Color.white;
							}
							text.text = TranslationManager.Instance.GetTranslation("remembersequence", constellate.name) + System.Environment.NewLine + findStars + "/" + stars.Count;

							green.GetComponent<SpriteRenderer>().color = Color.white;
							red.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.1f, 0.5f, 1f);
							// Negates the z of the star just found, so a star at 0.0002 moves to
							// -0.0002, while the first star at 0 stays put; the previous star goes
							// to 0.1.
							stars[findStars - 1].transform.position = new Vector3(stars[findStars - 1].transform.position.x, stars[findStars - 1].transform.position.y, -stars[findStars - 1].transform.position.z);
							if (findStars > 1)
							{
								stars[findStars - 2].transform.position = new Vector3(stars[findStars - 2].transform.position.x, stars[findStars - 2].transform.position.y, 0.1f);
							}
							//kasuje mozliwosc klikniecia w wybrana gwiazde i oznacza, ze odpowiedni obiekt powinien zostac juz znaleziony
							foreach (GameObject s in stars)
							{
								// The found star and any star at the same x and y lose their
								// collider while all others regain theirs, so one position cannot
								// be scored twice.
								if (s == goStar || (Vector2)s.transform.position == (Vector2)goStar.transform.position)
								{
									s.GetComponent<Collider2D>().enabled = false;
								}
								else
								{
									s.GetComponent<Collider2D>().enabled = true;
								}
							}
							// Whole sequence found: input locks, the constellation bonus is added,
							// stars pulse to 1.5 and back over 4 s, scaleStars fires after 2 s,
							// and lines widen from 4 to 10.
							if (findStars == stars.Count)
							{
								showStars = true;
								blue.GetComponent<SpriteRenderer>().color = Color.white;
								IslandsManager.Instance.currentGameObject.ChangeScore(pointForConstelation);

								GameObject.Find("pasek").GetComponent<AudioSource>().Play();
								foreach (GameObject s in stars)
								{
									s.transform.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 2f).SetLoops(2, LoopType.Yoyo);
								}
								scaleStars = 2f;
								resizeLineRenderers = 0f;
								goStar.GetComponent<SpriteRenderer>().color = Color.white;
							}
						}
						else
						{
							// Wrong star: input locks, a chance is spent, and the per-star reward
							// drops by 10 until SetConstellate recomputes it.
							showStars = true;
							chance--;
							pointForStar -= 10;
							badStar = hit.collider.gameObject;
							hit.collider.GetComponent<SpriteRenderer>().color = Color.red;

							hit.collider.transform.position = new Vector3(hit.collider.transform.position.x, hit.collider.transform.position.y, -hit.collider.transform.position.z);
							GameObject.Find("cameraStart").GetComponent<AudioSource>().Play();
							// With no chances left, repeat fires after 1.4 s and ends the game.
							if (chance == 0)
							{
								red.GetComponent<SpriteRenderer>().color = Color.white;
								repeat = 1.4f;
							}
							else
							{
								red.GetComponent<SpriteRenderer>().color = Color.white;
								green.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.1f, 0.5f, 1f);
								fail.SetActive(false);

								textWatch.gameObject.GetComponent<MeshRenderer>().enabled = true;
								tablica.transform.FindChild("tablica01").GetComponent<Animation>().Play();
								textWatch.text = TranslationManager.Instance.GetTranslation("remembersequence", "fail");

								// Fail markers start dark with red at 0.25, so the first
								// still-dark one is lit: the first mistake lights fail1, the
								// second fail2.
								if (fail1.GetComponent<SpriteRenderer>().color.r < 1f)
								{
									fail1.GetComponent<SpriteRenderer>().color = Color.white;
								}
								else if (fail2.GetComponent<SpriteRenderer>().color.r < 1f)
								{
									fail2.GetComponent<SpriteRenderer>().color = Color.white;
								}
								else
								{
									fail3.GetComponent<SpriteRenderer>().color = Color.white;
								}
								repeat = 1.2f;
							}
						}

					}
					else
					{
						if (waitForTap)
						{
							RestartConstellate();
						}
					}
				}
			}
		}
		//przesuwanie chmurek
		if (cloud1.transform.position.x < Camera.main.transform.position.x - Camera.main.orthographicSize - cloud1.GetComponent<SpriteRenderer>().bounds.size.x * 2)
		{
			// Once an object drifts further left of the camera than orthographicSize plus twice
			// its width, it jumps to the same distance on the right, keeping y; cloud1, cloud2 and
			// plane then drift left at 5, 3 and 12 units per second.
			cloud1.transform.position = new Vector2(Camera.main.transform.position.x + Camera.main.orthographicSize + cloud1.GetComponent<SpriteRenderer>().bounds.size.x * 2, cloud1.transform.position.y);
		}
		cloud1.transform.Translate(Vector2.left * Time.deltaTime * 5f);

		if (cloud2.transform.position.x < Camera.main.transform.position.x - Camera.main.orthographicSize - cloud2.GetComponent<SpriteRenderer>().bounds.size.x * 2)
		{
			cloud2.transform.position = new Vector2(Camera.main.transform.position.x + Camera.main.orthographicSize + cloud2.GetComponent<SpriteRenderer>().bounds.size.x * 2, cloud2.transform.position.y);
		}
		cloud2.transform.Translate(Vector2.left * Time.deltaTime * 3f);

		if (plane.transform.position.x < Camera.main.transform.position.x - Camera.main.orthographicSize - plane.GetComponent<SpriteRenderer>().bounds.size.x * 2)
		{
			plane.transform.position = new Vector2(Camera.main.transform.position.x + Camera.main.orthographicSize + plane.GetComponent<SpriteRenderer>().bounds.size.x * 2, plane.transform.position.y);
		}
		plane.transform.Translate(Vector2.left * Time.deltaTime * 12f);

		// Pins the board to the bottom-right corner of the view, since orthographicSize times
		// aspect is half the view width and orthographicSize is half its height.
		tablica.transform.position = new Vector2(Camera.main.transform.position.x + Camera.main.orthographicSize * Camera.main.aspect, Camera.main.transform.position.y - Camera.main.orthographicSize);

	}


	void RestartGame()
	{
		InitData();
	}

	void InitData()
	{
		// Hides and resets the stars and lines of any previous game before new constellations are
		// picked.
		foreach (GameObject s in stars)
		{
			s.GetComponent<RS_Star>().showMe = false;
			s.GetComponent<RS_Star>().showLine = false;
			s.GetComponent<RS_Star>().timeToShowNextStar = -10000f;
			s.GetComponent<SpriteRenderer>().sprite = s.GetComponent<RS_Star>().spr1;
			s.gameObject.SetActive(false);
		}
		stars.Clear();

		foreach (GameObject c in constalations)
		{
			c.gameObject.SetActive(false);
		}
		constalations.Clear();
		foreach (GameObject p in pointers)
		{
			p.gameObject.SetActive(false);
		}
		pointers.Clear();

		//randomizacja konstelacji
		starsSimple.Shuffle();
		starsMedium.Shuffle();
		starsHard.Shuffle();
		//po dwa z kazdego rodzaju w jednej grze
		constalations.Add(starsSimple[0]);
		// Each difficulty list needs at least two entries after Shuffle.
		constalations.Add(starsSimple[1]);
		constalations.Add(starsMedium[0]);
		constalations.Add(starsMedium[1]);
		constalations.Add(starsHard[0]);
		constalations.Add(starsHard[1]);

		pointerEnd = GameObject.Find("pointerEnd");
		timeToShowStars = -10000f;
		text = GameObject.Find("textStars").GetComponent<TextMesh>();
		showStars = true;
		waitForTap = false;
		constellate = null;
		showNextStar = 0.35f;
		findStars = 0;
		createNext = -10000f;
		repeat = -10000f;
		scaleStars = -10000f;
		constalation = 0;
		pointForConstelation = 150;
		chance = 3;
		// A value of 2 is above 1, so line widening stays off until a constellation is completed.
		resizeLineRenderers = 2f;

		allStars = 0;
		foreach (GameObject c in constalations)
		{
			c.SetActive(true);
			foreach (Transform t in c.transform)
			{
				// Each star of the picked constellations fades to 0.6 alpha and rotates back and
				// forth forever; the int Random.Range excludes its maximum, giving 4 to 6 and 7 to
				// 11 seconds.
				t.localScale = new Vector3(0.25f, 0.25f, 0.25f);
				t.GetComponent<SpriteRenderer>().sprite = spriteStar;
				t.GetComponent<SpriteRenderer>().color = Color.white;
				if (t.GetComponent<SpriteRenderer>().color.a == 1f)
				{
					t.GetComponent<SpriteRenderer>().DOFade(0.6f, UnityEngine.Random.Range(4, 7)).SetLoops(-1, LoopType.Yoyo);
				}
				else
				{
					t.GetComponent<SpriteRenderer>().DOFade(0.6f, UnityEngine.Random.Range(4, 7)).SetLoops(-1, LoopType.Yoyo);
				}
				t.DORotate(new Vector3(0f, 0f, 177f), UnityEngine.Random.Range(7, 12)).SetLoops(-1, LoopType.Yoyo);
				allStars++;
			}
		}

		// After 150 points per constellation, 4100 points are spread over all stars; with 40
		// stars, 4100/40 = 102.5, rounded up to 103.
		float pointsPerStar = (5000f - 6 * pointForConstelation) / allStars;
		pointForStar = Mathf.CeilToInt(pointsPerStar);

		GameObject.Find("camera").transform.position = GameObject.Find("cameraStart").transform.position;

		textWatch = GameObject.Find("textWatch").GetComponent<TextMesh>();
		tablica = GameObject.Find("tablica");
		tablica.transform.FindChild("tablica01").GetComponent<Animation>().Stop();

		cloud1 = GameObject.Find("cloud1");
		cloud2 = GameObject.Find("cloud2");
		plane = GameObject.Find("plane");

		// Small background stars are forced onto the Background layer at order 0.
		foreach (Transform s in GameObject.Find("starsSmall").transform)
		{
			s.GetComponent<SpriteRenderer>().sortingOrder = 0;
			s.GetComponent<SpriteRenderer>().sortingLayerName = "Background";
		}

		// Dark colour marks an unused fail marker; the red-below-1 check in Update depends on
		// these starting under 1.
		fail1.GetComponent<SpriteRenderer>().color = new Color(0.25f, 0.15f, 0.15f, 1f);
		fail2.GetComponent<SpriteRenderer>().color = new Color(0.25f, 0.15f, 0.15f, 1f);
		fail3.GetComponent<SpriteRenderer>().color = new Color(0.25f, 0.15f, 0.15f, 1f);
		red.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.1f, 0.5f, 1f);
		green.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.1f, 0.5f, 1f);
		blue.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.1f, 0.5f, 1f);
		textWatch.gameObject.GetComponent<MeshRenderer>().enabled = false;
		starClips = new List<AudioClip>();
		starClips.Add(star01);
		starClips.Add(star02);
		starClips.Add(star03);
		starClips.Add(star04);
		starClips.Add(star05);
		// Spawns the first constellation, which needs text, textWatch and tablica found above.
		SetConstellate(constalations[0].name);
        doNothing = false;
		base.GetComponent<AudioSource>().Play();
	}

	void SetConstellate(string name)
	{
        doNothing = false;
		GameObject star;
		int id = 1;
		float z = 0f;

		idLastStar = 0;
		newConstellate = true;
		badStar = null;

		// Recomputed per constellation, which restores the 10-point cuts made by wrong taps.
		float pointsPerStar = (5000f - 6 * pointForConstelation) / allStars;
		pointForStar = Mathf.CeilToInt(pointsPerStar);

		// Spawns one pooled star per child of the named object, in child order, with ids from 1; z
		// rises by 0.0001 per star, and timeToShowStars restarts at 5 s.
		foreach (Transform t in GameObject.Find(name).transform)
		{
			star = this.star.Spawn();
			star.name = "star" + id.ToString();
			star.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
			star.GetComponent<SpriteRenderer>().DOFade(1f, 4f);
			star.GetComponent<SpriteRenderer>().sortingLayerName = "Default";
			star.transform.DORotate(new Vector3(0f, 0f, 180f), 4f);
			star.GetComponent<RS_Star>().InitData();
			star.GetComponent<RS_Star>().id = id;
			star.transform.position = new Vector3(t.position.x, t.position.y, z);
			star.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
			constellate = GameObject.Find(name);
			timeToShowStars = 5f;
			stars.Add(star);
			z += 0.0001f;
			id++;
		}

		//camera
		GameObject.Find("camera").transform.DOMove(new Vector3(constellate.transform.position.x, constellate.transform.position.y, GameObject.Find("cameraStart").transform.position.z), 2f);
		GameObject.Find("camera").GetComponent<Camera>().DOOrthoSize(450f, 2f);

		text.text = TranslationManager.Instance.GetTranslation("remembersequence", name) + System.Environment.NewLine + "0/" + stars.Count;
		textWatch.text = TranslationManager.Instance.GetTranslation("remembersequence", "observe");
		tablica.transform.FindChild("tablica01").GetComponent<Animation>().Play();
		fail.SetActive(false);

		textWatch.gameObject.GetComponent<MeshRenderer>().enabled = true;
		blue.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
		red.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.1f, 0.5f, 1f);
		green.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.1f, 0.5f, 1f);

		tablica = GameObject.Find("tablica");
	}

	void ShowConstellate(string name)
	{
		
	}

	/// <summary>
	/// Clears showStars to reopen input and rolls the stars and lines back to the found part of the
	/// chain.
	/// </summary>
	internal void RestartConstellate()
	{
		waitForTap = false;
        doNothing = false;
		textWatch.gameObject.GetComponent<Animation>().Stop();
		textWatch.gameObject.GetComponent<MeshRenderer>().enabled = true;

		//linie
		if (pointers.Count == stars.Count)
		{
			foreach (GameObject s in stars)
			{
				// Every star takes its sprite from the last star's spr1.
				s.GetComponent<SpriteRenderer>().sprite = stars[stars.Count - 1].GetComponent<RS_Star>().spr1;
			}
			foreach (GameObject p in pointers)
			{
				p.SetActive(false);
			}
			pointers.Clear();
		}
		else
		{
			for (int s = stars.Count - 1; s >= idLastStar; s--)
			{
				stars[s].GetComponent<SpriteRenderer>().sprite = stars[stars.Count - 1].GetComponent<RS_Star>().spr1;
			}

			if (pointers.Count > 0)
			{
				for (int p = pointers.Count - 1; p > findStars - 1; p--)
				{
					pointers[p].SetActive(false);
					pointers.Remove(pointers[p]);
				}
				pointers[pointers.Count - 1].GetComponent<LineRenderer>().SetVertexCount(2);
				pointers[pointers.Count - 1].GetComponent<LineRenderer>().SetPosition(1, stars[idLastStar].transform.position);               
			}
		}
		// Marks the last found star green with spr2, or the first star when none has been found
		// yet.
		if (findStars > 0)
		{
			stars[findStars - 1].GetComponent<SpriteRenderer>().color = Color.green;
			stars[findStars - 1].GetComponent<SpriteRenderer>().sprite = stars[findStars - 1].GetComponent<RS_Star>().spr2;
		}
		else
		{
			stars[0].GetComponent<SpriteRenderer>().color = Color.green;
		}
		showStars = false;
		stars[stars.Count - 1].GetComponent<RS_Star>().showLine = false;
		fail.SetActive(true);
		textWatch.gameObject.GetComponent<MeshRenderer>().enabled = false;


		tablica.transform.FindChild("tablica01").GetComponent<Animation>().Stop();
	}


}
