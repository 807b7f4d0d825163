/*
 * Turns touches into mummy control: during a run, a touch that begins outside the pause button
 * flips the mummy's direction with a sound, and before the game starts such a touch sets the mummy
 * walking upward and starts the game.
 */
using UnityEngine;

public class SPL_Input : MonoBehaviour {

	public SPL_GameController game;
	public SPL_Mummy mummy;

	void Start () {
		IslandsManager.Instance.currentGameObject.InitInputModule ();
	}

	void Update () {
		if (IslandsManager.Instance.currentGameObject.isRunning && IslandsManager.Instance.currentGameObject.Input.touchCount > 0 && !IslandsManager.Instance.currentGameObject.isGamePaused) {
			TouchManager ();
		}
		// The pause-button check keeps a tap on that button from starting the game.
		if (!IslandsManager.Instance.currentGameObject.isGameStarted && IslandsManager.Instance.currentGameObject.Input.touchCount > 0 && !IslandsManager.Instance.currentGameObject.IsOverPauseButton () && !IslandsManager.Instance.currentGameObject.isGamePaused) {
			TapToStart ();
		}
	}

	void TouchManager () {
		if (IslandsManager.Instance.currentGameObject.Input.GetLastTouch ().phase == TouchPhase.Began && !IslandsManager.Instance.currentGameObject.IsOverPauseButton ()) {
			// movingUp is also flipped by the mummy itself at bounces and turning points.
			mummy.movingUp = !mummy.movingUp;
			game.mummySound.clip = game.changeDirectionClip;
			game.mummySound.Play ();
		}
	}

	void TapToStart () {
		if (IslandsManager.Instance.currentGameObject.Input.GetLastTouch ().phase == TouchPhase.Began) {
			mummy.moving = true;
            mummy.Anim.SetBool("moving", mummy.moving);
            mummy.movingUp = true;
            IslandsManager.Instance.currentGameObject.StartGame ();
			game.walkSound.Play ();
		}
	}
}
