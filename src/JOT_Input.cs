using UnityEngine;

/* This class represents the the input system of the Jötunn Hunter Minigame.
 */
public class JOT_Input :  MonoBehaviour 
{
    /* Variable that contains the crossbow component of the minigame. */
    public JOT_Balista balista;
    /* Variable that contains the enemy spawner component of the minigame. */
    public JOT_EnemySpawner spawner;
	/* Variable that contains the touching condition of the minigame. */
	public bool touching;
	/* Variable that acts as the condition that the minigame starts. */
    public bool started;     
	/* Variable that acts as the finger id of the touch. */
	private int fingerID = -1;
	/* Variable that acts as the angle of the balista to the side. */
	private float angle;
    
    /* This method is called when the minigame gameobject is enabled. 
    */
    void Start () 
	{
        // The minigame's input module is set up before any Update reads touches from it.
        IslandsManager.Instance.currentGameObject.InitInputModule();
    }

    /* This method is called once per frame and calls the TouchManager method.
    */
    void Update () 
	{
		// Touches are ignored while the spawner reports the player dead, so no shot is fired
		// during the end-game delay.
		if (IslandsManager.Instance.currentGameObject.isRunning == true && IslandsManager.Instance.currentGameObject.Input.touchCount > 0 && spawner.dead == false)
			TouchManager();
	}
    /* This method resets the input system.
    */
	public void Reset ()
	{
		this.started = false;
		this.touching = false;
        this.fingerID = -1;
	}

    /* This method checks the input of the player, allowing to know at which location is point the player with the balista and the angle which this will shoot.
     */
    void TouchManager () 
	{
		Touch touch = IslandsManager.Instance.currentGameObject.Input.GetLastTouch();  //Just take the last finger.
		Vector3 v = Vector3.zero;

        // The tracked finger is only replaced when none is tracked or a single touch remains;
        // otherwise the tracked finger is followed, even if others are added.
        if ((this.fingerID == -1) || (IslandsManager.Instance.currentGameObject.Input.touchCount == 1))
            this.fingerID = touch.fingerId; //If there is no touch we set the actual
        else
            touch = IslandsManager.Instance.currentGameObject.Input.GetFingerTouch(this.fingerID); //The actual finger is here

        if (touch.phase == TouchPhase.Began) //This is the first touch
        {
			this.touching = true; 
			// Every new touch loads the balista, even when a touch is already being tracked.
			this.balista.Load();
		}
		if(this.touching == true && touch.fingerId == this.fingerID) //Moving your stick
		{
			if(touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
			{
				if (!IslandsManager.Instance.currentGameObject.IsOverPauseButton())
				{
					v = Camera.main.ScreenToWorldPoint(touch.position);
					angle = Vector3.Angle(v - this.balista.transform.position, Vector3.right);

					// Aiming only responds below y = -350; between -450 and -350 it snaps to the
					// far ±80 degree aim according to the side of x.
					if(v.y <= -350f)
					{
                        // The angle is measured from the right direction, so 90 - angle turns it
                        // into a tilt from vertical; below 10 or above 170 the tilt is clamped to
                        // ±80 degrees.
                        if (angle < 10f)
                            balista.transform.eulerAngles = new Vector3(0, 0, 80f);
                        else if (angle > 170f)
                            balista.transform.eulerAngles = new Vector3(0, 0, -80f);
                        else
                            balista.transform.eulerAngles = new Vector3(0, 0, 90f - angle);
                        if (v.y > -450)
                        {
                            if (v.x > 0)
                                balista.transform.eulerAngles = new Vector3(0, 0, 80f);
                            else
                                balista.transform.eulerAngles = new Vector3(0, 0, -80f);       
                        }
                    }
				}
				
			}	
		}

        if (this.touching == true && touch.fingerId == this.fingerID) //Input for stopping moving and shoot
		{
			if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				// Releasing over the pause button does not shoot, and touching stays true.
				if (!IslandsManager.Instance.currentGameObject.IsOverPauseButton())
				{
					this.balista.Shoot();
					this.touching = false;
				}
			}
        }
    }
}
