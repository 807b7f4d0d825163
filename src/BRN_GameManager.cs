/*
 * Spawns and recycles the objects of a vertically scrolling river course around the main camera,
 * all taken from object pools and positioned through BRN_Stuff.InitData. While the current
 * minigame reports it has started, Update tops up left and right walls, gold and boosts whenever
 * their tracked counts fall below fixed minimums, counts down to the end of the game and plays
 * bird sounds as birds come into view. Each new wall may trigger SpawnCenterBarrier, which fills a
 * large enough gap between the two most recent walls with a weighted random layout of center walls
 * or barriers. Difficulty comes from the minigame's star value and from the layout weights shifted
 * by ChangeBarrierCenterTypePropab. InitData, called from Start after the lists exist, deactivates
 * everything tracked, resets the weights, registers audio with the minigame and starts it.
 */
using System.Collections.Generic;
using UnityEngine;

public class BRN_GameManager : MonoBehaviour
{
    /// <summary>
    /// Tracking lists for live spawned objects: walls holds every side wall, both left and right,
    /// in spawn order, alongside the per-side lists.
    /// </summary>
    internal List<GameObject> rightWalls, leftWalls, walls, centerWalls, golds, barriers, boosts;
    /// <summary>
    /// Half extents of the main camera's orthographic view, set in InitData; positions below are
    /// measured in multiples of these.
    /// </summary>
    internal float cameraWidth, cameraHeight;
    /// <summary>
    /// timeToEnd is -20 while idle; any positive value counts down to an EndGame call. propGold and
    /// propBarrier are weights copied into idSpawnBarrier.
    /// </summary>
    internal float timeToEnd, propGold, propBarrier;
    internal int idLayerOrder;

    private float newPosX;
    private float newPosY;
    private float wallLastHeight, wallBeforeLastHeight;
    private float posDown, posCenter, posUp;
    /// <summary>
    /// Weights of the five center layouts, starting at 0.6 and four times 0.1, summing to 1.
    /// </summary>
    private float barCen0, barCen1, barCen2, barCen3, barCen4;
    private float coePosY;
    /// <summary>
    /// idNewBarCenr is set by SpawnCenterBarrier before it calls SpawnBarrier, which reads it to
    /// choose the barrier animation, so the value must be assigned first.
    /// </summary>
    private int idTypeWall, idNewBarCenr, lastBarrierId;
    private GameObject wallSpawn, wallLast, wallBeforeLast, centerWallSpawn, goldSpawn, barrierSpawn, boostSpawn, lastBarrier;
    private SpriteRenderer wallLastSprRen, wallBeforeLastSprRen;
    /// <summary>
    /// Weight arrays for Choose. They hold copies of the float fields, so changing a field has no
    /// effect until the array is rebuilt.
    /// </summary>
    private float[] idSpawnBarrier, idBarrierPos, idBarrierCenterType;

    /// <summary>
    /// SpawnWall picks indices 0 to 2, so this list needs at least three pools.
    /// </summary>
    public List<ObjectsPool> wallSpawner;
    public List<ObjectsPool> centerSpawner, barrierSpawner;
    public List<ObjectsPool> goldSpawner;
    public ObjectsPool boostSpawner;
    public BRN_Boat boatScript;
    public List<AudioClip> vikingClips;
    public List<GameObject> birds;
    public AudioSource vikingAudioSource, riverAudioSource;
    public AudioClip cieslaClip;

    private void Start()
    {
        rightWalls = new List<GameObject>();
        leftWalls = new List<GameObject>();
        centerWalls = new List<GameObject>();
        walls = new List<GameObject>();
        golds = new List<GameObject>();
        boosts = new List<GameObject>();
        barriers = new List<GameObject>();
        InitData();
    }

    private void RestartGame()
    {
        InitData();
    }

