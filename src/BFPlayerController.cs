/*
 * While a game is running, holding the left mouse button (except over the pause button) sends
 * MoveTo with the cursor's world x, this object's own z and the fixed skyPos height. Each new
 * press also starts the audioHero sound if it isn't already playing.
 */
using UnityEngine;

public class BFPlayerController : MonoBehaviour {

	public AudioSource audio;

	public float skyPos = 950;
	
	// Update is called once per frame
	void Update () {
		if (IslandsManager.Instance.currentGame.isRunning) {
			if (Input.GetMouseButton (0) && !IslandsManager.Instance.currentGameObject.IsOverPauseButton()) {
				Vector3 cameraToScreenPoint = Camera.main.ScreenToWorldPoint (Input.mousePosition);
				cameraToScreenPoint.z = this.transform.position.z;
				cameraToScreenPoint.y = skyPos;

				SendMessage ("MoveTo", cameraToScreenPoint, SendMessageOptions.DontRequireReceiver);
			}

			if (Input.GetMouseButtonDown(0)){
				if (GameObject.Find("audioHero").GetComponent<AudioSource>().isPlaying==false){
					GameObject.Find("audioHero").GetComponent<AudioSource>().Play();
				}
			}
		}
	}

}
