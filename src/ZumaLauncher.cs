/*
 * Holds the ball ready to fire and the next one, both drawn at random from ZumaLogic's spawner.
 * Shoot detaches the current ball and gives it a velocity, moves the next ball into the firing
 * slot, spawns a new next ball and plays a random launch sound if any are set. RestartGame and
 * AddPurgeDisplay act on the same held balls.
 */
using UnityEngine;

public class ZumaLauncher : MonoBehaviour {
    public static ZumaLauncher instance { get; private set; } //Singleton pattern 

    public Transform currentBallParent;
    public Transform nextBallParent;

    public float shootSpeed = 300f;
    public AudioClip[] launchSounds;

    public GameObject purgeDisplay;

    private ZumaBall currentBall;
    private ZumaBall nextBall;

    private AudioSource audioSource;

    void Awake() {
        audioSource = GetComponent<AudioSource>();
        // Each launcher's Awake overwrites this static instance.
        instance = this;
    }

    void Start() {
        currentBall = Instantiate(ZumaLogic.Instance.spawner.GetRandomBall(), currentBallParent.position, Quaternion.identity);
        currentBall.transform.parent = currentBallParent;
        nextBall = Instantiate(ZumaLogic.Instance.spawner.GetRandomBall(), nextBallParent.position, Quaternion.identity);
        nextBall.transform.parent = nextBallParent;
    }

    public ZumaBall Shoot(Vector2 direction) {
        var originalBall = currentBall;
        currentBall.transform.parent = null;
        // ZumaBall moves itself by this velocity while it is off a path; a unit direction gives a
        // speed of shootSpeed.
        currentBall.velocity = direction * shootSpeed;
        currentBall.name = "PlayerBall";
        currentBall = nextBall;
        currentBall.transform.parent = currentBallParent;
        currentBall.transform.position = currentBallParent.position;
        currentBall.rigidbody.velocity = new Vector2(0, 0);
        nextBall = Instantiate(ZumaLogic.Instance.spawner.GetRandomBall(), nextBallParent.position, Quaternion.identity);
        nextBall.transform.parent = nextBallParent;

        if (launchSounds.Length > 0) {
            var launchSound = launchSounds[Random.Range(0, launchSounds.Length)];
            audioSource.clip = launchSound;
            audioSource.Play();
        }
        // Returns the fired ball, since currentBall now refers to the promoted next ball.
        return originalBall;
    }

    public void RestartGame() {
        ZumaLogic.Instance.DoRestartGame();
        // The held balls are destroyed and Start runs again to draw a fresh pair.
        if (currentBall) Destroy(currentBall.gameObject);
        if (nextBall) Destroy(nextBall.gameObject);
        Start();
    }

    /// <summary>
    /// Marks the held ball as a colorwipe shot, attaches the display to it and clears ZumaLogic's
    /// colorwipe flag.
    /// </summary>
    public void AddPurgeDisplay() {
        var purge = Instantiate(purgeDisplay, currentBall.transform.position, Quaternion.identity);
        purge.transform.parent = currentBall.transform;
        currentBall.colorwipe = true;
        ZumaLogic.Instance.colorwipe = false;
    }
}