    private void Update()
    {
        // Nothing spawns or counts down until the minigame has been started, which InitData does.
        if (IslandsManager.Instance.currentGameObject.isGameStarted)
        {
            // Left walls are topped up before right ones; SpawnWall(1) is the left side and
            // SpawnWall(0) the right.
            if (leftWalls.Count < 3)
            {
                SpawnWall(1);
            }
            if (rightWalls.Count < 3)
            {
                SpawnWall(0);
            }
            if (golds.Count < 5)
            {
                SpawnGold();
            }
            if (boosts.Count < 2)
            {
                SpawnBoost();
            }
            // After SetDeadTime sets 2, this counts down for about two seconds. Once the value is
            // zero or below but still above the idle -20, EndGame(false) is called.
            if (timeToEnd > 0)
            {
                timeToEnd -= Time.deltaTime;
            }
            else if (timeToEnd > -20)
            {
                IslandsManager.Instance.currentGameObject.EndGame(false);
            }

            if (birds.Count > 0)
            {
                // A bird is handled once it drops below the top edge of the view (camera y plus
                // the half height).
                foreach (var bird in birds)
                {
                    if (bird.transform.position.y < Camera.main.transform.position.y + cameraHeight)
                    {
                        IslandsManager.Instance.currentGameObject.RegisterManagedItem(bird.GetComponent<AudioSource>(), Minigame.ManagedItemBehaviour.Stop, firstShot: true);
                        bird.GetComponent<AudioSource>().Play();
                        birds.Remove(bird);
                        // Returning right after Remove stops the foreach from continuing over a
                        // modified list, so at most one bird is handled per frame.
                        return;
                    }
                }
            }
        }

    }

    private void InitData()
    {
        // Deactivating through walls covers both left and right walls, since every side wall is
        // also added to walls.
        if (walls.Count > 0)
        {
            foreach (var wall in walls)
            {
                wall.SetActive(false);
            }
        }
        if (centerWalls.Count > 0)
        {
            foreach (var wall in centerWalls)
            {
                wall.SetActive(false);
            }
        }
        if (golds.Count > 0)
        {
            foreach (var gold in golds)
            {
                gold.SetActive(false);
            }
        }
        if (boosts.Count > 0)
        {
            foreach (var boost in boosts)
            {
                boost.SetActive(false);
            }
        }
        if (barriers.Count > 0)
        {
            foreach (var barrier in barriers)
            {
                barrier.SetActive(false);
            }
        }
        rightWalls.Clear();
        leftWalls.Clear();
        centerWalls.Clear();
        walls.Clear();
        golds.Clear();
        boosts.Clear();
        barriers.Clear();
        birds.Clear();
        boatScript.InitData();
        // With orthographicSize 5 and aspect 0.5625, cameraWidth is 2.8125 and cameraHeight is 5.
        cameraWidth = Camera.main.orthographicSize * Camera.main.aspect;
        cameraHeight = Camera.main.orthographicSize;
        idLayerOrder = 1000;
        timeToEnd = -20;
        // Starting at -10 guarantees the first SpawnBarrier pick never counts as a repeat.
        lastBarrierId = -10;
        propGold = 0.3f;
        propBarrier = 0.7f;
        posDown = 0.33f;
        posUp = 0.33f;
        posCenter = 0.34f;
        idSpawnBarrier = new[] { propGold, propBarrier };
        // Position weights in the order down, center, up: 0.33, 0.34, 0.33.
        idBarrierPos = new[] { posDown, posCenter, posUp};

        barCen0 = 0.6f;
        barCen1 = 0.1f;
        barCen2 = 0.1f;
        barCen3 = 0.1f;
        barCen4 = 0.1f;

        idBarrierCenterType = new[] { barCen0, barCen1, barCen2, barCen3, barCen4 };
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(vikingAudioSource, Minigame.ManagedItemBehaviour.Stop, firstShot: true);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(riverAudioSource, Minigame.ManagedItemBehaviour.Stop, firstShot: true);
        riverAudioSource.Play();
        IslandsManager.Instance.currentGameObject.StartGame();
    }

