/*
 * Runs the flying minigame. It spawns towers that alternate between top and bottom from coloured
 * and moving-tower pools, spawns candies beside them, keeps the score, flags an approaching tower
 * for the ufo, and plays out the death sequence. Start registers the sounds, builds the lists and
 * calls Init, which resets the camera, background, pools and every ufo field, then seeds one tower
 * and one candy. Each Update while the minigame runs reads the star rating, which sets tower
 * spacing and the chance of moving towers. It then recycles towers and candies relative to the
 * ufo's x, advances the death timer, writes the score and updates ufo.gettingClose. SpawnPoints
 * shows a floating "+points" label.
 */
using UnityEngine;
using System.Collections.Generic;

public class FLA_GameController : MonoBehaviour {

    public ObjectsPool blueTowersPool;
    public ObjectsPool orangeTowersPool;
    public ObjectsPool redTowersPool;
    public ObjectsPool movingTowersPool;
    public ObjectsPool candiesPool;
    public ObjectsPool addPointsPool;
    public FLA_Ufo ufo;
    public FLA_BgLoop background;
    public GameObject minigameCanvas;
    public AudioSource steamSound;
    public AudioSource explosionSound;
    public AudioSource candySound;
    public AudioSource hitWallSound;
    /// <summary>
    /// Candies in spawn order, left to right, so index 0 is the oldest.
    /// </summary>
    public List<GameObject> currentCandies;
    public bool endGame;
    /// <summary>
    /// Towers in spawn order, left to right; CheckTowerAhead and SpawnCandy read it.
    /// </summary>
    private List<GameObject> currentTowers;
    private GameObject towers;
    /// <summary>
    /// Towers spawned since Init; its parity picks top or bottom placement.
    /// </summary>
    private int counter;
    /// <summary>
    /// Seconds left in the death sequence run by EndGame.
    /// </summary>
    private float endTimer = 2.0f;
    /// <summary>
    /// The star rating copied in each Update and read by SpawnTower when it picks spacing.
    /// </summary>
    private float stars;
    public int candyPoints = 20;
    public int summaryCandyPoints;

