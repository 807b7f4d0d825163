/*
 * Runs a flying enemy's periodic decisions and its balloon-pump cycle. While the game runs and no
 * pump is under way, Update counts timeLeft down, calls the overridable Think when it expires and,
 * until popped, sends MoveTo toward currentTarget to sibling components. OnLanded schedules
 * StartPump after a difficulty-scaled delay, and OnPumpFinished clears pumping and popped so
 * movement resumes.
 */
using System.Collections.Generic;
using UnityEngine;

public class BFAiBase : MonoBehaviour
{
    public Vector3 currentTarget;
    public float updateInterval = 1.0f;
    public float initialPointDistSq = 1600;
    protected bool fly = true;
    protected bool popped = false;
    public float timeLeft = 0.5f;
    public Vector3 entryPosition;
    public Animator characterAnim;

    public float balloonPumpDelay = 2.0f;
    public float balloonPumpDuration = 2.0f;
    public float pumpTimeLeft; 	//The max amount of time they have before popping.
    protected bool pumping;
    protected Vector3 lastAccel;
    protected Collider2D collider;

	void Awake()
	{
		collider = GetComponent<Collider2D> ();
	}

	void Start () 
    {
        currentTarget = transform.position;
	}

    public virtual void Update()
    {
        if( IslandsManager.Instance.currentGameObject.isRunning 
            && !pumping)
        {
            timeLeft -= Time.deltaTime;

            if( !popped )
            {
                if( timeLeft < 0 )
                {
                    Think();

                    //faster at lower difficulties...

                    float dificultyOffset = 3.0f + BFGameLogic.Instance.GetDifficulty();

                    // Difficulty 0 gives 6/3 = 2, doubling updateInterval; difficulty 3 gives 6/6
                    // = 1.
                    float dificultyMultiplier = 6.0f / dificultyOffset;

                    timeLeft = updateInterval * dificultyMultiplier;
                }

                if(fly)
                {
                    // Subtracting the collider offset makes the collider, not the transform
                    // origin, arrive at currentTarget.
                    SendMessage("MoveTo", currentTarget - new Vector3(collider.offset.x, collider.offset.y, 0), SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    public void OnPopped()
    {
        popped = true;
    }
    public void OnKilled()
    {
        fly = false;
        // Disabling the component stops Update, so Think and MoveTo are no longer sent.
        enabled = false;
    }

    protected virtual void Think()
    {
    }

    public Vector3 GetAvoidanceAccel()
    {
        List<GameObject> others = BFGameLogic.Instance.CurrentEnemeis;
        Vector3 accel = Vector3.zero;

        foreach(GameObject other in others)
        {
            // Unity's bool conversion skips destroyed enemies as well as this one.
            if( other && other != gameObject )
            {
                Vector3 diff = transform.position - other.transform.position;

                // Repulsion falls off with the square of distance: its magnitude is 20000000 / d²,
                // so an enemy 100 units away adds 2000.
                accel += 20000000f * diff.normalized / diff.sqrMagnitude; 
            }
        }

        lastAccel = accel;

        return accel;
    }

    public void OnLanded()
    {
        if( !pumping )
        {
            pumping = true;

            //faster at lower levels:
            float dificultyOffset = 3.0f / (2.0f + BFGameLogic.Instance.GetDifficulty());


            // Difficulty 0 scales by 3/2, so the default 2-second delay becomes 3; difficulty 1
            // keeps it at 2.
            float delay = balloonPumpDelay * dificultyOffset;

            pumpTimeLeft = balloonPumpDuration + delay;

            Invoke("StartPump", delay);
        }
    }
    public void StartPump()
    {
        SendMessage("OnPumpStarted", balloonPumpDuration);
    }
    public void CancelPump()
    {
        pumping = false;
        CancelInvoke("StartPump");
    }
    public void OnPumpFinished()
    {
        pumping = false;
        popped = false;
    }

}
