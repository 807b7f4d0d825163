/*
 * Scrolls three background layers (towers, clouds and ships) taken from object pools. Each layer
 * is a list in spawn order, and new elements are placed beyond the last one. Init clears the lists
 * and pools, then places 3 towers, 3 clouds and 2 ships. While the minigame runs, FixedUpdate
 * calls ControllBg, which shifts each layer while the ufo moves, removes the oldest element once
 * it is far from the ufo, and adds one when the newest gets close. Towers and clouds extend
 * rightwards and drift left; ships extend leftwards and drift right.
 */
using UnityEngine;
using System.Collections.Generic;

public class FLA_BgLoop : MonoBehaviour {

    /// <summary>
    /// Towers in spawn order, each placed to the right of the previous one, so index 0 is the
    /// leftmost.
    /// </summary>
    private List<GameObject> currentTowers;
    private List<GameObject> currentClouds;
    /// <summary>
    /// Ships in spawn order, each placed to the left of the previous one, so index 0 is the
    /// rightmost.
    /// </summary>
    private List<GameObject> currrentShips;
    public ObjectsPool towersPool;
    public ObjectsPool cloudsPool;
    public ObjectsPool shipsPool;
    public FLA_Ufo ufo;

    /// <summary>
    /// The lists are created here because Init clears and indexes them, so Init must run after
    /// Awake.
    /// </summary>
    void Awake () {
        currentTowers = new List<GameObject> ();
        currentClouds = new List<GameObject> ();
        currrentShips = new List<GameObject> ();
    }

    /// <summary>
    /// This runs on the fixed physics step, so the per-call offsets in ControllBg are per fixed
    /// step, not per rendered frame.
    /// </summary>
    void FixedUpdate () {
        if (IslandsManager.Instance.currentGameObject.isRunning) {
            ControllBg ();
        }
    }

    /// <summary>
    /// Bookkeeping lists are emptied together with the pools, so no stale reference survives into
    /// the new run.
    /// </summary>
    public void Init () {
        currentTowers.Clear ();
        currentClouds.Clear ();
        currrentShips.Clear ();
        towersPool.KillAll ();
        cloudsPool.KillAll ();
        shipsPool.KillAll ();
        SpawnTower ();
        SpawnTower ();
        SpawnTower ();
        SpawnCloud ();
        SpawnCloud ();
        SpawnCloud ();
        SpawnShip ();
        SpawnShip ();
    }

    private void SpawnTower () {
        GameObject currentTower = towersPool.Spawn ();
        // The int overload excludes its maximum, giving 1 to 3, so the animation starts at
        // normalized time 0.3, 0.6 or 0.9 and towers do not animate in step.
        int randAnimator = Random.Range (1, 4);
        int randX = Random.Range (500, 2000);
        currentTower.GetComponent<Animator> ().Play ("bgTower", 0, (0.3f * randAnimator));
        // The first tower lands at x 0 to 1499; later ones go 500 to 1999 right of the last, e.g.
        // last at 1200 and randX 800 gives 2000.
        if (currentTowers.Count == 0) {
            currentTower.transform.position = new Vector3 (randX - 500, -545, 0);
        } else {
            currentTower.transform.position = new Vector3 (currentTowers[currentTowers.Count - 1].transform.position.x + randX, -545, 0);
        }
        // Parenting happens after positioning, so the world position just set is kept.
        currentTower.transform.SetParent (transform);
        currentTowers.Add (currentTower);
    }

    private void SpawnCloud () {
        GameObject cloud = cloudsPool.Spawn ();
        int randAnimator = Random.Range (1, 4);
        int randX = Random.Range (500, 800);
        int randY = Random.Range (-150, 440);
        cloud.GetComponent<Animator> ().Play ("bgCloud", 0, (0.3f * randAnimator));
        // Clouds are spaced 500 to 799 apart at heights -150 to 439, and the first one sits at 300
        // to 599.
        if (currentClouds.Count == 0) {
            cloud.transform.position = new Vector3 (randX - 200, randY, 0);
        } else {
            cloud.transform.position = new Vector3 (currentClouds[currentClouds.Count - 1].transform.position.x + randX, randY, 0);
        }
        cloud.transform.SetParent (transform);
        currentClouds.Add (cloud);
    }

