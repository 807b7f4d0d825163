/*
 * Shows the trail only while the ball is off a path and moving faster than one unit per second.
 */
using UnityEngine;

public class ZM2BallTrail : MonoBehaviour {
    public GameObject trail;

    ZumaBall zb;
	
    void Awake() {
        zb = GetComponent<ZumaBall>();
    }

	void Update () {
        trail.SetActive(!zb.OnPath && zb.velocity.sqrMagnitude > 1.0f);
	}
}
