/*
 * Drives a falling icicle. Its gravity depends on the star count and drops to zero while the game
 * is paused. It is destroyed once it passes below the screen. If it reaches a band level with the
 * character's upper body while on the same side of the camera, it freezes the character: the
 * animation stops, the sprites are switched, the character is blocked and tinted blue, and the
 * icicle removes itself.
 */
using UnityEngine;

public class LJ_Icicle: MonoBehaviour
{
	private void Start ()
	{
		name = "icicle";
	}

	private void Update ()
	{
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			if ((IslandsManager.Instance.currentGameObject.GetStars () > 2.3f)) {
				GetComponent<Rigidbody2D> ().gravityScale = 1.5f;  
			} else {
				GetComponent<Rigidbody2D> ().gravityScale = 1f; 
			}
			//odlegle
			if (transform.position.y < Camera.main.transform.position.y - Camera.main.orthographicSize) {
				// Below the bottom edge of the orthographic view, which is the camera y minus
				// orthographicSize.
				Destroy (gameObject);
			} else if (transform.position.y <= GameObject.Find ("eskimos").transform.position.y + GameObject.Find ("eskimos1").GetComponent<SpriteRenderer> ().bounds.size.y / 2) {
				// The hit band runs from a quarter to a half of the character sprite's height
				// above its origin.
				if (transform.position.y >= GameObject.Find ("eskimos").transform.position.y + GameObject.Find ("eskimos1").GetComponent<SpriteRenderer> ().bounds.size.y / 4) {
					if (((transform.position.x < Camera.main.transform.position.x) && (GameObject.Find ("eskimos").transform.position.x < Camera.main.transform.position.x)) ||
					    ((transform.position.x >= Camera.main.transform.position.x) && (GameObject.Find ("eskimos").transform.position.x >= Camera.main.transform.position.x))) {
						GameObject.Find ("eskimos").GetComponent<Animation> ().Stop ();
						GameObject.Find ("eskimos").GetComponent<Animation> ().enabled = false;
						GameObject.Find ("eskimos1").GetComponent<SpriteRenderer> ().enabled = false;
						GameObject.Find ("eskimos2").GetComponent<SpriteRenderer> ().enabled = false;
						GameObject.Find ("eskimos3").GetComponent<SpriteRenderer> ().enabled = false;
						GameObject.Find ("eskimos4").GetComponent<SpriteRenderer> ().enabled = true;

						GameObject.Find ("eskimos").GetComponent<LJ_Eskimo> ().block = true;
						// colorTime and block are read by LJ_Eskimo. The blue tint is applied here
						// to every child sprite.
						GameObject.Find ("eskimos").GetComponent<LJ_Eskimo> ().colorTime = 1f;

						foreach (SpriteRenderer item in GameObject.Find("eskimos").GetComponentsInChildren<SpriteRenderer> ()) {
							item.color = new Color (0.6f,0.85f,1);	
						}

						Destroy (gameObject);
					}
				}
			}
		} else {
			GetComponent<Rigidbody2D> ().gravityScale = 0f; 
		}
	}
}