    private void SpawnWall(int id)
    {
        // Integer Random.Range excludes the upper bound, giving a pool index of 0, 1 or 2.
        idTypeWall = Random.Range(0, 3);
        wallSpawn = wallSpawner[idTypeWall].Spawn();
        if (id == 0)
        {
            // Right walls keep normal scale; left walls are mirrored with an x scale of -1 below.
            wallSpawn.transform.localScale = Vector2.one;
            rightWalls.Add(wallSpawn);
            // Side walls sit at the screen edge, one half width from the camera center.
            newPosX = Camera.main.transform.position.x + cameraWidth;
            if (leftWalls.Count > 0)
            {
                if (rightWalls.Count > 1)
                {
                    // Once both sides have walls, the new wall goes above whichever is higher, the
                    // previous wall on this side or the latest on the other side, by coePosY times
                    // the previous same-side wall's rendered height. Example: previous right at y
                    // 10 and 4 tall, latest left at 12, coePosY 2.2 gives 12 + 8.8 = 20.8.
                    SetCoeForWalls();
                    if (rightWalls[rightWalls.Count - 2].transform.position.y < leftWalls[leftWalls.Count - 1].transform.position.y)
                    {
                        newPosY = leftWalls[leftWalls.Count - 1].transform.position.y + coePosY * rightWalls[rightWalls.Count - 2].GetComponent<SpriteRenderer>().bounds.size.y;
                    }
                    else
                    {
                        newPosY = rightWalls[rightWalls.Count - 2].transform.position.y + coePosY * rightWalls[rightWalls.Count - 2].GetComponent<SpriteRenderer>().bounds.size.y;
                    }
                }
                else
                {
                    // The first right wall starts a full view height above the camera center, half
                    // a screen above the left wall's start, so the two sides are staggered.
                    newPosY = Camera.main.transform.position.y + Camera.main.orthographicSize * 2;
                }
            }
            else
            {
                newPosY = Camera.main.transform.position.y + Camera.main.orthographicSize * 2;
            }
            wallSpawn.GetComponent<BRN_Stuff>().InitData(gameObject.GetComponent<BRN_GameManager>(), new Vector2(newPosX, newPosY), 0);
        }
        else if (id == 1)
        {
            wallSpawn.transform.localScale = new Vector2(-1, 1);
            leftWalls.Add(wallSpawn);
            newPosX = Camera.main.transform.position.x - cameraWidth;
            if (rightWalls.Count > 0)
            {
                if (leftWalls.Count > 1)
                {
                    SetCoeForWalls();
                    if (leftWalls[leftWalls.Count - 2].transform.position.y < rightWalls[rightWalls.Count - 1].transform.position.y)
                    {
                        newPosY = rightWalls[rightWalls.Count - 1].transform.position.y + coePosY * leftWalls[leftWalls.Count - 2].GetComponent<SpriteRenderer>().bounds.size.y;
                    }
                    else if (rightWalls.Count > 1)
                    {
                        newPosY = leftWalls[leftWalls.Count - 2].transform.position.y + coePosY * leftWalls[leftWalls.Count - 2].GetComponent<SpriteRenderer>().bounds.size.y;
                    }
                }
                else
                {
                    // The first left wall starts at the top edge of the view.
                    newPosY = Camera.main.transform.position.y + Camera.main.orthographicSize;
                }
            }
            else
            {
                newPosY = Camera.main.transform.position.y + Camera.main.orthographicSize;
            }
            wallSpawn.GetComponent<BRN_Stuff>().InitData(gameObject.GetComponent<BRN_GameManager>(), new Vector2(newPosX, newPosY), 1);
        }
        walls.Add(wallSpawn);
        // Every wall spawn, on either side, gives SpawnCenterBarrier a chance to fill the new gap.
        SpawnCenterBarrier();
    }

