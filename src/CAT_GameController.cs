/*
 * Links the frog, spawners, portal, background and input, and holds the shared sounds, boost flags
 * and star value. Start registers each audio source with IslandsManager's current game and reads a
 * difficulty value. Update refreshes stars every frame, and the enemy spawner reads it.
 * RestartGame, ContinueGame, PauseGame and ResumeGame pass the corresponding call to each
 * component in a fixed order. SetUpTimer turns a collected boost into flags plus a UI countdown,
 * SpawnPoints shows floating score text, and CheckCollisions reports whether an area is clear.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

public class CAT_GameController : MonoBehaviour
{
    public CAT_Frog frog;
    public CAT_ColumnSpawner columnSpawner;
    public CAT_GoldSpawner goldSpawner;
    public CAT_EnemySpawner enemySpawner;
    public CAT_BoostSpawner boostSpawner;
    public CAT_Portal portal;
    public CAT_Background bg;
    public CAT_Input input;

    public Transform minigameCanvas;

    //Pools
    public ObjectsPool addPointsPool;

    public AudioSource frogSound;
    public AudioSource collectSound;
    public AudioSource portalSound;
    public AudioSource earthquakeSound;
    public AudioSource magnetSound;

    public AudioClip jumpClip;
    public AudioClip collectGoldClip;
    public AudioClip collectBoostClip;
    public AudioClip landClip;
    public AudioClip hitWallClip;
    public AudioClip hitEnemyClip;

    /// <summary>
    /// The frog reads these flags to decide whether to pull gold and whether to treat itself as
    /// grounded.
    /// </summary>
    public bool magnetActive;
    public bool earthquakeActive;

    /// <summary>
    /// Holds at most one timer per boost type, because a repeat pickup refreshes the existing one.
    /// Its count gives each new timer's id and vertical slot.
    /// </summary>
    public List<CAT_Timer> timers;

    public ObjectsPool timersPool;

    public Vector2 firstTimerPos = new Vector2(200, 200);
    public float timerOffset = 200;

    public Sprite magnetSprite;
    public Sprite earthquakeSprite;

    public float stars;
    public float difficulty;

    void Awake()
    {
        // Runs in Awake, so the background is initialised before any Start method runs.
        bg.Init();
    }

    void Start()
    {        
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(frogSound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(collectSound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(portalSound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(earthquakeSound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem(magnetSound, Minigame.ManagedItemBehaviour.Stop);

		difficulty = IslandsManager.Instance.currentGameObject.GetDifficultyLerp(0.75f, 1.25f);
    }

    void Update()
    {        
		stars = IslandsManager.Instance.currentGameObject.GetStars();
    }

    void RestartGame()
    {
        // Clears the boost flags and stars, resets every component, puts the camera back at its
        // start, and returns pooled timers and score popups. timers is cleared after KillAll, so
        // no stale entries remain.
        bg.Init();
        magnetActive = false;
        earthquakeActive = false;
        stars = 0;
        frog.Reset();
        columnSpawner.Reset();
        goldSpawner.Reset();
        enemySpawner.Reset();
        boostSpawner.Reset();
        portal.Reset();
        input.Reset();
        Camera.main.transform.position = new Vector3(-35, 0, -10);
        timersPool.KillAll();
        addPointsPool.KillAll();
        timers.Clear();

        if (earthquakeSound.isPlaying)
        {
            earthquakeSound.Stop();
        }

        if (magnetSound.isPlaying)
        {
            magnetSound.Stop();
        }
    }

    void ContinueGame()
    {
        // Unlike RestartGame, this keeps the background and score popups. It only revives enemies,
        // columns and the frog, clears boosts and resumes the portal.
        magnetActive = false;
        earthquakeActive = false;
        enemySpawner.OnContinue();
        columnSpawner.OnContinue();
        frog.OnContinue();
        portal.OnResume();
        input.Reset();
        timersPool.KillAll();
        timers.Clear();

        if (earthquakeSound.isPlaying)
        {
            earthquakeSound.Stop();
        }

        if (magnetSound.isPlaying)
        {
            magnetSound.Stop();
        }
    }

    void PauseGame()
    {
        this.frog.OnPause();
        this.enemySpawner.OnPause();
        this.portal.OnPause();
    }

    void ResumeGame()
    {
        this.frog.OnResume();
        this.enemySpawner.OnResume();
        this.portal.OnResume();
    }

    //Checking the collisions for new columns
    public bool CheckCollisions(Collider2D currentCollider, Vector2 pos, Vector2 size)
    {
        // The query circle's radius is the box's half-diagonal times the square root of 2. For
        // size (100,200) the extents are (50,100), and the radius is sqrt(2*12500), about 158.
        // That covers the whole box, and each collider found is then checked against the exact
        // box.
        var bounds = new Bounds(pos, size);
        float boundsSqrMagnitude = bounds.extents.sqrMagnitude;
        float radius = Mathf.Sqrt(boundsSqrMagnitude + boundsSqrMagnitude);

        Collider2D[] colliders = Physics2D.OverlapCircleAll(pos, radius);
        foreach (Collider2D other in colliders)
        {
            // Any collider other than the one being placed that overlaps the box makes the area
            // unusable. true means the area is clear.
            if (other.bounds.Intersects(bounds) && other != currentCollider)
            {
                return false;
            }
        }

        return true;
    }

    public void SetUpTimer(float time, CAT_Timer.BoostType type)
    {
        bool add = true;

        GameObject newTimer = timersPool.Spawn();
        CAT_Timer timer = newTimer.transform.FindChild("filled").GetComponent<CAT_Timer>();
        newTimer.transform.parent = minigameCanvas;
        // Timers stack upward by timerOffset. With defaults, the first sits at y 200 and the
        // second at y 400.
        newTimer.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(firstTimerPos.x, firstTimerPos.y + timerOffset * timers.Count, 0);
        newTimer.transform.localScale = Vector3.one;
        timer.id = timers.Count;
        timer.time = time;
        timer.boostTimer = time;
        timer.boostType = type;
        timer.deactivated = false;
        timer.GetComponent<Image>().fillAmount = 1;
        
        if (type == CAT_Timer.BoostType.magnet)
        {
            // A first magnet sets its icon, raises the flag and starts the sound at half volume. A
            // repeat pickup hides the new timer and refills the existing magnet timer to the full
            // time.
            if (!magnetActive)
            {
                timer.transform.parent.FindChild("boost").GetComponent<Image>().sprite = magnetSprite;
                magnetActive = true;
                magnetSound.volume = 0.5f;
                magnetSound.Play();
            }
            else
            {
                newTimer.SetActive(false);
                add = false;
                foreach (CAT_Timer t in timers)
                {
                    if (t.boostType == CAT_Timer.BoostType.magnet)
                    {
                        t.boostTimer = time;
                        t.time = time;
                        t.GetComponent<Image>().fillAmount = 1;
                    }
                }
            }
        }
        else if (type == CAT_Timer.BoostType.earthquake)
        {
            if (!earthquakeActive)
            {
                timer.transform.parent.FindChild("boost").GetComponent<Image>().sprite = earthquakeSprite;
                earthquakeActive = true;

                foreach (GameObject go in columnSpawner.currentColumns)
                {
                    go.GetComponent<CAT_Column>().shaking = true;
                }

                // From index 2 on, columns that are off screen and at or below -300 are raised by
                // 300. Their startY is updated to the new height.
                for (int i = 2; i < columnSpawner.currentColumns.Count; i++)
                {
                    if (!columnSpawner.currentColumns[i].GetComponent<SpriteRenderer>().isVisible)
                    {
                        if (columnSpawner.currentColumns[i].transform.position.y <= -300)
                        {
                            columnSpawner.currentColumns[i].transform.position = new Vector3(columnSpawner.currentColumns[i].transform.position.x, columnSpawner.currentColumns[i].transform.position.y + 300, 0);
                            columnSpawner.currentColumns[i].GetComponent<CAT_Column>().startY = columnSpawner.currentColumns[i].transform.position.y;
                        }
                    }
                }

                earthquakeSound.Play();
            }
            else
            {
                // A repeat earthquake, like a repeat magnet, discards the new timer and refills
                // the running one.
                newTimer.SetActive(false);
                add = false;
                foreach (CAT_Timer t in timers)
                {
                    if (t.boostType == CAT_Timer.BoostType.earthquake)
                    {
                        t.boostTimer = time;
                        t.time = time;
                        t.GetComponent<Image>().fillAmount = 1;
                    }
                }
            }
        }
        
        if (add)
        {
            timers.Add(timer);
        }
    }

    public void SpawnPoints(Vector3 pos, int points)
    {
        GameObject newPoints = addPointsPool.Spawn();
        newPoints.transform.parent = minigameCanvas;
        // The popup is parented to the canvas, so the world position is converted to a screen
        // point. startX and startCameraX record where it began, for CAT_AddPoints.
        newPoints.transform.position = Camera.main.WorldToScreenPoint(new Vector3(pos.x, pos.y, 0));
        newPoints.GetComponent<CAT_AddPoints>().timer = 0.6f;
        newPoints.GetComponent<CAT_AddPoints>().startX = newPoints.transform.position.x;
        newPoints.GetComponent<CAT_AddPoints>().startCameraX = Camera.main.transform.position.x;
        newPoints.transform.FindChild("points").position = newPoints.transform.position;
        // Shows the value with a leading plus sign, for example "+25".
        newPoints.transform.FindChild("points").GetComponent<Text>().text = "+" + points.ToString();
    }
}
