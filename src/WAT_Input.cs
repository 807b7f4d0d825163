/*
 * Reads touch input each frame. A new first touch starts the game while it is neither started nor
 * paused, and once the game is running the same touch calls ChangeSeaFish. Touches over the pause
 * button or during the tutorial are ignored.
 */
using UnityEngine;

public class WAT_Input : MonoBehaviour {

	public WAT_GameController game;

	// Update is called once per frame
	void Update () {

		// This check runs before TapToStart, so the tap that starts the game does not also trigger
		// ChangeSeaFish in that frame.
		if (IslandsManager.Instance.currentGameObject.isGameStarted && IslandsManager.Instance.currentGameObject.isRunning)
		{
			TouchManager();
		}
		if (!IslandsManager.Instance.currentGameObject.isGameStarted && !IslandsManager.Instance.currentGameObject.isGamePaused)
		{
			TapToStart();
		}
			
	}

	void TouchManager()
	{
		
		if (Input.touchCount > 0 && Input.GetTouch (0).phase == TouchPhase.Began && !IslandsManager.Instance.currentGameObject.IsOverPauseButton() && !IslandsManager.Instance.currentGameObject.isPlayingTutorial) 
		{
			game.ChangeSeaFish ();
		} 

	}

	void TapToStart()
	{
		if (Input.touchCount > 0 && Input.GetTouch (0).phase == TouchPhase.Began && !IslandsManager.Instance.currentGameObject.IsOverPauseButton() && !IslandsManager.Instance.currentGameObject.isPlayingTutorial) 
		{
			IslandsManager.Instance.currentGameObject.StartGame ();
			game.started = true;
		} 
	}

}
