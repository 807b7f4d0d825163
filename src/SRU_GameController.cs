/*
 * Runs the spider runner's speed, scoring and game-over sequence. Each running frame pushes the
 * current speed to the spider, its animator, the background and the run-sound pitch, and starts a
 * one-second fade once the spider dies. Each physics step adds one point while the spider lives
 * and raises the speed by 0.1 × difficulty after each second of movement. PauseGame records
 * whether the body was already kinematic so that ResumeGame can restore that state, and
 * RestartGame resets speed and timers and resets every sub-system.
 */
using UnityEngine;

public class SRU_GameController : MonoBehaviour {
    public SRU_Spider spider;
    public SRU_PlatformSpawner platforms;
    public SRU_Background bg;

    public Transform pointsParent;
    public ObjectsPool addPointsPool;

    public AudioSource spiderSound;
    public AudioSource collectSound;
    public AudioSource runSound;

    public AudioClip jumpClip;
    public AudioClip switchClip;
    public AudioClip dieClip;
    public AudioClip hitClip;

    /// <summary>
    /// Lerped between 0.75 and 1.25 at Start, it scales only the speed increment. At 1.25 the speed
    /// goes from 15 to 15.125 after the first second.
    /// </summary>
    private float difficulty; 

    public float speed =15f;

    float speedTimer = 1f;
    float endTimer = 1f;

    bool endGame;

    /// <summary>
    /// Holds true when the body was already kinematic at pause time. ResumeGame then leaves it
    /// kinematic instead of making it dynamic.
    /// </summary>
    bool isKinematic = true;

	// Use this for initialization
	void Start () {
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(spiderSound, Minigame.ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(runSound, Minigame.ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(collectSound, Minigame.ManagedItemBehaviour.Stop);
        
        difficulty = IslandsManager.Instance.currentGameObject.GetDifficultyLerp(0.75f, 1.25f);
	}
	
	// Update is called once per frame
	void Update () {

        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            UpdateSpeed();
            // endGame is set after this call, so the fade begins on the frame after death is
            // noticed.
            EndingGame();
            
            if(!endGame && spider.dead)
            {
                endGame = true;
            }
        }     
	}

    void FixedUpdate()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            UpdatePoints();
            IncreaseSpeed();
        }
    }

    void PauseGame()
    {
        if (!spider.Rigid.isKinematic)
        {
            spider.Rigid.isKinematic = true;
            isKinematic = false;
        }
        else
        {
            isKinematic = true;
        }

        spider.Anim.speed = 0f;

        foreach (GameObject gObject in platforms.currentFlies)
        {
            gObject.GetComponent<Animator>().speed = 0f;
        }
    }

    void ResumeGame()
    {
        if (isKinematic)
        {
            spider.Rigid.isKinematic = true;
        }
        else
        {
            spider.Rigid.isKinematic = false;
        }

        spider.Anim.speed = 1f;

        foreach (GameObject gObject in platforms.currentFlies)
        {
            gObject.GetComponent<Animator>().speed = 1f;
        }
    }

    void RestartGame()
    {
        speed = 15f;

        // At the reset speed of 15, the pitch becomes 1.5, the same ratio UpdateSpeed uses.
        runSound.pitch = speed / 10;

        bg.speed = 0;
        speedTimer = 1f;
        endGame = false;
       
        spider.Reset();
        platforms.Reset();
        bg.Reset();
        addPointsPool.KillAll();
    }

    void IncreaseSpeed()
    {
        if (speed > 0 && !spider.dead && spider.moving)
        {
            // Called from FixedUpdate, so deltaTime here is the fixed step and the timer counts
            // physics time.
            if (speedTimer > 0f)
                speedTimer -= Time.deltaTime;
            else
            {
                speed +=0.1f *difficulty;
                speedTimer = 1f;
            }
        }
    }

    void EndingGame()
    {
        if (endGame)
        {
            if (endTimer > 0f)
            {
                endTimer -= Time.deltaTime;

                foreach (SpriteRenderer s in spider.Sprites)
                {
                    // Alpha follows the timer from 1 down to 0, fading the spider out over one
                    // second before EndGame(false) runs.
                    s.color = new Color(1f, 1f, 1f, endTimer);
                }
            }
            else
            {
                // Rearmed so that a later death fades again from full opacity.
                endTimer = 1f;
                endGame = false;
                IslandsManager.Instance.currentGameObject.EndGame(false);
            }
        }
    }

    void UpdateSpeed()
    {
        spider.speed = speed;
        spider.Anim.SetFloat("speed", speed / 10);
        bg.speed = speed;

        runSound.pitch = speed / 10;
    }

    void UpdatePoints()
    {
        if(!spider.dead)
        {
            // Awards one point per physics step, so the score rate follows the fixed timestep and
            // not the frame rate.
            IslandsManager.Instance.currentGameObject.ChangeScore(1);
        }
    }

    public void SpawnPoints(Vector3 pos)
    {
        GameObject point = addPointsPool.Spawn();
        // Converts the world position to screen pixels, because the popup lives under the UI
        // parent.
        point.transform.position = Camera.main.WorldToScreenPoint(new Vector3(pos.x, pos.y, 0f));
        point.transform.parent = pointsParent;
        point.GetComponent<SRU_PlusPoints>().timer = 0.6f;
        // Aligns the child text with its parent and shows the spider's current flyPoints value.
        point.transform.FindChild("plusPoints").position = point.transform.position;
        point.transform.FindChild("plusPoints").GetComponent<UnityEngine.UI.Text>().text = "+" + spider.flyPoints;
    }
}