    private void SpawnCenterBarrier()
    {
        // At least three walls must exist before gaps are checked; the gap is between the two most
        // recently spawned walls, whichever side they are on.
        if (walls.Count > 2)
        {
            wallLast = walls[walls.Count - 1];
            wallBeforeLast = walls[walls.Count - 2];
            wallLastHeight = wallLast.GetComponent<SpriteRenderer>().sprite.bounds.size.y;
            wallBeforeLastHeight = wallBeforeLast.GetComponent<SpriteRenderer>().sprite.bounds.size.y;
            // Gap is the last wall's bottom minus the wall before's top, using unscaled sprite
            // bounds. Example: before-last at y 0 and 4 tall gives top 2; last at 10 and 4 tall
            // gives bottom 8; gap 6 falls short of 6.25 when cameraHeight is 5, so nothing spawns.
            if (wallLast.transform.position.y - wallLastHeight / 2 - (wallBeforeLast.transform.position.y + wallBeforeLastHeight / 2) >= cameraHeight * 1.25f)
            {
                // Choose returns a whole index as a float, so CeilToInt keeps it unchanged; an
                // index of 1 is turned into 2, adding its weight to the two-barrier layout.
                idNewBarCenr = Mathf.CeilToInt(Choose(idBarrierCenterType));
                if (idNewBarCenr == 1)
                {
                    idNewBarCenr++;
                }
                if (idNewBarCenr == 0)
                {
                    centerSpawner.Shuffle();
                    centerWallSpawn = centerSpawner[0].Spawn();
                    // A single center wall goes within a quarter width of the camera center, at
                    // the exact midpoint of the gap: with top 2 and bottom 8 that is 2 + 3 = 5.
                    newPosX = Random.Range(Camera.main.transform.position.x - cameraWidth / 4, Camera.main.transform.position.x + cameraWidth / 4);
                    newPosY = wallBeforeLast.transform.position.y + wallBeforeLastHeight / 2 + ((wallLast.transform.position.y - wallLastHeight / 2) - (wallBeforeLast.transform.position.y + wallBeforeLastHeight / 2)) / 2;
                    centerWallSpawn.GetComponent<BRN_Stuff>().InitData(gameObject.GetComponent<BRN_GameManager>(), new Vector2(newPosX, newPosY), 2);
                    centerWalls.Add(centerWallSpawn);
                }
                else if (idNewBarCenr == 1)
                {
                    newPosX = Random.Range(Camera.main.transform.position.x - cameraWidth / 1.5f, Camera.main.transform.position.x + cameraWidth / 1.5f);
                    newPosY = wallBeforeLast.transform.position.y + wallBeforeLastHeight / 2 + ((wallLast.transform.position.y - wallLastHeight / 2) - (wallBeforeLast.transform.position.y + wallBeforeLastHeight)) / 2;
                    SpawnBarrier(newPosX, newPosY);
                }
                else if (idNewBarCenr == 2)
                {
                    newPosX = Random.Range(Camera.main.transform.position.x - cameraWidth / 2, Camera.main.transform.position.x + cameraWidth / 2);
                    // This height formula subtracts the lower wall's full height rather than half.
                    // With the lower wall centred at 0, 4 tall, and the upper bottom at 10, it
                    // gives 2 + (10 - 4) / 2 = 5.
                    newPosY = wallBeforeLast.transform.position.y + wallBeforeLastHeight / 2 + ((wallLast.transform.position.y - wallLastHeight / 2) - (wallBeforeLast.transform.position.y + wallBeforeLastHeight)) / 2;
                    SpawnBarrier(newPosX, newPosY);
                    SpawnBarrier(newPosX, newPosY);
                    // Two barriers spawn at one point, then the second is shifted toward the
                    // camera center by its width times 1, or times 2 above 1.75 stars.
                    var coe = 0f;
                    if (IslandsManager.Instance.currentGameObject.GetStars() > 1.75f)
                    {
                        coe = 2f;
                    }
                    else
                    {
                        coe = 1;
                    }
                    if (newPosX > Camera.main.transform.position.x)
                        barriers[barriers.Count - 1].GetComponent<BRN_Stuff>().ChangePosition(new Vector2(newPosX - barriers[barriers.Count - 1].GetComponent<BRN_Stuff>().GetWidth() * coe, newPosY));
                    else
                        barriers[barriers.Count - 1].GetComponent<BRN_Stuff>().ChangePosition(new Vector2(newPosX + barriers[barriers.Count - 1].GetComponent<BRN_Stuff>().GetWidth() * coe, newPosY));
                }
                else if (idNewBarCenr == 3)
                {
                    // Edge layout of four barriers starting just inside the left edge. With isMin
                    // 0, which is always the case at 1.75 stars or below, two stay on the left and
                    // two go on the right, each pair spaced by width divided by coe.
                    newPosX = Camera.main.transform.position.x - cameraWidth / 1.1f;
                    newPosY = wallBeforeLast.transform.position.y + wallBeforeLastHeight / 2 + ((wallLast.transform.position.y - wallLastHeight / 2) - (wallBeforeLast.transform.position.y + wallBeforeLastHeight)) / 2;
                    SpawnBarrier(newPosX, newPosY);
                    var coe = 0f;
                    int isMin = 0;
                    if (IslandsManager.Instance.currentGameObject.GetStars() > 1.75f)
                    {
                        coe = 1.25f;
                        isMin = Random.Range(0, 2);
                    }
                    else
                    {
                        coe = 1.4f;
                    }
                    // Example with width 1 and coe 1.25: the step is 0.8, so barriers sit at the
                    // left edge and 0.8 right of it, then at the right edge and 0.8 left of it.
                    if (isMin == 0)
                    {
                        SpawnBarrier(newPosX, newPosY);
                        newPosX = newPosX + barriers[barriers.Count - 1].GetComponent<BRN_Stuff>().GetWidth() / coe;
                        barriers[barriers.Count - 1].GetComponent<BRN_Stuff>().ChangePosition(new Vector2(newPosX, newPosY));
                        SpawnBarrier(newPosX, newPosY);
                        newPosX = Camera.main.transform.position.x + cameraWidth / 1.1f;
                        barriers[barriers.Count - 1].GetComponent<BRN_Stuff>().ChangePosition(new Vector2(newPosX, newPosY));
                        SpawnBarrier(newPosX, newPosY);
                        newPosX = newPosX - barriers[barriers.Count - 1].GetComponent<BRN_Stuff>().GetWidth() / coe;
                        barriers[barriers.Count - 1].GetComponent<BRN_Stuff>().ChangePosition(new Vector2(newPosX, newPosY));
                    }
                    else
                    {
                        // With isMin 1, the first barrier stays on the left while the other three
                        // are moved to the right edge and stepped leftward one after another.
                        SpawnBarrier(newPosX, newPosY);
                        newPosX = Camera.main.transform.position.x + cameraWidth / 1.1f;
                        barriers[barriers.Count - 1].GetComponent<BRN_Stuff>().ChangePosition(new Vector2(newPosX, newPosY));
                        SpawnBarrier(newPosX, newPosY);
                        newPosX = newPosX - barriers[barriers.Count - 1].GetComponent<BRN_Stuff>().GetWidth() / coe;
                        barriers[barriers.Count - 1].GetComponent<BRN_Stuff>().ChangePosition(new Vector2(newPosX, newPosY));
                        SpawnBarrier(newPosX, newPosY);
                        newPosX = newPosX - barriers[barriers.Count - 1].GetComponent<BRN_Stuff>().GetWidth() / coe;
                        barriers[barriers.Count - 1].GetComponent<BRN_Stuff>().ChangePosition(new Vector2(newPosX, newPosY));
                    }
                }
                else
                {
                    // Remaining layout: two barriers, the second shifted toward the center by
                    // width times 1.25, or 2 above 1.75 stars, and raised by its own height.
                    newPosX = Random.Range(Camera.main.transform.position.x - cameraWidth / 2, Camera.main.transform.position.x + cameraWidth / 2);
                    newPosY = wallBeforeLast.transform.position.y + wallBeforeLastHeight / 2 + ((wallLast.transform.position.y - wallLastHeight / 2) - (wallBeforeLast.transform.position.y + wallBeforeLastHeight)) / 2;
                    SpawnBarrier(newPosX, newPosY);
                    SpawnBarrier(newPosX, newPosY);
                    var coe = 0f;
                    if (IslandsManager.Instance.currentGameObject.GetStars() > 1.75f)
                    {
                        coe = 2f;
                    }
                    else
                    {
                        coe = 1.25f;
                    }
                    if (newPosX > Camera.main.transform.position.x)
                        newPosX = newPosX - barriers[barriers.Count - 1].GetComponent<BRN_Stuff>().GetWidth() * coe;
                    else
                        newPosX = newPosX + barriers[barriers.Count - 1].GetComponent<BRN_Stuff>().GetWidth() * coe;
                    newPosY = newPosY + barriers[barriers.Count - 1].GetComponent<BRN_Stuff>().GetHeight();
                    barriers[barriers.Count - 1].GetComponent<BRN_Stuff>().ChangePosition(new Vector2(newPosX, newPosY));
                }
            }
        }
    }