    void Start () {
        IslandsManager.Instance.currentGameObject.RegisterManagedItem (steamSound, Minigame.ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem (explosionSound, Minigame.ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem (hitWallSound, Minigame.ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem (candySound, Minigame.ManagedItemBehaviour.Stop);
        currentCandies = new List<GameObject> ();
        currentTowers = new List<GameObject> ();
        // The child named "towers" must exist, since FindChild returns null and .gameObject would
        // then throw; the lists and this parent must be ready before Init.
        towers = transform.FindChild ("towers").gameObject;
        Init ();
    }

    // Update is called once per frame
    void Update () {
        // Nothing advances while the minigame is not running, so spawning, the death timer and
        // scoring all freeze.
        if (IslandsManager.Instance.currentGameObject.isRunning) {
            stars = IslandsManager.Instance.currentGameObject.GetStars ();
            ControllTowers ();
            ControllCandies ();
            EndGame ();
            AddPoints ();
            CheckTowerAhead ();
        }
    }
    private void Init () {
        //move camera
        Camera.main.transform.position = new Vector3 (0, 0, -10);
        //background
        background.Init ();
        //candies
        currentCandies.Clear ();
        //towers
        currentTowers.Clear ();
        // Lists are cleared before the pools are emptied, so no entry points at a recycled object.
        blueTowersPool.KillAll ();
        orangeTowersPool.KillAll ();
        redTowersPool.KillAll ();
        movingTowersPool.KillAll ();
        candiesPool.KillAll ();
        addPointsPool.KillAll ();
        //ufo
        ufo.GetComponent<SpriteRenderer> ().enabled = true;
        ufo.explosion.SetActive (false);
        ufo.transform.position = new Vector3 (-550, 0, 0);
        ufo.transform.localEulerAngles = Vector3.zero;
        // The ufo is held kinematic with zero velocity at x -550 and faces forward.
        ufo.GetComponent<Rigidbody2D> ().isKinematic = true;
        ufo.GetComponent<Rigidbody2D> ().velocity = Vector2.zero;
        ufo.previousVelocity = Vector2.zero;
        ufo.GetComponent<Animator> ().enabled = true;
        ufo.collectedCandies = 0;
        ufo.isDead = false;
        ufo.isMoving = false;
        ufo.gettingClose = false;
        ufo.rotating = false;
        ufo.bonusPoints = 0;
        ufo.bonusPointsTimer = 1.6f;
        //other stuff
        endTimer = 2.0f;
        // With counter at 0, the first tower gets counter 1, which is odd, so it is placed at the
        // top.
        counter = 0;
        summaryCandyPoints = 0;
        // The tower comes first because SpawnCandy reads currentTowers[0]; stars still holds the
        // last rating read, 0 on the first start, which places the first tower at 1100 + 200 =
        // 1300.
        SpawnTower ();
        SpawnCandy (currentTowers[0].transform.position.y);
    }

    private void RestartGame () {
        Init ();
    }

    /// <summary>
    /// The candy's height is taken from the side away from the tower. A top tower at y 600 gives
    /// -450 to -31, and a bottom tower at y -600 gives 30 to 449.
    /// </summary>
    private void SpawnCandy (float currentTowerY) {
        int randY = 0;
        if (currentTowerY > 0) {
            randY = Random.Range (-450, (int)(currentTowerY - 630));
        } else {
            randY = Random.Range ((int)(currentTowerY + 630), 450);
        }
        // Candies are spaced a fixed 350 apart in x, and the first one is aligned with tower 0.
        int randX = 350;
        GameObject candy = candiesPool.Spawn ();
        // Pooled candies keep the state of an earlier use, so the eyes, animator, collected flag,
        // timer and sprite are reset on every spawn.
        candy.transform.FindChild ("candy_eye1").gameObject.SetActive (true);
        candy.transform.FindChild ("candy_eye2").gameObject.SetActive (true);
        candy.transform.SetParent (transform.FindChild ("candies"));
        if (currentCandies.Count == 0) {
            candy.transform.position = new Vector3 (currentTowers[0].transform.position.x, randY, 0);
        } else {
            candy.transform.position = new Vector3 (currentCandies[currentCandies.Count - 1].transform.position.x + randX, randY, 0);
        }
        candy.GetComponent<FLA_Candy> ().GetComponent<Animator> ().enabled = false;
        candy.GetComponent<FLA_Candy> ().collected = false;
        candy.GetComponent<FLA_Candy> ().destroyTimer = 0.583f;
        candy.GetComponent<SpriteRenderer> ().sprite = candy.GetComponent<FLA_Candy> ().defaultSprite;
        currentCandies.Add (candy);
    }

    private void SpawnTower () {
        counter++;
        int setting = 0;
        // An even counter gives setting 0, a bottom tower upright; an odd counter gives setting 1,
        // a top tower turned 180 degrees. Towers therefore alternate.
        if (counter % 2 == 0) { //setting up = 0; setting down = 1
            setting = 0;
        } else {
            setting = 1;
        }

        int randType = Random.Range (0, 3); //blue = 0; orange = 1; red = 2
        int y = 0;
        int randX = 0;
        int randMoving = 0;
        // Spacing falls 50 per half star, from 1100 down to 850, then 700 at 3 stars or more.
        // Moving towers need randMoving >= 2: 1 chance in 3 at 2 to 2.5 stars, 5 in 7 up to 3, and
        // 8 in 10 above.
        if (stars < 0.5f) {
            randX = 1100;
        } else if (stars >= 0.5f && stars < 1) {
            randX = 1050;
        } else if (stars >= 1 && stars < 1.5f) {
            randX = 1000;
        } else if (stars >= 1.5f && stars < 2) {
            randX = 950;
        } else if (stars >= 2 && stars < 2.5f) {
            randX = 900;
            randMoving = Random.Range (0, 3);
        } else if (stars >= 2.5f && stars < 3) {
            randX = 850;
            randMoving = Random.Range (0, 7);
        } else {
            randX = 700;
            randMoving = Random.Range (0, 10);
        }
        // The first tower in the list is never a moving one.
        if (currentTowers.Count == 0)
            randMoving = 0; //not moving
        GameObject newTower;
        // Moving towers ignore randType and use fixed y -430 or 425. Static towers get a random y
        // of -700 to -546 or 540 to 704.
        if (randMoving >= 2) { //the first tower is not moving
            newTower = movingTowersPool.Spawn ();
            newTower.GetComponent<FLA_Tower> ().setting = setting;
            newTower.GetComponent<FLA_Tower> ().moving = true;
            if (setting == 0) {
                newTower.transform.localEulerAngles = new Vector3 (0, 0, 0);
                y = -430;
            } else {
                newTower.transform.localEulerAngles = new Vector3 (0, 0, 180);
                y = 425;
            }
        } else {
            if (randType == 0) {
                newTower = blueTowersPool.Spawn ();
            } else if (randType == 1) {
                newTower = orangeTowersPool.Spawn ();
            } else {
                newTower = redTowersPool.Spawn ();
            }
            if (setting == 0) {
                newTower.transform.localEulerAngles = new Vector3 (0, 0, 0);
                y = Random.Range (-700, -545);
            } else {
                newTower.transform.localEulerAngles = new Vector3 (0, 0, 180);
                y = Random.Range (540, 705);
            }
        }
        // Each tower is placed randX right of the last one; the very first is placed at randX +
        // 200.
        if (currentTowers.Count > 0) {
            newTower.transform.position = new Vector3 (currentTowers[currentTowers.Count - 1].transform.position.x + randX, y, 0);
        } else {
            newTower.transform.position = new Vector3 (randX + 200, y, 0);
        }
        newTower.transform.SetParent (towers.transform);
        currentTowers.Add (newTower);
    }

    private void ControllTowers () {
        if (currentTowers.Count > 0) {
            // Towers retire 700 behind the ufo, and one is added while the rightmost is within
            // 2000 ahead, at most one of each per frame.
            if (currentTowers[0].transform.position.x < ufo.transform.position.x - 700) {
                currentTowers[0].SetActive (false);
                currentTowers.RemoveAt (0);
            }
            if (currentTowers[currentTowers.Count - 1].transform.position.x < ufo.transform.position.x + 2000) {
                SpawnTower ();
            }
        }
    }

    private void ControllCandies () {
        if (currentCandies.Count > 0) {
            if (currentCandies[0].transform.position.x < ufo.transform.position.x - 500) {
                currentCandies[0].SetActive (false);
                currentCandies.RemoveAt (0);
            }
            if (currentCandies[currentCandies.Count - 1].transform.position.x < ufo.transform.position.x + 2000) {
                // The new candy's height is based on the newest tower, which is not necessarily
                // the one nearest in x.
                SpawnCandy (currentTowers[currentTowers.Count - 1].transform.position.y);
            }
        }
    }

    /// <summary>
    /// Starting from 2.0 s, the timer counts down to 1.66 s, hides the ufo sprite, counts to 1.33
    /// s, hides the explosion, and counts to 0. It then resets to 2.0, sets endGame and reports a
    /// loss; each branch runs at most once per frame.
    /// </summary>
    private void EndGame () {
        //animation
        if (ufo.isDead) {
            if (endTimer > 1.66f) {
                endTimer -= Time.deltaTime;
            } else if (endTimer <= 1.66f && ufo.GetComponent<SpriteRenderer> ().enabled) {
                ufo.GetComponent<SpriteRenderer> ().enabled = false;
                endTimer -= Time.deltaTime;
            } else if (endTimer > 1.33f) {
                endTimer -= Time.deltaTime;
            } else if (endTimer <= 1.33f && ufo.explosion.activeSelf) {
                ufo.explosion.SetActive (false);
                endTimer -= Time.deltaTime;
            } else if (endTimer > 0) {
                endTimer -= Time.deltaTime;
            } else {
                endTimer = 2.0f;
                endGame = true;
                IslandsManager.Instance.currentGameObject.EndGame (false);
            }
        }
    }

    private void AddPoints () {
        // The score is recomputed each frame, not added to. For example, a distance of 4500 and 60
        // candy points give 150 + 60 = 210.
        IslandsManager.Instance.currentGameObject.SetScore (((int) (ufo.travelledDistance / 30)) + summaryCandyPoints);
    }

    /// <summary>
    /// Starts from the last tower and keeps any tower ahead of the ufo that lies further left, so
    /// it returns the nearest tower ahead, or the last tower if none is ahead.
    /// </summary>
    private GameObject GetClosestTower () {
        GameObject towerTemp = currentTowers[currentTowers.Count - 1];
        foreach (GameObject tower in currentTowers) {
            if (tower.transform.position.x > ufo.transform.position.x) {
                if (tower.transform.position.x < towerTemp.transform.position.x) {
                    towerTemp = tower;
                }
            }
        }
        return towerTemp;
    }

    private void CheckTowerAhead () {
        if (currentTowers.Count > 0) {
            GameObject closestTower = GetClosestTower ();
            // Within 500 ahead, a top tower at y 600 flags the ufo when it is above -30, and a
            // bottom tower at -600 flags it when it is below 30. A tower at exactly y 0 never
            // flags.
            if (closestTower.transform.position.x - ufo.transform.position.x < 500) {
                if (closestTower.transform.position.y > 0) {
                    if (ufo.transform.position.y > closestTower.transform.position.y - 630) {
                        ufo.gettingClose = true;
                    } else {
                        ufo.gettingClose = false;
                    }
                } else if (closestTower.transform.position.y < 0) {
                    if (ufo.transform.position.y < closestTower.transform.position.y + 630) {
                        ufo.gettingClose = true;
                    } else {
                        ufo.gettingClose = false;
                    }
                } else {
                    ufo.gettingClose = false;
                }
            } else {
                // The flag is cleared only when set, once the nearest tower is 500 or more ahead.
                if (ufo.gettingClose)
                    ufo.gettingClose = false;
            }
        }
    }

    /// <summary>
    /// Places a pooled label on the canvas at pos and shows candyPoints plus the ufo's bonus, e.g.
    /// 20 + 5 gives "+25".
    /// </summary>
    public void SpawnPoints (Vector3 pos) {
        GameObject plusPoints = addPointsPool.Spawn ();
        plusPoints.transform.position = new Vector3 (pos.x, pos.y, 0);
        plusPoints.transform.SetParent (minigameCanvas.transform);
        plusPoints.GetComponent<FLA_PlusPoints> ().timer = 0.6f;
        plusPoints.GetComponent<FLA_PlusPoints> ().startX = pos.x;
        plusPoints.transform.FindChild ("plusPoints").position = plusPoints.transform.position;
        plusPoints.transform.FindChild ("plusPoints").GetComponent<UnityEngine.UI.Text> ().text = "+" + (candyPoints + ufo.bonusPoints).ToString ();
    }
}
