/*
 * Freezes and resumes its Rigidbody2D along with the current game. It flags itself as caught when
 * a Player-tagged collider enters its trigger, and CAR_GameController reads goldID, catched and
 * falling.
 */
using UnityEngine;

public class CAR_Gold : MonoBehaviour {

    #region propierties

    public int goldID;
    public bool catched;
    public bool falling;

    /// <summary>
    /// pauseVelocity is refreshed every running frame. On the first frame after a pause it still
    /// holds the last velocity from before the pause, and that velocity is restored with physics
    /// switched back on.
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
        if (!IslandsManager.Instance.currentGame.isRunning)
        {
            GetComponent<Rigidbody2D>().velocity = Vector3.zero;
            GetComponent<Rigidbody2D>().isKinematic = true;
        }
        previousRunning = IslandsManager.Instance.currentGame.isRunning;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.tag == "Player")
        {
            catched = true;
            falling = false;
        }
    }
    #endregion //methods
}
