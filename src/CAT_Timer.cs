/*
 * Counts down one on-screen boost, magnet or earthquake, while the game runs, and shows the
 * remaining fraction as the image fill. At zero it switches the boost's effects off in the shared
 * CAT_GameController and hides its parent. It then lowers the id of every timer still in
 * game.timers and repositions each one, including itself, since it is removed from the list only
 * afterwards.
 */
using System.Collections.Generic;

using UnityEngine;

public class CAT_Timer : MonoBehaviour {
  public enum BoostType {magnet, earthquake}
  
  /// <summary>
  /// Slot index. The slot's y position is firstTimerPos.y + timerOffset × id.
  /// </summary>
  public int id;
  public bool deactivated;
  public BoostType boostType;
  
  private CAT_GameController game;
  public float boostTimer = 10f;
  public float time = 10f;
  
  private void Start() {
    game = GameObject.Find("game_root").GetComponent<CAT_GameController>();
  }
	
	private void Update() {
    if (IslandsManager.Instance.currentGameObject.isRunning) {
      HandleBoostTime();
    }
	}

  private void HandleBoostTime() {
    if (transform.parent.gameObject.activeSelf) {
      // Example: with time 10 and 4 seconds left, fillAmount is 0.4.
      if (boostTimer > 0f) {
        boostTimer -= Time.deltaTime;
      } else if (!deactivated) {
        DeactivateBoost(boostType);
        game.timers.Remove(this);
      }
      GetComponent<UnityEngine.UI.Image>().fillAmount = boostTimer/time;
    }
  }

  private void MoveTimers() {
    foreach(CAT_Timer timer in game.timers) {
      timer.id -= 1;
      timer.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector3(game.firstTimerPos.x, game.firstTimerPos.y + game.timerOffset * timer.id);
    }
  }
  
  public void DeactivateBoost(BoostType type) {
    if (type == BoostType.magnet) {
      game.magnetActive = false;
      if (game.magnetSound.isPlaying) {
        game.magnetSound.Stop();
      }
    } else if (type == BoostType.earthquake) {
      game.earthquakeActive = false;
      foreach(GameObject column in game.columnSpawner.currentColumns) {
        column.GetComponent<CAT_Column>().shaking = false;
      }
      game.earthquakeSound.Stop();
    }
    // Refills to 10 whatever time holds, so a reused timer starts full.
    boostTimer = 10f;
    transform.parent.gameObject.SetActive(false);
    MoveTimers();
    deactivated = true;
  }

}
