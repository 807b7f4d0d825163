/*
 * Turns touches into fish actions every frame. Before the game starts, a new touch starts it and
 * sets the fish moving with physics on. While the game runs, each new touch bumps the fish.
 * Touches are ignored while over the pause button or during the tutorial.
 */
using UnityEngine;
using System.Linq;

public class SPI_Input : MonoBehaviour
{
	public SPI_Fish fish;
	public SPI_GameController game;

	private void Update()
	{
		if (IslandsManager.Instance.currentGameObject.isGameStarted && IslandsManager.Instance.currentGameObject.isRunning)
			TouchManager();

		if (!IslandsManager.Instance.currentGameObject.isGameStarted && !IslandsManager.Instance.currentGameObject.isGamePaused)
			TapToStart();
	}

	private void TapToStart()
	{
		Touch[] touches = TouchCreator.GetMultiplatformTouches().ToArray();

		if (touches.Length > 0 && !IslandsManager.Instance.currentGameObject.IsOverPauseButton() && !IslandsManager.Instance.currentGameObject.isPlayingTutorial)
		{
			var beganTouches = touches.Where(t => t.phase == TouchPhase.Began);
			// Each touch that began in the same frame repeats the start steps and adds another
			// bump.
			foreach (var t in beganTouches)
			{
				IslandsManager.Instance.currentGameObject.StartGame();
				fish.moving = true;
				fish.Rigid.isKinematic = false;
				fish.Anim.SetBool("moving", fish.moving);
				fish.Bump ();
			}
		}
	}

	private void TouchManager()
	{
		Touch[] touches = TouchCreator.GetMultiplatformTouches().ToArray();

		if (touches.Length > 0 && !IslandsManager.Instance.currentGameObject.IsOverPauseButton() && !IslandsManager.Instance.currentGameObject.isPlayingTutorial)
		{
			var beganTouches = touches.Where(t => t.phase == TouchPhase.Began);
			foreach (var t in beganTouches)
			{
				fish.Bump ();
			}

		}
	}
}
