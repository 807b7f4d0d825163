/*
 * Lets the player drag a bridge sideways with one finger. A touch that begins on its collider
 * claims that finger, later moves of the same finger set the x within -400..400, and lifting it
 * drops the bridge. Grabbing works only while the game runs and the elephant is not safe on a
 * bridge.
 */
using UnityEngine;

public class SAV_Bridge : MonoBehaviour {


	public bool haveElephant;
	private SAV_GameController game;
	private Collider2D _collider;
	private bool hold;

	/// <summary>
	/// -1 means no finger holds the bridge.
	/// </summary>
	private int fingerID = -1;

	void Start () {
		game = GameObject.Find ("game_root").GetComponent<SAV_GameController>();
		_collider = GetComponent<Collider2D> ();
	}
	
	
	void Update () {
		TouchManager ();
	}


	private void TouchManager() {
		Vector3 pos = Vector3.zero;
		
		foreach (Touch touch in Input.touches) {
			
			//BEGIN
			if (touch.phase == TouchPhase.Began) {
				if (IslandsManager.Instance.currentGameObject.isRunning && !game.elephant.safe) {
					Vector2 point = Camera.main.ScreenToWorldPoint (touch.position);
					// A zero-length ray picks the collider under the touch point, so only a touch
					// on this bridge grabs it.
					if(Physics2D.Raycast(point, Vector3.zero).collider == _collider){
						fingerID = touch.fingerId;
						transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);

						
						game.bridgeSound.clip = game.pickUpClip;
						game.bridgeSound.Play ();
					}
				}
			}
			
			//MOVE
			if (touch.phase == TouchPhase.Moved) {
				if (touch.fingerId == fingerID) {
					if (IslandsManager.Instance.currentGameObject.isRunning && !game.elephant.safe) {
						pos = Camera.main.ScreenToWorldPoint (touch.position);
						UpdatePosition (-400f, 400f, pos);
					}
				}
			}
			
			//END
			if (touch.fingerId == fingerID && (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended) || game.elephant.safe) {
				// The shared put-down clip acts as a guard, so the drop runs once rather than on
				// every touch.
				if (game.bridgeSound.clip != game.putDownBridgeClip) {
					fingerID = -1;
					transform.localScale = Vector3.one;
					
					game.bridgeSound.clip = game.putDownBridgeClip;
					game.bridgeSound.Play ();
				}
			}
			
		}
	}

	private void UpdatePosition(float min, float max, Vector2 screen){
		if (screen.x <= max && screen.x >= min) {
			transform.position = new Vector3 (screen.x, transform.position.y, 0);
		} else if (screen.x < min) {
			transform.position = new Vector3 (min, transform.position.y, 0);
		} else if (screen.x > max) {
			transform.position = new Vector3 (max, transform.position.y, 0);
		}
	}

}
