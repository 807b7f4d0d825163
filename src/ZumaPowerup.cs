/*
 * Shrinks the powerup from scale 2 to 0.5 over shrinkDuration, then destroys it when lifetime runs
 * out; both clocks pause while the game is paused.
 */
using UnityEngine;

public class ZumaPowerup : MonoBehaviour {

    private float t = 0;
    public float lifetime = 10;
    public float shrinkDuration = 2;
    private float scale = 2;

	
	// Update is called once per frame
	void Update () {
        if(IslandsManager.Instance.currentGameObject.isRunning) {
            t += Time.deltaTime;
            // With a shrinkDuration of 2, the scale at t = 1 is 1.25.
            transform.localScale = Vector3.one * Mathf.Lerp((scale), 0.5f, Mathf.Clamp01(t / shrinkDuration));
            //Disappear after 10 seconds
            lifetime -= Time.deltaTime;
            if(lifetime <= 0) {
                Destroy(gameObject);
            }
        }
	}
}
