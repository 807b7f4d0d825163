/*
 * While the minigame runs, lifts the child named plusPoints 7.5 units per frame for 0.6 seconds,
 * then deactivates this object and resets the timer so it can be shown again.
 */
using UnityEngine;

public class BLO_PlusPoints : MonoBehaviour {

	private GameObject plusPoints;

	public float timer = 0.6f;

	// Use this for initialization
	void Start () {
		plusPoints = transform.FindChild ("plusPoints").gameObject;
	}
	
	// Update is called once per frame
	void Update () {

		if (IslandsManager.Instance.currentGameObject.isRunning) {
			if (gameObject.activeSelf) {
			
				if (timer > 0) {
				
					timer -= Time.deltaTime;
					plusPoints.transform.position = new Vector3 (plusPoints.transform.position.x, plusPoints.transform.position.y + 0.075f * 100);
				
				} else {
				
					timer = 0.6f;
					gameObject.SetActive (false);
				}
			}
		}
	}

}
