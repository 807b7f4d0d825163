/*
 * A platform column with several motions. A column holding the frog counts standTimer down from 5
 * s, then becomes destroyed and wobbles between minX and maxX while sinking until y reaches -1200,
 * when it deactivates and clears its flags. A shaking column wobbles and sinks slowly, and a
 * moving column bobs between y -550 and -50. Each running frame, Update runs these steps in a
 * fixed order and recomputes speed from the game's stars and difficulty.
 */
using UnityEngine;
using System.Collections.Generic;

public class CAT_Column : MonoBehaviour
{
	public bool hasFrog = false;
	public bool destroyed = false;
	public bool shaking = false;
	public bool moving = false;

	public float standTimer=5f;

	public float minX=0f;
	public float maxX=0f;

	public float startY=0f;


	public List<Collider2D> Colliders
	{
		get { return _colliders; }
	}

	private bool movingLeft;
	private bool movingUp;
	private float minY = -550;
	private float maxY = -50;
	private float speedFactor = 60f;
	private float speed = 5f;
	private List<Collider2D> _colliders;
	
	private CAT_GameController game;

	void Awake ()
	{
		_colliders=new List<Collider2D>();
		foreach (Collider2D col in GetComponentsInChildren<Collider2D>())
			_colliders.Add(col);
		_colliders.Add(GetComponent<Collider2D>());
	}
	void Start ()
	{
		game=GameObject.Find("game_root").GetComponent<CAT_GameController>();
	}

	// Update is called once per frame
	void Update ()
	{
		if (IslandsManager.Instance.currentGameObject.isRunning)
		{
			// Shaking takes priority: a column set to both loses its vertical bobbing for good.
			if (shaking && moving)
			{
				moving=false;
			}
			HandleLifeTime();
			Destroy ();
			Shake ();
			Move ();
			UpdateSpeed ();
		}
	}


	void Move()
	{
		if (moving&&!destroyed)
		{
			if (movingUp && transform.position.y < maxY)
			{
				// Speed counts units per frame at 60 fps, so speed 4 moves the column 240 units
				// per second.
				transform.position=new Vector3(transform.position.x, transform.position.y+speed * speedFactor * Time.deltaTime, 0);
			}
			else if (movingUp && transform.position.y >= maxY)
			{
				movingUp=false;
			}
			else if (!movingUp && transform.position.y > minY)
			{
				transform.position=new Vector3(transform.position.x, transform.position.y-speed * speedFactor * Time.deltaTime, 0);
			}
			else if (!movingUp && transform.position.y <= minY)
			{
				movingUp = true;
			}
		}
	}

	void HandleLifeTime()
	{
		if (hasFrog &&!destroyed)
		{
			if (standTimer > 0)
			{
				standTimer -= Time.deltaTime;
			}
			else
			{
				standTimer = 5f;
				destroyed=true;
				// Checked so that several collapsing columns do not restart the same sound.
				if (!game.earthquakeSound.isPlaying)
				{
					game.earthquakeSound.Play();
				}
			}
		}
	}

	void Destroy()
	{
		if (hasFrog)
		{
			if (destroyed)
			{
				// Sinks at speed × 60 units per second while sliding 120 units per second between
				// minX and maxX, turning at each bound.
				if (transform.position.y > -1200)
				{
					if (movingLeft && transform.position.x > minX)
					{ 
						transform.position = new Vector3(transform.position.x - 2 * Time.deltaTime * speedFactor, transform.position.y - speed * Time.deltaTime * speedFactor, 0);
					}else if (movingLeft && transform.position.x <= minX)
					{
					
						movingLeft = false;
					}
					else if (!movingLeft && transform.position.x <maxX)
					{
						transform.position = new Vector3(transform.position.x + 2 * Time.deltaTime * speedFactor, transform.position.y - speed * Time.deltaTime * speedFactor, 0);
					
					}else if (!movingLeft && transform.position.x >= maxX)
					{
			
						movingLeft = true;
					}	
				}
				else if (transform.position.y <= -1200)
				{
					// Flags and timer are cleared here so the pooled object comes back ready for
					// reuse.
					gameObject.SetActive(false);
					destroyed=false;
					standTimer=5f;
				}
			}
		}
	}

	void Shake()
	{
		if (shaking)
		{
			if (destroyed)
			{
				// A collapse overrides shaking, so from then on only Destroy moves the column.
				shaking=false;
				return;
			}
			
			if (movingLeft && transform.position.x > minX)
			{ 
				// Shaking sinks at a fixed 1.75 × 60 = 105 units per second, whatever the speed.
				transform.position = new Vector3(transform.position.x - 2 * Time.deltaTime * speedFactor, transform.position.y - 1.75f * Time.deltaTime * speedFactor, 0);
			}else if (movingLeft && transform.position.x <= minX)
			{
				
				movingLeft = false;
			}
			else if (!movingLeft && transform.position.x <maxX)
			{
				transform.position = new Vector3(transform.position.x + 2 * Time.deltaTime * speedFactor, transform.position.y - 1.75f * Time.deltaTime * speedFactor, 0);
				
			}else if (!movingLeft && transform.position.x >= maxX)
			{
				
				movingLeft = true;
			}	
		}
	}

	void UpdateSpeed()
	{
		// Speed grows in half-star steps from 2 to 10 and is scaled by difficulty. For example,
		// stars 1.2 and difficulty 1 give speed 4, which is 240 units per second when the column
		// moves.
		if (game.stars < 0.5)
		{
			speed = 2f * game.difficulty;
		}else if (game.stars < 1)
		{
			speed = 3f * game.difficulty;
		}else if (game.stars < 1.5)
		{
			speed = 4f * game.difficulty;
		}else if (game.stars < 2)
		{
			speed = 5f * game.difficulty;
		}else if (game.stars < 2.5)
		{
			speed = 6f * game.difficulty;
		}else if (game.stars < 3)
		{
			speed = 8f * game.difficulty;
		}
		else
		{
			speed = 10f * game.difficulty;
		}
	}

	public void SetColliders(bool enabled)
	{
		foreach (Collider2D col in _colliders)
		{
			col.enabled = enabled;
		}
	}

	public void Reset ()
	{
		moving = false;
		shaking = false;
		destroyed = false;
		standTimer = 5;
		// The spawner sets minX to the spawn x minus 5, so minX + 5 returns the column to its
		// spawn x.
		transform.position = new Vector3 (minX+5, startY, 0);
		SetColliders (true);
	}
}
