/*
 * Moves a pooled fireball sideways while the game runs, with its direction set by the sign of
 * localScale.x; Disable fades the ball and glow out and then deactivates the object, and OnEnable
 * restores their alpha for reuse.
 */
using UnityEngine;
using DG.Tweening;

public class SPL_Fireball : MonoBehaviour {

	public float speed = 3.0f;
	public int zone;
	public SPL_FireGlow glow;
	float speedfactor = 60.0f;
	float rotationSpeed = 3.0f;
	bool isActive = true;
	SpriteRenderer ball;
	Tween fadeTween;

	void Start () {
		ball = transform.FindChild ("ball").GetComponent<SpriteRenderer> ();
	}

	void Update () {
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			Move ();
		}
	}

	public void OnEnable () {
		isActive = true;
		GetComponent<ParticleSystem> ().SetEmission (true);
		GetComponent<Collider2D> ().enabled = true;
		// ball is still null on the very first enable, because OnEnable runs before Start assigns
		// it.
		if (ball != null) {
			ball.color = ball.color.SetA (1.0f);
			SpriteRenderer glowRenderer = glow.GetComponent<SpriteRenderer> ();
			glowRenderer.color = glowRenderer.color.SetA (1.0f);
		}
	}

	public void Disable () {
		isActive = false;
		GetComponent<ParticleSystem> ().SetEmission (false);
		GetComponent<Collider2D> ().enabled = false;
		SpriteRenderer gr = glow.GetComponent<SpriteRenderer> ();
		// OnUpdate copies the ball's alpha to the glow so both fade together; deactivating after
		// 0.75 seconds then runs OnDisable.
		fadeTween = ball.DOFade (0.0f, 0.75f).OnComplete(() => {gameObject.SetActive (false);}).OnUpdate (() => {gr.color = gr.color.SetA(ball.color.a);});
	}

	public void OnDisable() {
		// Kills a fade still running when the object is deactivated by other code.
		if (fadeTween != null && fadeTween.IsActive ()) {
			fadeTween.Kill ();
		}
		fadeTween = null;
	}

	void Move () {
		if (isActive) {
			ball.transform.Rotate (new Vector3 (0.0f, 0.0f, rotationSpeed));
			if (transform.localScale.x < 0.0f) {
				transform.position = new Vector3 (transform.position.x - speed * speedfactor * Time.deltaTime, transform.position.y, 0.0f);
			} else {
				transform.position = new Vector3 (transform.position.x + speed * speedfactor * Time.deltaTime, transform.position.y, 0.0f);
			}
		}
	}
}
