/*
 * Moves the player viking over a 3x3 grid of tiles numbered 0–8 row by row, easing toward a target
 * point that SetTargetPos shifts one tile at a time. An Enemy trigger kills it and attaches it to
 * the enemy, and after 2.25 s Die ends the game. An Interactive trigger collects the rune. Reset
 * returns the viking to the first tile or, when continuing, to the tile it died on.
 */
using UnityEngine;
using DG.Tweening;

public class RUN_Viking : MonoBehaviour 
{
	public RUN_GameController game;
	public RUN_Rune rune;
	public int currentPositionId;
	public bool dead = false;
	public Vector3 targetPos;
	GameObject shadow;
	float offset = 125.0f;
	float deadTimer = 2.25f;
	Vector3 currentVelocity = Vector3.zero;
	// Use this for initialization
	void Start () 
	{
		targetPos = transform.position;
		shadow = transform.FindChild("viking_shadow").gameObject;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(IslandsManager.Instance.currentGameObject.isRunning)
		{
			Die();
			if(!dead)
			{
				Move();
			}
		}
	}

	void Move()
	{
		// SmoothDamp uses 0.1 s smoothing. currentVelocity carries across frames, so Reset zeroes
		// it on a fresh run.
		transform.position = Vector3.SmoothDamp(transform.position, targetPos, ref currentVelocity, 0.1f);
	}

	public void SetTargetPos(string dir)
	{
		if(!dead)
		{
			if(dir == "right")
			{
				// The column is id mod 3: right is blocked in the last column and left in the
				// first. Up and down move a whole row of 3 ids and stop at the top and bottom
				// rows. Each move shifts targetPos by 125 and turns the viking that way; for
				// example, id 4 going up becomes 1, with y raised by 125.
				if(currentPositionId != 2 && currentPositionId != 5 && currentPositionId != 8)
				{
					PlayMoveSound();
					currentPositionId ++;
					targetPos = new Vector3(targetPos.x + offset, targetPos.y, 0.0f);
					transform.eulerAngles = Vector3.zero;
				}
			}
			else if(dir == "left")
			{
				if(currentPositionId != 0 && currentPositionId != 3 && currentPositionId != 6)
				{
					PlayMoveSound();
					currentPositionId --;
					targetPos = new Vector3(targetPos.x - offset, targetPos.y, 0.0f);
					transform.eulerAngles = new Vector3(0.0f, 0.0f, 180.0f);
				}
			}
			else if(dir == "up")
			{
				if(currentPositionId > 2)
				{
					PlayMoveSound();
					currentPositionId -= 3;
					targetPos = new Vector3(targetPos.x, targetPos.y + offset, 0.0f);
					transform.eulerAngles = new Vector3(0.0f, 0.0f, 90.0f);
				}
			}
			else if(dir == "down")
			{
				if(currentPositionId < 6)
				{
					PlayMoveSound();
					currentPositionId += 3;
					targetPos = new Vector3(targetPos.x, targetPos.y - offset, 0.0f);
					transform.eulerAngles = new Vector3(0.0f, 0.0f, 270.0f);
				}
			}
		}
	}

	void PlayMoveSound()
	{
		if(!game.vikingSound.isPlaying)
		{
			game.vikingSound.clip = game.moveClip;
			game.vikingSound.Play();
		}
	}

	void Die()
	{
		if(dead)
		{
			if(deadTimer > 0.0f)
			{
				deadTimer -= Time.deltaTime;
			}
			else
			{
				dead = false;
				deadTimer = 2.25f;
				IslandsManager.Instance.currentGameObject.EndGame(false);
			}
		}
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if(!dead)
		{
			if(other.tag == "Enemy")
			{
				game.vikingSound.clip = game.hitClip;
				game.vikingSound.Play();
				// Once parented to the enemy, pinned to its center and slightly enlarged, the
				// viking is carried along with it. Its shadow sits 50 units below.
				transform.parent = other.transform;
				transform.localPosition = Vector2.zero;
				transform.localScale = new Vector3(1.05f, 1.05f, 1.05f);
				dead = true;
				shadow.transform.position = new Vector3(transform.position.x, transform.position.y - 50.0f, 0.0f);
			}
			if(other.tag == "Interactive")
			{
				game.runeSound.Play();
				rune.Collect();
			}
		}
	}

	public void Reset(bool continued)
	{
		transform.parent = game.transform;
		transform.localScale = Vector3.one;
		shadow.transform.localPosition = Vector3.zero;

		if(!continued)
		{
			transform.position = new Vector3(-120.0f, 35.0f, 0.0f);
			targetPos = transform.position;
			transform.eulerAngles = Vector3.zero;
			currentPositionId = 0;
			currentVelocity = Vector3.zero;
		}
		else
		{
			// Columns sit at x -120, 5 and 130, and rows at y 35, -90 and -215, each 125 apart,
			// matching the move offset.
			if(currentPositionId == 0)
			{
				transform.position = new Vector3(-120.0f, 35.0f, 0.0f);
			}
			else if(currentPositionId == 1)
			{
				transform.position = new Vector3(5.0f, 35.0f, 0.0f);
			}
			else if(currentPositionId == 2)
			{
				transform.position = new Vector3(130.0f, 35.0f, 0.0f);
			}
			else if(currentPositionId == 3)
			{
				transform.position = new Vector3(-120.0f, -90.0f, 0.0f);
			}
			else if(currentPositionId == 4)
			{
				transform.position = new Vector3(5.0f, -90.0f, 0.0f);
			}
			else if(currentPositionId == 5)
			{
				transform.position = new Vector3(130.0f, -90.0f, 0.0f);
			}
			else if(currentPositionId == 6)
			{
				transform.position = new Vector3(-120.0f, -215.0f, 0.0f);
			}
			else if(currentPositionId == 7)
			{
				transform.position = new Vector3(5.0f, -215.0f, 0.0f);
			}
			else if(currentPositionId == 8)
			{
				transform.position = new Vector3(130.0f, -215.0f, 0.0f);
			}
		}
		dead = false;
		deadTimer = 2.25f;
	}
}
