/*
 * Runs the launcher. While rotating, it sweeps the barrel up and down with a looping sound. When
 * the input controller sets shoot, it pulls the handle back in proportion to the charged speed and
 * waits out launchTimer. It then tweens the handle back and fires the disk as a physics impulse
 * along the barrel angle. Update does nothing unless the game is running now and was running at
 * the previous frame's end (input.previousRunning). Its sounds are registered with the current
 * minigame object using the Stop behaviour.
 */
using UnityEngine;
using DG.Tweening;

public class SS_LaucherController : MonoBehaviour {

    public SS_InputController input;
    public SS_BackgroundLoop background;
    public GameObject disk;
    public GameObject barrell;
    public GameObject spring;
    public GameObject handle;
    public Vector3 diskPos;
    public Vector3 diskRot;

    public AudioSource shootSound;
    public AudioSource hitWaterSound;
    public AudioSource sinkSound;
    public AudioSource barrellSound;
    public AudioClip springClip;
    public AudioClip shotClip;

    public bool rotating = true;
    /// <summary>
    /// Delay between Launch and Shoot, counted down in Update and set back to 0.25 after each shot.
    /// </summary>
    private float launchTimer = 0.25f;

    public GameObject jumpsPanel;
    public Vector3 shootDirection;

    private float startHandleX;
    private float startTime;
    private float rotateSpeed;
    private bool moveUp;
    private bool launched;

	void Start () {
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(sinkSound, Minigame.ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(shootSound, Minigame.ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(hitWaterSound, Minigame.ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(barrellSound, Minigame.ManagedItemBehaviour.Stop);
        rotateSpeed = 50f;
        rotating = true;
        // Rest position of the handle, used to tween it forward again before the shot.
        startHandleX = handle.transform.localPosition.x;
        jumpsPanel.SetActive(false);
	}
	

	void Update () {
        if (IslandsManager.Instance.currentGame.isRunning && input.previousRunning)
        {

            if (rotating)
            {
                RotateBarrell();
                    if(!barrellSound.isPlaying)
                        barrellSound.Play();
            }
            else
            if (barrellSound.isPlaying)
                barrellSound.Stop();


            // While charging, the disk's pose is copied each frame, so diskPos and diskRot hold
            // the pose from just before launch.
            if (input.forceBar.transform.FindChild("bar").GetComponent<UnityEngine.UI.Image>().enabled)
            {
                diskPos = disk.transform.position;
                diskRot = disk.transform.eulerAngles;
            }
            
            // Clearing shoot here makes Launch run once per release.
            if (input.shoot)
            {
                Launch();
                input.shoot = false;
            }

            if (launched)
            {
                // The timer has three stages. Above 0.1 it only counts down. From 0.1 down to 0,
                // the return tween to startHandleX is issued on each frame of that window. At 0 or
                // below, the disk is fired and the cycle resets.
                if (launchTimer > 0.1f)
                {
                    launchTimer -= Time.deltaTime;
                }
                else
                if (launchTimer > 0 && launchTimer <= 0.1f )
                {
                    handle.transform.DOLocalMoveX(startHandleX, 0.25f);
                    launchTimer -= Time.deltaTime;
                }
                else
                {
                    Shoot();
                    launchTimer = 0.25f;
                    launched = false;
                }
            }
        }
	}

    void RotateBarrell()
    {
        // eulerAngles.z reads in [0, 360), so small negative tilts appear as values near 360.
        // Tracing from 0 with moveUp false, z decreases, wraps to about 359 and keeps falling. At
        // 345 or less, moveUp is set and z rises back through 0 until it reaches 22, where moveUp
        // is cleared and the cycle repeats. The barrel therefore sweeps between about -15° and
        // +22°.
        if (barrell.transform.eulerAngles.z <= 345 && barrell.transform.eulerAngles.z > 30 && !moveUp)
        {
            moveUp = true;
        }
        else
        if ((barrell.transform.eulerAngles.z < 22 || barrell.transform.eulerAngles.z > 330) && moveUp)
        {
            // The step is fixedDeltaTime * rotateSpeed per Update call; for example, 0.02 * 50
            // gives 1 degree each frame.
            barrell.transform.rotation = Quaternion.Euler(0, 0, barrell.transform.rotation.eulerAngles.z + Time.fixedDeltaTime * rotateSpeed);
        }
        else
        if (barrell.transform.eulerAngles.z >= 22 && barrell.transform.eulerAngles.z < 300 && moveUp)
        {
            moveUp = false;
        }
        else
        if ((barrell.transform.eulerAngles.z >= 0 && barrell.transform.eulerAngles.z <= 23 || barrell.transform.eulerAngles.z > 345) && !moveUp)
        {
            barrell.transform.rotation = Quaternion.Euler(0, 0, barrell.transform.rotation.eulerAngles.z - Time.fixedDeltaTime * rotateSpeed);
        }
    }


    void Launch()
    {
        // Pulls the handle back speed/800 from its current x, clamped at -160. For example, from x
        // = 0, speed 48000 gives -60 and speed 240000 is clamped to -160.
        float endPos = handle.transform.localPosition.x - input.speed/800;
        if (endPos < -160)
            endPos = -160;

        handle.transform.DOLocalMoveX(endPos, 0.25f);
        shootSound.pitch = 1;
        shootSound.clip = springClip;
        shootSound.Play();

        // The spring clip depends on the pull. Between -115 and -70 it plays "spring4", at -115 or
        // below "spring3", and above -70 no clip is played.
        if (endPos < -70 && endPos > -115)
            spring.GetComponent<Animator>().Play("spring4", 0, 0f);
        else
        if (endPos <= -115)
            spring.GetComponent<Animator>().Play("spring3", 0, 0f);

        // Starts the launchTimer stages in Update.
        launched = true;

    }

    void Shoot()
    {
        // The disk is made dynamic so the impulse below moves it.
        disk.GetComponent<Rigidbody2D>().isKinematic = false;
        // The vertical part is halved, so the vector is not unit length. At 20° it is about (0.94,
        // 0.17), and the impulse is that vector times speed.
        shootDirection = new Vector3(Mathf.Cos(Mathf.Deg2Rad * barrell.transform.eulerAngles.z), Mathf.Sin(Mathf.Deg2Rad * barrell.transform.eulerAngles.z) / 2 , 0);
        disk.GetComponent<Rigidbody2D>().AddForce(shootDirection * input.speed, ForceMode2D.Impulse);
        disk.GetComponent<SS_DiskController>().moving = true;
        shootSound.pitch = 1;
        shootSound.clip = shotClip;
        shootSound.Play();
        jumpsPanel.SetActive(true);
    }

    



}
