/*
 * While the game runs, moves a plus-points label up and left at the game's speed, then hides the
 * object after 0.6 seconds and rearms the timer for its next use.
 */
using UnityEngine;

public class SRU_PlusPoints : MonoBehaviour {

    private SRU_GameController game;

    private GameObject plusPoints;

    public float timer = 0.6f;

    private float speedFactor = 30;

    // Use this for initialization
    void Start () {
        game = GameObject.Find("game_root").GetComponent<SRU_GameController>();
        plusPoints = transform.FindChild("plusPoints").gameObject;
    }
	
	// Update is called once per frame
	void Update () {

        if (IslandsManager.Instance.currentGameObject.isRunning && gameObject.activeSelf)
        {
            if (timer > 0)
            {
                timer -= Time.deltaTime;
                // Moves left by game.speed × 30 per second and up 3.5 per frame; the two-argument
                // Vector3 sets z to 0.
                plusPoints.transform.position = new Vector3(plusPoints.transform.position.x - game.speed * Time.deltaTime* speedFactor, plusPoints.transform.position.y + 3.5f);
            }
            else
            {
                timer = 0.6f;
                gameObject.SetActive(false);
            }
        }
    }
}
