/*
 * Brick that hangs for delayBeforeFalling seconds and then drops under physics when its
 * Rigidbody2D stops being kinematic. Touching "GarbageCollector" destroys it and removes it from
 * the shared bricks list. Touching "fireman" also costs the fireman healthTaken and ends the game
 * with false once health is zero or below. Update freezes the body while the game is paused.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FPD_Brick : MonoBehaviour
{
	public float healthTaken = 20;
	public float delayBeforeFalling = 1.5f;
	public FPD_Fireman fireman;
	public List<GameObject> bricks;

	/// <summary>
	/// Set only by the pause branch, so the unpause branch runs once per pause instead of every
	/// frame.
	/// </summary>
	private bool pause = false;
  // Use this for initialization
  void Start () {
		StartCoroutine (waitBeforeFall ());
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.gameObject.name.Equals ("GarbageCollector"))
		{
			Destroy (this.gameObject);
			bricks.Remove (this.gameObject);
		}
		if (other.gameObject.name.Equals ("fireman"))
		{
			// With the defaults, 100 health and 20 per brick, the fifth hit brings health to 0 and
			// ends the game.
			fireman.health -= healthTaken;
			Destroy (this.gameObject);
			bricks.Remove (this.gameObject);
			if (fireman.health <= 0)
				IslandsManager.Instance.currentGameObject.EndGame (false);
		}
	}

	void Update()
	{
		if (IslandsManager.Instance.currentGameObject.isGamePaused) {
			this.gameObject.GetComponent<Rigidbody2D> ().isKinematic = true;
			pause = true;
		}
		if (!IslandsManager.Instance.currentGameObject.isGamePaused && pause) {
			pause = false;
			this.gameObject.GetComponent<Rigidbody2D> ().isKinematic = false;
		}
	}

	IEnumerator waitBeforeFall()
	{
		yield return new WaitForSeconds (delayBeforeFalling);
		this.gameObject.GetComponent<Rigidbody2D> ().isKinematic = false;
		StopCoroutine (waitBeforeFall ());
	}
}
