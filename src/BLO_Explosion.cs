/*
 * While the current game runs, moves the minus-points marker up 7.5 units each frame for 0.6
 * seconds, then hides the marker and this object and resets the timer for reuse.
 */
using UnityEngine;

public class BLO_Explosion : MonoBehaviour {

	public GameObject minusPoints;
	public float timer = 0.6f;

	void Update(){
		if (IslandsManager.Instance.currentGameObject.isRunning && this.gameObject.activeSelf) {
			if (timer > 0) {
				timer -= Time.deltaTime;
				minusPoints.transform.position = new Vector3 (minusPoints.transform.position.x, minusPoints.transform.position.y + 7.5f);
			} else {
				timer = 0.6f;
				gameObject.SetActive (false);
				minusPoints.SetActive (false);
			}
		}
	}
}
