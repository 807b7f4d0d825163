/*
 * Counts down a candy marked as collected each frame while the current island game runs, then
 * hides it and resets its flag and timer.
 */
using UnityEngine;

public class FLA_Candy : MonoBehaviour {

    public bool collected = false;
    /// <summary>
    /// Seconds left before a collected candy is hidden; it is restored to 0.583 after each hide.
    /// </summary>
    public float destroyTimer = 0.583f;
    public Sprite defaultSprite;

	// Use this for initialization
	void Start () {
        GetComponent<Animator>().enabled = false;
	}
	
	// Update is called once per frame
	void Update () {

        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            Destroy();

        }
	}

    void Destroy()
    {
        if (collected == true)
        {
            if(destroyTimer > 0)
            {
                destroyTimer -= Time.deltaTime;
            }

            else
            {
                GetComponent<Animator>().enabled = false;
                this.gameObject.SetActive(false);
                // Clearing the flag stops the countdown until collected is set true again.
                collected = false;
                destroyTimer = 0.583f;
            }
        }
    }
}
