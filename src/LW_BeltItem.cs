/*
 * Controls one pooled belt item. Setup resets it on every reuse. When the item rises past
 * killTransform, it scores itself if it is food and costs time if it is trash. SetValid shows the
 * invalid marker and plays the fail sound, and DisableObject hides the item and then deactivates
 * it after two frames.
 */
using UnityEngine;
using System.Collections;

[DisallowMultipleComponent]
[RequireComponent(typeof(Animator))]
public class LW_BeltItem : MonoBehaviour {
	public Transform killTransform;
	public SpriteRenderer iconRenderer;
	public SpriteRenderer splashRenderer;

	public GameObject invalidObject;

	public AudioClip fail;

	Animator animator;
	AudioSource soundSafe;

	public int pointsAward = 100;
	/// <summary>
	/// Indexed by the star count rounded up in GetTimePenalty, so with four entries the stars must
	/// stay within 0 to 3.
	/// </summary>
	public float[] timePenalty = new float[] { 35f, 25f, 15f, 15f };

	/// <summary>
	/// Guards LateUpdate so that passing killTransform is resolved only once per spawn.
	/// </summary>
	bool alive = true;
	float startPosx;

	public void Awake() {
		animator = GetComponent<Animator>();
		soundSafe = GameObject.Find("game").GetComponent<AudioSource>();
	}

	public void LateUpdate() {
		if (transform.position.y > killTransform.position.y && alive) {
			if (gameObject.CompareTag("Safe")) {
				IslandsManager.Instance.currentGameObject.ChangeScore(GetPointsAward());
				SetValid(true);
				soundSafe.Play();
			} else {
				IslandsManager.Instance.currentGameObject.ChangeRemainingTime(GetTimePenalty(), true, 1);
				SetValid(false);
			}

			animator.SetBool("splash", true);
			// Moves the item up to its part's parent while keeping its world position, so it no
			// longer scrolls with the belt.
			transform.SetParent(transform.parent.parent, true);
			alive = false;
		}
	}

	public void Setup(Sprite icon, bool isFood, Color color) {
		animator.SetBool("trash", !isFood);
		animator.SetBool("splash", false);
		animator.Play("idle");

		iconRenderer.sprite = icon;
		splashRenderer.color = color;
		iconRenderer.enabled = true;
		splashRenderer.enabled = true;
		iconRenderer.transform.localScale = Vector3.one;
		splashRenderer.transform.localScale = Vector3.one;
		// Pooled objects keep state from earlier use, so every visual, collider and flag is reset
		// here.
		splashRenderer.gameObject.SetActive(false);

		GetComponent<CircleCollider2D>().enabled = true;

		alive = true;
		invalidObject.SetActive(false);

		// Saved so that PauseGame can snap a dragged item back to its spawn x.
		startPosx = transform.position.x;
	}

	public void PauseGame() {
		animator.enabled = false;
		// Only items whose parent name contains an underscore are snapped back.
		if (transform.parent.name.Contains("_")) {
			if (transform.position.x != startPosx) {
				transform.position = new Vector2(startPosx, transform.position.y);
			}
		}
	}

	public void ResumeGame() {
		animator.enabled = true;
	}

	public void SplashEnded() {
		StartCoroutine( "DisableObject" );
	}

	public void SetValid(bool isValid) {
		invalidObject.SetActive(!isValid);
		if (!isValid) {
			GameObject.Find("sounds").GetComponent<AudioSource>().clip = fail;
			GameObject.Find("sounds").GetComponent<AudioSource>().Play();
		}
	}

	/// <summary>
	/// Resets the animator to idle and waits two frames before deactivating.
	/// </summary>
	IEnumerator DisableObject() {
		iconRenderer.enabled = false;
		splashRenderer.enabled = false;
		animator.SetBool("splash", false);
		animator.Play("idle");
		yield return null;
		yield return null;
		gameObject.SetActive(false);
	}

	public int GetPointsAward() {
		return pointsAward;
	}

	public float GetTimePenalty() {
		return timePenalty[Mathf.CeilToInt(IslandsManager.Instance.currentGameObject.GetStars())];
	}
}
