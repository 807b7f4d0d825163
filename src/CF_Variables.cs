/*
 * Holds the shared state of the colour-fish game on the "buttons" object. InitVariables, run from
 * Start, resets fields, button texts, sharks and the fish, then calls StartGame. While the game
 * runs, Update spawns a shark each time a random timer expires and counts timeToDie down to end
 * the game. SetVariables sets the color or lightColor state and arms a short fade of the buttons
 * that ColorButtons carries out over the next frames. The sharks list is also read and trimmed by
 * CF_Shoot.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class CF_Variables : MonoBehaviour {

	public float color;
	public float lightColor;
	public float cameraDependence;
	public float sharksSpeed;
	public int countSharks;
	public int lifes;
	public Color choosenColor;

	/// <summary>
	/// Ordered oldest first; the last entry sets the draw order for the next spawned shark.
	/// </summary>
	public List<GameObject> sharks;
	internal float timeToDie;
	internal float speedCoe;
	internal bool die;
	public int maxGetScore;
	public int midGetScore;
	public int minGetScore;

	int chooseY;
	float t;

	float createShark;
	public int order;
	public bool createSharkFlag;
	public bool lightButtonF;
	bool colorButtonsF;
	bool buttonWhiteF;
	bool createFish;

	Color startColor;
	Color endColor;
	Color startColorB;
	Vector3 startScaleB;
	Vector3 orgPos;

	// Use this for initialization
	void Start () {
		InitVariables();
	}

	void Update() {
		if (colorButtonsF)
			ColorButtons();

		if (IslandsManager.Instance.currentGame.isRunning)
		{
			if (createShark <= 0.0f) {

				createNextShark();
			}
			else {
				createShark -= Time.deltaTime;
			}

			// timeToDie stays at -20 until other code sets it positive; once it drops to or below
			// 0 the game ends exactly once, since -20 fails the > -5 test later. E.g. 0.01 minus a
			// 0.02 frame gives -0.01, which ends the game.
			if (timeToDie > 0.0f) {
				timeToDie -= Time.deltaTime;
			}
			else if(timeToDie > -5.0f) {
				timeToDie = -20.0f;
				IslandsManager.Instance.currentGameObject.EndGame(false);
			}
		}
	}

	/// <summary>
	/// Ids 1 and 4 only set color to 1 or -1; 2, 3, 5 and 6 also set lightColor and arm a fade from
	/// the red button's current colour to white or gray.
	/// </summary>
	public void SetVariables(int id) {
		switch (id)
		{
			case 1:
				color = 1.0f;
				break;
			case 2:
				lightColor = 0.0f;
				lightButtonF = true;
				startColor = transform.Find("red").GetComponent<Image>().color;
				endColor = Color.white;
				colorButtonsF = true;
				// The black button then fades from its current scale toward 0.6 when buttonWhiteF
				// is true and toward 0.63 otherwise.
				startScaleB = transform.Find("black").transform.localScale;
				startColorB = new Vector4(1f, 1f, 1f, 0.75f);
				buttonWhiteF = true;
				break;
			case 3:
				lightColor = -0.5f;
				lightButtonF = true;
				startColor = transform.Find("red").GetComponent<Image>().color;
				endColor = Color.gray;
				colorButtonsF = true;
				startScaleB = transform.Find("black").transform.localScale;
				startColorB = Color.white;
				buttonWhiteF = false;
				break;
				
			case 4:
				color = -1.0f;
				break;
			case 5:
				lightColor = -1.0f;
				lightButtonF = false;
				startColor = transform.Find("red").GetComponent<Image>().color;
				endColor = Color.white;
				colorButtonsF = true;
				startScaleB = transform.Find("black").transform.localScale;
				startColorB = new Vector4(1f, 1f, 1f, 0.75f);
				buttonWhiteF = true;
				break;
			
			case 6:
				color = -1.0f;
				lightColor = 0.0f;
				lightButtonF = false;
				startColor = transform.Find("red").GetComponent<Image>().color;
				endColor = Color.white;
				colorButtonsF = true;
				startScaleB = transform.Find("black").transform.localScale;
				startColorB = new Vector4(1f, 1f, 1f, 0.75f);
				buttonWhiteF = true;
				break;
		}
	}

	void createNextShark() {
		// Higher star values shorten the shortest wait: below 0.5 stars the next spawn comes after
		// 0.57–1.3 s, from 2.5 stars after 0.3–1.2 s.
		if (IslandsManager.Instance.currentGameObject.GetStars() < 0.5f) {
			createShark = UnityEngine.Random.Range(0.57f, 1.3f);
		} else if (IslandsManager.Instance.currentGameObject.GetStars() >= 0.5f
			&& IslandsManager.Instance.currentGameObject.GetStars() < 1.0f) {
			createShark = UnityEngine.Random.Range(0.53f, 1.25f);
		} else if (IslandsManager.Instance.currentGameObject.GetStars() >= 1.0f
			&& IslandsManager.Instance.currentGameObject.GetStars() < 1.5) {
			createShark = UnityEngine.Random.Range(0.50f, 1.2f);
		} else if (IslandsManager.Instance.currentGameObject.GetStars() >= 1.5f
			&& IslandsManager.Instance.currentGameObject.GetStars() < 2.5) {
			createShark = UnityEngine.Random.Range(0.4f, 1.2f);
		} else if (IslandsManager.Instance.currentGameObject.GetStars() >= 2.5f) {
			createShark = UnityEngine.Random.Range(0.3f, 1.2f);
		}

		// Clones the object named "shark" as a template; its y is replaced below by the lane
		// height.
		GameObject shark = Instantiate(GameObject.Find("shark"), new Vector3(orgPos.x, UnityEngine.Random.Range(-191, -3), orgPos.z), Quaternion.identity);
		// Read before the Add below, so it counts only the sharks spawned earlier.
		countSharks = sharks.Count;
		shark.name = "shark";
		float size = UnityEngine.Random.Range(0.7f, 0.81f);
		shark.transform.localScale = new Vector3(size, size, size);
		if (sharks.Count > 0) {
			// Each renderer is placed 3 orders above its counterpart in the previous shark, found
			// under body, szczeka or directly by name; e.g. an oko at order 10 gives 13, so newer
			// sharks draw on top.
			foreach (var render in shark.GetComponentsInChildren<SpriteRenderer>()) {
				if (render.gameObject.name == "oko" 
					|| render.gameObject.name.Contains("zeby_gora")) {
					render.sortingOrder = sharks.Last().transform.Find("body").transform.Find(render.gameObject.name)
						.GetComponent<SpriteRenderer>().sortingOrder + 3;
				} else if (render.gameObject.name.Contains("zeby_dol")) {
					render.sortingOrder = sharks.Last().transform.Find("szczeka").transform.
						Find(render.gameObject.name).GetComponent<SpriteRenderer>().sortingOrder + 3;
				} else if (render.gameObject.name == "ogon") {
					render.sortingOrder = sharks.Last().transform.Find("body").transform.
						Find(render.gameObject.name).GetComponent<SpriteRenderer>().sortingOrder + 3;
				} else {
					render.sortingOrder = sharks.Last().transform.Find(render.gameObject.name).
						GetComponent<SpriteRenderer>().sortingOrder + 3;
				}
			}
		}
		// Added only after the loop so that Last() above referred to the previous shark.
		sharks.Add(shark);

		int newY = 0;
		int iter = 0;
		// Random.Range with ints excludes 3, giving lanes 0 to 2; up to 10 draws try to avoid the
		// previous lane.
		do {
			newY = UnityEngine.Random.Range(0, 3);
			iter++;
		} while (newY == chooseY
			&& iter < 10);

		// If every draw hit the previous lane, it steps to the next one, with 2 wrapping to 0.
		if (newY == chooseY)
		{
			if (newY == 0)
			{
				newY = 1;
			}
			else if (newY == 1)
			{
				newY = 2;
			}
			else
			{
				newY = 0;
			}
		}
		chooseY = newY;

		float yShark = 0.0f;
		// Lane 0 is highest (y -30 to -10), lane 2 lowest (-130 to -110).
		switch (chooseY)
		{
			case 0:
				yShark = UnityEngine.Random.Range(-30f, -10f);
				break;
			case 1:
				yShark = UnityEngine.Random.Range(-100f, -50f);
				break;
			case 2:
				yShark = UnityEngine.Random.Range(-130f, -110f);
				break;
		}
		shark.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		shark.transform.position = new Vector3(shark.transform.position.x,
			yShark, shark.transform.position.z);

		CF_MoveShark copiedMover = shark.GetComponent<CF_MoveShark>();
		if (copiedMover != null) {
			// DestroyImmediate removes the mover copied from the template right away; a deferred
			// Destroy would leave it attached, so GetComponent below could return it instead of
			// the new one.
			DestroyImmediate(copiedMover);
		}
		shark.AddComponent<CF_MoveShark>();
		shark.GetComponent<CF_MoveShark>().dead = false;
		// Stores the chosen lane on the shark's fresh mover.
		shark.GetComponent<CF_MoveShark>().sectorPosY = chooseY;
	}

	void RestartGame() {
		InitVariables();
	}

	void InitVariables() {
		color = -1.0f;
		lightColor = -1.0f;
		countSharks = 0;
		sharksSpeed = 0.5f;
		// -20 keeps the countdown in Update idle until timeToDie is set positive.
		timeToDie = -20.0f;
		die = false;
		speedCoe = 6.35f;

		GameObject.Find("red").transform.FindChild("text").GetComponent<Text>().text = TranslationManager.Instance.
			GetTranslation("colorfish", "red");
		GameObject.Find("blue").transform.FindChild("text").GetComponent<Text>().text = TranslationManager.Instance.
			GetTranslation("colorfish", "blue");
		GameObject.Find("green").transform.FindChild("text").GetComponent<Text>().text = TranslationManager.Instance.
			GetTranslation("colorfish", "green");
		GameObject.Find("black").transform.FindChild("text").GetComponent<Text>().text = TranslationManager.Instance.
			GetTranslation("colorfish", "dark");

		// Old sharks go first; StartGame is called last, once all state is in place.
		RemoveSharks();
		GameObject.Find("fish").GetComponent<CF_SetColor>().ResetColor();

		//fish render
		GameObject fish = GameObject.Find("fish");
		foreach (var fishRender in fish.GetComponentsInChildren<SpriteRenderer>())
		{
			// powieki, shot and droplet stay hidden here; KillSharks shows them only during a
			// shot.
			if (!fishRender.gameObject.name.Contains("powieki")
			   && !fishRender.gameObject.name.Contains("shot")
			   && !fishRender.gameObject.name.Contains("droplet"))
			{
				fishRender.enabled = true;
			}
		}
		fish.GetComponent<SpriteRenderer>().enabled = true;
		fish.GetComponent<CF_Shoot>().killing = false;
		lifes = 1;

		//flags
		createSharkFlag = true;
		createShark = 0f;
		lightButtonF = false;

		orgPos = new Vector3(1298f, -86f, 0f);
		order = 1;

		maxGetScore = 50;
		midGetScore = 35;
		minGetScore = 20;

		// -1 matches no lane, so the first spawn may use any.
		chooseY = -1;
		choosenColor = Color.black;

		t = 0f;
		colorButtonsF = false;
		startColor = Color.white;
		endColor = Color.gray;
		buttonWhiteF = true;
		startScaleB = new Vector3(0.6f, 0.6f, 0.6f);
		startColorB = Color.white;
		// CF_Shoot and CF_Wave divide this in their Start to get their movement speed.
		cameraDependence = Camera.main.orthographicSize * Camera.main.aspect;

		GameObject.Find("bubbles").GetComponent<ParticleSystem>().Stop();
		GameObject.Find("bubbles").GetComponent<ParticleSystem>().Clear();

		IslandsManager.Instance.currentGameObject.StartGame();
	}

	/// <summary>
	/// Runs each frame while colorButtonsF is set; t is applied before it is advanced.
	/// </summary>
	void ColorButtons() {
		if (t > 1.0f) {
			t = 1.0f;
		}

		transform.Find("red").GetComponent<Image> ().color = Color.Lerp 
			(startColor, endColor, t);
		transform.Find("red").transform.Find("text").GetComponent<Text> ().color = Color.Lerp 
			(startColor, endColor, t);
		transform.Find("green").GetComponent<Image>().color = Color.Lerp(startColor,
			endColor, t);
		transform.Find("green").transform.Find("text").GetComponent<Text> ().color = Color.Lerp 
			(startColor, endColor, t);
		transform.Find("blue").GetComponent<Image>().color = Color.Lerp(startColor,
			endColor, t);
		transform.Find("blue").transform.Find("text").GetComponent<Text> ().color = Color.Lerp 
			(startColor, endColor, t);
		transform.Find("krzyz").GetComponent<Image> ().color = Color.Lerp 
			(startColor, endColor, t);

		if(buttonWhiteF) {
			transform.Find("black").transform.localScale = Vector3.Lerp(startScaleB, new Vector3(0.6f, 0.6f, 0.6f), t);
			transform.Find("black").GetComponent<Image>().color = Color.Lerp(startColorB, new Vector4(1f,1f,1f, 0.75f), t);
		}
		else {
			transform.Find("black").transform.localScale = Vector3.Lerp(startScaleB, new Vector3(0.63f, 0.63f, 0.63f), t);
			transform.Find("black").GetComponent<Image>().color = Color.Lerp(startColorB, Color.white, t);
		}

		// Dividing by 0.1 makes the fade last about 0.1 s; at 60 fps t grows by about 0.17 per
		// frame, about six frames in all.
		t += Time.deltaTime / 0.1f;

		// Ends the fade and resets t for the next SetVariables call.
		if(t >= 1f) {
			colorButtonsF = false;
			t = 0f;
		}
	}

	public void RemoveSharks()
	{
		foreach(var shark in sharks) {
			Destroy(shark);
		}
		// Destroy is deferred to the end of the frame, but the list is emptied at once.
		sharks.Clear();
	}
}
