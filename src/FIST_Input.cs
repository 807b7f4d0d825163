/*
 * Turns touch input into game start and swipe punches for the viking. Update only acts while a
 * touch is present and the game is neither paused nor in its tutorial. Until `started` is set it
 * routes every touch to TapToStart; after that, while the game runs, TouchManager reads swipes and
 * calls `viking.Punch` with a direction. Reset clears `started`, so the next touch must start the
 * game again.
 */
using UnityEngine;

public class FIST_Input : MonoBehaviour 
{	
	Vector3 startPos = Vector3.zero;
	Vector3 endPos = Vector3.zero;
	public FIST_Viking viking;
	public bool started = false;

	void Start () 
	{
		IslandsManager.Instance.currentGameObject.InitInputModule();
	}

	/// <summary>
	/// While `started` is false, or the game is not yet started or running, touches go to
	/// TapToStart instead of the swipe code.
	/// </summary>
	void Update () 
	{ 		
		if(IslandsManager.Instance.currentGameObject.Input.touchCount > 0 
		   && !IslandsManager.Instance.currentGameObject.isGamePaused && !IslandsManager.Instance.currentGameObject.isPlayingTutorial)
		{
			if(started && IslandsManager.Instance.currentGameObject.isGameStarted && IslandsManager.Instance.currentGameObject.isRunning)
				TouchManager();
			else
				TapToStart();
		}
	}

	void TouchManager()
	{
		Touch touch = IslandsManager.Instance.currentGameObject.Input.GetLastTouch();
		
		if(!IslandsManager.Instance.currentGameObject.IsOverPauseButton())
		{
			if(touch.phase == TouchPhase.Began)
			{
				// Positions are converted to world units, so the 200 threshold below is in world
				// units, not pixels.
				startPos = Camera.main.ScreenToWorldPoint(touch.position);
			}
			else if(touch.phase == TouchPhase.Moved)
			{			
				endPos = Camera.main.ScreenToWorldPoint(touch.position);	
				float dist = Vector2.Distance (startPos, endPos);
				if(dist >= 200)
				{  				
					Vector3 swipeDeltaV3 = endPos - startPos;
					// The larger axis of the drag picks the direction; ties go to the vertical
					// branch.
					if (Mathf.Abs(swipeDeltaV3.x) > Mathf.Abs(swipeDeltaV3.y)) 
					{
						if (swipeDeltaV3.x > 0) 
						{
							viking.Punch("right");
						}
						else 
						{ 
							viking.Punch("left");
						}
					}
					else
					{
						if (swipeDeltaV3.y > 0) 
						{
							viking.Punch("up"); 
						}
						else 
						{ 
							viking.Punch("down");
						}
					}
					// Moving the anchor lets one long drag fire a new punch every 200 units.
					startPos = endPos;
				}
			}
			else if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				endPos = Camera.main.ScreenToWorldPoint(touch.position);	
				// On release the punch fires whatever the length; a tap with no movement gives a
				// zero delta and ends in the "down" branch.
				Vector3 swipeDeltaV3 = endPos - startPos;			
				if (Mathf.Abs(swipeDeltaV3.x) > Mathf.Abs(swipeDeltaV3.y)) 
				{
					if (swipeDeltaV3.x > 0) 
					{
						viking.Punch("right");
					}
					else 
					{ 
						viking.Punch("left");
					}
				}
				else
				{
					if (swipeDeltaV3.y > 0) 
					{
						viking.Punch("up");
					}
					else 
					{ 
						viking.Punch("down");
					}
				}
			}
		}
	}

	void TapToStart()
	{		
		Touch touch = IslandsManager.Instance.currentGameObject.Input.GetLastTouch();
		if(touch.phase == TouchPhase.Began)
		{			
			IslandsManager.Instance.currentGameObject.StartGame();
		}		
		else if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
		{			
			started = true;
		}
	}

	public void Reset()
	{
		started = false;
	}
}
