/*
 * Runs the player side of a shooting minigame while the current game is running. A repeating
 * countdown drives the player's shoot animation and fires one bullet per cycle. Bullets are moved
 * left in FixedUpdate, then spun and culled in Update. Once more than one star is earned, a bonus
 * is periodically handed to the bonus spawner. The player's life and destroyed flags choose the
 * idle pose and end the game 1.5 seconds after destruction, and LateUpdate records the running
 * state so the next Update can freeze or unfreeze the player's Animator.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Keepsake.Common;

public class INV_GameController : MonoBehaviour
{
	public INV_PlayerController player;
	public INV_EnemiesSpawner spawner;
	public ObjectsPool bulletsPool;
	public INV_BonusSpawner bonusSpawner;
	/// <summary>
	/// Within this class, bullets are added only by Shoot and removed by RemoveBullets, RestartGame
	/// and ContinueGame.
	/// </summary>
	public List<GameObject> currentBullets;
	public GameObject boost;
	/// <summary>
	/// When true, the shoot cycle lasts 1.5 s instead of 2 s, no bonus is spawned, and the boost
	/// object's smoke and antenna are animated.
	/// </summary>
	public bool enhanced;

	/// <summary>
	/// Countdown for one shoot cycle: above 1.1 is idle, 1.1 to 0.7 plays the shooting animation,
	/// at 0.7 one bullet fires, and at 0 the timer is refilled.
	/// </summary>
	private float shootTimer = 2;
	private bool shooting;					//to set animation
	private float bonusTimer;
	private float stars;
	private float endTimer = 1.5f;
	private bool shot;						//shooted once for current animation

	public AudioSource playerExplosionSound;
	public AudioSource enemyExplosionSound;
	public AudioSource bonusExplosionSound;
	public AudioSource playerFallSound;
	public AudioSource smokeSound;
	public AudioSource playerShootSound;
	public AudioSource enemyShootSound;
	public AudioSource bonusDropSound;
	public AudioSource bonusEngineSound;
	
	public AudioClip smallExplosion;
	public AudioClip finalExplosion;
	public AudioClip parachuteExplosion;
	public AudioClip crateExplosion;
	
	public AudioClip playerShoot;
	public AudioClip bulletFly;

	private bool showSmoke;
	private float smokeShowTimer = 1.5f;
	private float smokeAnimTimer = 0.5f;

	private bool playerShooted;
	private float shootSoundTimer = 0.3f;

	/// <summary>
	/// Starts true so that if the game begins paused, the first Update disables the Animator.
	/// </summary>
	private bool previousRunning = true;

	void Start() 
	{
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(bonusDropSound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(bonusEngineSound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(bonusExplosionSound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(enemyExplosionSound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(enemyShootSound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(playerExplosionSound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(playerFallSound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(playerShootSound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(smokeSound, Minigame.ManagedItemBehaviour.Stop);
		
		currentBullets = new List<GameObject>();
		// Integer Range excludes its maximum, so the first bonus is due after 5 to 14 seconds of
		// counting.
		bonusTimer = UnityEngine.Random.Range(5, 15);
		boost.SetActive(false);
	}

	void Update() 
	{
		if(IslandsManager.Instance.currentGame.isRunning)
		{
			if(!previousRunning)
			{
				player.GetComponent<Animator>().enabled = true;
			}

			//get stars
			stars = IslandsManager.Instance.currentGameObject.GetStars();

			//start shooting
			if(shootTimer > 1.1f && player.life > 0)
			{
				// With a refill of 2, the first 0.9 s land here and the next 0.4 s play the
				// shooting animation, so the bullet fires 1.3 s after the refill. An enhanced
				// refill of 1.5 fires after 0.8 s. Every phase stops while life is 0.
				shootTimer -= Time.deltaTime;
			}
			else if(shootTimer <= 1.1f && shootTimer > 0.7f && player.life > 0)
			{
				shooting = true;
				shootTimer -= Time.deltaTime;
			}
			else if(shootTimer <= 0.7f && player.life > 0 && !shot)
			{
				// The shot flag lets this branch run once per cycle; later frames below 0.7 fall
				// to the next branch.
				Shoot();
				shootTimer -= Time.deltaTime;
				shot = true;
			} 
			else if (shootTimer < 0.7f && shootTimer > 0 && player.life > 0)
			{
				shootTimer -= Time.deltaTime;
			}
			else if (shootTimer <= 0 && player.life > 0)
			{
				if(enhanced)
				{
					shootTimer = 1.5f;
				}
				else
				{
					shootTimer = 2;
				}
				shooting = false;
				shot = false;
			}

			if(!shooting)
			{
				//animation loop
				if(player.life == 3)
				{
					// Replaying the clip from a fixed normalized time every frame holds the pose
					// for the current life: 0 for three lives, 0.3 for two, 0.6 for one.
					player.GetComponent<Animator>().Play("player", 0, 0f);
				}
				else if(player.life == 2)
				{
					player.GetComponent<Animator>().Play("player", 0, .3f);
				}
				else if(player.life == 1)
				{
					player.GetComponent<Animator>().Play("player", 0, .6f);
				}
			}
			
			//if player is destroyed, end game
			if(player.destroyed)
			{
				// The game ends 1.5 s after the player's destroyed flag is set, and the timer is
				// refilled for the next round.
				if(endTimer > 0)
				{
					endTimer -= Time.deltaTime;
				}
				else
				{
					endTimer = 1.5f;
					IslandsManager.Instance.currentGameObject.EndGame(false);
				}
			}

			player.GetComponent<Animator>().SetBool("shooting", shooting);

			//spawn bonus
			if(stars > 1 && !enhanced)
			{
				if(bonusTimer > 0)
				{
					bonusTimer -= Time.deltaTime;
				}
				else
				{
					// Integer Range puts x between -700 and -1, with y fixed at 750; the next
					// bonus is due 10 to 19 seconds later.
					bonusSpawner.transform.position = new Vector3(UnityEngine.Random.Range(-700, 0), 750);
					bonusSpawner.ready = true;
					bonusTimer = UnityEngine.Random.Range(10, 20);
				}
			}

			// These run only while the game is running, so smoke, sounds and bullet removal pause
			// with it.
			RotateBullets();
			RemoveBullets();
			ShowSmoke();
			ShootingSound();
		}
		else
		{
			if(!IslandsManager.Instance.currentGame.isRunning && previousRunning)
			{
				// Disabling the Animator on the first paused frame freezes the player; running
				// again or ResumeGame re-enables it.
				player.GetComponent<Animator>().enabled = false;
			}
		}
	}

	void LateUpdate()
	{
		previousRunning = IslandsManager.Instance.currentGame.isRunning;
	}

	void FixedUpdate() 
	{
		if(IslandsManager.Instance.currentGame.isRunning)
		{
			// Bullet speed is tied to the physics step: 15 units leftward per FixedUpdate.
			MoveBullets();
		}
	}

	void ResumeGame()
	{
		player.GetComponent<Animator>().enabled = true;
	}

	void RestartGame()
	{
		// Full reset: enhanced is cleared, the player returns to (637, 0) with a white tint, and
		// the boost is hidden.
		bulletsPool.KillAll(null);
		currentBullets.Clear();

		bonusTimer = UnityEngine.Random.Range(3, 15);
		shootTimer = 2;
		shooting = false;
		shot = false;
		enhanced = false;

		if(bonusEngineSound.isPlaying)
		{
			bonusEngineSound.Stop();
		}

		player.ResetPlayer();
		player.transform.position = new Vector3(637, 0, 0);
		spawner.ResetEnemies();
		player.GetComponent<SpriteRenderer>().color = Color.white;

		bonusSpawner.ResetBonus();
		boost.SetActive(false);
	}

	void ContinueGame()
	{
		// Unlike RestartGame, this keeps enhanced and the player's height, resets only x to 637,
		// and shows the boost again if enhanced.
		bulletsPool.KillAll(null);
		currentBullets.Clear();

		bonusTimer = UnityEngine.Random.Range(3, 15);
		shootTimer = 2;
		shooting = false;
		shot = false;

		player.ResetPlayer();
		spawner.ResetEnemies();
		bonusSpawner.ResetBonus();

		player.transform.position = new Vector3(637, player.transform.position.y, 0);

		if(enhanced)
		{
			boost.SetActive(true);
		}
	}

	void ShowSmoke()
	{
		if(enhanced)
		{
			//change antena appearance
			if(player.life < 2)
			{
				// Below two lives the boost shows its damaged antenna.
				boost.transform.FindChild("antena").gameObject.SetActive(false);
				boost.transform.FindChild("antenaDamaged").gameObject.SetActive(true);
			}
			else
			{
				boost.transform.FindChild("antena").gameObject.SetActive(true);
				boost.transform.FindChild("antenaDamaged").gameObject.SetActive(false);
			}


			if(!showSmoke)
			{
				// Smoke cycle: stay hidden for 1.5 s, then show and play the smoke for 0.5 s, then
				// hide it again, repeating while enhanced.
				if(smokeShowTimer > 0)
				{
					smokeShowTimer -= Time.deltaTime;
				}
				else
				{
					showSmoke = true;
					smokeShowTimer = 1.5f;
					
					boost.transform.FindChild("smoke").gameObject.SetActive(true);
					boost.transform.FindChild("smoke").GetComponent<Animator>().Play("smoke", 0, 0f);
					smokeSound.Play();
				}
			}

			if(showSmoke)
			{
				if(smokeAnimTimer > 0)
				{
					smokeAnimTimer -= Time.deltaTime;
				}
				else
				{
					smokeAnimTimer = 0.5f;
					boost.transform.FindChild("smoke").gameObject.SetActive(false);
					showSmoke = false;
				}
			}
		}
	}

	void Shoot()
	{
		GameObject _bullet = bulletsPool.Spawn();
		// The bullet starts 15 units left of and 31 below the player.
		_bullet.transform.position = new Vector3(player.transform.position.x - 15, player.transform.position.y - 31);
		// The flags are cleared so the bullet starts unmarked; RemoveBullets reads them to remove
		// it and to explode the crate or parachute.
		_bullet.GetComponent<INV_Bullet>().canRemove = false;
		_bullet.GetComponent<INV_Bullet>().destroyCrate = false;
		_bullet.GetComponent<INV_Bullet>().destroyParachute = false;

		currentBullets.Add(_bullet);

		playerShootSound.clip = playerShoot;
		playerShootSound.Play();
		// Starts the 0.3 s delay in ShootingSound that swaps to the flying-bullet clip.
		playerShooted = true;
	}

	void RotateBullets()
	{
		foreach(var bullet in currentBullets)
		{
			// The banana child's z angle is minus the bullet's x, so a bullet moving 15 units per
			// physics step turns 15 degrees per step.
			bullet.transform.FindChild("banana").eulerAngles = new Vector3(0, 0, -bullet.transform.position.x * 1);
		}
	}

	void RemoveBullets()
	{
		if(currentBullets.Count > 0)
		{
			// The loop breaks after one removal because removing from a list while enumerating it
			// would throw, so at most one bullet leaves per frame.
			foreach(var bullet in currentBullets)
			{
				if(bullet.transform.position.x <= -1020 || bullet.GetComponent<INV_Bullet>().canRemove)
				{
					// A bullet flagged for the crate or the parachute triggers that bonus
					// explosion as it is removed.
					if(bullet.GetComponent<INV_Bullet>().destroyCrate)
					{
						bonusSpawner.ExplodeCrate();
					}

					if(bullet.GetComponent<INV_Bullet>().destroyParachute)
					{
						bonusSpawner.ExplodeParachute();
					}

					bullet.SetActive(false);
					currentBullets.Remove(bullet);
					break;
				}
			}
		}

		//turn off shooting sound
		if(currentBullets.Count == 0 && playerShootSound.isPlaying && playerShootSound.clip == bulletFly)
		{
			// The flying sound stops only once no bullets remain and the flying clip, not the shot
			// clip, is loaded.
			playerShootSound.Stop();
		}
	}

	void MoveBullets()
	{
		if(currentBullets.Count > 0)
		{
			foreach(var bullet in currentBullets)
			{
				bullet.transform.position = new Vector3(bullet.transform.position.x - 15,
				                                        bullet.transform.position.y);
			}
		}
	}

	void ShootingSound()
	{
		if(playerShooted)
		{
			// The flying clip replaces the shot clip 0.3 s after each shot.
			if(shootSoundTimer > 0)
			{
				shootSoundTimer -= Time.deltaTime;
			}
			else
			{
				playerShootSound.clip = bulletFly;
				playerShootSound.Play();
				playerShooted = false;
				shootSoundTimer = 0.3f;
			}
		}
	}
}
