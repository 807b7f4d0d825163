/*
 * Rotates the orbit object left or right while the player drags on a left or right side collider,
 * but only while the minigame is running and the background loop controller is moving.
 * OnMouseEnter and OnMouseExit set the side flags from the GameObject's name. OnMouseDrag turns
 * those flags into a rotation direction and starts the rotate sound. FixedUpdate applies the
 * rotation each physics step, and OnMouseUp clears the direction and plays the end sound. A drag
 * also switches the controller from its start state to moving once the game has started.
 */
using UnityEngine;
using static Minigame;

public class DU_InputController : MonoBehaviour
{
	public DU_BgLoop controller;
	public GameObject orbit;

	public Vector3 startPos;

	public float rotateSpeed = 5f;

	private bool isOverRight;
	private bool isOverLeft;

	private bool rotateLeft;
	private bool rotateRight;

	public AudioSource rotateSound;
	public AudioSource endRotateSound;

	void Start()
	{
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(rotateSound, ManagedItemBehaviour.Stop);

		startPos = transform.localPosition;

		// Centres the orbit horizontally on the main camera and places it 300 units above the
		// bottom edge of the orthographic view; with camera y 0 and orthographicSize 500, the
		// orbit sits at y -200.
		orbit.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y - Camera.main.orthographicSize + 300, 0);
	}

	void FixedUpdate()
	{
		if(IslandsManager.Instance.currentGame.isRunning)
		{
			if(rotateRight)
			{
				// Multiplying by fixedDeltaTime * 50 makes rotateSpeed the degrees per 1/50 s, so
				// the default 0.02 s step turns 5 degrees; right uses the negative angle, left the
				// positive.
				orbit.transform.Rotate(new Vector3(0, 0, -rotateSpeed * Time.fixedDeltaTime * 50));
			}
			else if(rotateLeft)
			{
				orbit.transform.Rotate(new Vector3(0, 0, rotateSpeed * Time.fixedDeltaTime * 50));
			}
		}
	}
	
	void OnMouseDrag()
	{
		if(IslandsManager.Instance.currentGame.isRunning)
		{
			// Rotation starts only when the pointer is over exactly one side, the background is
			// moving and the pointer is not over the pause button; otherwise the direction flags
			// stay as they were unless the controller has stopped.
			if(isOverRight && !isOverLeft && controller.moving && !IslandsManager.Instance.currentGameObject.IsOverPauseButton())
			{
				rotateRight = true;
				rotateLeft = false;

				if(endRotateSound.isPlaying)
				{
					endRotateSound.Stop();
				}
				if(!rotateSound.isPlaying)
				{
					rotateSound.Play();
				}
			}
			else if(isOverLeft && !isOverRight && controller.moving && !IslandsManager.Instance.currentGameObject.IsOverPauseButton())
			{
				rotateRight = false;
				rotateLeft = true;

				if(endRotateSound.isPlaying)
				{
					endRotateSound.Stop();
				}
				if(!rotateSound.isPlaying)
				{
					rotateSound.Play();
				}
			}
			else if(!controller.moving)
			{
				rotateLeft = false;
				rotateRight = false;

				if(rotateSound.isPlaying)
				{
					rotateSound.Stop();
				}
			}
		}

		// This check runs even when the game is not running, so the first drag after the game
		// starts clears the controller's start flag and sets it moving.
		if(IslandsManager.Instance.currentGameObject.isGameStarted && !controller.moving && controller.start)
		{
			controller.moving = true;
			controller.start = false;
		}
	}

	/// <summary>
	/// Releasing always stops rotation and swaps the looping rotate sound for the end sound,
	/// whichever side was active.
	/// </summary>
	void OnMouseUp()
	{
		if(IslandsManager.Instance.currentGame.isRunning)
		{
			rotateLeft = false;
			rotateRight = false;

			if(rotateSound.isPlaying)
			{
				rotateSound.Stop();
			}
			if(!endRotateSound.isPlaying)
			{
				endRotateSound.Play();
			}
		}
	}

	void OnMouseEnter()
	{
		if(name == "leftSideCollider")
		{
			isOverLeft = true;
			isOverRight = false;
		}
		else if (name == "rightSideCollider")
		{
			isOverRight = true;
			isOverLeft = false;
		}
	}

	/// <summary>
	/// Leaving one side marks the opposite side as hovered, so leaving the left collider sets the
	/// right flag.
	/// </summary>
	void OnMouseExit()
	{
		if(name == "leftSideCollider")
		{
			isOverRight = true;
			isOverLeft = false;
		}
		else if (name == "rightSideCollider")
		{
			isOverLeft = true;
			isOverRight = false;
		}
	}
}