    private void SpawnGold()
    {
        goldSpawner.Shuffle();
        // Gold after the first is placed 1.5 to 3 half heights above the most recently added gold;
        // the first goes 2 to 2.1 half heights above the camera center.
        if (golds.Count > 0)
        {
            goldSpawn = goldSpawner[0].Spawn();
            newPosX = newPosX = Random.Range(Camera.main.transform.position.x - cameraWidth / 2, Camera.main.transform.position.x + cameraWidth / 2);
            newPosY = golds[golds.Count - 1].transform.position.y + Random.Range(cameraHeight * 1.5f, cameraHeight * 3f);
            goldSpawn.GetComponent<BRN_Stuff>().InitData(gameObject.GetComponent<BRN_GameManager>(), new Vector2(newPosX, newPosY), 3);
        }
        else
        {
            goldSpawn = goldSpawner[0].Spawn();
            newPosX = newPosX = Random.Range(Camera.main.transform.position.x - cameraWidth / 2, Camera.main.transform.position.x + cameraWidth / 2);
            newPosY = Camera.main.transform.position.y + cameraHeight * Random.Range(2f, 2.1f);
            goldSpawn.GetComponent<BRN_Stuff>().InitData(gameObject.GetComponent<BRN_GameManager>(), new Vector2(newPosX, newPosY), 3);
        }
        golds.Add(goldSpawn);
    }

