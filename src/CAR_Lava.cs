/*
 * Freezes and resumes its Rigidbody2D along with the current game. It sets catched when a
 * Player-tagged collider enters its trigger, and CAR_GameController polls it to trigger the
 * explosion.
 */
using UnityEngine;

public class CAR_Lava : MonoBehaviour {

    #region propierties

    public bool catched;
    public bool falling;

    /// <summary>
    /// Because pauseVelocity is captured on every running frame, resuming restores the velocity
    /// from just before the pause and makes the body dynamic again.
    /// </summary>
    bool previousRunning = true;
    Vector3 pauseVelocity;
    #endregion //propierties

    #region methods

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (IslandsManager.Instance.currentGame.isRunning && previousRunning == true)
        {
            pauseVelocity = GetComponent<Rigidbody2D>().velocity;
        }
        else if (IslandsManager.Instance.currentGame.isRunning && previousRunning == false)
        {
            GetComponent<Rigidbody2D>().velocity = pauseVelocity;
            GetComponent<Rigidbody2D>().isKinematic = false;
        }
        if(!IslandsManager.Instance.currentGame.isRunning)
        {
            GetComponent<Rigidbody2D>().velocity = Vector3.zero;
            GetComponent<Rigidbody2D>().isKinematic = true;
        }
        previousRunning = IslandsManager.Instance.currentGame.isRunning;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            catched = true;
            falling = false;
        }
    }
    #endregion //methods
}
