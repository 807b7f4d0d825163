/*
 * Runs the balloon-fight round as a scene-wide singleton. While the current game is running,
 * Update raises difficulty and prunes destroyed enemies. It also counts down the timers that spawn
 * enemies, the UFO and powerups, and drains the slow effect. Difficulty sets both the spawn
 * interval and the enemy cap. Outside play, a click or touch starts the game unless a tutorial is
 * playing. Restart, pause, kill-all and sound helpers serve the player and enemies.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BFGameLogic : MonoBehaviour
{
    /// <summary>
    /// Base enemy cap. GetEnemyLimit adds one per 2.5 difficulty.
    /// </summary>
    public int enemyLimit = 5;
    public float spawnInterval = 4;
    public float spawnCooldown;
    public float initialDifficulty = 1;
    /// <summary>
    /// Grows by difficultyPerSecond only while running. GetDifficulty adds a score term on top.
    /// </summary>
    public float CurrentDifficulty;
    public float difficultyPerSecond = 0.05f;
    public BFPlayer playerPrefab;

    public static BFGameLogic Instance { get; private set; }

    public Transform[] spawnPoints = new Transform[0];
    public GameObject[] enemyPool = new GameObject[0];

    /// <summary>
    /// Can hold destroyed objects until Update's pruning loop removes them. Spawning compares its
    /// count with the cap.
    /// </summary>
    private List<GameObject> currentEnemies = new List<GameObject>();
    public List<GameObject> CurrentEnemeis
    {
        get
        {
            return currentEnemies;
        }
    }

    public float killHeight = -60;
    public float minimumPointY = -426;

    public GameObject[] startEnemies = new GameObject[0];

    private float powerupSpawnCd;

    public Transform[] powerupSpawnLocations = new Transform[0];
    public BFPowerup[] powerups = new BFPowerup[0];
    /// <summary>
    /// Parallel to powerups: each entry is that powerup's chance per roll.
    /// </summary>
    public float[] powerupProbabilities = new float[0];

    public float powerupSpawnDelay = 10;

    public Image slowDisplay;

    public Image shieldDisplay;

    public float slowMultiplier = 0.5f;
    public float slowDuration = 5;

    /// <summary>
    /// Seconds of slow left. SlowMultiplier returns slowMultiplier only while this is positive.
    /// </summary>
    private float slowLeft = 0;

    public float SlowMultiplier
    {
        get
        {
            return (slowLeft > 0) ? slowMultiplier : 1;
        }
    }

    public float SlowLeft
    {
        get
        {
            return slowLeft;
        }
    }

    public BFUfo ufo;

    public Transform[] ufoSpawnPoints = new Transform[0];
    public float ufoSpawnInterval = 20;
    public float ufoSpeed = 100;

    /// <summary>
    /// Counts down only while the score exceeds 1000.
    /// </summary>
    public float ufoCd;

    void Awake()
    {
        // Set in Awake so other objects' Start methods can use Instance.
        Instance = this;
        audio = GetComponent<AudioSource>();
    }

    void Start()
    {
        Instance = this;
        CurrentDifficulty = initialDifficulty;
        spawnCooldown = spawnInterval;
        ufoCd = ufoSpawnInterval;
        powerupSpawnCd = powerupSpawnDelay;

        BFEnemy[] existingEnemies = FindObjectsOfType<BFEnemy>();

        slowDisplay.fillAmount = slowLeft / slowDuration;
        slowDisplay.transform.parent.gameObject.SetActive(slowLeft > 0);

        // Enemies already in the scene, including those placed by RestartGame, join the tracked
        // list.
        foreach (BFEnemy e in existingEnemies)
        {
            currentEnemies.Add(e.gameObject);
        }

        backgroundSound.Play();
    }

    void Update()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            CurrentDifficulty += difficultyPerSecond * Time.deltaTime;
            spawnCooldown -= Time.deltaTime;

            int i = 0;
            // Destroyed Unity objects compare equal to null, so they are removed in place. i
            // advances only when nothing was removed.
            while (i < currentEnemies.Count)
            {
                if (currentEnemies[i] == null)
                {
                    currentEnemies.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }

            if (spawnCooldown <= 0 && currentEnemies.Count < GetEnemyLimit())
            {
                // Example: spawnInterval 4 at difficulty 1 gives 4 * 4.5 / 4.5 = 4 s, and at
                // difficulty 2 about 3.27 s. While the cap is full, the cooldown stays at or below
                // zero, so a spawn happens as soon as room opens.
                spawnCooldown = spawnInterval * (4.5f / (3.5f + GetDifficulty()));
                SpawnEnemy();
            }

            if (IslandsManager.Instance.currentGameObject.GetScore() > 1000 && ufoCd > 0)
            {
                ufoCd -= Time.deltaTime;

                if (ufoCd <= 0)
                {
                    SpawnUfo();
                    // Reset right after spawning, so ufoCd stays positive and the countdown keeps
                    // running.
                    ufoCd = ufoSpawnInterval;
                }
            }

            if (powerupSpawnCd > 0)
            {
                powerupSpawnCd -= Time.deltaTime;

                if (powerupSpawnCd <= 0)
                {
                    SpawnPowerup();
                    powerupSpawnCd = powerupSpawnDelay;
                }
            }

            if (slowLeft > 0)
            {
                slowLeft -= Time.deltaTime;
            }

            slowDisplay.fillAmount = slowLeft / slowDuration;
            slowDisplay.transform.parent.gameObject.SetActive(slowLeft > 0);
        }
        else if (Input.GetMouseButtonDown(0) || Input.touches.Length > 0)
        {
            // Outside play, any click or touch starts a game unless the tutorial is playing.
            if(!IslandsManager.Instance.currentGameObject.isPlayingTutorial) IslandsManager.Instance.currentGameObject.StartGame();
        }
    }

    public AudioClip[] balloonPopSounds = new AudioClip[0];
    public AudioClip electrocuteSound;
    public AudioClip fallSound;
    public AudioClip blowSound;
    public AudioClip shotSound;

    public void SpawnPowerup()
    {
        // Each powerup gets its own roll in array order, and the first success spawns at a random
        // location. Earlier entries take precedence, and a pass can spawn nothing.
        for (int i = 0; i < powerups.Length; i++)
        {
            float r = UnityEngine.Random.Range(0f, 1f);

            if (r < powerupProbabilities[i])
            {
                Transform t = powerupSpawnLocations[Random.Range(0, powerupSpawnLocations.Length)];
                BFPowerup p = powerups[i];
                Instantiate(p, t.position, Quaternion.identity);
				GameObject.Find("powerUpAudio").GetComponent<AudioSource>().Play();
				return;
            }
        }
    }

    public int GetEnemyLimit()
    {
        // Example: enemyLimit 5 gives 5 at difficulty 2.4 and 6 at difficulty 2.5.
        return enemyLimit + Mathf.FloorToInt(GetDifficulty() / 2.5f);
    }

    public float GetDifficulty()
    {
        // Example: CurrentDifficulty 1, score 1000 and modifier 0 give 1 + 1 * 1 = 2.
        return CurrentDifficulty + (0.001f * IslandsManager.Instance.currentGameObject.GetScore()) * (1 + IslandsManager.Instance.currentGame.difficultyModifier);
    }
    
    public void SpawnEnemy()
    {
        Transform t = spawnPoints[Random.Range(0, spawnPoints.Length)];

        // Difficulty 1 gives a range of 0, so only enemyPool[0]. At 1.5 the range is 1.5, allowing
        // enemyPool[1]. From about 1.67 enemyPool[2] can appear, so the pool needs three entries
        // by then.
        float max = Mathf.Min((GetDifficulty() - 1) * 3, 3);

        float r = UnityEngine.Random.Range(0f, max);
        GameObject p;

        if (r > 2)
        {
            p = enemyPool[2];
        }
        else if (r > 1)
        {
            p = enemyPool[1];
        }
        else
        {
            p = enemyPool[0];
        }

        p = Instantiate(p, t.position, t.localRotation);

        // The new enemy's rise goes from the spawn point to 300 units above it.
        p.SendMessage("Enter", t.position + new Vector3(0, 300, 0), SendMessageOptions.RequireReceiver);

        currentEnemies.Add(p);
    }

    public void RestartGame()
    {
        backgroundSound.Play();

        // Destroy takes effect at frame end, so Start below may still list doomed enemies until
        // Update prunes them.
        BFCharacter[] allChars = FindObjectsOfType<BFCharacter>();
        
        foreach(BFCharacter c in allChars)
        {
            Destroy(c.gameObject);
        }

        BFPowerup[] allPowerups = FindObjectsOfType<BFPowerup>();

        foreach(BFPowerup p in allPowerups)
        {
            Destroy(p.gameObject);
        }

        BFUfoBolt[] allBolts = FindObjectsOfType<BFUfoBolt>();

        foreach(BFUfoBolt b in allBolts)
        {
            Destroy(b.gameObject);
        }

        Instantiate(playerPrefab);

        for (int i = 0; i < startEnemies.Length; i++)
        {
            GameObject go = Instantiate(startEnemies[i]);
        }

        // Cleared before Start so the slow bar comes back hidden.
        slowLeft = 0;
        BFComboLogic.Instance.ResetCombo();
        ufo.OnRestartGame();
        Start();
    }

    public void OnSlowPicked()
    {
        slowLeft = slowDuration;
    }

    public void KillAll()
    {
        foreach(GameObject g in currentEnemies)
        {
            // BFEnemy handles this as an electrocution kill, paying points without the combo
            // boost.
            g.SendMessage("Electrocute");
        }
    }

    public void PauseGame()
    {
        BFCharacter[] allChars = FindObjectsOfType<BFCharacter>();

        foreach (BFCharacter c in allChars)
        {
            // Sleep freezes character physics during a pause. ResumeGame wakes them.
            c.GetComponent<Rigidbody2D>().Sleep();
        }
    }

    public void ResumeGame()
    {
        BFCharacter[] allChars = FindObjectsOfType<BFCharacter>();

        foreach (BFCharacter c in allChars)
        {
            c.GetComponent<Rigidbody2D>().WakeUp();
        }
    }

    public void SpawnUfo()
    {
        // Uses only the first two spawn points: the UFO starts at one and flies toward the other
        // at ufoSpeed, in either direction.
        int i = UnityEngine.Random.Range(0, 2);

        Transform t = ufoSpawnPoints[i];
        Transform t2 = ufoSpawnPoints[((i + 1)%2)];

        Vector3 d = (t2.position - t.position).normalized * ufoSpeed;

        ufo.Spawn(t.position, t2.position, d);
    }

    public void PlaySoundEffect(AudioClip clip)
    {
        audio.PlayOneShot(clip);
    }

    public void PlayExtraSounds(AudioClip clip)
    {
        // While the extra source is busy, a new clip is dropped rather than queued.
        if (!extraAudioSource.isPlaying)
        {
            extraAudioSource.PlayOneShot(clip);
        }
    }

    public void PlayPopSound()
    {
        if (balloonPopSounds.Length > 0)
        {
            int i = UnityEngine.Random.Range(0, balloonPopSounds.Length);
            PlaySoundEffect(balloonPopSounds[i]);
        }
    }

    public AudioSource extraAudioSource;

    private new AudioSource audio;

    public void PlayLongSound(AudioClip clip)
    {
        // Long sounds replace the main source's clip so StopLongSound can end them. One-shot
        // effects share this source through PlayOneShot.
        audio.clip = clip;
        audio.Play();
    }

    public void StopLongSound()
    {
        audio.Stop();
    }

	public AudioSource backgroundSound;
}
