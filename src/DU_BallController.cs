/*
 * Kills the run when this ball touches a collider tagged "Deadly", unless it is immortal. The hit
 * sound plays first, and EndGame(false) is called once that sound stops. DU_BgLoop reads and
 * resets endGame and sets immortal on a continue, after which the ball blinks for a while before
 * it can be hit again.
 */
using UnityEngine;

public class DU_BallController: MonoBehaviour {

	#region Variables

	public AudioSource blockHitSound;

	public bool endGame;
	public bool immortal;

	float immortalTimer = 0.3f;
	int fadeCounter;

	#endregion

	void Start() {
		// Registers the sound so the minigame stops it when needed.
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(blockHitSound, Minigame.ManagedItemBehaviour.Stop);
	}

	void Update() {
		if (endGame && !blockHitSound.isPlaying) {
			IslandsManager.Instance.currentGameObject.EndGame(false);
		}
		if (IslandsManager.Instance.currentGame.isRunning) {
			ImmortalFade();
		}
	}

	void OnTriggerEnter2D(Collider2D collider) {
		if (IslandsManager.Instance.currentGame.isRunning && collider.gameObject.tag == "Deadly" && !immortal) {
			endGame = true;
			blockHitSound.Play();
		}
	}

	void ImmortalFade() {
		if (immortal) {
			// Even counter values fade alpha from 1.0 to 0.4 (timer 0.3→0), and odd values fade it
			// back up. After eight turnarounds the ball is solid and mortal again.
			if (immortalTimer > 0f && fadeCounter % 2 == 0) {
				immortalTimer -= Time.deltaTime;
				GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, immortalTimer * 2f + 0.4f);
			} else if (immortalTimer < 0.3f && fadeCounter % 2 != 0) {
				immortalTimer += Time.deltaTime;
				GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f - immortalTimer * 2f);
			} else if (fadeCounter < 8) {
				fadeCounter++;
			} else {
				immortal = false;
				immortalTimer = 0.3f;
				fadeCounter = 0;
				GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
			}
		}
	}

}