    private void SpawnBoost()
    {
        // Boosts are spaced much wider than gold: 12 to 15 half heights after the previous one,
        // and the first 8 to 10 above the camera. The mixed int and float arguments select the
        // float overload of Random.Range.
        if (boosts.Count > 0)
        {
            boostSpawn = boostSpawner.Spawn();
            boostSpawn.GetComponent<BRN_Stuff>().InitData(gameObject.GetComponent<BRN_GameManager>(), new Vector2(Random.Range(Camera.main.transform.position.x - cameraWidth / 2, Camera.main.transform.position.x + cameraWidth / 2), boosts[boosts.Count - 1].transform.position.y + Random.Range(cameraHeight * 12, cameraHeight * 15)), 5);
        }
        else
        {
            boostSpawn = boostSpawner.Spawn();
            boostSpawn.GetComponent<BRN_Stuff>().InitData(gameObject.GetComponent<BRN_GameManager>(), new Vector2(Random.Range(Camera.main.transform.position.x - cameraWidth / 2, Camera.main.transform.position.x + cameraWidth / 2), Camera.main.transform.position.y + cameraHeight * Random.Range(8, 10f)), 5);
        }
        boosts.Add(boostSpawn);
    }

    private void SpawnBarrier()
    {
        // Places one barrier within half a width of the camera, half to a full half height above
        // the last barrier, or 1.1 to 1.5 half heights above the camera center if none exist.
        barrierSpawn = barrierSpawner[Random.Range(0, barrierSpawner.Count)].Spawn();
        if (barriers.Count > 0)
        {
            barrierSpawn.GetComponent<BRN_Stuff>().InitData(gameObject.GetComponent<BRN_GameManager>(), new Vector2(Random.Range(Camera.main.transform.position.x - cameraWidth / 2, Camera.main.transform.position.x + cameraWidth / 2), barriers[barriers.Count - 1].transform.position.y + Random.Range(cameraHeight / 2, cameraHeight)), 4);
        }
        else
        {
            barrierSpawn.GetComponent<BRN_Stuff>().InitData(gameObject.GetComponent<BRN_GameManager>(), new Vector2(Random.Range(Camera.main.transform.position.x - cameraWidth / 2, Camera.main.transform.position.x + cameraWidth / 2), Camera.main.transform.position.y + cameraHeight * Random.Range(1.1f, 1.5f)), 4);
        }
        barriers.Add(barrierSpawn);
    }

