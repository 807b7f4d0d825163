/*
 * A table cup that lowers while moveDown is set and rises when clicked while resting down. Update
 * drives both moves each frame while the minigame runs, and startTime anchors their speed. isUp
 * and isDown change only when a move finishes.
 */
using UnityEngine;
using DG.Tweening;

public class WTC_Cup : MonoBehaviour 
{
	public bool  			isCube;
	public bool  			isShuffling;
    public bool				isUp = true;
	public bool				isDown;
	public bool				moveDown;
	public bool				clickable;

	private WTC_GameMechanic game;

    private bool			moveUp;
    private float 			maxPosY;
    private float 			minPosY;

    public float			startTime;
	private float			journeyLength;

	public int 				order;

	void Start () 
	{
		game = GameObject.Find("table").GetComponent<WTC_GameMechanic>();
		maxPosY = 130f;
		minPosY = -115f;
	}

	void Update()
	{
		if(IslandsManager.Instance.currentGameObject.isRunning)
		{
			if(moveDown && isUp)
			{
				MoveCupDown();

				if(!game.cupSound.isPlaying)
				{
					game.cupSound.clip = game.moveDown;
					game.cupSound.Play();
				}
			}
			
            // A lift also needs clickable, so the cup does not rise until it is enabled.
            if(clickable && moveUp && isDown)
                MoveCupUp(175f);
		}
	}
    
    void OnMouseDown()
    {
        // A click counts only while the cup rests down and is not shuffling. It stamps startTime
        // so the lift speed builds from this moment.
        if(IslandsManager.Instance.currentGameObject.isRunning && !isUp && !isShuffling && isDown)
        {
            startTime = Time.time;
            moveUp = true;
        }
    }

    public void MoveCupUp(float velocityFactor) 
	{
        Vector3 maxPos = new Vector3(transform.localPosition.x, maxPosY, transform.localPosition.z);
        journeyLength = Vector3.Distance(transform.localPosition, maxPos);

		if(!game.cupSound.isPlaying)
		{
			game.cupSound.clip = game.moveUp;
			game.cupSound.Play();
		}

        if(transform.localPosition.y < maxPosY)
        {
            // Each frame lerps from the current position, with a fraction equal to elapsed time
            // times the factor divided by the remaining distance, so the cup eases in and snaps
            // home once the fraction reaches 1. Example: 0.5 s at 175 covers 87.5, which against
            // 245 left gives about 0.36.
            float distCovered = (Time.time - startTime) * velocityFactor;
            float fracJourney = distCovered / journeyLength;
            transform.localPosition = Vector3.Lerp(transform.localPosition, maxPos, fracJourney);
			isUp = false;
        }
        else
        {
            // Reaching the top clears the move and records the cup as up.
            moveUp = false;
            isUp = true;
			isDown = false;
        }
	}

	public void MoveCupDown() 
	{
        Vector3 minPos = new Vector3(transform.localPosition.x, minPosY, transform.localPosition.z);
        journeyLength = Vector3.Distance(transform.localPosition, minPos);

        if(transform.localPosition.y > minPosY)
        {
            // The drop uses a fixed speed factor of 15, much slower than the 175 used for the lift
            // from Update.
            float distCovered = (Time.time - startTime) * 15f;
            float fracJourney = distCovered / journeyLength;
            transform.localPosition = Vector3.Lerp(transform.localPosition, minPos, fracJourney);
            isDown = false;
        }
        else
        {
            moveDown = false;
            isUp = false;
            isDown = true;
            // The put-down sound plays once, because clearing moveDown stops further calls.
            game.putDownSound.Play();
        }

	}
}