    private void SpawnShip () {
        GameObject ship = shipsPool.Spawn ();
        int randAnimator = Random.Range (1, 4);
        int randX = Random.Range (500, 2000);
        int randY = 0;
        // randAnimator decides both the animation offset and the size: 1 gives a small ship, 2 or
        // 3 a big one.
        if (randAnimator == 1) { //small ship
            // A small ship goes, with equal chance, into a low band (-190 to 99) or a high band
            // (300 to 479).
            int randPosHalf = Random.Range (0, 2);
            if (randPosHalf == 0)
                randY = Random.Range (-190, 100);
            else
                randY = Random.Range (300, 480);
        } else { //big ship
            randY = Random.Range (-190, 300);
        }
        ship.GetComponent<Animator> ().Play ("bgShip", 0, (0.3f * randAnimator));
        if (currrentShips.Count == 0) {
            // Ships are laid out leftwards, e.g. randX 1000 puts the first at -1500 and the next
            // 500 to 1999 further left.
            ship.transform.position = new Vector3 (-randX - 500, randY, 0);
        } else {
            ship.transform.position = new Vector3 (currrentShips[currrentShips.Count - 1].transform.position.x - randX, randY, 0);
        }
        ship.transform.SetParent (transform);
        currrentShips.Add (ship);
    }

    /// <summary>
    /// In each layer at most one element is removed and at most one added per call, so a large gap
    /// closes over several steps.
    /// </summary>
    private void ControllBg () {
        if (currentTowers.Count > 0) {
            if (ufo.isMoving) {
                foreach (GameObject tower in currentTowers) {
                    // Towers move 5 per step and clouds 2, which gives parallax; shifting happens
                    // only while the ufo moves, and tower y is pinned at -545.
                    tower.transform.position = new Vector3 (tower.transform.position.x - 5, -545, 0);
                }
            }
            // Retired elements are deactivated, not destroyed, and only index 0 is checked.
            if (currentTowers[0].transform.position.x < ufo.transform.position.x - 2500) {
                currentTowers[0].SetActive (false);
                currentTowers.RemoveAt (0);
            }
            if (currentTowers[currentTowers.Count - 1].transform.position.x < ufo.transform.position.x + 2000) {
                SpawnTower ();
            }
        }
        if (currentClouds.Count > 0) {
            if (ufo.isMoving) {
                foreach (GameObject cloud in currentClouds) {
                    cloud.transform.position = new Vector3 (cloud.transform.position.x - 2, cloud.transform.position.y, 0);
                }
            }
            if (currentClouds[0].transform.position.x < ufo.transform.position.x - 2500) {
                currentClouds[0].SetActive (false);
                currentClouds.RemoveAt (0);
            }
            if (currentClouds[currentClouds.Count - 1].transform.position.x < ufo.transform.position.x + 2000) {
                SpawnCloud ();
            }
        }
        if (currrentShips.Count > 0) {
            if (ufo.isMoving) {
                foreach (GameObject ship in currrentShips) {
                    // Ships drift right by 2 per step, against the other layers.
                    ship.transform.position = new Vector3 (ship.transform.position.x + 2, ship.transform.position.y, 0);
                }
            }
            // Mirrored bounds: the rightmost ship retires past ufo x + 2000, and a new one spawns
            // while the leftmost is still right of ufo x - 2500.
            if (currrentShips[0].transform.position.x > ufo.transform.position.x + 2000) {
                currrentShips[0].SetActive (false);
                currrentShips.RemoveAt (0);
            }
            if (currrentShips[currrentShips.Count - 1].transform.position.x > ufo.transform.position.x - 2500) {
                SpawnShip ();
            }
        }
    }
}
