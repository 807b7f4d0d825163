/*
 * Runs an endlessly extending side-scrolling scene. InitData resets everything, and Start calls
 * it. It deactivates objects left from a previous run, replaces the tracking lists, seeds one
 * object per layer at named scene markers, and resets the scroll speed, hero, camera and score
 * text. Each frame, Update tops up every layer's list to its limit. It places each new pooled
 * object to the right of the list's last entry, at a gap based on sprite width or camera size.
 * Floor pieces, each with one bug, appear only while the current island game reports more than
 * 0.95 stars.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets._2D;

public class WM_GameManager : MonoBehaviour {

	/// <summary>
	/// Each pool supplies objects for the stuff list with the matching name, for example
	/// foreSpawner for stuffFor.
	/// </summary>
	public ObjectsPool		foreSpawner;
	public ObjectsPool		backSpawner;
	public ObjectsPool		torchSpawner;
	public ObjectsPool		bugSpawner;
	public ObjectsPool		spiderSpawner;
	public ObjectsPool		floorSpawner;
	public ObjectsPool		flySpawner;
	public ObjectsPool		lineSpawner;

	public List<Sprite>		foreSprites;
	public List<Sprite>		backSprites;

	public List<GameObject> stuffFor;
	public List<GameObject> stuffBack;
	public List<GameObject> stuffTorches;
	public List<GameObject> stuffBugs;
	public List<GameObject> stuffSpiders;
	public List<GameObject> stuffFloor;
	public List<GameObject> stuffFlies;
	public List<GameObject> stuffLines;

	public GameObject		camera;
	public GameObject		textPoints;
	public Camera2DFollow	cameraFollow;
	public SpriteScroller	bgScroller;

	internal bool			start;
	private	WM_Mummy		mummy;

	private float			startFloorPosY;
	private float			speedBgScroller;
	private float			bugPosY;

	/// <summary>
	/// Multipliers of sprite width used to space foreground and background pieces; filled in
	/// InitData.
	/// </summary>
	private float[]			coeForStuff;

	void Start()
	{
		InitData ();
	}

	void Update() 
	{
		// This uses stuffFor[Count - 2], so the list must already hold an entry; InitData seeds
		// one. coeForStuff[0] after Shuffle scales the new sprite's width. With a width of 2 and a
		// 3 entry, the new piece lands 6 units right of the previous one, at the same y.
		if (stuffFor.Count < 3) {
			coeForStuff.Shuffle ();
			stuffFor.Add (foreSpawner.Spawn ());
			stuffFor [stuffFor.Count - 1].GetComponent<WM_Stuff> ().InitData ();
			stuffFor [stuffFor.Count - 1].transform.position = new Vector2 (
				stuffFor[stuffFor.Count - 2].transform.position.x +
			    stuffFor[stuffFor.Count - 1].GetComponent<SpriteRenderer>().sprite.bounds.size.x * coeForStuff[0],
				stuffFor[stuffFor.Count - 2].transform.position.y);
		}

		// Same spacing rule as the foreground, but this layer keeps up to 12 pieces.
		if (stuffBack.Count < 12) {
			coeForStuff.Shuffle ();
			stuffBack.Add (backSpawner.Spawn ());
			stuffBack [stuffBack.Count - 1].GetComponent<WM_Stuff> ().InitData ();
			stuffBack [stuffBack.Count - 1].transform.position = new Vector2 (
				stuffBack[stuffBack.Count - 2].transform.position.x +
				stuffBack[stuffBack.Count - 1].GetComponent<SpriteRenderer>().sprite.bounds.size.x * coeForStuff[0],
				stuffBack[stuffBack.Count - 2].transform.position.y);
		}

		// The int overload of Random.Range excludes its maximum, so the gap is 8 to 11 torch
		// widths.
		if (stuffTorches.Count < 2) {
			stuffTorches.Add (torchSpawner.Spawn ());
			stuffTorches [stuffTorches.Count - 1].GetComponent<WM_Stuff> ().InitData ();
			stuffTorches [stuffTorches.Count - 1].transform.position = new Vector2 (
				stuffTorches[stuffTorches.Count - 2].transform.position.x +
				stuffTorches[stuffTorches.Count - 1].GetComponent<SpriteRenderer>().sprite.bounds.size.x * Random.Range(8,12),
				stuffTorches[stuffTorches.Count - 2].transform.position.y);
		}

		// The gap uses camera size, not sprite width. With orthographicSize 5, the float
		// Random.Range(2f, 4f) gives 10 to 20 units. SetAnimation is called after the object has
		// been positioned.
		if (stuffSpiders.Count < 2) {
			stuffSpiders.Add (spiderSpawner.Spawn ());
			stuffSpiders [stuffSpiders.Count - 1].GetComponent<WM_Stuff> ().InitData ();
			stuffSpiders [stuffSpiders.Count - 1].transform.position = new Vector2 (
				stuffSpiders[stuffSpiders.Count - 2].transform.position.x +
				Camera.main.orthographicSize * Random.Range(2f,4f),
				stuffSpiders[stuffSpiders.Count - 2].transform.position.y);
			stuffSpiders[stuffSpiders.Count - 1].GetComponent<WM_Stuff>().SetAnimation();
		}

		if(stuffFlies.Count < 2) {
			stuffFlies.Add (flySpawner.Spawn ());
			stuffFlies [stuffFlies.Count - 1].GetComponent<WM_Stuff> ().InitData ();
			stuffFlies [stuffFlies.Count - 1].transform.position = new Vector2 (
				stuffFlies[stuffFlies.Count - 2].transform.position.x +
				Camera.main.orthographicSize * Random.Range(2f,4f),
				stuffFlies[stuffFlies.Count - 2].transform.position.y);
			stuffFlies[stuffFlies.Count - 1].GetComponent<WM_Stuff>().SetAnimation();
		}

		// Up to six lines, spaced exactly three sprite widths apart with no randomness.
		if (stuffLines.Count < 6) {
			stuffLines.Add (lineSpawner.Spawn ());
			stuffLines [stuffLines.Count - 1].GetComponent<WM_Stuff> ().InitData ();
			stuffLines [stuffLines.Count - 1].transform.position = new Vector2 (
				stuffLines[stuffLines.Count - 2].transform.position.x +
				stuffLines[stuffLines.Count - 1].GetComponent<SpriteRenderer>().sprite.bounds.size.x *3,
				stuffLines[stuffLines.Count - 2].transform.position.y);
			stuffLines[stuffLines.Count - 1].GetComponent<WM_Stuff>().SetAnimation();
		}

		// Floors and bugs are produced only above 0.95 stars; below that neither list grows.
		if (IslandsManager.Instance.currentGameObject.GetStars () > 0.95f) {
			if (stuffFloor.Count < 2) {
				// stuffFloor is not seeded in InitData, so the first piece is placed from the
				// camera instead of from a previous piece. With the camera at x 10 and size 5, it
				// goes to x 17.5 at the startFloorPosY marker height.
				if (stuffFloor.Count == 0) {
					stuffFloor.Add (floorSpawner.Spawn ());
					stuffFloor [stuffFloor.Count - 1].GetComponent<WM_Stuff> ().InitData ();
					stuffFloor [stuffFloor.Count - 1].transform.position = new Vector2 (
						Camera.main.transform.position.x + Camera.main.orthographicSize * 1.5f,
						startFloorPosY);
				} else {
					stuffFloor.Add (floorSpawner.Spawn ());
					stuffFloor [stuffFloor.Count - 1].GetComponent<WM_Stuff> ().InitData ();
					// Random.Range(3, 6) gives 3 to 5 floor widths.
					stuffFloor [stuffFloor.Count - 1].transform.position = new Vector2 (
						stuffFloor[stuffFloor.Count - 2].transform.position.x +
						stuffFloor[stuffFloor.Count - 1].GetComponent<SpriteRenderer>().sprite.bounds.size.x * Random.Range(3,6),
						stuffFloor[stuffFloor.Count - 2].transform.position.y);
				}
				// Each floor piece added gets one bug at the same x, on the startPointBug height.
				stuffBugs.Add (bugSpawner.Spawn ());
				stuffBugs [stuffBugs.Count - 1].GetComponent<WM_Stuff> ().InitData ();
				stuffBugs [stuffBugs.Count - 1].transform.position = new Vector2 (
					stuffFloor [stuffFloor.Count - 1].transform.position.x,
					bugPosY);
			}
		}
	}

	private void InitData()
	{
		// Everything below also runs on restart, so all setup state is rewritten here.
		start = false;

		mummy = GameObject.Find ("mummy").GetComponent<WM_Mummy> ();

		startFloorPosY = GameObject.Find ("startFloorPos").transform.position.y;

		// Camera follow stays off until the camera has been moved to the startCam marker further
		// down.
		cameraFollow.enabled = false;

		bugPosY = GameObject.Find ("startPointBug").transform.position.y;

		// Objects from a previous run are only deactivated. The lists are then replaced, so
		// Update's counts start from the seeds below.
		if (stuffBack.Count > 0) {
			foreach (var item in stuffBack)
				item.SetActive (false);
		}

		if(stuffFor.Count > 0) {
			foreach (var item in stuffFor) 
				item.SetActive (false);
		}

		if(stuffTorches.Count > 0) {
			foreach (var item in stuffTorches) 
				item.SetActive (false);
		}

		if (stuffBugs.Count > 0) {
			foreach (var item in stuffBugs) 
				item.SetActive (false);
		}

		if (stuffSpiders.Count > 0) {
			foreach (var item in stuffSpiders) 
				item.SetActive (false);
		}

		if(stuffFlies.Count > 0) {
			foreach (var item in stuffFlies) 
				item.SetActive (false);
		}

		if (stuffFloor.Count > 0) {
			foreach (var item in stuffFloor) 
				item.SetActive (false);
		}

		if (stuffLines.Count > 0) {
			foreach (var item in stuffLines) 
				item.SetActive (false);
		}

		stuffBack   = new List<GameObject> ();
		stuffFor    = new List<GameObject> ();
		stuffTorches= new List<GameObject> ();
		stuffBugs 	= new List<GameObject> ();
		stuffSpiders= new List<GameObject> ();
		stuffFloor	= new List<GameObject> ();
		stuffFlies 	= new List<GameObject> ();
		stuffLines	= new List<GameObject> ();

		//  Forecground
		stuffFor.Add (foreSpawner.Spawn ());
		stuffFor [stuffFor.Count - 1].GetComponent<WM_Stuff> ().InitData ();
		// Each seeded object gives Update the previous entry it measures from; only floors and
		// bugs start empty.
		stuffFor [stuffFor.Count - 1].transform.position = GameObject.Find ("startPointFore").transform.position;

		//  Backgorund
		stuffBack.Add (backSpawner.Spawn ());
		stuffBack [stuffBack.Count - 1].GetComponent<WM_Stuff> ().InitData ();
		stuffBack [stuffBack.Count - 1].transform.position = GameObject.Find ("startPointBack").transform.position;

		//  Torches
		stuffTorches.Add (torchSpawner.Spawn ());
		stuffTorches [stuffTorches.Count - 1].GetComponent<WM_Stuff> ().InitData ();
		stuffTorches [stuffTorches.Count - 1].transform.position = GameObject.Find ("startPointTorch").transform.position;

		//  Spiders
		stuffSpiders.Add  (spiderSpawner.Spawn ());
		stuffSpiders [stuffSpiders.Count - 1].GetComponent<WM_Stuff> ().InitData ();
		stuffSpiders [stuffSpiders.Count - 1].transform.position = GameObject.Find ("startPointSpider").transform.position;
		stuffSpiders [stuffSpiders.Count - 1].GetComponent<WM_Stuff> ().SetAnimation ();

		//  Flies
		stuffFlies.Add (flySpawner.Spawn());
		stuffFlies [stuffFlies.Count - 1].GetComponent<WM_Stuff> ().InitData ();
		stuffFlies [stuffFlies.Count - 1].transform.position = GameObject.Find ("startPointFly").transform.position;
		stuffFlies [stuffFlies.Count - 1].GetComponent<WM_Stuff> ().SetAnimation ();

		//  Lines
		stuffLines.Add (lineSpawner.Spawn());
		stuffLines [stuffLines.Count - 1].GetComponent<WM_Stuff> ().InitData ();
		stuffLines [stuffLines.Count - 1].transform.position = GameObject.Find ("startLine").transform.position;

		// The speed starts negative, and FasterBg raises it step by step.
		speedBgScroller = -0.0009f;
		bgScroller.Speed = new Vector2 (speedBgScroller, 0f);

		mummy.InitData ();
		// Clearing isKinematic puts the hero back under physics after mummy.InitData.
		mummy.hero.GetComponent<Rigidbody2D> ().isKinematic = false;

		Camera.main.transform.position = GameObject.Find ("startCam").transform.position;

		cameraFollow.enabled = true;

		// Seven evenly spaced values, 0.75 apart, giving gaps of 1.5 to 6 sprite widths.
		coeForStuff = new float[7] {1.5f,2.25f,3f,3.75f,4.5f,5.25f,6f};

		// The point text is put on the Foreground layer at order 10 so it draws over that layer,
		// then hidden until shown elsewhere.
		textPoints.GetComponent<MeshRenderer> ().sortingLayerName = "Foreground";
		textPoints.GetComponent<MeshRenderer> ().sortingOrder = 10;

		textPoints.SetActive (false);

		// The island game is notified only after the whole scene has been rebuilt.
		IslandsManager.Instance.currentGameObject.StartGame ();
	}

	private void StartGame()
	{
	}

	private void RestartGame()
	{
		// A restart reruns the full reset, deactivating every tracked object and reseeding each
		// layer as at Start.
		InitData ();
	}

	internal void FasterBg()
	{
		// The cap is checked before adding, so the speed can pass 0.0015 by up to one step. At
		// 0.001495, a 0.00001 step gives 0.001505. From -0.0009, reaching the cap takes 240 calls
		// above 0.7 stars, or 192 calls at the larger step.
		if (speedBgScroller < 0.0015f) {
			if (IslandsManager.Instance.currentGameObject.GetStars () > 0.7f) {
				speedBgScroller = speedBgScroller + 0.00001f;
			} else {
				speedBgScroller = speedBgScroller + 0.0000125f;
			}
			bgScroller.Speed = new Vector2 (speedBgScroller, 0f);
		}
	}
}
