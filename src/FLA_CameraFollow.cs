using UnityEngine;

public class FLA_CameraFollow : MonoBehaviour {

    public GameObject ufo;

    // Update is called once per frame
    void Update () {
        // The camera stops following once the ufo is dead, so the explosion stays in view.
        if (!ufo.GetComponent<FLA_Ufo> ().isDead) {
            // Keeps the ufo 500 units left of screen centre so more of the track ahead is visible.
            this.transform.position = new Vector3 (ufo.transform.position.x + 500, 0, -10);
        }
    }
}
