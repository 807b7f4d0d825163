/*
 * Models a trash can with a fill count. AddTrash fills it up to capacity, and Empty starts a timed
 * recycle that drains the count back to zero. Setting isSpecial makes it a temporary special can,
 * which LW_Belt can capture into once canGetSpecial is set. Update runs both timers only while the
 * game runs, and emptying takes priority, so the special timer stops while the can empties.
 */
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(SpriteRenderer))]
public class LW_Trash : MonoBehaviour {
	public Sprite fullSprite;
	public Sprite quarterFullSprite;
	public Sprite nonEmptySprite;
	public Sprite emptySprite;

	public Animator specialAnimator;
	public TextMesh statusText;

	public GameObject audioSource;

	public AudioClip monsterSound;
	public AudioClip recycledSound;

	/// <summary>
	/// Set by LW_Belt after its delay; a special can captures only while this is true.
	/// </summary>
	public bool canGetSpecial;

	[Time]
	public float emptyTime = 5f;
	[Time]
	public float specialTime = 5f;
	public int capacity = 5;
	public float specialTimeBonus = 15f;

	/// <summary>
	/// emptyingTrash is the count when emptying began and is the starting value for the gradual
	/// drain.
	/// </summary>
	int trash;
	int emptyingTrash;

	float emptyingRemainingTime = -1f;
	float specialRemainingTime = -1f;

	SpriteRenderer renderer;
	Animator animator;

	/// <summary>
	/// True while the special timer is positive. Setting it true restarts the timer, plays the
	/// monster sound and clears the count; setting it false only clears the animator flag and the
	/// timer.
	/// </summary>
	public bool isSpecial {
		get { return specialRemainingTime > 0f; }
		set {
			if (value) {
				animator.SetBool("special", true);
				specialRemainingTime = specialTime;
				GetComponent<AudioSource>().clip = monsterSound;
				GetComponent<AudioSource>().Play();
				trash = 0;
				UpdateSprite();
			} else {
				animator.SetBool("special", false);
				specialRemainingTime = -1f;
			}
		}
	}
	public bool isFull {
		get { return trash >= capacity; }
	}
	public bool isEmptying {
		get { return emptyingRemainingTime > 0f; }
	}
	public bool isEmpty {
		get { return trash == 0; }
	}
	public bool canBeSpecial {
		get { return !isEmptying; }
	}
	/// <summary>
	/// Rises from 0 at the start of emptying toward 1; with 2.5 s left of 5 it is 0.5.
	/// </summary>
	public float emptyingProgress {
		get { return 1f - emptyingRemainingTime / emptyTime; }
	}


	public void Awake() {
		renderer = GetComponent<SpriteRenderer>();
		animator = GetComponent<Animator>();
	}

	public void Start() {
		isSpecial = false;
		canGetSpecial = false;
		trash = 0;
		emptyingRemainingTime = -1f;
		animator.SetBool("recycle", false);
		animator.SetBool("special", false);
		animator.enabled = true;
		GetComponent<AudioSource>().Stop();
		UpdateSprite();
	}

	public bool CanAddTrash() {
		return !isFull && !isEmptying;
	}

	public void AddTrash() {
		trash = Mathf.Min(trash + 1, capacity);
		UpdateSprite();
		audioSource.GetComponent<AudioSource>().Play();
	}

	public void Empty() {
		// Does nothing if the can is empty or already emptying. Starting to empty also ends any
		// special state.
		if (!isEmpty && !isEmptying) {
			emptyingTrash = trash;
			emptyingRemainingTime = emptyTime;
			animator.SetBool("recycle", true);
			GetComponent<AudioSource>().clip = recycledSound;
			GetComponent<AudioSource>().Play();
			
			isSpecial = false;
			canGetSpecial = false;
		}
	}

	void UpdateSprite() {
		if (trash >= capacity) {
			renderer.sprite = fullSprite;
		} else if (trash >= 3 * capacity / 4) {
			renderer.sprite = quarterFullSprite;
		} else if (trash >= capacity / 4) {
			renderer.sprite = nonEmptySprite;
		} else {
			renderer.sprite = emptySprite;
		}

		statusText.text = string.Format("{0} / {1}", trash, capacity);
	}

	public void Update() {
		if (!IslandsManager.Instance.currentGame.isRunning) {
			return;
		}

		float dt = Time.deltaTime;

		if (emptyingRemainingTime > 0f) {
			emptyingRemainingTime -= dt;
			// The count drains in proportion to the time left and is rounded up. With 5 items and
			// 2.6 s of 5 left, ceil(2.6) = 3.
			trash = Mathf.CeilToInt( Mathf.Lerp(0, emptyingTrash, emptyingRemainingTime / emptyTime) );
			if (emptyingRemainingTime <= 0) {
				emptyingRemainingTime = -1;
				trash = 0;
				animator.SetBool("recycle", false);
			}
			UpdateSprite();
		} else if (specialRemainingTime > 0) {
			specialRemainingTime -= dt;
			if (specialRemainingTime <= 0) {
				isSpecial = false;
				canGetSpecial = false;
			}
		}
	}

	public void PauseGame() {
		animator.enabled = false;
	}

	public void ResumeGame() {
		animator.enabled = true;
	}

	public void StartGame() {}
	public void EndGame() {
		animator.enabled = false;
	}
	public void RestartGame() {
		Start();
	}
}
