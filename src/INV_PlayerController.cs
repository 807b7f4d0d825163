/*
 * Controls the player's craft. A touch drag moves it vertically within a clamped band and turns
 * its four gears, and each Update checks contact with enemy bullets and enemies. Each hit goes
 * through Explode, which lowers life, plays a small or final explosion and, at zero life, hands
 * the body and gears to physics so they fall and scatter. Update hides the explosion after 0.9 s
 * and only then sets destroyed, which the game controller waits on before ending the game.
 * ResetPlayer undoes all of this, and while one life remains sparks flash at random spots.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Keepsake.Common;

public class INV_PlayerController : MonoBehaviour
{
	public INV_EnemiesSpawner spawner;

	public Collider2D playerCollider;
	public Collider2D treeCollider;

	public ParticleSystem sparks;
	public ParticleSystem sparks2;
	
	[HideInInspector]
	public int life = 3;
	[HideInInspector]
	public bool destroyed;
	[HideInInspector]
	public bool exploding;
	[HideInInspector]
	public bool hittedGround;

	/// <summary>
	/// Duration in seconds of each drag tween.
	/// </summary>
	float moveTime = 0.05f;
	INV_GameController game;

	/// <summary>
	/// Initial local positions of the gears in the order upRight, upLeft, downRight, downLeft;
	/// ResetPlayer restores them by these indices.
	/// </summary>
	List<Vector2> gearsPositions;
	float gearCircuit;

	//explosion
	float explodeTimer = 0.9f;

	//sparks
	float sparksTimer = 0.55f;
	/// <summary>
	/// Seconds until the next spark burst while one life remains.
	/// </summary>
	float sparksSpawnTimer = 2;

	void Start()
	{
		// Needs an object named game_root carrying INV_GameController; its audio sources play the
		// explosion and fall sounds.
		game = GameObject.Find("game_root").GetComponent<INV_GameController>();
		gearCircuit = 87.9646f;

		gearsPositions = new List<Vector2>();

		//save initial positions
		gearsPositions.Add(transform.FindChild("gearUpRight").localPosition);
		gearsPositions.Add(transform.FindChild("gearUpLeft").localPosition);
		gearsPositions.Add(transform.FindChild("gearDownRight").localPosition);
		gearsPositions.Add(transform.FindChild("gearDownLeft").localPosition);

		// Sparks start off; only ShowSparks turns them on.
		var sparksEmission = sparks.emission;
		sparksEmission.enabled = false;
		
		var sparks2Emission = sparks2.emission;
		sparks2Emission.enabled = false;
	}

	void Update()
	{
		if(IslandsManager.Instance.currentGame.isRunning)
		{
			//set animation
			GetComponent<Animator>().SetInteger("life", life);

			CheckPlayerCollisions();

			//play explode animation
			if (exploding)
			{
				// The explosion shows for 0.9 s. A fatal hit sets destroyed only after that, so
				// the game ends 0.9 + 1.5 s after the last hit.
				if(explodeTimer > 0)
				{
					explodeTimer -= Time.deltaTime;
				}
				else
				{
					explodeTimer = 0.9f;
					transform.FindChild("explosion").gameObject.SetActive(false);
					exploding = false;
				
					//if destroyed
					if(life <= 0)
					{
						destroyed = true;
	
						//falling sound
						game.playerFallSound.Play();
						
						//stop bonus engine sound
						if(game.bonusEngineSound.isPlaying)
						{
							game.bonusEngineSound.Stop();
						}
					}
				}
			}

			SpawnSparks();
		}
	}

	void OnMouseDrag() 
	{
		if(IslandsManager.Instance.currentGame.isRunning && life > 0)
		{
			// Only the first touch is read.
			Vector2 _touchPos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);

			//if not touched UI
			if(!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
			{
				// A point between -330 and 345 is tweened to directly; below -330 the craft goes
				// to -330, and above 350 it goes to 350.
				if(_touchPos.y < 345 && _touchPos.y > -330)
				{
					transform.DOMoveY(_touchPos.y, moveTime);
				}
				else if (_touchPos.y < -330)
				{
					transform.DOMoveY(-330, moveTime);
				}
				else if (_touchPos.y > 350)
				{
					transform.DOMoveY(350, moveTime);
				}

				// Gears turn in proportion to height, left ones opposite to right ones: at y = 100
				// the angle is 100 × 3 × 87.9646 / 360, about 73.3 degrees.
				transform.FindChild("gearDownLeft").eulerAngles = new Vector3(0, 0, -transform.position.y * (3 * gearCircuit / 360));
				transform.FindChild("gearDownRight").eulerAngles = new Vector3(0, 0, transform.position.y * (3 * gearCircuit / 360));

				transform.FindChild("gearUpLeft").eulerAngles = new Vector3(0, 0, -transform.position.y * (3 * gearCircuit / 360));
				transform.FindChild("gearUpRight").eulerAngles = new Vector3(0, 0, transform.position.y * (3 * gearCircuit / 360));
			}
		}
	}

	void CheckPlayerCollisions()
	{
		//player - bullets
		foreach(var bullet in spawner.currentBullets.ToArray())
		{
			// Iterating a copy lets the hit bullet be removed from the spawner's list; the break
			// limits bullet damage to one per frame.
			if(playerCollider.IsTouching(bullet.GetComponent<Collider2D>()) && !destroyed)
			{
				Explode();
					
				bullet.SetActive(false);
				spawner.currentBullets.Remove(bullet);
				break;
			}
		}

		//player - enemies
		foreach(var enemy in spawner.currentEnemies)
		{
			// playerHit stops one enemy from costing more than one life while the colliders stay
			// touching; several different enemies in one frame each cost a life.
			if(playerCollider.IsTouching(enemy.GetComponent<Collider2D>()) && !enemy.GetComponent<INV_Enemy>().playerHit && !destroyed)
			{
				Explode();

				enemy.GetComponent<INV_Enemy>().playerHit = true;
				enemy.GetComponent<INV_Enemy>().Explode();
			}
		}
	}

	public void Explode()
	{
		life --;

		//explosion animation
		transform.FindChild("explosion").GetComponent<Animator>().Play("explosion", 0, 0f);
		transform.FindChild("explosion").gameObject.SetActive(true);

		//explosion scale
		if(life > 0)
		{
			// A hit that leaves life above 0 gets a half-size explosion; the fatal one is full
			// size.
			transform.FindChild("explosion").localScale = new Vector3(0.5f, 0.5f);
		}
		else
		{
			transform.FindChild("explosion").localScale = new Vector3(1, 1);
		}

		exploding = true;

		//explosion sound
		if(life > 0)
		{
			game.playerExplosionSound.clip = game.smallExplosion;
			game.playerExplosionSound.Play();
		}
		else
		{
			game.playerExplosionSound.clip = game.finalExplosion;
			game.playerExplosionSound.Play();
		}

		//if destroy
		if(life <= 0)
		{
			//anim
			this.transform.GetComponent<Animator>().Play("player", 0, 1.5f);

			//physics
			this.transform.GetComponent<Rigidbody2D>().isKinematic = false;
			// A non-kinematic body with a solid collider falls and collides; ResetPlayer reverses
			// both.
			playerCollider.isTrigger = false;

			//turn off boost
			this.transform.FindChild("boost").gameObject.SetActive(false);

			//gears
			this.transform.FindChild("gearUpRight").GetComponent<Rigidbody2D>().isKinematic = false;
			// Each gear is freed and pushed diagonally away from the centre with an impulse of 400
			// on both axes.
			this.transform.FindChild("gearUpRight").GetComponent<Rigidbody2D>().AddForce(new Vector2(400, 400), ForceMode2D.Impulse);
			
			this.transform.FindChild("gearUpLeft").GetComponent<Rigidbody2D>().isKinematic = false;
			this.transform.FindChild("gearUpLeft").GetComponent<Rigidbody2D>().AddForce(new Vector2(-400, 400), ForceMode2D.Impulse);
			
			this.transform.FindChild("gearDownRight").GetComponent<Rigidbody2D>().isKinematic = false;
			this.transform.FindChild("gearDownRight").GetComponent<Rigidbody2D>().AddForce(new Vector2(400, -400), ForceMode2D.Impulse);
			
			this.transform.FindChild("gearDownLeft").GetComponent<Rigidbody2D>().isKinematic = false;
			this.transform.FindChild("gearDownLeft").GetComponent<Rigidbody2D>().AddForce(new Vector2(-400, -400), ForceMode2D.Impulse);

			var sparksEmission = sparks.emission;
			sparksEmission.enabled = false;
			
			var sparks2Emission = sparks2.emission;
			sparks2Emission.enabled = false;
		}
	}
	
	public void ResetPlayer()
	{
		// Clearing rotation, physics and flags returns the craft to three lives; the gears are
		// made kinematic and stilled before being moved back.
		this.transform.rotation = Quaternion.identity;

		this.transform.GetComponent<Rigidbody2D>().isKinematic = true;
		playerCollider.isTrigger = true;
		life = 3;
		destroyed = false;
		exploding = false;
		hittedGround = false;

		this.GetComponent<Animator>().Play("player", 0 , 0f);

		//turn off gears
		this.transform.FindChild("gearUpRight").GetComponent<Rigidbody2D>().isKinematic = true;
		this.transform.FindChild("gearUpRight").GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		
		this.transform.FindChild("gearUpLeft").GetComponent<Rigidbody2D>().isKinematic = true;
		this.transform.FindChild("gearUpLeft").GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		
		this.transform.FindChild("gearDownRight").GetComponent<Rigidbody2D>().isKinematic = true;
		this.transform.FindChild("gearDownRight").GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		
		this.transform.FindChild("gearDownLeft").GetComponent<Rigidbody2D>().isKinematic = true;
		this.transform.FindChild("gearDownLeft").GetComponent<Rigidbody2D>().velocity = Vector2.zero;

		//returning initial positions
		this.transform.FindChild("gearUpRight").localPosition = gearsPositions[0];
		this.transform.FindChild("gearUpLeft").localPosition = gearsPositions[1];
		this.transform.FindChild("gearDownRight").localPosition = gearsPositions[2];
		this.transform.FindChild("gearDownLeft").localPosition = gearsPositions[3];

		var sparksEmission = sparks.emission;
		sparksEmission.enabled = false;
		
		var sparks2Emission = sparks2.emission;
		sparks2Emission.enabled = false;
	}

	void ShowSparks()
	{
		// Both emitters go to one random local point, with components from -35 to 54 and -80 to
		// 64; the second sits 15 units further along the first axis.
		int y = UnityEngine.Random.Range(-35, 55);
		int x = UnityEngine.Random.Range(-80, 65);
		sparks.transform.localPosition = new Vector2(y, x);
		sparks2.transform.localPosition = new Vector2(y + 15, x);

		var sparksEmission = sparks.emission;
		sparksEmission.enabled = true;

		var sparks2Emission = sparks2.emission;
		sparks2Emission.enabled = true;
	}

	void SpawnSparks()
	{
		// Sparks run only while exactly one life remains.
		if(life == 1)
		{
			if(sparksSpawnTimer > 0)
			{
				sparksSpawnTimer -= Time.deltaTime;
			}
			else
			{
				ShowSparks();
				// Integer division: Range gives 10 to 24, so the next burst comes 2, 3 or 4
				// seconds later.
				sparksSpawnTimer = UnityEngine.Random.Range(10, 25) / 5;
			}

			// Each burst lasts 0.55 s, after which both emitters switch off.
			if(sparks.emission.enabled)
			{
				if(sparksTimer > 0)
				{
					sparksTimer -= Time.deltaTime;
				}
				else
				{
					var sparksEmission = sparks.emission;
					sparksEmission.enabled = false;

					var sparks2Emission = sparks2.emission;
					sparks2Emission.enabled = false;

					sparksTimer = 0.55f;
				}
			}
		}
	}
}
