using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Owns the hex grid of positions around the centre ball ("srodek"), which carries the cluster and
/// turns with it, the ball in the bug's launcher, matching groups of three or more of one colour,
/// dropping balls cut off from the centre, the waves of new balls shot in from outside after
/// maxToShoot shots that cleared nothing, and the end once a ball of the cluster leaves the field.
/// </summary>
public class BUB2_GameController : MonoBehaviour
{
	public ObjectsPool ballsPool;				//pool for ball objects
	public ObjectsPool plusPointsPool;			//pool for plus points objects
	public Transform pointsParent;
	public GameObject bug;						//launcher, the ball waits in its "czolki3" child
	public BUB2_Ball centerBall;					//centre of the cluster
	public List<Sprite> ballSprites;			//one sprite for each colour id
	public Collider2D[] BoundsColliders;		//walls of the field
	public ParticleSystem wallParticles;

	public AudioSource ballSound;
	public AudioSource gameSound;
	public AudioClip shootClip;
	public AudioClip hitBallClip;
	public AudioClip hitWallClip;
	public AudioClip resetBallClip;
	public AudioClip loadClip;
	public AudioClip lostClip;

	public List<GameObject> currentBalls;		//balls of the cluster, the centre ball not counted
	public List<BUB2_Ball> newBalls;			//balls of a wave still flying in
	public BUB2_Ball currentBall;				//ball in the launcher
	public BUB2_Ball movingBall;				//ball shot and still flying

	public float shootForce = 1500f;
	public int pointsForBall = 10;
	public int maxToShoot = 6;
	public int toShootCounter;
	public int startRings = 2;					//rings of balls around the centre at the start
	public int newBallsCount = 3;

	public bool spawn;							//whether to load a new ball
	public bool canSpawn;
	public bool changeBalls;					//a shot ball came back to the launcher
	public bool changeMaxToShoot;
	public bool endGame;

	private List<BUB2_Position> positions = new List<BUB2_Position>();
	private float ballSize = 80f;				//distance between neighbouring positions
	private int gridRadius = 8;
	private float endTimer = 1f;