    internal void SpawnBarrier(float posX, float posY)
    {
        // A pick equal to the previous pool index is moved to a neighbour: down if it is the last
        // index, otherwise up. With four pools and a previous index of 3, a repeat of 3 becomes 2.
        var newId = Random.Range(0, barrierSpawner.Count);
        if (newId == lastBarrierId)
        {
            if(newId >= barrierSpawner.Count-1)
            {
                newId--;
            }
            else
            {
                newId++;
            }
        }
        lastBarrierId = newId;
        barrierSpawn = barrierSpawner[newId].Spawn();
        barrierSpawn.GetComponent<BRN_Stuff>().InitData(gameObject.GetComponent<BRN_GameManager>(), new Vector2(posX, posY), 4);
        // Above 1.1 stars barriers are animated: layout 4 passes 0, layout 1 passes a random 0 or
        // 1, and every other layout passes 1. This reads idNewBarCenr as last set by
        // SpawnCenterBarrier.
        if (IslandsManager.Instance.currentGameObject.GetStars() > 1.1f)
        {
            if (idNewBarCenr == 1)
            {
                barrierSpawn.GetComponent<BRN_Stuff>().AnimatePos(Random.Range(0, 2));
            }
            else if (idNewBarCenr == 4)
            {
                barrierSpawn.GetComponent<BRN_Stuff>().AnimatePos(0);
            }
            else
                barrierSpawn.GetComponent<BRN_Stuff>().AnimatePos(1);
        }
        barriers.Add(barrierSpawn);
    }

    internal void SetDeadTime()
    {
        // Starts the two second countdown that Update turns into EndGame(false).
        timeToEnd = 2;
        boatScript.SetExplosion();
    }

    /// <summary>
    /// Weighted random pick returning an index as a float. Example with weights {0.3, 0.7} and
    /// Random.value 0.5: the point is 0.5, not below 0.3, so it becomes 0.2, which is below 0.7,
    /// and index 1 is returned.
    /// </summary>
    internal float Choose(float[] probs)
    {
        var total = 0f;
        foreach (var elem in probs)
        {
            total += elem;
        }
        var randomPoint = Random.value * total;
        for (int i = 0; i < probs.Length; i++)
        {
            if (randomPoint < probs[i])
            {
                return i;
            }
            else
            {
                randomPoint -= probs[i];
            }
        }
        // Reached when the point is not below any remaining weight, e.g. Random.value of 1 making
        // the point equal to the total; an empty array returns -1.
        return probs.Length - 1;
    }

    internal int ChooseBarrierType()
    {
        // Returns 0 with weight 0.3 or 1 with weight 0.7.
        return Mathf.CeilToInt(Choose(idSpawnBarrier));
    }

    internal int ChooseBarrierIdPos()
    {
        return Mathf.CeilToInt(Choose(idBarrierPos));
    }

    internal void ChangeBarrierCenterTypePropab()
    {
        // Each call moves 0.004 from the single-center-wall weight to the four barrier layouts,
        // 0.001 each, keeping the total at 1. From 0.6 it takes about 100 calls to reach 0.2,
        // after which the weights stop changing.
        if (barCen0 > 0.2f)
        {
            barCen0 -= 0.004f;
            barCen1 += 0.001f;
            barCen2 += 0.001f;
            barCen3 += 0.001f;
            barCen4 += 0.001f;

            // The array must be rebuilt because it holds copies of the float fields.
            idBarrierCenterType = new[] { barCen0, barCen1, barCen2, barCen3, barCen4 };
        }
    }

    private void SetCoeForWalls()
    {
        // coePosY multiplies the previous wall's height when stacking walls, so the narrower,
        // lower ranges at higher star values bring walls closer together.
        if (IslandsManager.Instance.currentGameObject.GetStars() < 0.2f)
        {
            coePosY = Random.Range(2.1f, 2.4f);
        }
        else if (IslandsManager.Instance.currentGameObject.GetStars() < 1.7f)
        {
            coePosY = Random.Range(2.1f, 2.3f);
        }
        else
        {
            coePosY = Random.Range(2f, 2.2f);
        }
    }

    internal void PlayVikingSound(int id)
    {
        // Id 0 plays the first clip after shuffling vikingClips; any other id plays cieslaClip.
        if (id == 0)
        {
            vikingClips.Shuffle();
            vikingAudioSource.PlayOneShot(vikingClips[0]);
        }
        else
        {
            vikingAudioSource.PlayOneShot(cieslaClip);
        }
    }
}
