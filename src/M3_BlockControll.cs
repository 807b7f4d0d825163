/*
 * Holds the state of one match-three block and runs its countdown, ice and glow visuals. For a
 * block with a move limit in a running game, Update plays the moves animation at a point set by
 * movesLeft, shows a warning effect at two or fewer moves, and shows or removes ice by
 * frozenMoves. Other blocks switch off a visible glow child after two seconds.
 */
using UnityEngine;

public class M3_BlockControll : MonoBehaviour {

	// vars:
	public int colorID;
	public int x;
	public int y;

	public bool exploded = false;
	public bool isBomb = false;
	public bool isHourglass = false;
	public bool dead = false;
	public bool frozen = false;
	public int frozenMoves = 0;
	
	public string color = "blue";
	/// <summary>
	/// Infinity means no move limit; such blocks skip the countdown branch in Update.
	/// </summary>
	public float movesLeft = Mathf.Infinity;
	public float glowTimer = 2f;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {


			if (IslandsManager.Instance.currentGame.isRunning && !isBomb && !isHourglass && movesLeft != Mathf.Infinity) {
				if (transform.FindChild ("moves").GetComponent<Animator> ().enabled) {
					// Normalized time is movesLeft times 0.1, so 5 moves left shows the middle of
					// "movesCount".
					transform.FindChild ("moves").GetComponent<Animator> ().Play ("movesCount", -1, movesLeft * 0.1f);
				}
				if (movesLeft <= 2 && !frozen) {
					transform.FindChild ("moves").FindChild ("effect").gameObject.SetActive (true);
				} else if (frozen || movesLeft > 2) {
					transform.FindChild ("moves").FindChild ("effect").gameObject.SetActive (false);
				}

				if(frozen){
					if(!transform.FindChild ("ice").gameObject.activeSelf){
						transform.FindChild ("ice").gameObject.SetActive(true);
					}

					// Ice is removed and frozen cleared once frozenMoves falls below 1.
					if(frozenMoves < 1){
						frozen = false;
						transform.FindChild ("ice").gameObject.SetActive(false);
					}
				}

				if(dead && frozen){
					transform.FindChild ("ice").gameObject.SetActive(false);
				}
			} else {
				if (IslandsManager.Instance.currentGame.isRunning && !isBomb && !isHourglass && transform.FindChild ("glow").gameObject.activeSelf) {
					// The glow counts down 2 seconds, then is hidden and the timer reset for its
					// next showing.
					if (glowTimer > 0) {
						glowTimer -= Time.deltaTime;
					} else {
						transform.FindChild ("glow").gameObject.SetActive (false);
						glowTimer = 2f;
					}
				}
			}
	}

	// set color and colorID of field
	public void SetColor(int i){
		// Ids 0 to 4 map to colour names; any other id changes colorID but keeps the old name.
		colorID = i;
		if (i == 0) {
			color = "blue";
		} else if (i == 1) {
			color = "green";
		} else if (i == 2) {
			color = "purple";
		} else if (i == 3) {
			color = "red";
		} else if (i == 4) {
			color = "yellow";
		}
	}
}