	void Start ()
	{
		IslandsManager.Instance.currentGameObject.RegisterManagedItem (ballSound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem (gameSound, Minigame.ManagedItemBehaviour.Stop);
		CalculatePositions ();
		GenerateStartingBoard ();
	}

	void Update ()
	{
		if (IslandsManager.Instance.currentGameObject.isRunning)
		{
			// A shot ball that left the field without attaching frees the launcher.
			if (movingBall != null && !movingBall.gameObject.activeSelf)
				movingBall = null;

			if (changeBalls)
				ChangeBalls ();
			if (currentBall == null && spawn && canSpawn)
				SpawnBall ();
			if (currentBall != null && movingBall == null && newBalls.Count == 0)
				currentBall.readyToShoot = true;

			// Each half star takes one shot off the shots allowed before the next wave, down to 2.
			if (!changeMaxToShoot && maxToShoot > 2 && IslandsManager.Instance.currentGameObject.GetStars () >= (6 - maxToShoot + 1) * 0.5f)
				changeMaxToShoot = true;

			if (currentBalls.Count == 0 && newBalls.Count == 0 && !endGame)
				ShootNewBalls ();

			EndThisGame ();
		}
	}

	void RestartGame ()
	{
		ballsPool.KillAll ();
		plusPointsPool.KillAll ();
		currentBalls.Clear ();
		newBalls.Clear ();
		currentBall = null;
		movingBall = null;
		changeBalls = false;
		changeMaxToShoot = false;
		endGame = false;
		endTimer = 1f;
		maxToShoot = 6;
		foreach (Collider2D col in BoundsColliders)
			col.isTrigger = false;
		foreach (BUB2_Position position in positions)
		{
			position.isOccupied = false;
			position.occupiedNeighbors = 0;
		}
		centerBall.transform.rotation = Quaternion.identity;
		centerBall.GetComponent<Rigidbody2D> ().angularVelocity = 0f;
		GenerateStartingBoard ();
	}

	//positions of the hex grid around the centre, every other row shifted by half a ball
	void CalculatePositions ()
	{
		for (int y = -gridRadius; y <= gridRadius; y++)
		{
			for (int x = -gridRadius; x <= gridRadius; x++)
			{
				Vector3 pos = new Vector3 ((x + ((y & 1) == 1 ? 0.5f : 0f)) * ballSize, y * ballSize * 0.866f, 0f);
				if (pos.magnitude > gridRadius * ballSize)
					continue;
				BUB2_Position position = new GameObject ("position").AddComponent<BUB2_Position> ();
				position.Init (pos, x, y);
				position.neighbors = new List<BUB2_Position> ();
				positions.Add (position);
			}
		}
		foreach (BUB2_Position position in positions)
		{
			foreach (BUB2_Position other in positions)
			{
				if (other != position && Vector3.Distance (other.pos, position.pos) < ballSize * 1.1f)
					position.neighbors.Add (other);
			}
		}
	}

	BUB2_Position PositionAt (Vector3 pos)
	{
		return positions.Find (p => Vector3.Distance (p.pos, pos) < 1f);
	}

	void Occupy (BUB2_Position position, bool occupied)
	{
		position.isOccupied = occupied;
		foreach (BUB2_Position neighbor in position.neighbors)
			neighbor.occupiedNeighbors += occupied ? 1 : -1;
	}

	void GenerateStartingBoard ()
	{
		Occupy (PositionAt (Vector3.zero), true);
		centerBall.pos = Vector3.zero;
		foreach (BUB2_Position position in positions)
		{
			if (position.pos.magnitude > 1f && position.pos.magnitude < (startRings + 0.5f) * ballSize)
			{
				BUB2_Ball ball = NewBall (Random.Range (0, ballSprites.Count));
				ball.transform.SetParent (centerBall.transform);
				ball.transform.localPosition = position.pos;
				ball.transform.localRotation = Quaternion.identity;
				ball.pos = position.pos;
				ball.x = position.x;
				ball.y = position.y;
				ball.onCenter = true;
				ball.readyToShoot = false;
				Occupy (position, true);
				currentBalls.Add (ball.gameObject);
			}
		}
		toShootCounter = maxToShoot;
		spawn = true;
		canSpawn = true;
	}

	BUB2_Ball NewBall (int id)
	{
		GameObject obj = ballsPool.Spawn ();
		BUB2_Ball ball = obj.GetComponent<BUB2_Ball> ();
		ball.id = id;
		obj.GetComponent<SpriteRenderer> ().sprite = ballSprites [id];
		obj.GetComponent<Rigidbody2D> ().isKinematic = true;
		obj.GetComponent<Rigidbody2D> ().velocity = Vector2.zero;
		obj.GetComponent<Collider2D> ().enabled = true;
		obj.GetComponent<Collider2D> ().isTrigger = false;
		ball.moving = false;
		ball.onCenter = false;
		ball.sameColor = false;
		ball.isChecked = false;
		ball.destroyed = false;
		ball.falling = false;
		ball.additional = false;
		ball.bouncing = false;
		ball.longBouncing = false;
		ball.hitCounter = 0;
		ball.neighbors.Clear ();
		return ball;
	}

	//loads a new ball into the launcher
	void SpawnBall ()
	{
		currentBall = NewBall (Random.Range (0, ballSprites.Count));
		currentBall.transform.SetParent (bug.transform.FindChild ("czolki3"));
		currentBall.transform.localPosition = new Vector3 (0f, 20f, 0f);
		currentBall.transform.localEulerAngles = Vector3.zero;
		currentBall.GetComponent<Collider2D> ().isTrigger = true;
		currentBall.readyToShoot = movingBall == null && newBalls.Count == 0;
		bug.GetComponent<Animator> ().Play ("loadBubble");
		spawn = false;
	}

	//a shot ball that came back to the launcher takes the place of the ball loaded meanwhile
	void ChangeBalls ()
	{
		changeBalls = false;
		if (movingBall == null)
			return;
		if (currentBall != null)
			currentBall.gameObject.SetActive (false);
		currentBall = movingBall;
		movingBall = null;
		currentBall.readyToShoot = newBalls.Count == 0;
		spawn = false;
	}

	public Vector3 FindNearestEmptyPosition (BUB2_Ball ball)
	{
		BUB2_Position nearest = null;
		foreach (BUB2_Position position in positions)
		{
			// Only free positions next to the cluster can hold a ball.
			if (!position.isOccupied && position.occupiedNeighbors > 0 &&
				(nearest == null || Vector3.Distance (position.pos, ball.transform.localPosition) < Vector3.Distance (nearest.pos, ball.transform.localPosition)))
			{
				nearest = position;
			}
		}
		Occupy (nearest, true);
		ball.pos = nearest.pos;
		ball.x = nearest.x;
		ball.y = nearest.y;
		return nearest.pos;
	}

	public void FindNeighbors (BUB2_Ball ball)
	{
		ball.neighbors.Clear ();
		foreach (GameObject obj in currentBalls)
		{
			BUB2_Ball other = obj.GetComponent<BUB2_Ball> ();
			float distance = Vector3.Distance (other.pos, ball.pos);
			if (other != ball && !other.destroyed && !other.falling && distance > 1f && distance < ballSize * 1.1f)
				ball.neighbors.Add (other);
		}
		if (ball != centerBall && Vector3.Distance (ball.pos, centerBall.pos) < ballSize * 1.1f)
			ball.neighbors.Add (centerBall);
	}

	//marks the ball and every ball of its colour joined to it
	public void FindSameColorGroup (BUB2_Ball ball)
	{
		FindNeighbors (ball);
		ball.sameColor = true;
		foreach (BUB2_Ball other in ball.neighbors)
		{
			if (!other.sameColor && !other.isCenterBall && other.id == ball.id)
				FindSameColorGroup (other);
		}
	}

	//marks every ball joined to this one without passing through the same colour group
	public void CheckGroup (BUB2_Ball ball)
	{
		FindNeighbors (ball);
		ball.isChecked = true;
		foreach (BUB2_Ball other in ball.neighbors)
		{
			if (!other.isChecked && !other.sameColor)
				CheckGroup (other);
		}
	}

	/// <summary>
	/// Bursts the same colour group if it has three balls or more, and drops the balls that hang
	/// on it only. Returns how many balls went.
	/// </summary>
	public int DestroyBalls (Vector3 position)
	{
		List<BUB2_Ball> group = new List<BUB2_Ball> ();
		List<BUB2_Ball> cutOff = new List<BUB2_Ball> ();
		foreach (GameObject obj in currentBalls)
		{
			BUB2_Ball ball = obj.GetComponent<BUB2_Ball> ();
			if (ball.sameColor)
				group.Add (ball);
			else if (!ball.isChecked)
				cutOff.Add (ball);
		}
		if (group.Count < 3)
			return 0;

		foreach (BUB2_Ball ball in group)
		{
			RemoveFromCluster (ball);
			ball.destroyed = true;
			ball.Anim.Play ("destroy");
			ShowPoints (ball.transform.position);
		}
		foreach (BUB2_Ball ball in cutOff)
		{
			RemoveFromCluster (ball);
			ball.falling = true;
			ball.transform.SetParent (transform);
			ball.Rigid.isKinematic = false;
			ball.Rigid.velocity = (ball.transform.position - position).normalized * 300f;
		}
		ballSound.PlayOneShot (resetBallClip);
		return group.Count + cutOff.Count;
	}

	void RemoveFromCluster (BUB2_Ball ball)
	{
		currentBalls.Remove (ball.gameObject);
		Occupy (PositionAt (ball.pos), false);
		ball.onCenter = false;
		ball.Collider.enabled = false;
	}

	//neighbours of the ball that hit the cluster are pushed away from it for a moment
	public void BounceBalls (GameObject hit)
	{
		BUB2_Ball hitBall = hit.GetComponent<BUB2_Ball> ();
		FindNeighbors (hitBall);
		foreach (BUB2_Ball ball in hitBall.neighbors)
		{
			if (ball.isCenterBall || ball.bouncing)
				continue;
			ball.pos = ball.transform.localPosition;
			ball.dir = (ball.pos - hitBall.pos).normalized;
			ball.bouncing = true;
		}
	}

	/// <summary>
	/// Shoots a wave of new balls in from outside the field at the cluster; the walls let them
	/// through until the last one has attached.
	/// </summary>
	public void ShootNewBalls ()
	{
		foreach (Collider2D col in BoundsColliders)
			col.isTrigger = true;
		if (currentBall != null)
			currentBall.readyToShoot = false;
		for (int i = 0; i < newBallsCount; i++)
		{
			BUB2_Ball ball = NewBall (Random.Range (0, ballSprites.Count));
			Vector2 from = Random.insideUnitCircle.normalized * 900f;
			ball.transform.SetParent (transform);
			ball.transform.position = (Vector2)centerBall.transform.position + from;
			ball.additional = true;
			ball.moving = true;
			ball.readyToShoot = false;
			ball.Rigid.isKinematic = false;
			ball.Rigid.velocity = -from.normalized * shootForce;
			newBalls.Add (ball);
		}
		gameSound.PlayOneShot (loadClip);
	}

	public void ShowPoints (Vector3 pos)
	{
		GameObject points = plusPointsPool.Spawn ();
		points.transform.SetParent (pointsParent);
		points.transform.position = pos;
		points.GetComponent<BUB2_PlusPoints> ().timer = 0.8f;
		points.transform.FindChild ("points").position = pos;
		points.transform.FindChild ("points").GetComponent<UnityEngine.UI.Text> ().text = "+" + pointsForBall;
	}

	public Vector2 RotateVector2 (Vector2 vector, float degrees)
	{
		return vector.RotatedAround (Vector2.zero, degrees * Mathf.Deg2Rad);
	}

	//a ball of the cluster out of the field ends the game after a second
	void EndThisGame ()
	{
		if (endGame)
		{
			if (endTimer > 0f)
			{
				endTimer -= Time.deltaTime;
			}
			else
			{
				endTimer = 1f;
				endGame = false;
				IslandsManager.Instance.currentGameObject.EndGame (false);
			}
		}
	}
}
