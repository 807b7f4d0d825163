/*
 * Starts the current game on the first click if it has not started, then hides this touch area.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[DisallowMultipleComponent]
public class CellTouchArea : MonoBehaviour, IPointerClickHandler
{
	public void OnPointerClick(PointerEventData eventData)
	{
		var currentGame = IslandsManager.Instance.currentGameObject;
		if (!currentGame.isGameStarted)
		{
			currentGame.StartGame();
			gameObject.SetActive(false);
		}
	}
}
