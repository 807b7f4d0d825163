/*
 * Aims and fires a slingshot. TouchStarted and TouchEnded set the held and released flags. While a
 * touch is held, Update turns the slingshot toward the cursor and ControllBall pulls the given
 * ball into the pouch; on release, ControllBall launches the ball by setting its moving flag. Both
 * require that the ball is not moving and that game.spawn is false.
 */
using UnityEngine;

public class BUB_Slingshot : MonoBehaviour 
{
	public BUB_GameController game;
	public GameObject pointer;

	/// <summary>
	/// Written in LateUpdate, so Update sees the previous frame's isRunning and skips the first
	/// running frame.
	/// </summary>
	public bool previousRunning;

	/// <summary>
	/// Keeps the pull sound and get_ready animation from restarting each frame; only ResetSlingshot
	/// clears it.
	/// </summary>
	public bool animating;

	private Vector3 screen;
	private float angle;

	private float timer;

	private bool touching;
	private bool stoppedTouching;

	private void Start()
	{
		pointer.GetComponent<SpriteRenderer>().enabled = false;
	}

	private void Update()
	{
		// Reads the last entry of game.currentBalls, so that list must be non-empty while a touch
		// is held.
		if(IslandsManager.Instance.currentGameObject.isRunning && previousRunning && (touching && !game.currentBalls[game.currentBalls.Count-1].GetComponent<BUB_Ball>().moving && !game.spawn))
		{
            if(!animating)
            {
                game.slingshotSound.clip = game.pullSound;
                game.slingshotSound.Play();
                
                transform.FindChild("rubber").GetComponent<Animator>().enabled = true;
				transform.FindChild("rubber").GetComponent<Animator>().Play("get_ready",0,0);

                animating = true;
            }

			screen = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			// Vector3.Angle is unsigned, 0 to 180, so 90 minus it turns a cursor straight above
			// the pointer into z 0 and one at 45 degrees up-right into z 45; near-horizontal aims
			// are clamped to 80 or -80.
			angle = Vector3.Angle(screen - pointer.transform.position, Vector3.right);

			if(screen.y <= -350)
			{
				if(angle < 10)
					transform.eulerAngles = new Vector3(0,0,80);
				else if(angle > 170)
					transform.eulerAngles = new Vector3(0,0,-80);
				else
				transform.eulerAngles = new Vector3(0,0,90-angle);

				if(screen.y > -450f)
				{
					if(screen.x > 0)
					{
						transform.eulerAngles = new Vector3(0,0,80);
					}
					else
					{
						transform.eulerAngles = new Vector3(0,0,-80);
					}
				}
			}
		}
	}

	private void LateUpdate()
	{
		previousRunning = IslandsManager.Instance.currentGameObject.isRunning;
	}

	public void ControllBall(GameObject ball)
	{
		if(touching && !ball.GetComponent<BUB_Ball>().moving && !game.spawn)
		{
			pointer.GetComponent<SpriteRenderer>().enabled = true;

			if (ball.GetComponent<BUB_Ball>().id == 0)
				pointer.GetComponent<SpriteRenderer>().color = new Color(0.33f,0.33f,0.33f);
			else if(ball.GetComponent<BUB_Ball>().id == 1)
				pointer.GetComponent<SpriteRenderer>().color = new Color(0.0f,0.8f,1.0f);
			else if(ball.GetComponent<BUB_Ball>().id == 2)
				pointer.GetComponent<SpriteRenderer>().color = new Color(0.4f,1.0f,0.1f);
			else if(ball.GetComponent<BUB_Ball>().id == 3)
				pointer.GetComponent<SpriteRenderer>().color = new Color(1.0f,0.0f,0.8f);
			else if(ball.GetComponent<BUB_Ball>().id == 4)
				pointer.GetComponent<SpriteRenderer>().color = new Color(1.0f,0.1f,0.0f);
			else if(ball.GetComponent<BUB_Ball>().id == 5)
				pointer.GetComponent<SpriteRenderer>().color = Color.yellow;

			ball.GetComponent<BUB_Ball>().moving = false;

			// timer stops at about 0.25, so timer*4 reaches 1 and the ball settles exactly on the
			// pouch point, after about 15 calls at 60 frames per second.
			if(timer < 0.25f)
			{
				timer += Time.deltaTime;
			}

			ball.transform.localPosition = Vector3.Lerp(ball.transform.localPosition,new Vector3(4.5f,-205f,0),timer*4);
			ball.transform.localEulerAngles = Vector3.zero;
		}
		else if(stoppedTouching && !ball.GetComponent<BUB_Ball>().moving && !game.spawn)
		{
			// Clearing stoppedTouching and setting moving makes this branch run once per release;
			// the zeroed timer lets the next pull ease in again.
			timer = 0;

			transform.FindChild("rubber").GetComponent<Animator>().enabled = true;
			transform.FindChild("rubber").GetComponent<Animator>().Play("shoot",0,0);

            game.slingshotSound.clip = game.shotSound;
            game.slingshotSound.Play();

			ball.GetComponent<BUB_Ball>().moving = true;

			pointer.GetComponent<SpriteRenderer>().enabled = false;

			stoppedTouching = false;
		}
	}

    public void ResetSlingshot()
    {
        transform.FindChild("rubber").GetComponent<Animator>().enabled = false;
        transform.FindChild("rubber").GetComponent<Animator>().enabled = false;
        transform.FindChild("rubber").GetComponent<SpriteRenderer>().sprite = game.rubberStatic;
    
        animating = false;
    }

	public void TouchStarted()
	{
		if(!game.ending)
		{
			touching = true;
			stoppedTouching = false;
		}
	}

	public void TouchEnded()
	{
		if(!game.ending)
		{
			touching = false;
			stoppedTouching = true;
		}
	}
}
