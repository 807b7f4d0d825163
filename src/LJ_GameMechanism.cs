/*
 * Runs a totem-column game in which a fill bar drains each frame and the player's character must
 * avoid the side marked with snow. Start fits the camera and calls InitData, which builds six
 * stacked totems and records their rest positions in posZero. Each ChangeTotems call checks the
 * two bottom totems for a hit, removes the bottom one, clones a new one on top and sets
 * moveTotems. Update then slides the column down until it reaches posZero again. A hit or an empty
 * bar calls KillEscimo, which starts a 1.2 s countdown before EndGame(false).
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class LJ_GameMechanism: MonoBehaviour
{
	public Sprite totem1;
	public Sprite totem2;
	public Sprite totem3;
	public Sprite totem4;
	public GameObject totemStart;
	public GameObject center;

	/// <summary>
	/// Kept in bottom-to-top order: index 0 is the lowest totem, and CheckHit reads indices 0 and
	/// 1.
	/// </summary>
	private List<GameObject> totems = new List<GameObject> ();
	/// <summary>
	/// Rest position of each column slot, recorded on the first InitData and reused on every
	/// restart.
	/// </summary>
	private List<Vector2> posZero = new List<Vector2> ();

	internal bool startGame;
	private GameObject totemRemove;
	private bool moveTotems;
	private bool iceSound;
	private float bonus;
	/// <summary>
	/// Moves left before the next amulet may appear; reset to a value from 15 to 24 after each one
	/// is placed.
	/// </summary>
	private int createAmuletMoves;
	private LJ_Eskimo escimo;
	internal float scale;
	/// <summary>
	/// Starts at 2, which is above the 1.5 threshold, so the countdown in Update stays idle until
	/// KillEscimo lowers it to 1.2.
	/// </summary>
	private float timeToEnd;

	void Start ()
	{
		SetCameraDetails ();
		RestartGame ();
	}

	void Update ()
	{
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			// The bar empties through the drain below; when it does, the frozen sprite is shown
			// and its sound plays once, guarded by iceSound.
			if (GameObject.Find ("state").GetComponent<Image> ().fillAmount <= 0) {
				GameObject.Find ("eskimos5").GetComponent<SpriteRenderer> ().enabled = true;
				// dzwięk umieranie przymarzniętego
				if (!iceSound) {
					GameObject.Find ("eskimos5").GetComponent<AudioSource> ().Play ();
					iceSound = true;
				}
				KillEscimo ();
			}
			if ((GameObject.Find ("snow").GetComponent<ParticleSystem> ().isPaused) || (GameObject.Find ("snow").GetComponent<ParticleSystem> ().isStopped)) {
				GameObject.Find ("snow").GetComponent<ParticleSystem> ().Play ();
				GetComponent<AudioSource> ().Play ();
			}
			if (moveTotems) {
				MoveTotems ();
			}
			if (startGame) {
				// The drain only runs while startGame is true, and InitData clears it. With scale
				// 0.1 and no moves, the starting fill of 0.75 empties in 7.5 s.
				GameObject.Find ("state").GetComponent<Image> ().fillAmount -= Time.deltaTime * scale;
			}
			// After KillEscimo sets 1.2, time counts down from that value, so the game ends about
			// 1.2 s after the death.
			if (timeToEnd <= 0) {
				IslandsManager.Instance.currentGameObject.EndGame (false);
			} else if (timeToEnd <= 1.5f)
			{
				timeToEnd -= Time.deltaTime;
			}
		} else {
			GameObject.Find ("snow").GetComponent<ParticleSystem> ().Pause ();
		}
	}

	private void RestartGame ()
	{
		GameObject.Find ("eskimos").GetComponent<LJ_Eskimo> ().InitData ();
		InitData ();
	}

	private void InitData ()
	{
		moveTotems = false;
		startGame = false;
		GameObject.Find ("state").GetComponent<Image> ().fillAmount = 0.75f;
		scale = 0.1f;

		createAmuletMoves = 0;
		timeToEnd = 2f;
		bonus = 0;
		escimo = GameObject.Find ("eskimos").GetComponent<LJ_Eskimo> ();
		// Restarts the audio here, so Update does not need to, because the snow particles are
		// already playing.
		GetComponent<AudioSource> ().Play ();
		iceSound = false;

		// usunięcie wszystkich totemów
		if (totems.Count > 0) {
			// Clears the old column before the new one is built.
			foreach (GameObject totem in totems) {
				Destroy (totem);
			}
			totems.Clear ();
		}

		//pierwszy totem
		totems.Add (Instantiate (totemStart, totemStart.transform.position, Quaternion.identity));
		// The first totem is picked from range (1, 3). Random.Range excludes its int maximum, so
		// the result is totem1 or totem2 and the bottom totem is never a snow one.
		totems [0].GetComponent<SpriteRenderer> ().sprite = ChooseTotem (1, 3);
		totems [0].GetComponent<SpriteRenderer> ().enabled = true;
		totems [0].name = "totem";

		//pięć następnych totemów
		for (int i = 0; i < 5; i++) {
			// Each totem is cloned from the one below and raised by its height less 2%. For
			// example, with a height of 1.0 it is raised by 0.98, so the sprites overlap slightly.
			totems.Add (Instantiate (totems [i], new Vector3 (totems [i].transform.position.x,
				totems [i].transform.position.y + totems [i].GetComponent<SpriteRenderer> ().bounds.size.y - totems [i].GetComponent<SpriteRenderer> ().bounds.size.y / 50f,
				totems [i].transform.position.z), Quaternion.identity));
			totems [i + 1].name = "totem";

			//zmienienie wyglądu
			if (i < 2) {
				// The totems at indices 1 and 2 are also plain. Later ones may be any of the four,
				// except that a snow totem (totem3 or totem4) is always followed by a plain one.
				totems [i + 1].GetComponent<SpriteRenderer> ().sprite = ChooseTotem (1, 3);
			} else {
				if (totems [i].GetComponent<SpriteRenderer> ().sprite == totem3 || totems [i].GetComponent<SpriteRenderer> ().sprite == totem4) {
					totems [i + 1].GetComponent<SpriteRenderer> ().sprite = ChooseTotem (1, 3);
				} else {
					totems [i + 1].GetComponent<SpriteRenderer> ().sprite = ChooseTotem (1, 5);
				}
			}
			// dodanie śniegu
			if (totems [i + 1].GetComponent<SpriteRenderer> ().sprite == totem3 ||
			    totems [i + 1].GetComponent<SpriteRenderer> ().sprite == totem4) {
				// The snow child sits on the left edge for totem3 and on the right edge for
				// totem4, which are the same sides CheckHit treats as deadly.
				GameObject totemsnow = Instantiate (GameObject.Find ("snowTotem"),
					                       new Vector2 (totems [i + 1].transform.position.x + (totems [i + 1].GetComponent<SpriteRenderer> ().sprite == totem3 ? -1 : 1) * totems [i + 1].GetComponent<SpriteRenderer> ().bounds.size.x / 2, totems [i + 1].transform.position.y),
					                       Quaternion.Euler (new Vector3 (0, 0, 180)));
				totemsnow.name = "snowTotem";
				totemsnow.transform.parent = totems [i + 1].transform;
			} else if (totems [i + 1].transform.Find ("snowTotem") != null) {
				// Because clones copy their children, a plain totem cloned from a snow one would
				// keep the snow child, so that child is removed at once.
				DestroyImmediate (totems [i + 1].transform.Find ("snowTotem").gameObject);
			}
		}

		// start pozycji
		if (posZero.Count == 0) {
			// posZero indices match totems indices, so MoveTotems can lerp each totem toward its
			// own slot.
			for (int i = 0; i < totems.Count; i++) {
				posZero.Add (totems [i].transform.position);
			}
		} else {
			for (int i = 0; i < totems.Count; i++) {
				totems [i].transform.position = posZero [i];
			}
		}

		if (GameObject.Find ("icicle") != null) {
			Destroy (GameObject.Find ("icicle"));
		}

		//eskimos

		GameObject.Find ("eskimos1").GetComponent<SpriteRenderer> ().enabled = true;
		GameObject.Find ("eskimos").GetComponent<Animation> ().enabled = true;
		GameObject.Find ("eskimos4").GetComponent<SpriteRenderer> ().enabled = false;
		GameObject.Find ("eskimos5").GetComponent<SpriteRenderer> ().enabled = false;

		//gwiazdy
		foreach (SpriteRenderer star in GameObject.Find("gwiazdy").GetComponentsInChildren<SpriteRenderer> ()) {
			star.enabled = false;
		}
		GameObject.Find ("gwiazdy").GetComponent<Animation> ().Stop ();
	}

	private Sprite ChooseTotem (int min, int max)
	{
		// The int overload of Random.Range excludes max. So (1, 3) yields 1 or 2, and (1, 5)
		// yields 1 to 4, where 4 falls to default and returns totem4.
		int rand = UnityEngine.Random.Range (min, max);

		switch (rand) {
		case 1:
			return totem1;
		case 2:
			return totem2;
		case 3:
			return totem3;
		default:
			return totem4;
		}
	}

	internal void ChangeTotems ()
	{
		// CheckHit must run before the bottom totem is removed, because it inspects indices 0 and
		// 1.
		CheckHit ();

		//uciekanie pierwszego totemu
		totemRemove = totems [0];

		// zdobycie talizmanu
		if (totemRemove.transform.Find ("amulet") != null) {
			// The amulet is collected when it and the character are on the same side of center,
			// which adds 0.075 to the fill.
			if (((center.transform.position.x > totemRemove.transform.Find ("amulet").transform.position.x) && (center.transform.position.x > GameObject.Find ("eskimos").transform.position.x)) ||
			    ((center.transform.position.x < totemRemove.transform.Find ("amulet").transform.position.x) && (center.transform.position.x < GameObject.Find ("eskimos").transform.position.x))) {
				GameObject.Find ("state").GetComponent<Image> ().fillAmount += 0.075f;
				GameObject.Find ("eskimos2").GetComponent<AudioSource> ().Play ();
			}
		}

		totems.Remove (totems [0]);

		//dorobienie nowego totemu
		GameObject lastTotem = totems [totems.Count - 1];
		// The new top totem is a clone of the current top, raised by its height less 1%. It
		// inherits that totem's children, which is why the amulet and snow checks below exist.
		totems.Add (Instantiate (lastTotem,
			new Vector3 (lastTotem.transform.position.x, lastTotem.transform.position.y + lastTotem.GetComponent<SpriteRenderer> ().bounds.size.y - lastTotem.GetComponent<SpriteRenderer> ().bounds.size.y / 100f, lastTotem.transform.position.z),
			Quaternion.identity));
		totems [totems.Count - 1].name = "totem";

		//zmienienie wyglądu totemu
		if (totems [totems.Count - 2].GetComponent<SpriteRenderer> ().sprite == totem3 ||
		    totems [totems.Count - 2].GetComponent<SpriteRenderer> ().sprite == totem4) {
			// A snow totem is followed only by a plain one.
			totems [totems.Count - 1].GetComponent<SpriteRenderer> ().sprite = ChooseTotem (1, 3);
		} else {
			totems [totems.Count - 1].GetComponent<SpriteRenderer> ().sprite = ChooseTotem (1, 5);
		}
		//usunięcie złej kombinacji (2 poprzednie+obecny)
		if ((totems [totems.Count - 2].GetComponent<SpriteRenderer> ().sprite == totem3) && totems [totems.Count - 1].GetComponent<SpriteRenderer> ().sprite == totem4) {
			totems [totems.Count - 1].GetComponent<SpriteRenderer> ().sprite = totem3;
		} else if ((totems [totems.Count - 2].GetComponent<SpriteRenderer> ().sprite == totem4) && totems [totems.Count - 1].GetComponent<SpriteRenderer> ().sprite == totem3) {
			totems [totems.Count - 1].GetComponent<SpriteRenderer> ().sprite = totem4;
		}

		// tworzenie talizmanu
		if (IslandsManager.Instance.currentGameObject.GetStars () > 0) {
			// Amulets only appear once the game reports more than zero stars. Any amulet copied
			// over from the cloned totem is dropped first.
			if (totems [totems.Count - 1].transform.Find ("amulet") != null) {
				DestroyImmediate (totems [totems.Count - 1].transform.Find ("amulet").gameObject);
			}

			if (createAmuletMoves <= 0) {
				if (totems [totems.Count - 1].GetComponent<SpriteRenderer> ().sprite != totem3 &&
				    totems [totems.Count - 1].GetComponent<SpriteRenderer> ().sprite != totem4) {
					CreateAmulet (totems [totems.Count - 1]);
					createAmuletMoves = UnityEngine.Random.Range (15, 25);
				}
			} else {
				createAmuletMoves--;
			}
		}

		//dodanie śniegu na nowy totem
		GameObject snowTotem;
		// A snow child is added only when the totem has no children at all, so an inherited snow
		// child is not duplicated.
		if ((totems [totems.Count - 1].GetComponent<SpriteRenderer> ().sprite == totem3) && totems [totems.Count - 1].transform.childCount == 0) { 
			snowTotem = Instantiate (GameObject.Find ("snowTotem"), new Vector2 (totems [totems.Count - 1].transform.position.x - totems [totems.Count - 1].GetComponent<SpriteRenderer> ().bounds.size.x / 2, totems [totems.Count - 1].transform.position.y), Quaternion.Euler (new Vector3 (0, 0, 180)));
			snowTotem.name = "snowTotem";
			snowTotem.transform.parent = totems [totems.Count - 1].transform; 
		} else if ((totems [totems.Count - 1].GetComponent<SpriteRenderer> ().sprite == totem4) && totems [totems.Count - 1].transform.childCount == 0) {
			snowTotem = Instantiate (GameObject.Find ("snowTotem"), new Vector2 (totems [totems.Count - 1].transform.position.x + totems [totems.Count - 1].GetComponent<SpriteRenderer> ().bounds.size.x / 2, totems [totems.Count - 1].transform.position.y), Quaternion.Euler (new Vector3 (0, 0, 180)));
			snowTotem.name = "snowTotem";
			snowTotem.transform.parent = totems [totems.Count - 1].transform; 
		}

		// usunięcie śniegu z nieśniegowych totemów
		if ((totems [totems.Count - 1].GetComponent<SpriteRenderer> ().sprite != totem3) &&
		             (totems [totems.Count - 1].GetComponent<SpriteRenderer> ().sprite != totem4) &&
		             totems [totems.Count - 1].transform.Find ("snowTotem") != null) {
			Destroy (totems [totems.Count - 1].transform.Find ("snowTotem").gameObject);
		}

		//odpalenie śniegu
		foreach (GameObject current in totems) {
			// Restarts every snow child's particles, including newly cloned ones.
			if (current.transform.Find ("snowTotem") != null) {
				current.transform.Find ("snowTotem").GetComponent<ParticleSystem> ().Play ();
			}
		}


		// The removed totem is destroyed only after its amulet position has been read and the list
		// has been updated.
		Destroy (totemRemove);

		moveTotems = true;
	}

	private void MoveTotems ()
	{
		if ((Vector2)totems [0].transform.position != posZero [0]) {
			
			for (int i = 0; i < totems.Count; i++) {
				// Each totem moves a fraction of the remaining gap per frame. That fraction grows
				// with the camera size, and the loop stops once totem 0 sits exactly on its slot.
				totems [i].transform.position = Vector2.Lerp (totems [i].transform.position, posZero [i], (Camera.main.orthographicSize * 2) / 100 * Time.deltaTime);
			}
		} else {
			moveTotems = false;
		}
	}

	private void CheckHit ()
	{
		// A hit happens when either of the two bottom totems has snow on the side where the
		// character stands: totem3 matches posLeft and totem4 matches posRight.
		if (((totems [0].GetComponent<SpriteRenderer> ().sprite == totem3) &&
		     (Vector2)transform.Find ("eskimos").transform.position == transform.Find ("eskimos").GetComponent<LJ_Eskimo> ().posLeft) ||
		    ((totems [0].GetComponent<SpriteRenderer> ().sprite == totem4) &&
		     (Vector2)transform.Find ("eskimos").transform.position == transform.Find ("eskimos").GetComponent<LJ_Eskimo> ().posRight) ||
		    ((totems [1].GetComponent<SpriteRenderer> ().sprite == totem3) &&
		     (Vector2)transform.Find ("eskimos").transform.position == transform.Find ("eskimos").GetComponent<LJ_Eskimo> ().posLeft) ||
		    ((totems [1].GetComponent<SpriteRenderer> ().sprite == totem4) &&
		     (Vector2)transform.Find ("eskimos").transform.position == transform.Find ("eskimos").GetComponent<LJ_Eskimo> ().posRight)) {
			moveTotems = false;
			GameObject.Find ("eskimos4").GetComponent<SpriteRenderer> ().enabled = true;

			//gwiazdki garstki z kamienia
			foreach (SpriteRenderer star in GameObject.Find("gwiazdy").GetComponentsInChildren<SpriteRenderer> ()) {
				star.enabled = true;
			}

			GameObject.Find ("gwiazdy").GetComponent<Animation> ().Play ();
			GameObject.Find ("eskimos3").GetComponent<AudioSource> ().Play ();
			KillEscimo ();
		} else {
			IslandsManager.Instance.currentGameObject.ChangeScore (15);
			// A safe move adds 15 points and 0.02 fill, plus a bonus for slower clicks only. For
			// example, a clickTiming of 0.5 gives a bonus of 0.006, for a total of 0.026. Each
			// move also speeds up the drain by 0.000176.
			if(escimo.clickTiming > 0.3){
				bonus = 0.003f / escimo.clickTiming;
			} else{
				bonus = 0;
			}
			GameObject.Find ("state").GetComponent<Image> ().fillAmount += 0.02f + bonus;
			scale += 0.000176f;
		}
	}

	private static void SetCameraDetails ()
	{
		//multiple reselution
		double myAspect = Math.Round(0.5625,2);

		// The new size works out to size × 0.56 / aspect. This keeps the visible width at 2 × size
		// × 0.56; for example, size 5 with aspect 0.5 becomes 5.6.
		if (myAspect != (float)System.Math.Round (Camera.main.aspect)) {
			Camera.main.orthographicSize = Camera.main.orthographicSize + (float)(Camera.main.orthographicSize * System.Math.Round(0.5625,2) - Camera.main.orthographicSize * Camera.main.aspect) / Camera.main.aspect;
		}
	}

	private void CreateIcicle ()
	{
		int number = UnityEngine.Random.Range (0, 2);
		Vector2 pos;

		switch (number) {
		case 0:
			// The icicle falls at a random x on one side, between the character's outer position
			// and the edge of the totem column.
			pos = new Vector2 (UnityEngine.Random.Range (GameObject.Find ("eskimos").GetComponent<LJ_Eskimo> ().posLeft.x, Camera.main.transform.position.x - GameObject.Find ("totemStart").GetComponent<SpriteRenderer> ().bounds.size.x / 2), GameObject.Find ("icicleStart").transform.position.y);
			break;
		default:
			pos = new Vector2 (UnityEngine.Random.Range (Camera.main.transform.position.x + GameObject.Find ("totemStart").GetComponent<SpriteRenderer>().bounds.size.x / 2, (int)GameObject.Find("eskimos").GetComponent<LJ_Eskimo>().posRight.x), GameObject.Find ("icicleStart").transform.position.y);
			break;
		}

		GameObject icicle = Instantiate (GameObject.Find ("icicleStart"), pos, Quaternion.identity);
		icicle.GetComponent<Rigidbody2D> ().gravityScale = 1f;
		// LJ_Icicle renames the icicle to "icicle", which is the name InitData uses to find and
		// destroy it.
		icicle.AddComponent<LJ_Icicle> ();
	}

	private void CreateAmulet (GameObject totem)
	{
		int side = UnityEngine.Random.Range (0, 2);
		GameObject amulet;
		Vector2 pos;

		if (side > 0) {
			// Placed at the totem's left or right edge and tilted ±15°. It is parented so it moves
			// with the column and ChangeTotems can find it by name.
			pos = new Vector2 (totem.transform.position.x + (totem.GetComponent<SpriteRenderer> ().bounds.size.x) / 2, totem.transform.position.y);
			amulet = Instantiate (GameObject.Find ("bonusR"), pos, Quaternion.Euler (new Vector3 (0, 0, 15)));
		} else {
			pos = new Vector2 (totem.transform.position.x - (totem.GetComponent<SpriteRenderer> ().bounds.size.x) / 2, totem.transform.position.y);
			amulet = Instantiate (GameObject.Find ("bonusL"), pos, Quaternion.Euler (new Vector3 (0, 0, -15)));
		}

		amulet.name = "amulet";
		amulet.transform.parent = totem.transform;
	}

	private void KillEscimo ()
	{
		GameObject.Find ("eskimos").GetComponent<Animation> ().Stop ();
		GameObject.Find ("eskimos").GetComponent<Animation> ().enabled = false;
		GameObject.Find ("eskimos1").GetComponent<SpriteRenderer> ().enabled = false;

		// This only lowers timeToEnd from its initial 2, so repeated calls from Update do not
		// restart the countdown.
		if (timeToEnd > 1.5f) {
			timeToEnd = 1.2f;
		}
	}
}
