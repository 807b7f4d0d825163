/*
 * Runs a level-based minigame in which pieces laid out on platforms are knocked off the field. It
 * builds each of eight fixed layouts from object pools, and each frame it removes pieces that have
 * left the play area, scores them, and decides when the level or the whole game is over. Update
 * does all of this only while the host minigame reports it is running; when running stops it
 * freezes every tracked rigidbody, and when running resumes it reapplies the velocities captured
 * on the last running frame. The current* lists are the shared record of live pieces: SpawnBlock
 * fills them, ControllBlocks and Desintegrate remove from them, and the end checks, sounds and
 * progress bar read them. LoadNextLevel has to run before the first Update, because it sets
 * snowballsLimit, maxLevelPoints and tntCounter, which those checks depend on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Start, LoadNextLevel and Update use the inspector references below with no null checks, so each
/// of them must be assigned in the scene.
/// </summary>
public class BLO_GameController : MonoBehaviour
{

    //references
    public BLO_Input input;
    /// <summary>
    /// Each pool hands out objects through Spawn and clears them all through KillAll; pieces that
    /// leave play are deactivated with SetActive(false) rather than destroyed.
    /// </summary>
    public ObjectsPool blocksPool;
    public ObjectsPool snowballsPool;
    public ObjectsPool stonesPool;
    public ObjectsPool bigBlocksPool;
    public ObjectsPool tntPool;
    public ObjectsPool bigTntPool;
    public ObjectsPool explosionPool;
    public ObjectsPool minusPointsPool;
    public ObjectsPool plusPointsPool;
    public ObjectsPool desitegrationBallsPool;
    public GameObject platforms;
    public GameObject zeppelin;

    /// <summary>
    /// Live non-TNT blocks, small and big; these are the pieces that score. Update calls EndLevel
    /// on every frame in which this list is empty.
    /// </summary>
    public List<GameObject> currentBlocks;
    public List<GameObject> currentSnowballs;
    public List<GameObject> currentStones;
    /// <summary>
    /// Live TNT pieces of both sizes. Losing one costs points, EndLevel waits for them to settle,
    /// and a level counts as perfect only if their count still equals tntCounter.
    /// </summary>
    public List<GameObject> currentTNTs;
    /// <summary>
    /// Public list of pieces to fade out; Desintegrate lowers each one's alpha a step per frame and
    /// drops it from every tracked list once the alpha reaches zero.
    /// </summary>
    public List<GameObject> blocksToDesintegrate;

    public GameObject myCanvas;

    public Text snowballsLimitText;
    public Text endLevelPoints;
    public Text currentLevelPointsText;
    public ParticleSystem woodParticles;
    public ParticleSystem iceParticles;

    /// <summary>
    /// Counters that PlaySounds reads to pick a quiet, medium or loud clip. ControllBlocks
    /// decrements them when a piece whose BLO_Block.added flag is set leaves play.
    /// </summary>
    public int fallingIce;
    public int fallingWood;
    public int fallingStone;

    public Sprite leftPlatform;
    public Sprite rightPlatform;
    public Sprite centerPlatform;

    public Image progressBar;

    //sounds
    public AudioSource explosionSound;
    public AudioSource iceBlocksSound;
    public AudioSource woodBlocksSound;
    public AudioSource stoneBlocksSound;
    public AudioSource pointsSound;

    public AudioClip smallExplosion;
    public AudioClip bigExplosion;
    public AudioClip smallIce;
    public AudioClip mediumIce;
    public AudioClip bigIce;
    public AudioClip smallWood;
    public AudioClip mediumWood;
    public AudioClip bigWood;
    public AudioClip smallStone;
    public AudioClip mediumStone;
    public AudioClip bigStone;



    /// <summary>
    /// Scratch lists for ControllBlocks, so that pieces can be removed from the current* lists
    /// after iterating them; removing inside the foreach would throw. They are cleared at the end
    /// of every call.
    /// </summary>
    List<GameObject> blocksToDestroy;
    List<GameObject> stonesToDestroy;
    List<GameObject> ballsToDestroy;
    /// <summary>
    /// Kept index-aligned with currentBlocks, currentStones and currentTNTs. GetPreviousVelocity
    /// refills them on each running frame and SetVelocities reapplies them on resume.
    /// </summary>
    List<Vector2> previousBlocksVelocities;
    List<Vector2> previousStonesVelocities;
    List<Vector2> previousTNTVelocities;

    int currentLevel;
    int currentLevelPoints;
    int maxLevelPoints;
    int tntCounter;
    /// <summary>
    /// Grid spacing that GenerateBlocks overwrites with 87 or 174 before every use.
    /// </summary>
    int offset = 90;
    /// <summary>
    /// Base score per piece: a piece of mass 0.8 scores points * 5 = 100, and every other scoring
    /// piece 20. Each level's maxLevelPoints is also counted in multiples of it.
    /// </summary>
    int points = 20;

    /// <summary>
    /// Running state recorded in the last LateUpdate. Update compares it with the current state to
    /// spot the frame where play stops and the frame where it resumes.
    /// </summary>
    bool previousRunning = true;
    /// <summary>
    /// Overwritten per level by LoadNextLevel; the starting value only lasts until Start loads
    /// level 1.
    /// </summary>
    public int snowballsLimit = 50;
    bool zeppelinMoving;
    /// <summary>
    /// Set by TooManySnowballs once the shots are used up with blocks still in play; End then
    /// counts endTimer down before calling EndGame.
    /// </summary>
    bool ending;
    bool canEndLevel;
    /// <summary>
    /// True only while blocks remain and none is moving faster than 50 on either axis.
    /// </summary>
    bool canEndGame;
    /// <summary>
    /// Makes sure EndLevel's scoring step runs once per level, even though several frames can fall
    /// in its 1.0 to 0.9 timer window.
    /// </summary>
    bool checkPerfect;
    /// <summary>
    /// Remember which emitter was on when PauseGame switched it off, so ResumeGame turns back on
    /// only that one.
    /// </summary>
    bool woodParticlesActive;
    bool iceParticlesActive;

    string levelString;
    string perfectString;

    /// <summary>
    /// endTimer is the settle-and-out-of-shots delay before game over, endLevelTimer the staged
    /// level-end sequence, zeppelinTimer the gap between zeppelin passes, and particlesTimer how
    /// long a burst emitter stays on.
    /// </summary>
    float endTimer = 2f;
    float endLevelTimer = 2f;
    float zeppelinTimer = 5f;
    float particlesTimer = 0.3f;

    /// <summary>
    /// Scratch values holding the largest absolute velocity per axis; End fills blocksVelocity and
    /// EndLevel fills tntVelocity.
    /// </summary>
    Vector2 tntVelocity;
    Vector2 blocksVelocity;
    // Use this for initialization
    void Start()
    {
        // This first lookup is replaced in LoadNextLevel by a formatted string that includes the
        // level number.
        levelString = TranslationManager.Instance.GetTranslation("blosics", "level");
        perfectString = TranslationManager.Instance.GetTranslation ("blosics", "perfect");
        // Hands each audio source to the host minigame with the Stop behaviour.
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(explosionSound, Minigame.ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(iceBlocksSound, Minigame.ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(woodBlocksSound, Minigame.ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(stoneBlocksSound, Minigame.ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(pointsSound, Minigame.ManagedItemBehaviour.Stop);

        // The end-of-level score texts stay hidden until EndLevel's scoring step enables them.
        endLevelPoints.enabled = false;
        currentLevelPointsText.enabled = false;
        // EmissionModule is a struct that wraps the particle system, so setting enabled on this
        // local copy still switches the live emitter off.
        ParticleSystem.EmissionModule woodEmission = woodParticles.emission;
        woodEmission.enabled = false;
        ParticleSystem.EmissionModule iceEmission = iceParticles.emission;
        iceEmission.enabled = false;
        // The scratch lists must exist before LoadNextLevel and the first Update touch them.
        ballsToDestroy = new List<GameObject>();
        stonesToDestroy = new List<GameObject>();
        blocksToDestroy = new List<GameObject>();
        previousBlocksVelocities = new List<Vector2>();
        previousStonesVelocities = new List<Vector2>();
        previousTNTVelocities = new List<Vector2>();
        // Starting from 0 means the increment in LoadNextLevel loads level 1.
        currentLevel = 0;
        LoadNextLevel();
    }

    // Update is called once per frame
    void Update()
    {
        // Dispatches on the running state now and on the last frame. Running on both frames runs
        // the game; the first stopped frame and every later stopped frame freeze the pieces; the
        // first frame after a resume only restores velocities and skips the game logic.
        if (IslandsManager.Instance.currentGameObject.isRunning && previousRunning)
        {
            // ControllBlocks goes first so that pieces removed this frame are not counted by the
            // velocity and end checks below.
            ControllBlocks();
            // TooManySnowballs has to run before End, because End reads the ending flag it sets
            // during the same frame.
            TooManySnowballs();
            End();
            MoveZeppelin();
            ShowParticles();
            Desintegrate();
            PlaySounds();
            UpdateLevelProgress();

            // EndLevel runs on every frame while this list is empty and steps its own timer;
            // LoadNextLevel eventually refills the list, which stops the calls.
            if (currentBlocks.Count == 0)
                EndLevel();

            // Captured last, so the saved velocities line up with the lists after this frame's
            // removals; SetVelocities depends on the counts matching.
            GetPreviousVelocity();
        }
        else if (!IslandsManager.Instance.currentGameObject.isRunning && previousRunning)
        {
            FreezeBlocks();
        }
        else if (IslandsManager.Instance.currentGameObject.isRunning && !previousRunning)
        {
            SetVelocities();
        }
        else if (!IslandsManager.Instance.currentGameObject.isRunning)
        {
            FreezeBlocks();
        }

    }

    /// <summary>
    /// LateUpdate runs after every Update, so the next Update compares against this frame's state.
    /// </summary>
    void LateUpdate()
    {
        previousRunning = IslandsManager.Instance.currentGameObject.isRunning;
    }

    /// <summary>
    /// Turns off both particle emitters and records which ones were on.
    /// </summary>
    void PauseGame()
    {
        if (woodParticles.emission.enabled)
        {
            woodParticlesActive = true;
            ParticleSystem.EmissionModule woodEmission = woodParticles.emission;
            woodEmission.enabled = false;
        }
        else
        {
            woodParticlesActive = false;
        }

        if (iceParticles.emission.enabled)
        {
            iceParticlesActive = true;
            ParticleSystem.EmissionModule iceEmission = iceParticles.emission;
            iceEmission.enabled = false;
        }
        else
        {
            iceParticlesActive = false;
        }
    }

    /// <summary>
    /// Turns back on only the emitters PauseGame recorded, then clears the flags so that a second
    /// call does nothing.
    /// </summary>
    void ResumeGame()
    {
        if (woodParticlesActive)
        {
            ParticleSystem.EmissionModule woodEmission = woodParticles.emission;
            woodEmission.enabled = true;
            woodParticlesActive = false;
        }

        if (iceParticlesActive)
        {
            ParticleSystem.EmissionModule iceEmission = iceParticles.emission;
            iceEmission.enabled = true;
            iceParticlesActive = false;
        }
    }

    /// <summary>
    /// Resets the score to 0 and the level to 0, then clears every piece, popup, timer and emitter,
    /// so that LoadNextLevel starts again from level 1.
    /// </summary>
    void RestartGame()
    {
        IslandsManager.Instance.currentGameObject.SetScore(0);
        currentLevel = 0;

        currentBlocks.Clear();
        currentSnowballs.Clear();
        currentStones.Clear();
        currentTNTs.Clear();

        previousBlocksVelocities.Clear();
        previousStonesVelocities.Clear();
        previousTNTVelocities.Clear();

        // Also clears the points and explosion pools, which LoadNextLevel itself leaves alone.
        tntPool.KillAll();
        bigTntPool.KillAll();
        blocksPool.KillAll();
        bigBlocksPool.KillAll();
        stonesPool.KillAll();
        snowballsPool.KillAll();
        plusPointsPool.KillAll();
        explosionPool.KillAll();
        minusPointsPool.KillAll();

        ending = false;
        endTimer = 2f;
        endLevelTimer = 2f;
        // The int overload of Random.Range excludes its maximum, so this gives a delay of 5 to 14
        // seconds.
        zeppelinTimer = UnityEngine.Random.Range(5, 15);
        zeppelinMoving = false;
        // Parks the zeppelin at the right edge with zero rotation, which MoveZeppelin reads as
        // leftward travel.
        zeppelin.transform.position = new Vector3(1200f, 100f);
        zeppelin.transform.eulerAngles = Vector3.zero;

        ParticleSystem.EmissionModule woodEmission = woodParticles.emission;
        woodEmission.enabled = false;
        woodParticlesActive = false;
        ParticleSystem.EmissionModule iceEmission = iceParticles.emission;
        iceEmission.enabled = false;
        iceParticlesActive = false;

        canEndLevel = false;
        canEndGame = false;

        tntVelocity = Vector2.zero;
        blocksVelocity = Vector2.zero;
        // The first particle burst after a reset gets 0.5 s; ShowParticles sets 0.3 s after each
        // expiry.
        particlesTimer = 0.5f;

        LoadNextLevel();
    }

    /// <summary>
    /// Does the same clear-out as RestartGame but keeps the score, and steps currentLevel back so
    /// that LoadNextLevel's increment reloads the same level; on level 4, for example, it becomes 3
    /// and then 4 again.
    /// </summary>
    void ContinueGame()
    {
        currentLevel--;

        currentBlocks.Clear();
        currentSnowballs.Clear();
        currentStones.Clear();
        currentTNTs.Clear();

        previousBlocksVelocities.Clear();
        previousStonesVelocities.Clear();
        previousTNTVelocities.Clear();

        tntPool.KillAll();
        bigTntPool.KillAll();
        blocksPool.KillAll();
        bigBlocksPool.KillAll();
        stonesPool.KillAll();
        snowballsPool.KillAll();
        plusPointsPool.KillAll();
        explosionPool.KillAll();
        minusPointsPool.KillAll();

        ending = false;
        endTimer = 2f;
        endLevelTimer = 2f;
        zeppelinTimer = UnityEngine.Random.Range(5, 15);
        zeppelinMoving = false;
        zeppelin.transform.position = new Vector3(1200f, 100f);
        zeppelin.transform.eulerAngles = Vector3.zero;

        ParticleSystem.EmissionModule woodEmission = woodParticles.emission;
        woodEmission.enabled = false;
        ParticleSystem.EmissionModule iceEmission = iceParticles.emission;
        iceEmission.enabled = false;

        canEndLevel = false;
        canEndGame = false;

        tntVelocity = Vector2.zero;
        blocksVelocity = Vector2.zero;
        particlesTimer = 0.5f;

        LoadNextLevel();
    }

    /// <summary>
    /// Rebuilds the three velocity lists from scratch, in the same order as the current* lists, so
    /// SetVelocities can match them by index.
    /// </summary>
    void GetPreviousVelocity()
    {
        previousBlocksVelocities.Clear();
        previousStonesVelocities.Clear();
        previousTNTVelocities.Clear();
        foreach (GameObject block in currentBlocks)
        {
            previousBlocksVelocities.Add(block.GetComponent<Rigidbody2D>().velocity);
        }

        foreach (GameObject stone in currentStones)
        {
            previousStonesVelocities.Add(stone.GetComponent<Rigidbody2D>().velocity);
        }

        foreach (GameObject tnt in currentTNTs)
        {
            previousTNTVelocities.Add(tnt.GetComponent<Rigidbody2D>().velocity);
        }
    }

    /// <summary>
    /// Restores each piece's saved velocity and turns physics back on. A group is restored only
    /// when its list has the same count as its saved velocities; otherwise that group keeps zero
    /// velocity and stays kinematic.
    /// </summary>
    void SetVelocities()
    {

        if (currentBlocks.Count == previousBlocksVelocities.Count)
        {
            for (int i = 0; i < currentBlocks.Count; i++)
            {
                currentBlocks[i].GetComponent<Rigidbody2D>().velocity = previousBlocksVelocities[i];
                currentBlocks[i].GetComponent<Rigidbody2D>().isKinematic = false;
            }
        }

        if (currentStones.Count == previousStonesVelocities.Count)
        {
            for (int i = 0; i < currentStones.Count; i++)
            {
                currentStones[i].GetComponent<Rigidbody2D>().velocity = previousStonesVelocities[i];
                currentStones[i].GetComponent<Rigidbody2D>().isKinematic = false;
            }
        }

        if (currentTNTs.Count == previousTNTVelocities.Count)
        {
            for (int i = 0; i < currentTNTs.Count; i++)
            {
                currentTNTs[i].GetComponent<Rigidbody2D>().velocity = previousTNTVelocities[i];
                currentTNTs[i].GetComponent<Rigidbody2D>().isKinematic = false;
            }
        }
    }

    /// <summary>
    /// Runs on every stopped frame. It zeroes velocity and makes each tracked body kinematic, so
    /// pieces hold still under gravity until SetVelocities resumes them.
    /// </summary>
    void FreezeBlocks()
    {
        foreach (GameObject block in currentBlocks)
        {
            block.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            block.GetComponent<Rigidbody2D>().isKinematic = true;
        }

        foreach (GameObject stone in currentStones)
        {
            stone.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            stone.GetComponent<Rigidbody2D>().isKinematic = true;
        }

        foreach (GameObject tnt in currentTNTs)
        {
            tnt.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            tnt.GetComponent<Rigidbody2D>().isKinematic = true;
        }
    }

    /// <summary>
    /// Lays out a grid of quantity / columns rows, using integer division, so 24 pieces in 4
    /// columns make 6 rows and any remainder is dropped; columns must not be zero. x and y are cell
    /// indices on an 87-unit grid from (-600, -200). Big pieces are spaced 174 apart, but their
    /// start still uses 87 per index: (2, 1, big, x 0, y 2) places pieces at (-600, -26) and (-600,
    /// 148).
    /// </summary>
    void GenerateBlocks(int quantity, int columns, bool stones, bool big, bool tnt, int x, int y)
    {
        int lines = quantity / columns;

        Vector3 firstBlock = Vector3.zero;
        if (big)
        {
            offset = 174;
            // offset / 2 is 87, so a big grid starts on the same cells as a small one.
            firstBlock = new Vector3(-600 + (offset / 2) * x, -200 + (offset / 2) * y);
        }
        else
        {
            offset = 87;
            firstBlock = new Vector3(-600 + offset * x, -200 + offset * y);
        }

        for (int i = 0; i < lines; i++)
        {
            for (int j = 0; j < columns; j++)
            {
                // Columns step right along x and rows step up along y; with small blocks at x 2,
                // the columns sit at -426, -339, -252 and -165.
                SpawnBlock(stones, big, tnt, new Vector3(firstBlock.x + offset * j, firstBlock.y + offset * i));
            }
        }
    }

    /// <summary>
    /// Maps the flags to a pool: 0 is small block, 1 stone, 2 big block, 3 TNT and 4 big TNT. Any
    /// other combination, such as stone with big, falls through with obj 0 and gets a small block.
    /// </summary>
    void SpawnBlock(bool stone, bool big, bool tnt, Vector3 pos)
    {
        int obj = 0;
        if (!stone && !big && !tnt)
        {
            obj = 0;
        }
        else if (stone && !big && !tnt)
        {
            obj = 1;
        }
        else if (!stone && big && !tnt)
        {
            obj = 2;
        }
        else if (!stone && !big && tnt)
        {
            obj = 3;
        }
        else if (!stone && big && tnt)
        {
            obj = 4;
        }


        GameObject go;

        if (obj == 0)
        {
            go = blocksPool.Spawn();

        }
        else if (obj == 1)
        {
            go = stonesPool.Spawn();
        }
        else if (obj == 2)
        {
            go = bigBlocksPool.Spawn();
        }
        else if (obj == 3)
        {
            go = tntPool.Spawn();
        }
        else
        {
            go = bigTntPool.Spawn();
        }

        // A reused pooled object may still carry flags, colour, rotation and physics mode from its
        // last life, so each one is reset here.
        go.GetComponent<BLO_Block>().added = false;
        go.GetComponent<BLO_Block>().colliding = false;
        // Looks up the "blocks" object by name on every spawn, so an active object with that name
        // has to be in the scene.
        go.transform.SetParent(GameObject.Find("blocks").transform);
        // Spawned kinematic so the layout stays in place; SetVelocities is where this class
        // switches bodies back to dynamic.
        go.GetComponent<Rigidbody2D>().isKinematic = true;
        go.GetComponent<SpriteRenderer>().color = Color.white;
        go.transform.rotation = Quaternion.identity;
        go.transform.position = pos;
        // Stones go to their own list and both TNT sizes to currentTNTs; everything else,
        // including big blocks, counts toward level completion.
        if (obj == 1)
        {
            currentStones.Add(go);
        }
        else if (obj == 3 || obj == 4)
        {
            currentTNTs.Add(go);
        }
        else
        {
            currentBlocks.Add(go);
        }
    }

    /// <summary>
    /// A piece is out once its y is at or below -650 or its x at or below -1300. Blocks and TNT
    /// share one removal list and are told apart by tag; stones and snowballs are handled
    /// separately and never score.
    /// </summary>
    void ControllBlocks()
    {

        foreach (GameObject block in currentBlocks)
        {
            if (block.transform.position.y <= -650 || block.transform.position.x <= -1300)
            {
                blocksToDestroy.Add(block);
            }
        }

        foreach (GameObject tnt in currentTNTs)
        {
            if (tnt.transform.position.y <= -650 || tnt.transform.position.x <= -1300)
            {
                blocksToDestroy.Add(tnt);
            }
        }

        foreach (GameObject stone in currentStones)
        {
            if (stone.transform.position.y <= -650 || stone.transform.position.x <= -1300)
            {
                stonesToDestroy.Add(stone);
            }
        }

        foreach (GameObject block in blocksToDestroy)
        {
            // Scoring pieces add to the level total with an exact float match on mass: mass 0.8
            // adds 100, and any other mass adds 20.
            if (block.tag == "Interactive")
            {
                GameObject go = plusPointsPool.Spawn();
                if (block.GetComponent<Rigidbody2D>().mass == 0.8f)
                {
                    currentLevelPoints += points * 5;
                    go.transform.FindChild("plusPoints").GetComponent<Text>().text = "+" + (points * 5).ToString();
                }
                else
                {
                    currentLevelPoints += points;
                    go.transform.FindChild("plusPoints").GetComponent<Text>().text = "+" + points.ToString();
                }

                go.transform.SetParent(myCanvas.transform);
                // An aspect between 1.32 and 1.34, roughly 4:3, moves the cut-off to -670 instead
                // of -820. Pieces that left further left get their popup at screen point (50, 0);
                // the others get it at their own x with y fixed at -540.
                if (Camera.main.aspect < 1.34f && Camera.main.aspect > 1.32f)
                {
                    if (block.transform.position.x > -670f)
                    {
                        go.transform.position = new Vector3(block.transform.position.x, -540, 0);
                    }
                    else
                    {
                        go.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(50, 0));
                    }
                }
                else
                {
                    if (block.transform.position.x > -820f)
                    {
                        go.transform.position = new Vector3(block.transform.position.x, -540, 0);
                    }
                    else
                    {
                        go.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(50, 0));
                    }
                }

                // Lifts the popup text 50 units above the popup's anchor.
                go.transform.FindChild("plusPoints").transform.position = new Vector3(go.transform.position.x, go.transform.position.y + 50);

                // A clip that is already playing is not restarted, so several pieces leaving in
                // one frame give a single sound.
                if (!pointsSound.isPlaying)
                    pointsSound.Play();

                currentBlocks.Remove(block);



            }
            else if (block.tag == "Deadly")
            {

                GameObject go = minusPointsPool.Spawn();
                if (block.GetComponent<Rigidbody2D>().mass == 1f)
                {
                    currentLevelPoints -= points * 5;
                    go.GetComponent<Text>().text = (-(points * 5)).ToString();
                }
                else
                {
                    currentLevelPoints -= points;
                    go.GetComponent<Text>().text = (-points).ToString();
                }



                GameObject exp = explosionPool.Spawn();
                // Mass picks the explosion clip, 0.25 for the small one and 1 for the big one. The
                // clip restarts only if it differs from the current clip or nothing is playing.
                if (block.GetComponent<Rigidbody2D>().mass == 0.25f)
                {
                    if (explosionSound.clip != smallExplosion || !explosionSound.isPlaying)
                    {
                        explosionSound.clip = smallExplosion;
                        explosionSound.Play();
                    }
                }

                if (block.GetComponent<Rigidbody2D>().mass == 1f)
                {
                    if (explosionSound.clip != bigExplosion || !explosionSound.isPlaying)
                    {
                        explosionSound.clip = bigExplosion;
                        explosionSound.Play();
                    }
                }



                go.transform.SetParent(myCanvas.transform);
                // The explosion keeps a reference to its minus popup and is given a 0.6 s timer;
                // BLO_Explosion uses both.
                exp.GetComponent<BLO_Explosion>().minusPoints = go;
                if (Camera.main.aspect < 1.34f && Camera.main.aspect > 1.32f)
                {
                    if (block.transform.position.x > -670f)
                    {
                        exp.transform.position = new Vector3(block.transform.position.x, -540, 0);
                    }
                    else
                    {
                        exp.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(50, 0, 10));
                    }
                }
                else
                {
                    if (block.transform.position.x > -820f)
                    {
                        exp.transform.position = new Vector3(block.transform.position.x, -540, 0);
                    }
                    else
                    {
                        exp.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(50, 0, 10));
                    }
                }


                go.transform.position = new Vector3(exp.transform.position.x, exp.transform.position.y + 50);
                exp.GetComponent<Animator>().Play("explosion", 0, 0);
                exp.GetComponent<BLO_Explosion>().timer = 0.6f;

                // Taking it out of currentTNTs lowers the count that EndLevel compares with
                // tntCounter for the perfect check.
                currentTNTs.Remove(block);
            }

            // Clears motion and rotation before deactivating, so the next Spawn of this object
            // starts upright and still.
            block.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            block.transform.rotation = Quaternion.identity;
            // Only pieces with added set change the counters, and added is cleared so a piece is
            // never decremented twice. Mass 0.2 or 0.8 counts as ice, and 0.25 or 1 as wood.
            if (block.GetComponent<BLO_Block>().added && (block.GetComponent<Rigidbody2D>().mass == 0.2f || block.GetComponent<Rigidbody2D>().mass == 0.8f))
            {
                block.GetComponent<BLO_Block>().added = false;
                fallingIce--;
            }

            else if (block.GetComponent<BLO_Block>().added && (block.GetComponent<Rigidbody2D>().mass == 0.25f || block.GetComponent<Rigidbody2D>().mass == 1f))
            {
                block.GetComponent<BLO_Block>().added = false;
                fallingWood--;
            }
            block.SetActive(false);
        }

        // Stones are dropped from tracking and their sound counter is reduced, with no score
        // change.
        foreach (GameObject stone in stonesToDestroy)
        {
            currentStones.Remove(stone);

            stone.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            stone.transform.rotation = Quaternion.identity;
            if (stone.GetComponent<BLO_Block>().added)
            {
                stone.GetComponent<BLO_Block>().added = false;
                fallingStone--;
            }
            stone.SetActive(false);
        }

        // Snowballs use the same out-of-bounds limits as the pieces.
        foreach (GameObject snowball in currentSnowballs)
        {
            if (snowball.transform.position.y <= -650 || snowball.transform.position.x <= -1300)
                ballsToDestroy.Add(snowball);
        }

        foreach (GameObject snowball in ballsToDestroy)
        {
            currentSnowballs.Remove(snowball);

            snowball.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            snowball.transform.rotation = Quaternion.identity;
            // Resets the ball's destroy timer to 5 s, so a later Spawn starts with a full timer.
            snowball.GetComponent<BLO_Snowball>().destroyTimer = 5f;
            snowball.SetActive(false);
        }

        // Empties the scratch lists so the next frame's collection starts fresh.
        ballsToDestroy.Clear();
        blocksToDestroy.Clear();
        stonesToDestroy.Clear();
    }

    /// <summary>
    /// Resets the aiming input and clears all pieces and snowballs, then either builds the next of
    /// levels 1 to 8 or, once level 8 is done, ends the game. Points popups and explosions are not
    /// cleared here.
    /// </summary>
    void LoadNextLevel()
    {

        input.desintegrationBall = false;
        input.levelStarted = false;
        input.currentSnowballlCost.enabled = false;


        input.arrow.SetActive(false);
        input.arrowHead.SetActive(false);
        input.arrow.transform.localEulerAngles = Vector2.zero;
        // The arrow's rotation is reset first, so the head lands on the "end" child of the
        // unrotated arrow.
        input.arrowHead.transform.position = input.arrow.transform.FindChild("end").transform.position;

        currentLevelPoints = 0;

        fallingWood = 0;
        fallingIce = 0;
        fallingStone = 0;

        currentStones.Clear();
        stonesPool.KillAll();
        currentBlocks.Clear();
        currentTNTs.Clear();
        blocksPool.KillAll();
        bigBlocksPool.KillAll();
        tntPool.KillAll();
        bigTntPool.KillAll();
        currentSnowballs.Clear();
        snowballsPool.KillAll();

        // Values 0 to 7 step up to levels 1 to 8; anything above 7 ends the game instead.
        if (currentLevel <= 7)
        {
            currentLevel++;

            levelString = TranslationManager.Instance.GetTranslationFormat ("blosics", "level", currentLevel);

            IslandsManager.Instance.currentGameObject.ShowText(levelString, Vector3.zero, 1f);

            if (currentLevel == 1)
            {
                // Each of the eight flags shows or hides the platform with that number.
                ActivatePlatforms(false, false, true, true, true, true, false, false);

                GenerateBlocks(24, 4, false, false, false, 2, 0);

                snowballsLimit = 15;

                tntCounter = 0;
                // 24 blocks at 20 each gives 480, the value UpdateLevelProgress treats as a full
                // bar. tntCounter 0 means this level can never show the perfect text.
                maxLevelPoints = 24 * points;
            }
            else if (currentLevel == 2)
            {
                ActivatePlatforms(true, true, true, false, false, true, true, true);

                GenerateBlocks(18, 3, false, false, false, 5, 0);
                GenerateBlocks(18, 3, false, false, true, 0, 0);

                snowballsLimit = 15;

                // This matches the 18 TNT spawned on the line above, so a perfect run on level 2
                // means losing none of them.
                tntCounter = 18;
                maxLevelPoints = 18 * points;
            }
            else if (currentLevel == 3)
            {
                ActivatePlatforms(true, true, false, false, true, true, true, false);

                GenerateBlocks(2, 1, false, true, true, 0, 2);
                GenerateBlocks(4, 2, false, false, false, 0, 0);
                GenerateBlocks(18, 3, false, false, false, 4, 0);

                snowballsLimit = 30;

                tntCounter = 2;
                maxLevelPoints = 22 * points;
            }
            else if (currentLevel == 4)
            {
                ActivatePlatforms(true, true, true, true, true, true, true, false);

                GenerateBlocks(10, 5, false, false, true, 2, 0);
                GenerateBlocks(1, 1, false, true, true, 0, 0);
                GenerateBlocks(28, 7, false, false, false, 0, 2);

                snowballsLimit = 30;

                tntCounter = 11;
                // 28 small blocks at 20 each gives 560; the TNT count is the 10 small ones plus
                // the 1 big one.
                maxLevelPoints = 28 * points;
            }
            else if (currentLevel == 5)
            {
                ActivatePlatforms(true, true, true, false, false, false, true, true);

                GenerateBlocks(6, 3, false, false, true, 0, 0);
                GenerateBlocks(1, 1, false, true, true, 6, 4);
                GenerateBlocks(4, 1, false, false, false, 0, 2);
                GenerateBlocks(2, 1, false, true, false, 1, 2);
                GenerateBlocks(2, 1, false, true, false, 6, 0);

                snowballsLimit = 30;

                tntCounter = 10;
                maxLevelPoints = 4 * points + 20 * points;
            }
            else if (currentLevel == 6)
            {

                ActivatePlatforms(true, true, true, true, true, true, true, true);

                GenerateBlocks(2, 1, true, false, false, 0, 0);
                GenerateBlocks(14, 7, false, false, true, 1, 0);
                GenerateBlocks(2, 1, false, true, true, 6, 2);
                GenerateBlocks(6, 3, false, true, false, 0, 2);

                snowballsLimit = 40;

                tntCounter = 16;
                maxLevelPoints = 30 * points;

            }
            else if (currentLevel == 7)
            {
                ActivatePlatforms(true, true, true, true, true, true, true, false);

                GenerateBlocks(16, 4, false, false, false, 0, 2);
                GenerateBlocks(2, 2, false, true, false, 0, 0);
                GenerateBlocks(2, 1, false, true, true, 4, 0);
                GenerateBlocks(4, 2, false, false, true, 4, 4);
                GenerateBlocks(6, 1, true, false, false, 6, 0);

                snowballsLimit = 65;

                tntCounter = 6;
                // 16 * 20 + 10 * 20 gives 520.
                maxLevelPoints = 16 * points + 10 * points;
            }

            else if (currentLevel == 8)
            {
                ActivatePlatforms(true, true, true, true, true, true, true, true);

                GenerateBlocks(12, 2, false, false, false, 2, 0);
                GenerateBlocks(3, 1, false, true, false, 4, 0);
                GenerateBlocks(3, 1, false, true, true, 6, 0);
                GenerateBlocks(12, 2, true, false, false, 0, 0);

                snowballsLimit = 70;

                tntCounter = 12;
                maxLevelPoints = 12 * points + 15 * points;
            }

            // Resets the shot count and its label, so level 1 reads "0/15".
            input.snowballsCounter = 0;
            snowballsLimitText.text = input.snowballsCounter + "/" + snowballsLimit;
            endLevelTimer = 2f;
            // Clears any game-over countdown left over from the last level.
            canEndGame = false;

            endTimer = 2f;
            ending = false;
        }
        else
        {
            // Past the last level the host is told the game is over, and no new pieces are built.
            IslandsManager.Instance.currentGameObject.EndGame(false);
        }
    }

    /// <summary>
    /// Shows or hides the eight numbered platforms, then picks edge or centre sprites for the
    /// platforms next to each gap. Later assignments override earlier ones: p4 decides the sprite
    /// of "3" after p2 has set it, and p5 decides "6" after p7. On level 1, for example, both "3"
    /// and "6" end up as centre sprites.
    /// </summary>
    void ActivatePlatforms(bool p1, bool p2, bool p3, bool p4, bool p5, bool p6, bool p7, bool p8)
    {
        platforms.transform.FindChild("1").gameObject.SetActive(p1);
        platforms.transform.FindChild("2").gameObject.SetActive(p2);
        platforms.transform.FindChild("3").gameObject.SetActive(p3);
        platforms.transform.FindChild("4").gameObject.SetActive(p4);
        platforms.transform.FindChild("5").gameObject.SetActive(p5);
        platforms.transform.FindChild("6").gameObject.SetActive(p6);
        platforms.transform.FindChild("7").gameObject.SetActive(p7);
        platforms.transform.FindChild("8").gameObject.SetActive(p8);

        if (p1 == false)
        {
            platforms.transform.FindChild("2").GetComponent<SpriteRenderer>().sprite = leftPlatform;
        }
        else
        {
            platforms.transform.FindChild("2").GetComponent<SpriteRenderer>().sprite = centerPlatform;
        }

        if (p2 == false)
        {
            platforms.transform.FindChild("3").GetComponent<SpriteRenderer>().sprite = leftPlatform;
        }
        else
        {
            platforms.transform.FindChild("3").GetComponent<SpriteRenderer>().sprite = centerPlatform;
        }

        if (p8 == false)
        {
            platforms.transform.FindChild("7").GetComponent<SpriteRenderer>().sprite = rightPlatform;
        }
        else
        {
            platforms.transform.FindChild("7").GetComponent<SpriteRenderer>().sprite = centerPlatform;
        }

        if (p7 == false)
        {
            platforms.transform.FindChild("6").GetComponent<SpriteRenderer>().sprite = rightPlatform;
        }
        else
        {
            platforms.transform.FindChild("6").GetComponent<SpriteRenderer>().sprite = centerPlatform;
        }

        if (p4 == false)
        {
            platforms.transform.FindChild("3").GetComponent<SpriteRenderer>().sprite = rightPlatform;
            platforms.transform.FindChild("5").GetComponent<SpriteRenderer>().sprite = leftPlatform;
        }
        else
        {
            platforms.transform.FindChild("3").GetComponent<SpriteRenderer>().sprite = centerPlatform;
            platforms.transform.FindChild("5").GetComponent<SpriteRenderer>().sprite = centerPlatform;
        }

        if (p5 == false)
        {
            platforms.transform.FindChild("4").GetComponent<SpriteRenderer>().sprite = rightPlatform;
            platforms.transform.FindChild("6").GetComponent<SpriteRenderer>().sprite = leftPlatform;
        }
        else
        {
            platforms.transform.FindChild("4").GetComponent<SpriteRenderer>().sprite = centerPlatform;
            platforms.transform.FindChild("6").GetComponent<SpriteRenderer>().sprite = centerPlatform;
        }
    }

    /// <summary>
    /// Flags game over when more shots than the limit were used with blocks left, or when exactly
    /// the limit was used, no snowball is still being tracked and blocks remain. With a limit of
    /// 15, the fifteenth shot waits until its ball leaves the field. Nothing here clears ending;
    /// End and LoadNextLevel reset it.
    /// </summary>
    void TooManySnowballs()
    {
        if (input.snowballsCounter > snowballsLimit && currentBlocks.Count > 0)
        {
            ending = true;
        }
        else if (input.snowballsCounter == snowballsLimit && currentSnowballs.Count == 0 && currentBlocks.Count > 0)
        {
            ending = true;
        }
    }

    /// <summary>
    /// Keeps the largest absolute velocity per axis across all blocks, with its sign. For
    /// velocities (30, -60) and (-45, 10) the result is (-45, -60), and since 60 &gt; 50 the game
    /// cannot end yet.
    /// </summary>
    void End()
    {
        if (currentBlocks.Count > 0)
        {
            blocksVelocity = Vector2.zero;
            foreach (GameObject block in currentBlocks)
            {
                if (Mathf.Abs(blocksVelocity.x) < Mathf.Abs(block.GetComponent<Rigidbody2D>().velocity.x))
                {
                    blocksVelocity = new Vector2(block.GetComponent<Rigidbody2D>().velocity.x, blocksVelocity.y);
                }
                if (Mathf.Abs(blocksVelocity.y) < Mathf.Abs(block.GetComponent<Rigidbody2D>().velocity.y))
                {
                    blocksVelocity = new Vector2(blocksVelocity.x, block.GetComponent<Rigidbody2D>().velocity.y);
                }
            }

            if (Mathf.Abs(blocksVelocity.x) > 50 || Mathf.Abs(blocksVelocity.y) > 50)
            {
                canEndGame = false;
            }
            else
            {
                canEndGame = true;
            }

        }
        else
        {
            canEndGame = false;
        }


        // While everything is settled and ending is set, endTimer counts 2 s down and then ends
        // the game. While settled without ending, the timer is reset. While blocks are still
        // moving it neither counts nor resets, so the countdown pauses.
        if (canEndGame)
        {
            if (ending)
            {
                if (endTimer > 0)
                {
                    endTimer -= Time.deltaTime;
                }
                else
                {
                    IslandsManager.Instance.currentGameObject.EndGame(false);
                    // Resets the timer after EndGame, so the countdown starts over if this method
                    // keeps running.
                    endTimer = 2f;
                }

            }
            else if (currentBlocks.Count == 0)
            {
                ending = false;
                endTimer = 2f;
            }
            else
            {
                endTimer = 2f;
            }
        }
    }

    /// <summary>
    /// Waits until no TNT moves faster than 40 on either axis, or until there is no TNT, then runs
    /// a staged sequence. The timer counts 2 s down to 1; the first frame in the 1.0 to 0.9 window
    /// awards the score; the rest counts to 0 and loads the next level. While TNT is moving the
    /// timer pauses.
    /// </summary>
    void EndLevel()
    {
        if (currentTNTs.Count > 0)
        {
            tntVelocity = Vector2.zero;
            foreach (GameObject tnt in currentTNTs)
            {
                if (Mathf.Abs(tntVelocity.x) < Mathf.Abs(tnt.GetComponent<Rigidbody2D>().velocity.x))
                {
                    tntVelocity = new Vector2(tnt.GetComponent<Rigidbody2D>().velocity.x, tntVelocity.y);
                }
                if (Mathf.Abs(tntVelocity.y) < Mathf.Abs(tnt.GetComponent<Rigidbody2D>().velocity.y))
                {
                    tntVelocity = new Vector2(tntVelocity.x, tnt.GetComponent<Rigidbody2D>().velocity.y);
                }
            }

            if (Mathf.Abs(tntVelocity.x) > 40 || Mathf.Abs(tntVelocity.y) > 40)
            {
                canEndLevel = false;
            }
            else
            {
                canEndLevel = true;
            }
        }
        else
        {
            canEndLevel = true;
        }

        if (canEndLevel)
        {
            if (endLevelTimer > 1f)
            {
                endLevelTimer -= Time.deltaTime;
            }
            else if (endLevelTimer >= 0.9f && checkPerfect == false)
            {
                // The bonus is 10 per unused shot: with a limit of 15 and 9 used it is 60, so with
                // 400 level points ChangeScore receives 460. With no unused shots only the level
                // points are added, and those may be negative.
                if ((snowballsLimit - input.snowballsCounter) * 10 > 0)
                {
                    IslandsManager.Instance.currentGameObject.ChangeScore((((snowballsLimit - input.snowballsCounter) * 10) + currentLevelPoints));
                    endLevelPoints.text = "+" + ((snowballsLimit - input.snowballsCounter) * 10).ToString();
                    endLevelPoints.enabled = true;
                    currentLevelPointsText.text = "+" + currentLevelPoints;
                    currentLevelPointsText.enabled = true;
                }
                else
                {
                    IslandsManager.Instance.currentGameObject.ChangeScore(currentLevelPoints);
                    currentLevelPointsText.text = "+" + currentLevelPoints;
                    currentLevelPointsText.enabled = true;
                }

                // Perfect means every TNT the level counts is still tracked, and the level has at
                // least one.
                if (tntCounter == currentTNTs.Count && tntCounter != 0)
                {
                    IslandsManager.Instance.currentGameObject.ShowText(perfectString, Vector2.zero, 1f);
                }

                endLevelTimer -= Time.deltaTime;
                // Prevents a second award on later frames inside the window.
                checkPerfect = true;
            }

            else if (endLevelTimer > 0f)
            {
                endLevelTimer -= Time.deltaTime;
            }
            else
            {
                // Builds the next level first, then hides the score texts and clears the flags for
                // that level's own end sequence.
                LoadNextLevel();
                endLevelTimer = 2f;
                endLevelPoints.enabled = false;
                currentLevelPointsText.enabled = false;
                canEndLevel = false;
                checkPerfect = false;

            }
        }
    }

    /// <summary>
    /// Waits a random 5 to 14 s, then sends the zeppelin from a random side at a random height of 0
    /// to 444. It moves 3 units per frame, not scaled by deltaTime, and stops at the opposite x =
    /// ±1200.
    /// </summary>
    void MoveZeppelin()
    {
        if (!zeppelinMoving)
        {
            if (zeppelinTimer > 0)
            {
                zeppelinTimer -= Time.deltaTime;
            }
            else
            {
                zeppelinTimer = UnityEngine.Random.Range(5, 15);
                zeppelinMoving = true;
                // The int Range(0, 2) returns 0 or 1, which picks the right edge or the left edge.
                int side = UnityEngine.Random.Range(0, 2);
                int pos = UnityEngine.Random.Range(0, 445);
                if (side == 0)
                {
                    zeppelin.transform.position = new Vector3(1200, pos);
                    zeppelin.transform.eulerAngles = Vector3.zero;
                }
                else if (side == 1)
                {
                    zeppelin.transform.position = new Vector3(-1200, pos);
                    zeppelin.transform.eulerAngles = new Vector3(0, 180, 0);
                }
            }

        }
        else
        {
            // A y rotation of 0 was set for the right-edge start, so the zeppelin moves left; 180
            // moves it right.
            if (zeppelin.transform.eulerAngles.y == 0)
            {
                zeppelin.transform.position = new Vector3(zeppelin.transform.position.x - 3, zeppelin.transform.position.y, 0f);
                if (zeppelin.transform.position.x <= -1200f)
                {
                    zeppelinMoving = false;
                }
            }
            else
            {
                zeppelin.transform.position = new Vector3(zeppelin.transform.position.x + 3, zeppelin.transform.position.y, 0f);
                if (zeppelin.transform.position.x >= 1200f)
                {
                    zeppelinMoving = false;
                }
            }
        }
    }

    /// <summary>
    /// Looks only at the most recently added snowball. If its wood or ice flag is set, the matching
    /// emitter is switched on and moved to the ball, and the flag is cleared so each hit triggers
    /// once. An emitter that is on is switched off after particlesTimer runs out; when both are on,
    /// ice goes off first and wood waits for the next timeout.
    /// </summary>
    void ShowParticles()
    {
        if (currentSnowballs.Count > 0)
        {
            if (currentSnowballs[currentSnowballs.Count - 1].GetComponent<BLO_Snowball>().wood)
            {
                if (!woodParticles.emission.enabled)
                {
                    ParticleSystem.EmissionModule woodEmission = woodParticles.emission;
                    woodEmission.enabled = true;
                }
                woodParticles.transform.position = currentSnowballs[currentSnowballs.Count - 1].transform.position;
                currentSnowballs[currentSnowballs.Count - 1].GetComponent<BLO_Snowball>().wood = false;
            }
            else if (currentSnowballs[currentSnowballs.Count - 1].GetComponent<BLO_Snowball>().ice)
            {
                if (!iceParticles.emission.enabled)
                {
                    ParticleSystem.EmissionModule iceEmission = iceParticles.emission;
                    iceEmission.enabled = true;
                }
                iceParticles.transform.position = currentSnowballs[currentSnowballs.Count - 1].transform.position;
                currentSnowballs[currentSnowballs.Count - 1].GetComponent<BLO_Snowball>().ice = false;
            }
        }

        if (iceParticles.emission.enabled || woodParticles.emission.enabled)
        {

            if (particlesTimer > 0)
            {
                particlesTimer -= Time.deltaTime;
            }
            else
            {
                if (iceParticles.emission.enabled)
                {
                    ParticleSystem.EmissionModule iceEmission = iceParticles.emission;
                    iceEmission.enabled = false;
                }
                else if (woodParticles.emission.enabled)
                {
                    ParticleSystem.EmissionModule woodEmission = woodParticles.emission;
                    woodEmission.enabled = false;
                }
                particlesTimer = 0.3f;
            }
        }
    }

    /// <summary>
    /// Lowers alpha by 0.1 each frame and forces RGB to white, so a fully opaque piece disappears
    /// after about ten frames. It then leaves the list that matches its mass: 0.2 or 0.8 leave
    /// currentBlocks, 0.25 or 1 leave currentTNTs, and 1.5 leaves currentStones.
    /// </summary>
    public void Desintegrate()
    {
        if (blocksToDesintegrate.Count > 0)
        {
            // This local list hides the field with the same name, so ControllBlocks' scratch list
            // is left untouched. Removal waits until after the loop because the list cannot change
            // while it is being iterated.
            List<GameObject> blocksToDestroy = new List<GameObject>();
            foreach (GameObject block in blocksToDesintegrate)
            {
                block.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, block.GetComponent<SpriteRenderer>().color.a - 0.1f);
                if (block.GetComponent<SpriteRenderer>().color.a <= 0)
                {
                    if (block.GetComponent<Rigidbody2D>().mass == 0.2f || block.GetComponent<Rigidbody2D>().mass == 0.8f)
                    {
                        currentBlocks.Remove(block);
                    }
                    else if (block.GetComponent<Rigidbody2D>().mass == 0.25f || block.GetComponent<Rigidbody2D>().mass == 1f)
                    {
                        currentTNTs.Remove(block);
                    }
                    else if (block.GetComponent<Rigidbody2D>().mass == 1.5f)
                    {
                        currentStones.Remove(block);
                    }

                    block.SetActive(false);
                    blocksToDestroy.Add(block);
                }
            }

            foreach (GameObject block in blocksToDestroy)
            {
                blocksToDesintegrate.Remove(block);
            }

            blocksToDestroy.Clear();
        }
    }

    /// <summary>
    /// Advances EndLevel by one frame's step, then calls LoadNextLevel at once to build the next
    /// level.
    /// </summary>
    public void SkipLevel()
    {
        EndLevel();
        LoadNextLevel();
    }

    /// <summary>
    /// Chooses a clip tier from each falling counter: ice uses 1–3, 4–7 and 8+, wood 1–2, 3–5 and
    /// 6+, and stone 1, 2–4 and 5+. The lowest tier plays only if the source is idle, and higher
    /// tiers switch clips when needed. For example, fallingWood 4 with smallWood playing switches
    /// to mediumWood.
    /// </summary>
    void PlaySounds()
    {
        if (fallingIce > 0 && fallingIce < 4 && !iceBlocksSound.isPlaying)
        {
            iceBlocksSound.clip = smallIce;
            iceBlocksSound.Play();
        }
        else if (fallingIce >= 4 && fallingIce < 8)
        {
            // Unlike wood and stone, the medium ice clip replaces only the small clip or silence,
            // so a big ice clip already playing is left to finish.
            if (iceBlocksSound.clip == smallIce || !iceBlocksSound.isPlaying)
            {
                iceBlocksSound.clip = mediumIce;
                iceBlocksSound.Play();
            }
        }
        else if (fallingIce >= 8)
        {
            if (iceBlocksSound.clip != bigIce || !iceBlocksSound.isPlaying)
            {
                iceBlocksSound.clip = bigIce;
                iceBlocksSound.Play();
            }
        }

        if (fallingWood > 0 && fallingWood < 3 && !woodBlocksSound.isPlaying)
        {
            woodBlocksSound.clip = smallWood;
            woodBlocksSound.Play();
        }
        else if (fallingWood >= 3 && fallingWood < 6)
        {
            if (woodBlocksSound.clip != mediumWood || !woodBlocksSound.isPlaying)
            {
                woodBlocksSound.clip = mediumWood;
                woodBlocksSound.Play();
            }
        }
        else if (fallingWood >= 6)
        {
            if (woodBlocksSound.clip != bigWood || !woodBlocksSound.isPlaying)
            {
                woodBlocksSound.clip = bigWood;
                woodBlocksSound.Play();
            }
        }

        if (fallingStone > 0 && fallingStone < 2 && !stoneBlocksSound.isPlaying)
        {
            stoneBlocksSound.clip = smallStone;
            stoneBlocksSound.Play();
        }
        else if (fallingStone >= 2 && fallingStone < 5)
        {
            if (stoneBlocksSound.clip != mediumStone || !stoneBlocksSound.isPlaying)
            {
                stoneBlocksSound.clip = mediumStone;
                stoneBlocksSound.Play();
            }
        }
        else if (fallingStone >= 5)
        {
            if (stoneBlocksSound.clip != bigStone || !stoneBlocksSound.isPlaying)
            {
                stoneBlocksSound.clip = bigStone;
                stoneBlocksSound.Play();
            }
        }
    }

    /// <summary>
    /// The bar shows level points as a fraction of maxLevelPoints: 100 of 480 fills white to about
    /// 0.21. A negative total fills red by its size, so -40 of 480 shows red at about 0.08.
    /// Image.fillAmount is clamped to 0–1, so totals above the maximum show a full bar.
    /// </summary>
    void UpdateLevelProgress()
    {
        float progress = (float)currentLevelPoints / (float)maxLevelPoints;
        if (progress >= 0)
        {
            progressBar.fillAmount = progress;
            if (progressBar.color != Color.white)
                progressBar.color = Color.white;
        }
        else
        {
            progressBar.fillAmount = -progress;
            if (progressBar.color != Color.red)
                progressBar.color = Color.red;
        }
    }
}
