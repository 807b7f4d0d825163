/*
 * Turns touches from the minigame's input module into movement of the finger object while the game
 * runs. Before the game starts, a touch that begins outside the pause button starts it and sets
 * the background scroll speed. The input module is set up in Start, before any Update reads it.
 */
using UnityEngine;

public class MMM_Input : MonoBehaviour {

	public GameObject finger;
	public SpriteScroller bg;

	/// <summary>
	/// -1 means no finger is tracked yet. The first finger seen is latched and never cleared here,
	/// so later touches by other fingers are looked up by this id instead.
	/// </summary>
	int fingerID = -1;
	Vector3 _currentVelocity = Vector3.zero;

	// Use this for initialization
	void Start () {
		IslandsManager.Instance.currentGameObject.InitInputModule();
	}

	// Update is called once per frame
	void Update () {

		if (IslandsManager.Instance.currentGameObject.isRunning && IslandsManager.Instance.currentGameObject.Input.touchCount > 0 && !IslandsManager.Instance.currentGameObject.isGamePaused)
		{
			TouchManager();
		}

		if (!IslandsManager.Instance.currentGameObject.isGameStarted && IslandsManager.Instance.currentGameObject.Input.touchCount > 0 && !IslandsManager.Instance.currentGameObject.IsOverPauseButton() && !IslandsManager.Instance.currentGameObject.isGamePaused)
		{
			TapToStart();
		}
	}

	void TouchManager()
	{
			var touch = IslandsManager.Instance.currentGameObject.Input.GetLastTouch();
			var realPos = Vector3.zero;
			if (fingerID == -1)
				fingerID = touch.fingerId;
			else
				touch = IslandsManager.Instance.currentGameObject.Input.GetFingerTouch(fingerID);
			
			
			if (touch.fingerId == fingerID)
			{
				// Ended and cancelled phases are ignored, so the finger object stays where it was
				// last dragged.
				if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary
				    )
				{
				 	if(!IslandsManager.Instance.currentGameObject.IsOverPauseButton())
					{
						realPos = Camera.main.ScreenToWorldPoint(touch.position);
						// Moves smoothly toward the touch over about 0.05 s. z is forced to 0 so
						// it stays on the 2D plane.
						finger.transform.position = Vector3.SmoothDamp(finger.transform.position, new Vector3(realPos.x, realPos.y, 0), ref _currentVelocity, 0.05f);
					}
				
				}
				
			}
		
	}

	void TapToStart()
	{
		if (IslandsManager.Instance.currentGameObject.Input.GetLastTouch().phase == TouchPhase.Began)
		{
			IslandsManager.Instance.currentGameObject.StartGame();
			// Starts the background scrolling vertically once the game begins.
			bg.Speed.y = 0.31f;
		}
	}
}
