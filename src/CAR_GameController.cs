/*
 * Runs a catching minigame. A timer launches pooled gold (7 draws in 10) or lava (3 in 10) upward
 * at small scale behind the scene. Each running frame, ClearGold and ClearLava walk the tracked
 * lists and turn an object that climbs past local y 1400 into a full-size object falling in front.
 * CAR_Gold and CAR_Lava flag catches by the trolley: gold scores, and lava blows up the trolley
 * and then ends the game as lost. Gold that reaches the ground starts or grows a pile, and the
 * trolley's stars shorten the spawn interval.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class CAR_GameController : MonoBehaviour {

    #region propierties
    public ObjectsPool goldPool;
    public ObjectsPool lavaPool;
    public ObjectsPool droppedGoldPool;
    public CAR_TrolleyController trolley;
    public Animator explosion;
    public Text points;
    public ParticleSystem pointsParticle;
    public AudioSource sparksSound;
    public AudioSource trolleySound;
    public AudioSource volcanoSound;
    public AudioSource tracksSound;
    public AudioClip collectGold;
    public AudioClip collectLava;
    public AudioClip turnOverFull;
    public AudioClip turnOverMedium;
    public AudioClip turnOverEmpty;
    public AudioClip throwGold;
    public AudioClip throwLava;
    public AudioClip dropSmall;
    public AudioClip dropBig;

    /// <summary>
    /// Launched objects still in flight. Each is removed once it is caught, lands or falls out of
    /// range.
    /// </summary>
    List<GameObject> currentGold;
    List<GameObject> currentLava;
    float objectX;
    /// <summary>
    /// Ring buffer of the x positions of the last three gold drops, written at index counter. The
    /// seed values -1000, 0 and 1000 keep no two entries within 50 of each other.
    /// </summary>
    float[] lastGoldPos = new float[3];
    int randomForceX;
    /// <summary>
    /// Set by ShootGold and read again by DropGold for the trail width, so DropGold sees the value
    /// from the latest shot.
    /// </summary>
    int randomGold;
    int counter;
    /// <summary>
    /// Multiplier on every spawn interval, taken once in Start from the current minigame.
    /// </summary>
    float difficulty;

    /// <summary>
    /// Set by Explode. While it is true, Update counts down explosionTimer and then waits for
    /// trolleySound to stop before ending the game.
    /// </summary>
    bool exploding = false;

    float spawnTimer = 2.0f;
    float explosionTimer = 0.7f;
    /// <summary>
    /// How long the points text and particle emission stay on after a catch.
    /// </summary>
    float particleTimer = 0.25f;

    /// <summary>
    /// Ground piles. A landing gold either grows a pile it touches or adds a new one.
    /// </summary>
    public List<GameObject> currentDroppedGold;

    #endregion //propierties

    #region methods

    // Use this for initialization
    void Start () {
        // Registers the four audio sources with the current minigame under the Stop behaviour.
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(sparksSound, Minigame.ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(tracksSound, Minigame.ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(trolleySound, Minigame.ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(volcanoSound, Minigame.ManagedItemBehaviour.Stop);

        difficulty = IslandsManager.Instance.currentGameObject.GetDifficultyInversedLerp(0.7f, 1.3f);
        pointsParticle.GetComponent<Renderer>().sortingLayerName = "Foreground";
        pointsParticle.GetComponent<Renderer>().sortingOrder = 3;
        currentGold = new List<GameObject>();
        currentLava = new List<GameObject>();
        currentDroppedGold = new List<GameObject>();
        points.enabled = false;
        // Seeding the entries far apart means the first shots never count as clustered in
        // ShootGold.
        lastGoldPos[0] = -1000f;
        lastGoldPos[1] = 0f;
        lastGoldPos[2] = 1000f;
    }
	
    // Update is called once per frame
    void Update () {
        if (IslandsManager.Instance.currentGame.isRunning)
        {
            // The background fades in with stars: t = stars / 3, so 1.5 stars gives half alpha and
            // 3 or more is fully opaque, because Color.Lerp clamps t.
            transform.FindChild("background").FindChild("bg01").GetComponent<SpriteRenderer>().color = Color.Lerp(new Color(255f, 255f, 255f, 0f), new Color(255f, 255f, 255f, 1f), trolley.stars / 3f);
            Spawner();

            if (currentGold.Count > 0)
            {
                ClearGold();
            }
            if (currentLava.Count > 0)
            {
                ClearLava();
            }

            if (exploding)
            {
                    if (explosionTimer > 0)
                    {
                        explosionTimer -= Time.deltaTime;
                    }
                    else
                    {
                        if (explosion.gameObject.activeSelf)
                        {
                            explosion.gameObject.SetActive(false);
                        }

                        // Once the lava clip played by Explode has finished, this ends the game
                        // and resets the timer so that a later explosion waits 0.7 seconds again.
                        if (!trolleySound.isPlaying)
                        {
                            exploding = false;
                            explosionTimer = 0.7f;
                            IslandsManager.Instance.currentGameObject.EndGame(false);
                        }
                    }
            }
            
            // Hides the points text and stops emission 0.25 seconds after CatchEffect turned them
            // on.
            if (pointsParticle.emission.enabled == true)
            {
                if(particleTimer>0)
                {
                    particleTimer -= Time.deltaTime;
                }
                else
                {
                    points.enabled = false;
                    ParticleSystem.EmissionModule emission = pointsParticle.emission;
                    emission.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Full reset: it clears the lava catch flags before the lists are emptied, reseeds the drop
    /// history and counter, returns all pooled objects, recentres and uprights the trolley, and
    /// hides its tripped sprites.
    /// </summary>
    void RestartGame()
    {
        spawnTimer = 2.0f;

        foreach (GameObject lava in currentLava)
        {
            lava.GetComponent<CAR_Lava>().catched = false;
        }

        lastGoldPos[0] = -1000f;
        lastGoldPos[1] = 0f;
        lastGoldPos[2] = 1000f;

        counter = 0;

        goldPool.KillAll(null);
        lavaPool.KillAll(null);
        droppedGoldPool.KillAll(null);
        currentGold.Clear();
        currentLava.Clear();
        currentDroppedGold.Clear();
        trolley.transform.position = new Vector3(0f, trolley.transform.position.y);
        trolley.transform.eulerAngles = Vector2.zero;
        trolley.transform.FindChild("wheelShadow1").gameObject.SetActive(true);
        trolley.transform.FindChild("wheelShadow2").gameObject.SetActive(true);
        trolley.turnedOver = false;
        trolley.gameObject.SetActive(true);
        trolley.transform.FindChild("tripped1left").gameObject.SetActive(false);
        trolley.transform.FindChild("tripped2left").gameObject.SetActive(false);
        trolley.transform.FindChild("tripped1right").gameObject.SetActive(false);
        trolley.transform.FindChild("tripped2right").gameObject.SetActive(false);
        trolley.transform.FindChild("collector").GetComponent<BoxCollider2D>().isTrigger = true;
    }

    /// <summary>
    /// Like RestartGame, but it keeps the drop history and counter, and moves the trolley back to x
    /// 0 only when it is inactive, as it is after Explode.
    /// </summary>
    void ContinueGame()
    {
        spawnTimer = 2.0f;

        goldPool.KillAll(null);
        lavaPool.KillAll(null);
        droppedGoldPool.KillAll(null);
        currentGold.Clear();
        currentLava.Clear();
        currentDroppedGold.Clear();
        if(!trolley.isActiveAndEnabled)
        {
            trolley.transform.position = new Vector3(0f, trolley.transform.position.y);
            trolley.gameObject.SetActive(true);
        }
        
        trolley.transform.FindChild("wheelShadow1").gameObject.SetActive(true);
        trolley.transform.FindChild("wheelShadow2").gameObject.SetActive(true);
        trolley.transform.eulerAngles = Vector2.zero;
        trolley.turnedOver = false;
        trolley.transform.FindChild("tripped1left").gameObject.SetActive(false);
        trolley.transform.FindChild("tripped2left").gameObject.SetActive(false);
        trolley.transform.FindChild("tripped1right").gameObject.SetActive(false);
        trolley.transform.FindChild("tripped2right").gameObject.SetActive(false);
        trolley.transform.FindChild("collector").GetComponent<BoxCollider2D>().isTrigger = true;
    }


    void Spawner()
    {
        if (spawnTimer > 0)
        {
            spawnTimer -= Time.deltaTime;
        }
        else
        {
            // Values 0 to 9: 3 to 9 launch gold and 0 to 2 launch lava, so the second test always
            // holds when the first fails.
            int randomObject = Random.Range(0, 10);
            if (randomObject > 2)
            {
                ShootGold();
            }
            else if(randomObject < 3)
            {
                ShootLava();
            }

            // The interval shrinks by 0.1 seconds per half star, down to 0.3 seconds at 3 stars,
            // and is scaled by difficulty. For example, 1.7 stars gives 0.6 * difficulty, which is
            // 0.78 seconds with a multiplier of 1.3.
            if (trolley.stars >= 3)
            {
                spawnTimer = 0.3f * difficulty;
            }
            else if(trolley.stars >= 2.5f && trolley.stars < 3)
            {
                spawnTimer = 0.4f * difficulty;
            }
            else if(trolley.stars >= 2f && trolley.stars < 2.5f)
            {
                spawnTimer = 0.5f * difficulty;
            }
            else if (trolley.stars >= 1.5f && trolley.stars < 2f)
            {
                spawnTimer = 0.6f * difficulty;
            }
            else if (trolley.stars >= 1f && trolley.stars < 1.5f)
            {
                spawnTimer = 0.7f * difficulty;
            }
            else if (trolley.stars >= 0.5f && trolley.stars < 1f)
            {
                spawnTimer = 0.8f * difficulty;
            }
            else if (trolley.stars < 0.5f)
            {
                spawnTimer = 1f * difficulty;
            }
        }
    }

    void ShootGold()
    {
        // Launch x runs from -78 to 7 at local height 680, and the sideways force from -400 to
        // 399.
        int positionX = Random.Range(-78, 8);
        randomForceX = Random.Range(-400, 400);
        randomGold = Random.Range(0, 3);
        int amountClose = 0;

        // Counts how many of the other two recent drops lie within 50 units of lastGoldPos[0]. For
        // example, {20, 40, -10} gives 2.
        for (int i = 1; i < 3; i++)
        {
            if (lastGoldPos[0] < lastGoldPos[i] + 50f && lastGoldPos[0] > lastGoldPos[i] - 50f)
            {
                amountClose++;
            }
        }

        // When both are close, the sideways kick is forced away from that spot: entry 0 below zero
        // gives 0 to 399, otherwise -400 to -1.
        if (amountClose == 2)
        {
            if (lastGoldPos[0] < 0)
            {
                randomForceX = Random.Range(0, 400);
            }
            else
            {
                randomForceX = Random.Range(-400, 0);
            }
        }

        // A launched object is small (scale 0.3), drawn behind the scene and has its collider off,
        // so it cannot be caught while rising.
        GameObject gold = goldPool.Spawn();
        gold.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
        gold.transform.localPosition = new Vector3(positionX, 680f);
        // Starts the gold clip at normalized time 0, 0.6 or 1.2 according to randomGold. The same
        // value is stored as goldID and sets the score in CatchEffect.
        gold.GetComponent<Animator>().Play("gold", -1, randomGold * 0.6f);
        gold.GetComponent<SpriteRenderer>().sortingLayerName = "Background";
        gold.transform.SetParent(transform);
        // Zeroing the velocity first means the impulse alone sets the motion, whatever the pooled
        // object carried before.
        gold.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        gold.GetComponent<Rigidbody2D>().AddForce(new Vector2(randomForceX, 900f), ForceMode2D.Impulse);
        gold.GetComponent<BoxCollider2D>().enabled = false;
        gold.GetComponent<CAR_Gold>().falling = false;
        gold.GetComponent<CAR_Gold>().goldID = randomGold;
        if (randomGold == 0 || randomGold == 1)
        {
            gold.GetComponent<TrailRenderer>().startWidth = 50f;
            gold.GetComponent<TrailRenderer>().endWidth = 50f;
        }
        else if (randomGold == 2)
        {
            gold.GetComponent<TrailRenderer>().startWidth = 30f;
            gold.GetComponent<TrailRenderer>().endWidth = 30f;
        }
        gold.GetComponent<TrailRenderer>().time = 0.1f;

        currentGold.Add(gold);

        volcanoSound.clip = throwGold;
        volcanoSound.Play();
    }

    /// <summary>
    /// Moves a gold into the falling, catchable phase: full scale at x objectX and local y 1500,
    /// foreground layer, downward impulse and collider on. ClearGold tells the phases apart by
    /// scale 0.3 versus 1. It also records objectX in the drop history and advances counter through
    /// 0, 1, 2, 0.
    /// </summary>
    void DropGold(GameObject gold)
    {
        gold.transform.localScale = new Vector3(1f, 1f, 1f);
        gold.transform.localPosition = new Vector3(objectX, 1500f);
        lastGoldPos[counter] = objectX;
        if (counter < 2)
        {
            counter++;
        }
        else
        {
            counter = 0;
        }
        gold.GetComponent<SpriteRenderer>().sortingLayerName = "Foreground";
        gold.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        gold.GetComponent<Rigidbody2D>().AddForce(new Vector2(0f, -500f), ForceMode2D.Impulse);
        gold.GetComponent<BoxCollider2D>().enabled = true;
        // The trail width follows randomGold, which holds the draw from the latest ShootGold.
        if (randomGold == 0 || randomGold == 1)
        {
            gold.GetComponent<TrailRenderer>().startWidth = 170f;
            gold.GetComponent<TrailRenderer>().endWidth = 170f;
        }
        else if (randomGold == 2)
        {
            gold.GetComponent<TrailRenderer>().startWidth = 130f;
            gold.GetComponent<TrailRenderer>().endWidth = 130f;
        }
        gold.GetComponent<TrailRenderer>().time = 0.4f;
    }

    void ShootLava()
    {
        int positionX = Random.Range(-78, 8);
        randomForceX = Random.Range(-400, 400);

        GameObject lava = lavaPool.Spawn();
        lava.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
        lava.transform.localPosition = new Vector3(positionX, 680f);
        // Tilts the lava against its sideways kick. This is integer division, so a force of 350
        // gives -50 degrees.
        lava.transform.eulerAngles = new Vector3(0f, 0f, -randomForceX / 7);
        lava.GetComponent<SpriteRenderer>().sortingLayerName = "Background";
        lava.transform.SetParent(transform);
        lava.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        lava.GetComponent<Rigidbody2D>().AddForce(new Vector2(randomForceX, 900f), ForceMode2D.Impulse);
        lava.GetComponent<BoxCollider2D>().enabled = false;
        lava.GetComponent<CAR_Lava>().falling = false;
        lava.GetComponent<TrailRenderer>().startWidth = 50f;
        lava.GetComponent<TrailRenderer>().endWidth = 50f;
        lava.GetComponent<TrailRenderer>().time = 0.1f;

        currentLava.Add(lava);

        volcanoSound.clip = throwLava;
        volcanoSound.Play();
    }

    void DropLava(GameObject lava)
    {
        lava.transform.localScale = new Vector3(1f, 1f, 1f);
        lava.transform.localPosition = new Vector3(objectX, 1500f);
        // Turns the lava 180 degrees for the fall.
        lava.transform.eulerAngles = new Vector3(0f, 0f, 180f);
        lava.GetComponent<SpriteRenderer>().sortingLayerName = "Foreground";
        lava.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        lava.GetComponent<Rigidbody2D>().AddForce(new Vector2(0f, -500f), ForceMode2D.Impulse);
        lava.GetComponent<BoxCollider2D>().enabled = true;
        lava.GetComponent<TrailRenderer>().startWidth = 170f;
        lava.GetComponent<TrailRenderer>().endWidth = 170f;
        lava.GetComponent<TrailRenderer>().time = 0.5f;
    }

    void SpawnDroppedGold(float x)
    {
        // 0 or 1, which starts the pile animation at normalized time 0 or 0.5.
        int randomSpawner = Random.Range(0, 2);

        GameObject dropped = droppedGoldPool.Spawn();
        dropped.transform.SetParent(transform);
        // Piles sit at local y -345, the same height below which falling gold is checked for
        // landing.
        dropped.transform.localPosition = new Vector3(x, -345f);
        dropped.GetComponent<Animator>().Play("droppedGold", 0, randomSpawner * 0.5f);
        dropped.GetComponent<CAR_DroppedGold>().level = 1;
        currentDroppedGold.Add(dropped);

        tracksSound.clip = dropSmall;
        tracksSound.Play();
    }

    void ExpandDroppedGold(GameObject dropped)
    {
        // Only a pile that is still low is raised by 15 units and has its level increased. The big
        // drop sound plays either way.
        if (dropped.transform.localPosition.y < -330)
        {
            dropped.transform.position = new Vector3(dropped.transform.position.x, dropped.transform.position.y + 15);
            dropped.GetComponent<Animator>().Play("droppedGold", 0, 1f);
            dropped.GetComponent<CAR_DroppedGold>().level += 1;
        }

        tracksSound.clip = dropBig;
        tracksSound.Play();
    }

    /// <summary>
    /// At most one gold leaves currentGold per call. Each Remove is followed by a break, because
    /// changing a list inside its foreach would throw on the next step; the remaining objects are
    /// handled in later frames.
    /// </summary>
    void ClearGold()
    {
        bool breaker = false;

        foreach (GameObject gold in currentGold)
        {
            // Scale 0.3 means the object is still in the launch phase. If it starts to fall before
            // reaching 1400, it is kicked up again with a fresh sideways force.
            if (gold.transform.localScale.x == 0.3f)
            {
                if (gold.GetComponent<Rigidbody2D>().velocity.y < 0)
                {
                    randomForceX = Random.Range(-400, 400);
                    gold.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                    gold.GetComponent<Rigidbody2D>().AddForce(new Vector2(randomForceX, 900f), ForceMode2D.Impulse);
                }
            }

            // This flag is set by CAR_Gold's trigger and reset here, so the pooled object comes
            // back clear.
            if (gold.GetComponent<CAR_Gold>().catched)
            {
                gold.GetComponent<CAR_Gold>().catched = false;
                gold.GetComponent<CAR_Gold>().falling = false;
                CatchEffect(gold.GetComponent<CAR_Gold>().goldID);
                gold.SetActive(false);
                currentGold.Remove(gold);
                break;
            }

            // Past local y 1400 on the way up, the object is relaunched from the top as a falling,
            // catchable one. Setting falling stops this from repeating.
            if (gold.transform.localPosition.y > 1400f && gold.GetComponent<CAR_Gold>().falling == false)
            {
                objectX =  gold.transform.position.x;

                gold.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                gold.GetComponent<CAR_Gold>().falling = true;
                DropGold(gold);
            }
            else if(gold.transform.localPosition.y < -345f && gold.GetComponent<CAR_Gold>().falling == true)
            {
                bool touchingDground = false;
                if (currentDroppedGold.Count > 0)
                {
                    foreach (GameObject dropped in currentDroppedGold)
                    {
                        
                        if (gold.GetComponent<BoxCollider2D>().IsTouching(dropped.GetComponent<BoxCollider2D>()) && !(touchingDground))
                        {
                            ExpandDroppedGold(dropped);
                            touchingDground = true;
                            gold.SetActive(false);
                            gold.GetComponent<CAR_Gold>().falling = false;
                            currentGold.Remove(gold);
                            breaker = true;
                            break;
                        }
                    }
                    // breaker carries the inner break out of the outer foreach after the Remove.
                    if(breaker)
                    {
                        break;
                    }
                }
                else
                {
                    SpawnDroppedGold(gold.transform.position.x);
                    gold.SetActive(false);
                    gold.GetComponent<CAR_Gold>().falling = false;
                    currentGold.Remove(gold);
                    break;
                }
                // This is also reached when piles exist but none is touched.
                if (!touchingDground)
                {
                    SpawnDroppedGold(gold.transform.position.x);
                    gold.SetActive(false);
                    gold.GetComponent<CAR_Gold>().falling = false;
                    currentGold.Remove(gold);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Uses the same one-removal-per-call pattern as ClearGold. Caught lava triggers Explode, and
    /// missed lava is removed without effect once it falls below local y -1000.
    /// </summary>
    void ClearLava()
    {
        foreach (GameObject lava in currentLava)
        {
            if (lava.transform.localScale.x == 0.3f)
            {
                if (lava.GetComponent<Rigidbody2D>().velocity.y < 0)
                {
                    randomForceX = Random.Range(-400, 400);
                    lava.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                    lava.transform.eulerAngles = new Vector3(0f, 0f, -randomForceX / 7);
                    lava.GetComponent<Rigidbody2D>().AddForce(new Vector2(randomForceX, 900f), ForceMode2D.Impulse);
                }
            }

            if (lava.GetComponent<CAR_Lava>().catched)
            {
                lava.GetComponent<CAR_Lava>().catched = false;
                lava.GetComponent<CAR_Lava>().falling = false;
                lava.SetActive(false);
                currentLava.Remove(lava);

                Explode();

                break;
            }

            if (lava.transform.localPosition.y > 1400f && lava.GetComponent<CAR_Lava>().falling == false)
            {
                objectX = lava.transform.position.x;

                lava.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                lava.GetComponent<CAR_Lava>().falling = true;
                DropLava(lava);
            }
            else if (lava.transform.localPosition.y < -1000f && lava.GetComponent<CAR_Lava>().falling == true)
            {
                lava.SetActive(false);
                currentLava.Remove(lava);
                lava.GetComponent<CAR_Lava>().falling = false;
                break;
            }
        }
    }

    /// <summary>
    /// Hides the trolley and plays the explosion at its position, with the lava clip on
    /// trolleySound. Update then ends the game once both have run out.
    /// </summary>
    void Explode()
    {
        trolley.gameObject.SetActive(false);
        explosion.transform.position = trolley.transform.position;
        explosion.gameObject.SetActive(true);
        explosion.Play("explosion");
        trolleySound.clip = collectLava;
        trolleySound.Play();
        exploding = true;
    }

    /// <summary>
    /// goldID 0, 1 and 2 score 90, 75 and 60, shown as text 100 units above the trolley. Any other
    /// id still plays the particle and sound but leaves the score unchanged.
    /// </summary>
    void CatchEffect(int goldID)
    {
        points.transform.position = new Vector3(trolley.transform.position.x, trolley.transform.position.y + 100f);

        if (goldID == 0)
        {
            IslandsManager.Instance.currentGameObject.ChangeScore(90);
            points.enabled = true;
            points.text = "+90";
        }
        else if (goldID == 1)
        {
            IslandsManager.Instance.currentGameObject.ChangeScore(75);
            points.enabled = true;
            points.text = "+75";
        }
        else if (goldID == 2)
        {
            IslandsManager.Instance.currentGameObject.ChangeScore(60);
            points.enabled = true;
            points.text = "+60";
        }
        pointsParticle.transform.position = new Vector3(trolley.transform.position.x, trolley.transform.position.y + 50f);
        ParticleSystem.EmissionModule emission = pointsParticle.emission;
        emission.enabled = true;
        // Restarts the 0.25-second window that Update uses to switch the effect off.
        particleTimer = 0.25f;
        trolleySound.clip = collectGold;
        trolleySound.Play();
    }
    #endregion //methods
}
