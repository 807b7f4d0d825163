/*
 * Moves one obstacle each frame. Which modes apply is chosen by the public flags, dir, id and
 * groupId. Update runs all six steps in a fixed order while the game runs; each step checks its
 * own conditions, so several can act in the same frame. Linear steps move speed × speedFactor ×
 * deltaTime units, so speed 2 means 120 units per second. startPos is the reference for vertical
 * bounds and respawn heights, and Move shifts it down with the obstacle so those bounds scroll
 * too.
 */
using UnityEngine;

public class MMM_Obstacle : MonoBehaviour {

	public enum MovingDir
	{
		left,
		right,
		up,
		down,
		left_up,
		right_up,
		left_down,
		right_down,
		none
	};
	/// <summary>
	/// The finger object that FollowFinger aims at when id is 2.
	/// </summary>
	public GameObject finger;

	/// <summary>
	/// The centre for RotateAround and orbit-style finger following; for groupId 19 with id 4, its
	/// x drives this object's x.
	/// </summary>
	public Transform target;



	public bool moving;
	public bool rotating;
	public bool rotatingAround;
	public bool movingAround;

	public float speed;
	public float rotationSpeed = 1;
	public Vector3 startPos;
	/// <summary>
	/// The offset from target that is rotated each frame and then stored again after the move.
	/// </summary>
	public Vector3 rotateDistance;
	public MovingDir dir;

	public int id = -1;
	public int groupId = -1;

    /// <summary>
    /// Turns speed into units per second: speed 1 is 60 units per second.
    /// </summary>
    float speedFactor = 60;

