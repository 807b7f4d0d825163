/*
 * Fires one reusable snowball child horizontally on a timer while the game runs. Shoot alternates
 * between a 1.5 s wait and a 0.75 s shooting phase that plays the animation and sound.
 * SpawnSnowball rearms the snowball at the muzzle. MoveSnowBalls moves it 15 units per physics
 * step, right when wall is 0 and left when wall is 1. CheckSnowballs flags it destroyed past x
 * ±650. ResetCannon stops it and restores the timers.
 */
using UnityEngine;

public class ICY_Cannon : MonoBehaviour 
{
	public ICY_GameController game;

	float timeToShoot = 1.5f;
	float shootTimer = 0.75f;
	public bool shooting = false;
	public int wall;
	Sprite defaultSprite;

	ICY_Snowball snowball;

	void Start () 
	{
		snowball = this.transform.FindChild("snowball").GetComponent<ICY_Snowball>();
		game = GameObject.Find("game_root").GetComponent<ICY_GameController>();

		defaultSprite = this.GetComponent<SpriteRenderer>().sprite;
	}

	void FixedUpdate()
	{
		if(IslandsManager.Instance.currentGameObject.isRunning)
		{
			Shoot();
			MoveSnowBalls();
			CheckSnowballs();
		}
	}
		
	private void Shoot()
	{
		// The wait counts down only while not shooting and not jetpack flying, so jetpack flight
		// freezes it.
		if(shooting == false && game.jetpackFlying==false)
		{ 
			if(timeToShoot > 0)
			{
				timeToShoot -= Time.deltaTime;
			}
			else
			{
				shooting = true;
				timeToShoot = 1.5f;

				this.GetComponent<Animator>().enabled = true;
				this.GetComponent<Animator>().Play("cannon_shoot", 0, 0);
				game.cannonSound.Play();

				SpawnSnowball();
			}
		}
		else if(shooting == true)
		{
			if(shootTimer > 0)
			{
				shootTimer -= Time.deltaTime;
			}
			else
			{
				shooting = false;
				shootTimer = 0.75f;

				this.GetComponent<Animator>().enabled = false;
				this.GetComponent<SpriteRenderer>().sprite = defaultSprite;
			}
		}
	}

	private void SpawnSnowball()
	{
		snowball.playerHitted = false;
		snowball.destroyed = false;

		// Placed 8 units below the cannon; the animator at speed 0 holds the first frame of
		// "destroy_snowball".
		snowball.transform.localPosition = new Vector3(0f, -8f, 0);
		snowball.GetComponent<Animator>().speed = 0;
		snowball.GetComponent<Animator>().Play("destroy_snowball", 0, 0);
		snowball.GetComponent<CircleCollider2D>().enabled = true;
		snowball.moving = true;
	}

	private void MoveSnowBalls()
	{
		if(wall == 0 && snowball.moving == true)
		{
			// Position is set absolutely: x advances 15 per step and y stays pinned 8 below the
			// cannon. At 0.02 s steps that is 750 units per second.
			snowball.transform.position = new Vector3(snowball.transform.position.x + 15f, this.transform.position.y - 8f, 0f);

			if(snowball.GetComponent<SpriteRenderer>().enabled == false)
			{
				snowball.GetComponent<SpriteRenderer>().enabled = true;
			}
		}
		else if(wall == 1 && snowball.moving == true)
		{
			snowball.transform.position = new Vector3(snowball.transform.position.x - 15f, this.transform.position.y - 8f, 0f);

			if(snowball.GetComponent<SpriteRenderer>().enabled == false)
			{
				snowball.GetComponent<SpriteRenderer>().enabled = true;
			}
		}
	}

	private void CheckSnowballs()
	{
		// Only the destroyed flag is set; moving stays true until ResetCannon clears it.
		if(snowball.transform.position.x < -650 || snowball.transform.position.x > 650)
		{
			snowball.destroyed = true;
		}
	}

	public void ResetCannon()
	{
		snowball.moving = false;
		snowball.transform.localPosition = new Vector3(0f, -8f, 0);
		// After a reset, the first wait is 2 s rather than the usual 1.5 s.
		timeToShoot = 2f;
		shootTimer = 0.75f;
		shooting = false;
		wall = 0;
	}
}
