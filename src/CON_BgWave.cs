/*
 * Moves a background wave by direction × 2 units each frame while the game runs. It deactivates
 * the wave on any collision, or once it passes x 650 moving right or x -650 moving left.
 */
using UnityEngine;

public class CON_BgWave : MonoBehaviour {
  public bool moving;
  public Vector3 direction;
	
	private void Update() {
    if (IslandsManager.Instance.currentGameObject.isRunning) {
      Move();
      Destroy();
    }
	}

  private void OnCollisionEnter2D(Collision2D coll) {
    if (coll.gameObject != null) {
      moving = false;
      gameObject.SetActive(false);
    }
  }

  private void Move() {
    if (moving) {
      // The step is per frame, not scaled by time, so a diagonal (±1, ±1) direction covers about
      // 2.83 units a frame.
      transform.position += direction * 2f;
    }
  }
  
  private void Destroy() {
    if (direction.x > 0f) {
      if (transform.position.x > 650f) {
        moving = false;
        gameObject.SetActive(false);
      }
    } else if (direction.x < 0f) {
      if (transform.position.x < -650f) {
        moving = false;
        gameObject.SetActive(false);
      }
    }
  }
}
