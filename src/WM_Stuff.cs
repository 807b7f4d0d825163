/*
 * Manages one scrolling scene object whose id selects its behaviour. While the game runs, Update
 * deactivates the object once it is 1.5 orthographic sizes left of the camera centre and removes
 * it from the WM_GameManager list matching its id. Flies (id 7) start their sound as they near the
 * view. InitData and SetAnimation set up sprites, flips, audio and looping tweens per id, and a
 * trigger contact scores 100 and shows a floating label.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class WM_Stuff : MonoBehaviour {

	public int id;
	public Transform[] positions;

	WM_GameManager gameManager;
	Vector3[] animPos;
	AudioSource audioFly;

	float flyX;

	void Start () {
	}

	// Update is called once per frame
	void Update () {
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			if (transform.position.x < (Camera.main.transform.position.x - Camera.main.orthographicSize * 1.5f)) {
				if (id == 2) {
					gameManager.stuffBack.Remove(gameObject);
				} else if (id == 1) {
					gameManager.stuffFor.Remove(gameObject);
				} else if (id == 3) {
					gameManager.stuffTorches.Remove(gameObject);
				} else if (id == 4) {
					gameManager.stuffBugs.Remove(gameObject);
				} else if (id == 5) {
					gameManager.stuffSpiders.Remove(gameObject);
				} else if (id == 6) {
					gameManager.stuffFloor.Remove (gameObject);
				} else if (id == 7) {
					gameManager.stuffFlies.Remove (gameObject);
				} else if (id == 8) {
					gameManager.stuffLines.Remove (gameObject);
				} 
				gameObject.SetActive (false);
			} else if (id == 7) {
				if (transform.position.x < (Camera.main.transform.position.x + Camera.main.orthographicSize *1) ) {
					// The fly's sound, paused in InitData, starts once the fly is within one
					// orthographicSize right of the camera centre.
					if (!audioFly.isPlaying) {
						audioFly.Play ();
					}
				}
			}
		}
	}

	internal void InitData() {
		gameManager = GameObject.Find ("game").GetComponent<WM_GameManager> ();

		if (id == 1) {
			// Foreground (1) and background (2) pieces take the first sprite of the pool after
			// calling Shuffle on it.
			gameManager.foreSprites.Shuffle ();
			GetComponent<SpriteRenderer>().sprite = gameManager.foreSprites [0];
		} else if (id == 2) {
			gameManager.backSprites.Shuffle ();
			GetComponent<SpriteRenderer>().sprite = gameManager.backSprites [0];
		} else if (id == 7) {
			// Range(0, 2) returns 0 or 1, so either facing is possible.
			int random = Random.Range (0, 2);
			if (random == 0) {
				transform.localScale = new Vector3(1, 1, 1);
			} else {
				transform.localScale = new Vector3(-1, 1, 1);
			}
			flyX = transform.GetChild (0).GetComponent<SpriteRenderer> ().sprite.bounds.size.x * 2f;
			audioFly = GetComponent<AudioSource> ();
			// Play followed by Pause leaves isPlaying false, so Update can start the sound later.
			audioFly.Play ();
			audioFly.Pause ();
		}
	}

	internal void SetAnimation() {
		if (id == 5) {
			// Spiders bob up half an orthographicSize and back every 2 s, forever.
			transform.DOMoveY (transform.position.y + Camera.main.orthographicSize / 2, 2).SetLoops (-1, LoopType.Yoyo).SetEase (Ease.OutCirc);
		} else if (id == 7) {
			// Needs at least six positions; the fly loops along them every 2 s.
			animPos = new Vector3[]{ positions [0].position, positions [1].position, positions [2].position, positions [3].position, positions [4].position, positions [5].position };
			transform.DOPath (animPos, 2f, PathType.Linear, PathMode.Full3D, 10).SetLoops (-1);
		}
	}

	/// <summary>
	/// Any trigger contact is treated as collecting a bug. The collider must carry WM_Mummy, and
	/// the object leaves stuffBugs whatever its id.
	/// </summary>
	void OnTriggerEnter2D(Collider2D col) {
		IslandsManager.Instance.currentGameObject.ChangeScore (100);
		gameManager.stuffBugs.Remove (gameObject);
		(col.GetComponent<WM_Mummy>()).PlaySound (0);
		gameManager.textPoints.GetComponent<TextMesh> ().text = "+100";
		gameManager.textPoints.gameObject.SetActive (true);
		gameManager.textPoints.transform.position = transform.position;
		gameManager.textPoints.transform.localScale = Vector2.zero;


		// The shared label, starting at zero scale, swells to 1.5 and back over two 0.75 s halves
		// while rising 100 units in 1 s.
		gameManager.textPoints.transform.DOScale (Vector2.one * 1.5f, 0.75f).SetLoops (2, LoopType.Yoyo);
		gameManager.textPoints.transform.DOMoveY (gameManager.textPoints.transform.position.y + 100, 1f);


		gameObject.SetActive (false);
	}
}
