/*
 * Tracks how many blocks of each kind are falling fast, keeping counts on the controller found
 * under game_root. Each block adds itself once to the counter chosen by its Rigidbody2D mass, and
 * removes itself when its fall slows.
 */
using UnityEngine;
using UnityEngine.UI;

public class BLO_Block : MonoBehaviour {

	public BLO_GameController game;
	public bool added, colliding;
	GameObject collidingObject;

	void Start(){
		game = GameObject.Find ("game_root").GetComponent<BLO_GameController> ();
	}

	void Update(){
		// A block is counted only while it touches its remembered object and moves down faster
		// than 100 units per second; added stops it being counted twice.
		if (GetComponent<Rigidbody2D> ().velocity.y < -100f && added == false && colliding) {
			if (GetComponent<Rigidbody2D> ().mass == 0.2f || GetComponent<Rigidbody2D> ().mass == 0.8f) { //ice
				game.fallingIce += 1;
				added = true;
			} else if (GetComponent<Rigidbody2D> ().mass == 0.25f || GetComponent<Rigidbody2D> ().mass == 1f) { //wood
				game.fallingWood += 1;
				added = true;
			} else if (GetComponent<Rigidbody2D> ().mass == 1.5f) { //stone
				game.fallingStone += 1;
				added = true;
			}
		} else if (GetComponent<Rigidbody2D> ().velocity.y  >= -100f && added == true){
			if (GetComponent<Rigidbody2D> ().mass == 0.2f || GetComponent<Rigidbody2D> ().mass == 0.8f) { //ice
				game.fallingIce -= 1;
				added = false;
			} else if (GetComponent<Rigidbody2D> ().mass == 0.25f || GetComponent<Rigidbody2D> ().mass == 1f) { //wood
				game.fallingWood -= 1;
				added = false;
			} else if (GetComponent<Rigidbody2D> ().mass == 1.5f) { //stone
				game.fallingStone -= 1;
				added = false;
			}
		}
	}

	void OnCollisionEnter2D(Collision2D coll) {		
		// Only the first contact is remembered and later ones don't replace it, so colliding
		// clears only when that object leaves.
		if (colliding == false) {
			colliding = true;
			collidingObject = coll.gameObject;
		}
	}
	void OnCollisionExit2D(Collision2D coll) {		
		if (coll.gameObject == collidingObject) {
			colliding = false;
		}
	}
}
