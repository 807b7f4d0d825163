/*
 * Runs a rocket-launch game around a spinning moon. A click on the background fires the current
 * pooled rocket upward, and a raycast from the rocket decides the outcome. Hitting the moon sticks
 * the rocket to it, adds points, spawns the next rocket and slightly slows the spin. Hitting a
 * rocket already on the moon starts the crash, and the game ends one second later. ReInit, run at
 * start and on restart, clears the pool and sets the speeds from the difficulty.
 */
using UnityEngine;

public class kf_moonmove : MonoBehaviour {
    /// <summary>
    /// Score added for each rocket that lands on the moon.
    /// </summary>
    int points = 150;

    public AnimationClip[] clips;
    public Transform reference;
    public TextMesh number_of_rockets;
    private kf_rocket currentrocket;
    public GameObject rocketprefab;
    public BoxCollider2D background_collider;
    public ParticleSystem rocket_crash;
    public AudioClip soundLaunch;
    public AudioClip soundExplosion;
    ObjectsPool rocket_pool;

    public AudioSource audio;
    public AudioSource audioMoonLoop;

    public LayerMask collisionLayers;

    bool is_on_move;
    bool hit_moon;

    int how_many_rockets;

    float variable_dif;
    float rotationspeed = 1;
    float local_speed = 400;

    float stars;
    float current_speed;
    
    bool end_my_game;
    float time_till_end = -1;
    
    // Use this for initialization
    void Awake () {

    }

    private void Start()
    {
        rocket_pool = GetComponent<ObjectsPool>();
        IslandsManager.Instance.currentGameObject.StartGame();
        Utils.SetupCameraForHorizontallCliping(0.5625f);
        ReInit();

    }

    void ReInit()
    {
        is_on_move = false;
        rocket_crash.gameObject.SetActive(false);
        end_my_game = false;
        // Starts at -1 because SpawnNewRocket adds one, so the counter shows 0 before any landing.
        how_many_rockets = -1;
        rocket_pool.KillAll();
        SpawnNewRocket();
        rotationspeed = 1;
        // Base spin speed scales with difficulty. A lerp result of 0.5 gives 200 degrees per
        // second while rotationspeed is 1.
        local_speed = 400 * IslandsManager.Instance.currentGameObject.GetDifficultyLerp(0.3f,0.7f);
        current_speed = rotationspeed * local_speed;
        audioMoonLoop.Play();
    }

    void SpawnNewRocket()
    {
        currentrocket = rocket_pool.Spawn().GetComponent<kf_rocket>();
        currentrocket.moon = this;
        how_many_rockets++;
        hit_moon = false;
        Update_no_of_rockets();

        // Rockets that landed are children of the moon, so a reused one is detached first and then
        // placed at the prefab's position and rotation.
        currentrocket.transform.SetParent(null, true);
        currentrocket.transform.position = rocketprefab.transform.position;
        currentrocket.transform.rotation = rocketprefab.transform.rotation;

        // Each spawn, the first included, lowers the multiplier by 0.01 to 0.03. The spin has a
        // floor of 110: with local_speed 200 and rotationspeed 0.5 the speed is 110, not 100.
        rotationspeed -= Random.Range(0.01f, 0.03f);
        current_speed = Mathf.Max(110f, rotationspeed * local_speed);
        currentrocket.rocket_fire.SetEmission(true);
    }

    void Update_no_of_rockets()
    {
        number_of_rockets.text = TranslationManager.Instance.GetTranslationFormat("kolofortuny", "rockets", how_many_rockets);
    }
    
    // Update is called once per frame
    void Update () {
        if(IslandsManager.Instance.currentGameObject.isRunning)
        {
            if (end_my_game)
            {
                time_till_end -= Time.deltaTime;
                if (time_till_end <= 0)
                {
                    IslandsManager.Instance.currentGameObject.EndGame(false);
                }
                if (rocket_crash.isPaused)
                {
                    rocket_crash.Play();
                }
            }
            else
            {
                transform.Rotate(new Vector3(0, 0, current_speed * Time.deltaTime));

                if (!is_on_move)
                {
                    // Fires only when no rocket is in flight, and only on a click inside the
                    // background collider.
                    if (Input.GetMouseButtonDown(0) && background_collider.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition)))
                    {
                        currentrocket.Fire(true, false);
                        audio.PlayOneShot(soundLaunch);
                        is_on_move = true;
                    }
                }
                else
                {
                    // The ray starts 1 unit left of the rocket and reaches 142 units up through
                    // collisionLayers. The moon means a landing, a kf_rocket means a crash, and
                    // any other hit is ignored.
                    RaycastHit2D hit = Physics2D.Raycast(currentrocket.transform.position.SetX(currentrocket.transform.position.x - 1), Vector3.up, distance: 142, layerMask: collisionLayers);
                    if (hit.collider!= null)
                    {
                        if (hit.collider.gameObject == gameObject)
                        {
                            currentrocket.transform.SetParent(transform, true);
                            currentrocket.Stop(false, true);
                            is_on_move = false;
                            hit_moon = true;
                            SpawnNewRocket();
                            if(!end_my_game)IslandsManager.Instance.currentGameObject.ChangeScore(points);
                        }
                        else if(hit.collider.GetComponent<kf_rocket>() != null)
                        {
                            EndMyGame();
                        }
                    }
                }
            }
		}
        else
        {
            // Crash particles pause with the game. The isPaused check in the running branch
            // restarts them.
            if(IslandsManager.Instance.currentGameObject.isGamePaused && rocket_crash.isPlaying)
            {
                rocket_crash.Pause();
            }
        }
	}

    void RestartGame() {
        ReInit();
    }

    public void EndMyGame()
    {
        rocket_crash.gameObject.SetActive(true);
        audio.PlayOneShot(soundExplosion);
        audioMoonLoop.Stop();
        end_my_game = true;
        // Seconds before Update calls EndGame(false).
        time_till_end = 1f;
    }
}
