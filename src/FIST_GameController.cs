/*
 * Holds the shared sounds, clips and references that the viking, enemies and spawner reach through
 * it. It keeps the waterfall loop playing whenever the minigame is not paused and shows floating
 * score labels. Its pause and resume methods freeze or restore every tracked enemy, hit and viking
 * animator. Its restart and continue methods reset input, spawner and viking, and differ only in
 * whether the spawner returns to its starting speed.
 */
using UnityEngine;

public class FIST_GameController : MonoBehaviour
{
    public FIST_EnemySpawner spawner;
    public FIST_Viking viking;
    public FIST_Input input;
    public RectTransform pointsParent;
    public AudioSource waterfallSound;
    public AudioSource vikingSound;
    public AudioSource hitSound;
    public AudioSource bearSound;
    public AudioSource walkSound;
    public AudioClip throwPunchClip;
    public AudioClip vikingDieClip;
    public AudioClip hitBearClip;
    public AudioClip bigRoarClip;
    public AudioClip smallRoarClip1;
    public AudioClip smallRoarClip2;
    public AudioClip smallRoarClip3;
    public ObjectsPool pointsPool;

    // Use this for initialization
    private void Start()
    {
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(waterfallSound, Minigame.ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(vikingSound, Minigame.ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(hitSound, Minigame.ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(bearSound, Minigame.ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(walkSound, Minigame.ManagedItemBehaviour.Stop);
    }

    // Update is called once per frame
    private void Update()
    {
        if (!IslandsManager.Instance.currentGameObject.isGamePaused)
        {
            if (!waterfallSound.isPlaying)
            {
                waterfallSound.Play();
            }
        }
    }

    private void PauseGame()
    {
        foreach (GameObject enemy in spawner.currentEnemies)
        {
            // Enemies and hits are found through the spawner's lists, so any object removed from
            // those lists keeps animating.
            enemy.GetComponentInChildren<Animator>().speed = 0f;
        }
        foreach (GameObject hit in spawner.currentHits)
        {
            hit.GetComponent<Animator>().speed = 0f;
        }
        viking.GetComponent<Animator>().speed = 0f;
        viking.punchWind.GetComponent<Animator>().speed = 0f;
    }

    private void ResumeGame()
    {
        foreach (GameObject enemy in spawner.currentEnemies)
        {
            // Resumed enemy animators run at half the spawner's current speed, the same ratio
            // SpawnEnemy uses for their "speed" parameter.
            enemy.GetComponentInChildren<Animator>().speed = spawner.currentSpeed / 2f;
        }
        foreach (GameObject hit in spawner.currentHits)
        {
            hit.GetComponent<Animator>().speed = 1f;
        }
        viking.GetComponent<Animator>().speed = 1f;
        // The punch wind plays at double speed in every restored state.
        viking.punchWind.GetComponent<Animator>().speed = 2f;
    }

    private void RestartGame()
    {
        input.Reset();
        spawner.Reset(true);
        viking.Reset();
        viking.GetComponent<Animator>().speed = 1f;
        viking.punchWind.GetComponent<Animator>().speed = 2f;
    }

    private void ContinueGame()
    {
        input.Reset();
        spawner.Reset(false);
        viking.Reset();
        viking.GetComponent<Animator>().speed = 1f;
        viking.punchWind.GetComponent<Animator>().speed = 2f;
    }

    public void SpawnPoints(Vector3 pos)
    {
        GameObject point = pointsPool.Spawn();
        point.transform.SetParent(pointsParent);

        // World x is clamped to ±450 before projection, so a hit at x = 600 shows its label at
        // 450.
        if (pos.x >= 450f)
        {
            pos = new Vector3(450f, pos.y, pos.z);
        }
        else if (pos.x <= -450f)
        {
            pos = new Vector3(-450f, pos.y, pos.z);
        }

        point.transform.position = Camera.main.WorldToScreenPoint(pos);
        point.GetComponent<UnityEngine.UI.Text>().color = Color.white;
        point.GetComponent<FIST_Points>().startPos = Camera.main.WorldToScreenPoint(pos);
    }
}
