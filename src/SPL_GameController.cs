/*
 * Reads the star count from the current minigame each frame and exposes it as Stars for the
 * spawner, schedules up to four boost pickups at rising star thresholds, and alternates the top
 * and bottom coins. It also sets animator speeds and positions when the game is paused, resumed,
 * restarted or continued, and registers its three audio sources with the minigame using the Stop
 * behaviour.
 */
using UnityEngine;
using DG.Tweening;

public class SPL_GameController : MonoBehaviour {

	public SPL_FireballSpawner fireballSpawner;
	public SPL_Background bg;
	public SPL_Mummy mummy;
	public GameObject coin_top;
	public GameObject coin_bottom;
	public GameObject boost;
	public Animator tape_top;
	public Animator tape_bottom;
	public AudioSource mummySound;
	public AudioSource otherSound;
	public AudioSource walkSound;
	public AudioClip boostClip;
	public AudioClip coinClip;
	public AudioClip tapeClip;
	public AudioClip changeDirectionClip;
	public AudioClip fireClip;
	float _stars;
	/// <summary>
	/// -1 means no boost is scheduled; any other value is the countdown in seconds.
	/// </summary>
	float boostTimer = -1.0f;
	int boostCounter = 0;
	/// <summary>
	/// Stars a boost needs; each spawned boost raises it by 1, so the thresholds run 0.8, 1.8, 2.8
	/// and 3.8.
	/// </summary>
	float starsForBoost = 0.8f;

	Tween _boostTween;

	public Tween BoostTween {
		get {
			return _boostTween;
		}
		set {
			_boostTween = value;
		}
	}

	public float Stars {
		get {
			return _stars;
		}
	}

	void Start () {
		IslandsManager.Instance.currentGameObject.RegisterManagedItem (mummySound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem (otherSound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem (walkSound, Minigame.ManagedItemBehaviour.Stop);
    }

	void Update () {
		_stars = IslandsManager.Instance.currentGameObject.GetStars ();
		if (_stars >= starsForBoost && boostTimer == -1.0f) {
			boostTimer = Random.Range (10.0f, 30.0f);
		}else if (boostTimer == -1.0f && _stars > 3.0f) {
			boostTimer = Random.Range (20.0f, 30.0f);
		}
		if (!IslandsManager.Instance.currentGameObject.isGamePaused) {
			// PauseGame stops the coin animators; this restores them once the pause ends.
			if (coin_top.GetComponent<Animator>().speed != 1.0f) {
				coin_top.GetComponent<Animator>().speed = 1.0f;
			}
			if (coin_bottom.GetComponent<Animator>().speed != 1.0f) {
				coin_bottom.GetComponent<Animator>().speed = 1.0f;
			}
		}
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			SpawnBoost ();
		}
	}

	void PauseGame () {
		mummy.OnPause ();
		tape_top.speed = 0.0f;
		tape_bottom.speed = 0.0f;
		coin_top.GetComponent<Animator>().speed = 0.0f;
		coin_bottom.GetComponent<Animator>().speed = 0.0f;
	}

	void ResumeGame () {
		mummy.OnResume ();
		tape_top.speed = 1.0f;
		tape_bottom.speed = 1.0f;
		coin_top.GetComponent<Animator>().speed = 1.0f;
		coin_bottom.GetComponent<Animator>().speed = 1.0f;
	}

	void RestartGame () {
		mummy.Reset ();
		fireballSpawner.Reset (true);
		bg.Reset ();
		coin_bottom.SetActive (false);
		coin_top.SetActive (true);
		coin_top.GetComponent<Animator>().speed = 1.0f;
		coin_bottom.GetComponent<Animator>().speed = 1.0f;
		tape_top.speed = 1.0f;
		tape_bottom.speed = 1.0f;
		tape_top.Play ("New State", 0, 0.0f);
		tape_bottom.Play ("New State", 0, 0.0f);
		boostTimer = Random.Range (10.0f, 15.0f);
		boost.SetActive (false);
		boostCounter = 0;
		starsForBoost = 0.8f;
	}

	void ContinueGame () {
		tape_top.speed = 1.0f;
		tape_bottom.speed = 1.0f;
		mummy.OnContinue ();
		tape_top.Play ("New State", 0, 0.0f);
		tape_bottom.Play ("New State", 0, 0.0f);
		boostTimer = Random.Range (10.0f, 15.0f);
		boost.SetActive (false);
	}

	/// <summary>
	/// Collecting one coin brings up the other, growing from zero to full size in 0.5 seconds, so
	/// the coins alternate ends.
	/// </summary>
	public void SpawnCoin (GameObject coin) {
		if (coin.name == "coin_top") {
			coin_bottom.SetActive (true);
			coin_bottom.transform.localScale = Vector3.zero;
			coin_bottom.transform.DOScale (1.0f, 0.5f);
		} else if (coin.name == "coin_bottom") {
			coin_top.SetActive (true);
			coin_top.transform.localScale = Vector3.zero;
			coin_top.transform.DOScale (1.0f, 0.5f);
		}
	}

	void SpawnBoost () {
		if (boostTimer > -1.0f && !boost.activeSelf && _stars > starsForBoost && boostCounter < 4) {
			if (boostTimer > 0.0f) {
				boostTimer -= Time.deltaTime;
			} else {
				int height = 0;
				// The boost goes in the half the mummy is not in: below 0 heading up gives 250; at
				// or below 0 heading down, 50 to 249; at or above 0 heading up, -350 to -51; above
				// 0 heading down, -350.
				if (mummy.transform.position.y < 0.0f && mummy.movingUp) {
					height = 250;
				} else if (mummy.transform.position.y <= 0.0f && !mummy.movingUp) {
					height = Random.Range (50, 250);
				} else if (mummy.transform.position.y >= 0.0f && mummy.movingUp) {
					height = Random.Range (-350, -50);
				} else if (mummy.transform.position.y > 0.0f && !mummy.movingUp) {
					height = -350;
				}
				boost.transform.position = new Vector3 (0.0f, height, 0.0f);
				// Bobs 20 units up and back forever; the tween is kept so the mummy can kill it on
				// pickup.
				_boostTween = boost.transform.DOMoveY (height + 20, 0.5f).SetLoops(-1, LoopType.Yoyo);
				boost.SetActive (true);
				boostTimer = -1.0f;
				boostCounter++;
				starsForBoost += 1.0f;
			}
		}
	}
}
