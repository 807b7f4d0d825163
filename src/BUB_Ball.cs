using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

/// <summary>
/// Attached to every pooled ball; the grid, the slingshot shot and falling balls all use this same
/// component, told apart by the state flags below.
/// </summary>
public class BUB_Ball : MonoBehaviour
{

	public bool moving;		//whether ball is moving
	public bool stopping;	//whether ball is stopping
	public bool stopped;	//whether ball is stopped
	public bool destroyed;	//whether ball is destroyed
	public bool isChecked;	//whether ball is checked
	public bool fading;		//whether ball is fading
	public bool falling;	//whether ball is falling
	public bool sameColor;	//whether ball is with the same color
	public bool bouncing;	//whether ball is bouncing
	public List<BUB_Ball> neighbors;	//list of ball neighbors
	public int id;			//color number
	public int row;			//row number
	public int column;		//column number
	public Vector2 pos;		//position at the board
	public Tween punchTween;//punch tween
	private BUB_GameController game;	//game controller
	private float bounceTime = 0.33f;	//bounce time

	// Use this for initialization
	private void Start ()
	{
		game = GameObject.Find ("game_root").GetComponent<BUB_GameController> ();
	}

	private void FixedUpdate() 
	{
		if (IslandsManager.Instance.currentGameObject.isRunning)
		{
			//move
			MoveBall ();
			//fall
			DropBall ();
			//bounce
			if (bouncing) 
			{
				// A ball bounces for 0.33 seconds after a neighbour lands, then the grid is
				// snapped back to its slots unless a slide-down spawn is in progress.
				if (bounceTime > 0) 
				{
					bounceTime -= Time.deltaTime;
				} 
				else 
				{
					bouncing = false;
					bounceTime = 0.33f;
					if (game.movesLeft > 0 && !game.spawn) 
					{
						game.CheckPositions ();
					}
				}
			}
		}
	}

	//move ball
	private void MoveBall()
	{
		if (moving)
		{
			// The trail is switched off on spawn and on slide, so it is turned back on only while
			// the ball is in flight.
			if (!this.transform.FindChild ("trail").gameObject.activeSelf) 
			{
				this.transform.FindChild ("trail").gameObject.SetActive (true);
			}
			// The body must be non-kinematic in flight so wall and ball collisions are reported;
			// it goes kinematic again on impact.
			this.GetComponent<Rigidbody2D> ().isKinematic = false;
			if (this.transform.parent.name != "balls") 
			{
				// A loaded ball is parented to the slingshot; it is reparented on its first moving
				// step so it stops following the slingshot.
				this.transform.SetParent (GameObject.Find ("balls").transform);				
			}
			// Moves 30 units per physics step along the ball's own up axis, which the slingshot
			// aim and wall reflections set.
			this.transform.position += this.transform.up * 30;
		}
	}

	//fall
	private void DropBall()
	{
		if (falling)
		{
			// Below -1000 the dropped ball is off screen: it shows a plus-points popup, returns to
			// the pool and leaves the board list.
			if (this.transform.position.y < -1000f) 
			{
				if (!game.pointsSound.isPlaying) 
				{
					game.pointsSound.Play ();
				}
				GameObject obj = game.plusPointsPool.Spawn ();
				obj.transform.SetParent (game.minigameCanvas.transform);
				obj.GetComponent<RectTransform> ().position = Camera.main.WorldToScreenPoint (this.transform.position);
				this.gameObject.SetActive (false);
				game.currentBalls.Remove (this.gameObject);
				falling = false;
			} else 
			{
				// Falls 35 units per physics step with no acceleration.
				this.transform.position = new Vector3 (this.transform.position.x, this.transform.position.y - 35, 0);
			}
		}
	}

	//ball collision
	private void OnCollisionEnter2D(Collision2D coll) 
	{
		if (coll.gameObject.tag == "Safe" || coll.gameObject.tag == "Finish") 
		{
			game.hitWallSound.Play ();
		} 
		else if (coll.gameObject.tag == "Player") 
		{
			game.hitBallSound.Play ();
		}
		//collide with wall
		if (coll.gameObject.tag == "Safe") 
		{
			// Negating the Euler angles mirrors the flight direction off a side wall, e.g. a z
			// rotation of 30 becomes -30.
			this.transform.eulerAngles = -this.transform.eulerAngles;
		}
		//collide with another ball or top wall
		if (coll.gameObject.tag == "Finish" || coll.gameObject.tag == "Player") 
		{
			// Only a ball in flight is stopped; the controller then snaps it to the nearest free
			// slot once it sees stopping.
			if (moving) 
			{
				stopping = true;
				moving = false;				
				this.GetComponent<Rigidbody2D> ().isKinematic = true;	
			}
		}

	}

	//method for resetting ball
	//called when spawning new ball
	public void ResetBall()
	{
		moving = false;
		stopping = false;
		stopped = false;
		destroyed = false;
		isChecked = false;
		fading = false;
		falling = false;
		sameColor = false;
		bouncing = false;
		neighbors.Clear ();
		pos = Vector2.zero;
		this.GetComponent<SpriteRenderer> ().color = Color.white;
	}
}
