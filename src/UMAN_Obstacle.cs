/*
 * Runs one obstacle's idle behaviour while the island game is running: a randomized countdown
 * replays the "oczy" Animator state, and a justSpawned flag clears itself after 2.5 seconds. The
 * time field adds up the seconds of running play.
 */
using UnityEngine;

public class UMAN_Obstacle : MonoBehaviour
{
    public bool justSpawned;
    public Vector3 startPos;
    public Vector3 endPos;
    public float time;
    private float offset;
    private float eyeTimer;
    public float radius = 50f;
    private float spawnedTimer = 2.5f;
	// Use this for initialization
	void Start ()
    {
        // With two int arguments Random.Range excludes the upper bound, so radius becomes a whole
        // number from 10 to 49, replacing the default of 50.
        radius = Random.Range(10, 50);
        offset = Random.Range(0.2f, 1.5f);
        eyeTimer = Random.Range(3f, 5f);
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            HandleBlinking();
            HandleSpawning();
            time += Time.deltaTime;
        }
	}
    private void HandleSpawning()
    {
        if (justSpawned)
        {
            if (spawnedTimer > 0)
                spawnedTimer -= Time.deltaTime;
            else
            {
                justSpawned = false;
                spawnedTimer = 2.5f;
            }
        }
    }
    private void HandleBlinking()
    {
        if (eyeTimer > 0)
            eyeTimer -= Time.deltaTime;
        else
        {
            // The first blink comes 3 to 5 seconds after Start; every later gap is 3 to 10
            // seconds.
            eyeTimer = Random.Range(3f, 10f);
            GetComponent<Animator>().Play("oczy");
        }
    }
}