	/// <summary>
	/// SmoothDamp velocity state kept across frames by FollowFinger.
	/// </summary>
	Vector3 _currentVelocity = Vector3.zero;

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if (IslandsManager.Instance.currentGameObject.isRunning)
		{
			Move();
			Rotate();
			FollowFinger();
			RotateAround();
			MoveAround();
			MoveInDir();
		}
	}

	/// <summary>
	/// Scrolls the obstacle down and moves startPos by the same amount, so the loops that use
	/// startPos travel with it.
	/// </summary>
	void Move()
	{
		if(moving)
		{
			transform.position = new Vector3(transform.position.x, transform.position.y - speed * speedFactor * Time.deltaTime, 0);
			startPos = new Vector3(startPos.x, startPos.y - speed * speedFactor * Time.deltaTime, 0);
		}
	}

	void Rotate()
	{
		if(rotating)
		{
			// Turns rotationSpeed degrees clockwise (negative z) each frame; the amount does not
			// scale with deltaTime.
			transform.Rotate(new Vector3(0, 0, -rotationSpeed));
		}
	}

	void RotateAround()
	{
		if(rotatingAround)
		{
			// Id 2 is skipped because FollowFinger positions it.
			if (id != 2)
			{
				// Rotates the stored offset about target's forward axis by rotationSpeed × 60 ×
				// deltaTime degrees. Example: rotationSpeed 1 at 60 fps gives 1 degree per frame
				// around target.
				Vector3 FromTarget = Quaternion.AngleAxis(Time.deltaTime * rotationSpeed * speedFactor, target.forward) *
				                     rotateDistance;
				transform.position = target.position + FromTarget;

				if (id == 1)
				{
					transform.eulerAngles = Vector3.zero;
				}

				rotateDistance = transform.position - target.position;
			}
		}

		// Id 1 in group 21 is kept upright even when it is not orbiting.
		if(id == 1)
		{
			if(groupId == 21)
			{
				transform.eulerAngles = Vector3.zero;
			}
		}
	}

	/// <summary>
	/// Walks a square loop: left to x -400, down to startPos.y - 400, right to x 400, then up to
	/// startPos.y + 400. At each corner it snaps onto the edge and turns.
	/// </summary>
	void MoveAround()
	{
		if(movingAround)
		{
			if(dir == MovingDir.left)
			{
				if(transform.position.x > -400)
				{
					transform.position = new Vector3(transform.position.x - speed * speedFactor * Time.deltaTime, transform.position.y, 0);
				}
				else
				{
					if(dir == MovingDir.left && transform.position.x <= -400)
					{
						dir = MovingDir.down;
						transform.position = new Vector3(-400, transform.position.y, 0);
					}
				}
			}
			else if(dir == MovingDir.down)
			{
				if(transform.position.y > startPos.y - 400)
				{
					transform.position = new Vector3(transform.position.x, transform.position.y - speed * speedFactor * Time.deltaTime, 0);
				}
				else
				{
					if(dir == MovingDir.down && transform.position.y <= startPos.y - 400)
					{
						dir = MovingDir.right;
						transform.position = new Vector3(transform.position.x, startPos.y - 400, 0);
					}
				}
			}
			else if(dir == MovingDir.right)
			{
				if(transform.position.x < 400)
				{
					transform.position = new Vector3(transform.position.x + speed * speedFactor * Time.deltaTime, transform.position.y, 0);
				}
				else
				{
					if(dir == MovingDir.right && transform.position.x >= 400)
					{
						dir = MovingDir.up;
						transform.position = new Vector3(400, transform.position.y, 0);
					}
				}
			}
			else if(dir == MovingDir.up)
			{
				if(transform.position.y < startPos.y + 400)
				{
					transform.position = new Vector3(transform.position.x, transform.position.y + speed * speedFactor * Time.deltaTime, 0);
				}
				else
				{
					if(dir == MovingDir.up && transform.position.y >= startPos.y + 400)
					{
						dir = MovingDir.left;
						transform.position = new Vector3(transform.position.x, startPos.y + 400, 0);
					}
				}
			}
		}
	}

	void MoveInDir()
	{
		// Moves diagonally up. After passing x ±750 it respawns at the opposite x and 750 below
		// startPos.y.
		if(dir == MovingDir.right_up)
		{
			transform.position = new Vector3(transform.position.x + speed * speedFactor * Time.deltaTime, transform.position.y + speed * speedFactor * Time.deltaTime, 0);

			if(transform.position.x > 750)
			{
				transform.position = new Vector3(-750, startPos.y - 750, 0);
			}
		}
		else if(dir == MovingDir.left_up)
		{
			transform.position = new Vector3(transform.position.x - speed * speedFactor * Time.deltaTime, transform.position.y + speed * speedFactor * Time.deltaTime, 0);
			
			if(transform.position.x < -750)
			{
				transform.position = new Vector3(750, startPos.y - 750, 0);
			}
		}

		// Id 1 in group 12 ping-pongs in local x on its own side: 125 to 425 when positive, -425
		// to -125 when negative. At exactly 0 neither side applies and it does not move.
		if(id == 1)
		{
			if (groupId == 12)
			{
				if(transform.localPosition.x > 0)
				{
					if (dir == MovingDir.right)
					{
						if (transform.localPosition.x < 425)
						{
							transform.localPosition = new Vector3(transform.localPosition.x + speed * speedFactor * Time.deltaTime, transform.localPosition.y, 0);
						}
						else
						{
							if (dir == MovingDir.right && transform.localPosition.x >= 425)
							{
								dir = MovingDir.left;
							}
						}
					}
					else if (dir == MovingDir.left)
					{
						if (transform.localPosition.x > 125)
						{
							transform.localPosition = new Vector3(transform.localPosition.x - speed * speedFactor * Time.deltaTime, transform.localPosition.y, 0);
						}
						else
						{
							if (dir == MovingDir.left && transform.localPosition.x <= 125)
							{
								dir = MovingDir.right;
							}
						}
					}
				}
				else if(transform.localPosition.x < 0)
				{
					if (dir == MovingDir.left)
					{
						if (transform.localPosition.x > -425)
						{
							transform.localPosition = new Vector3(transform.localPosition.x - speed * speedFactor * Time.deltaTime, transform.localPosition.y, 0);
						}
						else
						{
							if (dir == MovingDir.left && transform.localPosition.x <= -425)
							{
								dir = MovingDir.right;
							}
						}
					}
					else if (dir == MovingDir.right)
					{
						if (transform.localPosition.x < -125)
						{
							transform.localPosition = new Vector3(transform.localPosition.x + speed * speedFactor * Time.deltaTime, transform.localPosition.y, 0);
						}
						else
						{
							if (dir == MovingDir.right && transform.localPosition.x >= -125)
							{
								dir = MovingDir.left;
							}
						}
					}
				}
			}
			else if (groupId == 15 || groupId == 20)
			{
				if(dir == MovingDir.right)
				{
					if(transform.position.x < 930)
					{
						transform.position = new Vector3(transform.position.x + speed * speedFactor * Time.deltaTime, transform.position.y, 0);
					}
					else
					{
						if(dir == MovingDir.right && transform.position.x >= 930)
						{
							transform.position = new Vector3(-930, transform.position.y, 0);
						}
					}
				}
				else if(dir == MovingDir.left)
				{
					if(transform.position.x > -930)
					{
						transform.position = new Vector3(transform.position.x - speed * speedFactor * Time.deltaTime, transform.position.y, 0);
					}
					else
					{
						if(dir == MovingDir.left && transform.position.x <= -930)
						{
							transform.position = new Vector3(930, transform.position.y, 0);
						}
					}
				}
			}
		}

		if(id == 3)
		{
			// Id 3 in group 7 ping-pongs in world x, between 500 and 750 on the right or between
			// -750 and -500 otherwise. An x of exactly 0 counts as the left side.
			if (groupId == 7)
			{
				if(transform.position.x > 0)
				{
					if (dir == MovingDir.right)
					{
						if (transform.position.x < 750)
						{
							transform.position = new Vector3(transform.position.x + speed * speedFactor * Time.deltaTime, transform.position.y, 0);
						}
						else
						{
							if (dir == MovingDir.right && transform.position.x >= 750)
							{
								dir = MovingDir.left;
							}
						}
					}
					else if (dir == MovingDir.left)
					{
						if (transform.position.x > 500)
						{
							transform.position = new Vector3(transform.position.x - speed * speedFactor * Time.deltaTime, transform.position.y, 0);
						}
						else
						{
							if (dir == MovingDir.left && transform.position.x <= 500)
							{
								dir = MovingDir.right;
							}
						}
					}
				}
				else
				{
					if (dir == MovingDir.right)
					{
						if (transform.position.x < -500)
						{
							transform.position = new Vector3(transform.position.x + speed * speedFactor * Time.deltaTime, transform.position.y, 0);
						}
						else
						{
							if (dir == MovingDir.right && transform.position.x >= -500)
							{
								dir = MovingDir.left;
							}
						}
					}
					else if (dir == MovingDir.left)
					{
						if (transform.position.x > -750)
						{
							transform.position = new Vector3(transform.position.x - speed * speedFactor * Time.deltaTime, transform.position.y, 0);
						}
						else
						{
							if (dir == MovingDir.left && transform.position.x <= -750)
							{
								dir = MovingDir.right;
							}
						}
					}
				}
			}
			else if (groupId == 17)
			{
				if (dir == MovingDir.left)
				{
					if (transform.position.x > -900)
					{
						transform.position = new Vector3(transform.position.x - speed * speedFactor * Time.deltaTime, transform.position.y, 0);
					}
					else
					{
						if (dir == MovingDir.left && transform.position.x <= -900)
						{
							transform.position = new Vector3(900, transform.position.y, 0);
						}
					}
				}
			}
			else if (groupId == 18)
			{
				if (dir == MovingDir.up)
				{
					if (transform.localPosition.y < 450)
					{
						transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + speed * speedFactor * Time.deltaTime, 0);
					}
					else
					{
						if (dir == MovingDir.up && transform.localPosition.y >= 450)
						{
							dir = MovingDir.down;
						}
					}
				}
				else if (dir == MovingDir.down)
				{
					if (transform.localPosition.y > -450)
					{
						transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y - speed * speedFactor * Time.deltaTime, 0);
					}
					else
					{
						if (dir == MovingDir.down && transform.localPosition.y <= -450)
						{
							dir = MovingDir.up;
						}
					}
				}
			}
		}

		// Moves only rightward and wraps from 900 to -900, with y pinned to startPos.y.
		if(id == 4)
		{
			if(dir == MovingDir.right)
			{
				transform.position = new Vector3(transform.position.x + speed * speedFactor * Time.deltaTime, startPos.y, 0);
				if(transform.position.x > 900)
				{
					transform.position = new Vector3(-900, startPos.y, 0);
				}
			}
		}

		// Id 5 in group 21 works like id 4 but wraps at ±1100.
		if(id == 5)
		{
			if(groupId == 21)
			{
				if(dir == MovingDir.right)
				{
					transform.position = new Vector3(transform.position.x + speed * speedFactor * Time.deltaTime, startPos.y, 0);
					if(transform.position.x > 1100)
					{
						transform.position = new Vector3(-1100, startPos.y, 0);
					}
				}
			}
		}
	}

	/// <summary>
	/// Id 2 turns to face the finger; the -90 lines up its local up axis with the finger. Without
	/// an orbit it follows only the finger's x, smoothing over 0.5 s.
	/// </summary>
	void FollowFinger()
	{
		if(id == 2)
		{
			var dir = finger.transform.position - transform.position;
			dir.Normalize();
			var angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
			transform.rotation = Quaternion.Euler(0, 0, angle - 90);

            

			if(!rotatingAround)
			{
				transform.position = Vector3.SmoothDamp(transform.position, new Vector3(finger.transform.position.x, transform.position.y, 0), ref _currentVelocity, 0.5f);
			}
			else
			{
				// Puts the obstacle on a circle of radius 275 around target, on the side the
				// finger is on. Example: with the finger directly right of target, the angle
				// becomes 90 degrees and the offset is (275, 0).
				dir = target.transform.position - finger.transform.position;
				dir.Normalize();
				angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
				angle *= Mathf.Deg2Rad;

				var smoothMove = new Vector3(target.transform.position.x + 275 * Mathf.Sin(angle),
					target.transform.position.y - 275 * Mathf.Cos(angle), 0);
				Debug.Log(angle * Mathf.Rad2Deg);
				transform.position = Vector3.SmoothDamp(transform.position, smoothMove, ref _currentVelocity, 0.25f);
			}
		}
		else if(groupId == 19)
		{
			if(id == 4)
			{
				float valueToMove = target.position.x;
				transform.position = new Vector3(startPos.x + valueToMove, startPos.y, 0);
			}
		}
	}
}
