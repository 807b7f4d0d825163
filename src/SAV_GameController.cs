/*
 * Keeps the run's speed and passes it each running frame to the canyons, spawners, elephant,
 * background and scrolling sprite. In FixedUpdate it raises the speed once a second and adds a
 * point per step while moving. When the elephant dies, it zeroes the speed and starts a short
 * timer, after which the minigame's game ends.
 */
using UnityEngine;

public class SAV_GameController : MonoBehaviour {
		
	public SAV_CanyonController canyons;
	public SAV_Elephant elephant;
	public SAV_BgLoop background;
	public SAV_EnemySpawnersController spawners;
	
	public SpriteScroller bg;
		
	public float speed;
	
	public AudioSource elephantSound;
	public AudioSource bridgeSound;
	public AudioSource enemysSound;
	
	public AudioClip pickUpClip;
	public AudioClip putDownBridgeClip;
	
	public AudioClip runClip;
	public AudioClip woodRunClip;
	public AudioClip stopClip;

	private float speedTimer = 1;
	private float endGameTimer = 1.2f;
	/// <summary>
	/// Lerped between 0.75 and 1.25 by the minigame's difficulty; it scales each speed step.
	/// </summary>
	private float difficulty;
		
	private bool endGame;

	void Start () {
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(elephantSound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(bridgeSound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(enemysSound, Minigame.ManagedItemBehaviour.Stop);
		difficulty = IslandsManager.Instance.currentGameObject.GetDifficultyLerp (0.75f, 1.25f);
	}
	

	void Update () {
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			UpdateSpeed ();
			EndingGame ();
		}
	}

	void FixedUpdate(){
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			IncreaseSpeed ();
			UpdatePoints ();
			Stop();
		}
	}

	private void RestartGame(){
		endGame = false;
		speed = 0;
		speedTimer = 1;
		endGameTimer = 1;
		spawners.Reset ();
		canyons.Reset ();
		elephant.Reset ();
		background.Reset ();
		
		bg.Speed = Vector2.zero;
	}

	private void PauseGame(){

		bg.Speed = new Vector2 (0, 0);
		elephant.Anim.SetFloat ("speed", 0);

	}
	
	private void ResumeGame(){
		
		// Same formulas as UpdateSpeed and the elephant's animation speed, so resuming restores
		// the motion of the current speed.
		bg.Speed = new Vector2 (0, speed/32);
		elephant.Anim.SetFloat("speed", speed/4);
		
	}

	private void UpdateSpeed(){
		canyons.speed = speed;
		// Background scroll is speed/32, so speed 8 scrolls at 0.25.
		bg.Speed = new Vector2 (0, speed/32);
		elephant.speed = speed;
		background.speed = speed;
		spawners.speed = speed;
	}

	private void IncreaseSpeed(){
		// Speed only grows once it is above zero, and it stops growing on death.
		if (speed > 0 && !elephant.dead) {
			if (speedTimer > 0) {
				// Inside FixedUpdate, deltaTime is the fixed step, so this counts real seconds.
				// With difficulty 1, speed gains 0.1 each second, going from 5 to 6 in ten
				// seconds.
				speedTimer -= Time.deltaTime;
			} else {
				speed += 0.1f * difficulty;
				speedTimer = 1;
			}
		}
	}

	private void UpdatePoints(){
		if (speed > 0) {
			IslandsManager.Instance.currentGameObject.ChangeScore (1);
		}
	}

	private void Stop(){
		if (elephant.dead && speed > 0) {
			speed = 0;
			endGame = true;
		}
	}

	private void EndingGame(){
		if (endGame) {
			if (endGameTimer > 0) {
				endGameTimer -= Time.deltaTime;
			} else {
				endGameTimer = 1.2f;
				elephant.transform.FindChild("poof").gameObject.SetActive(false);
				endGame = false;
				IslandsManager.Instance.currentGameObject.EndGame (false);
			}
		}
	}
}
