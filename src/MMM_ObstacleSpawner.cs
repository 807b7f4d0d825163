/*
 * Keeps a stream of obstacle patterns coming down the screen. Each pattern is built from pooled
 * objects placed around y 2500, configured on their MMM_Obstacle component and recorded in
 * currentObstacles in spawn order. Start lays down the first pattern. While the current game
 * reports it is running, Update checks each frame whether the newest obstacle has crossed y 0,
 * which adds another random pattern, and whether the oldest has passed y -2000, which recycles it
 * along with any obstacles parented to it. Patterns link new members to earlier obstacles by
 * counting back from the end of currentObstacles, so the order of Spawn calls inside a pattern
 * matters.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityQuery;

public class MMM_ObstacleSpawner : MonoBehaviour {

    /// <summary>
    /// Handed to every spawned obstacle through its finger field; the spawner does nothing else
    /// with it.
    /// </summary>
    public GameObject finger;

    /// <summary>
    /// One pool per obstacle id used by Spawn: 0 circle, 1 square, 2 triangle, 3 short, 4 long. Any
    /// other id, which the patterns pass as 5, draws from the empty targets pool.
    /// </summary>
    public ObjectsPool circlePool;
    public ObjectsPool squarePool;
    public ObjectsPool trianglePool;
    public ObjectsPool shortPool;
    public ObjectsPool longPool;
    public ObjectsPool emptyTargetsPool;

    /// <summary>
    /// Live obstacles in spawn order, oldest first. Index 0 is the next to be recycled, and the
    /// last entry decides when the next pattern spawns. Patterns also read entries near the end to
    /// find the obstacle a new one should orbit or ride on.
    /// </summary>
    public List<GameObject> currentObstacles;

    /// <summary>
    /// Copied into each obstacle's speed at spawn time, so changing it only affects obstacles
    /// spawned afterwards.
    /// </summary>
    public float currentSpeed = 10f;
    public float stars;

    void Start() {
        // Passing true forces pattern 0, so the list holds at least one obstacle by the time
        // HandleSpawning reads its first and last entries.
        SpawnGroup(true);
    }

    void Update () {
        // Spawning and recycling both wait while the current game object is not running.
        if (IslandsManager.Instance.currentGameObject.isRunning) {
            HandleSpawning();
        }
    }

    void SpawnGroup(bool start) {
        // Integer Random.Range excludes the upper bound, so rand runs from 0 to 21, one value for
        // each pattern branch below.
        int rand = Random.Range(0, 22);
        if (start) {
            rand = 0;
        }
        // single circle
        if (rand == 0) {
            Spawn(2, 0);
        }
        else if (rand == 1) {
            // Three rotating circles are laid across the row. The square then orbits the last one
            // added, the circle at x 0, because that circle was appended third.
            Spawn(0, 1, 550, 0f, true);
            Spawn(0, 1, -550, 0f, true);
            Spawn(0, 1, 0f, 0f, true);
            Spawn(1, 1, 275, 0f, true, false, true, false, currentObstacles[currentObstacles.Count-1].transform);
        }
        else if (rand == 2) {
            Spawn(1, 2, 550);
            Spawn(1, 2, -550);
            Spawn(1, 2);
            // Count-1 is the centre square spawned just before. After this circle is added,
            // Count-2 points back to the same square, so both circles orbit it.
            Spawn(0, 2, 275, 0f, true, false, true, false, currentObstacles[currentObstacles.Count-1].transform);
            Spawn(0, 2, -275, 0f, true, false, true, false, currentObstacles[currentObstacles.Count-2].transform);
        }
        // 8x toughened squares & circles
        else if (rand == 3) {
            Spawn(1, 3, 150, -150);
            Spawn(1, 3, -150, -150);
            Spawn(1, 3, 150, 150);
            Spawn(1, 3, -150, 150);
            // movingAround with no target makes Spawn use the spawner itself as the target, so
            // rotateDistance is measured from the spawner's position.
            Spawn(1, 3, 400, 0, false, false, false, true, null, MMM_Obstacle.MovingDir.up);
            Spawn(1, 3, -400, 0, false, false, false, true, null, MMM_Obstacle.MovingDir.down);
            Spawn(1, 3, 0, 400, false, false, false, true, null, MMM_Obstacle.MovingDir.left);
            Spawn(1, 3, 0, -400, false, false, false, true, null, MMM_Obstacle.MovingDir.right);
        }
        // 6x circles
        else if (rand == 4) {
            // Circles on one diagonal share a direction. Because a direction is set, Spawn stores
            // their start position at y 2500 without the offset.
            Spawn(0, 4, 500, 500, true, false, false, false, null, MMM_Obstacle.MovingDir.right_up);
            Spawn(0, 4, 0, 0, true, false, false, false, null, MMM_Obstacle.MovingDir.right_up);
            Spawn(0, 4, -500, -500, true, false, false, false, null, MMM_Obstacle.MovingDir.right_up);
            Spawn(0, 4, -250, 250, true, false, false, false, null, MMM_Obstacle.MovingDir.left_up);
            Spawn(0, 4, 250, -250, true, false, false, false, null, MMM_Obstacle.MovingDir.left_up);
            Spawn(0, 4, 750, -750, true, false, false, false, null, MMM_Obstacle.MovingDir.left_up);
        }
        else if (rand == 5) {
            Spawn(5, 5);
            // Both long pieces orbit the empty target spawned first. Count-1 and then Count-2 name
            // that same object because each call adds one entry.
            Spawn(4, 5, -300, -300, true, false, true, false, currentObstacles[currentObstacles.Count-1].transform);
            Spawn(4, 5, 300, 300, true, false, true, false, currentObstacles[currentObstacles.Count-2].transform);
        }
        else if (rand == 6) {
            Spawn(1, 6, 550, 250);
            Spawn(1, 6, -550, 250);
            Spawn(1, 6, 0, 250);
            Spawn(2, 6);
            Spawn(1, 6, 550, -250);
            Spawn(1, 6, -550, -250);
            Spawn(1, 6, 0, -250);
        }
        // rotating circle with 2x circle targets - moving left/right
        else if (rand == 7) {
            Spawn(0, 7, 0, 0, true);
            Spawn(3, 7, -500, 0, false, false, false, false, null, MMM_Obstacle.MovingDir.left);
            // The right-moving short piece starts turned 180 degrees, mirroring the left one.
            Spawn(3, 7, 500, 0, false, false, false, false, null, MMM_Obstacle.MovingDir.right, 180f);
        }
        // spinning circle with spinning targets around center
        else if (rand == 8) {
            Spawn(0, 8, 0, 0, true, true);
            // Counting back one more on each call keeps every later circle pointed at the spinning
            // circle from the first call. The first two of these also have rotatingLeft set.
            Spawn(0, 8, 250, 0, true, true, true, false, currentObstacles[currentObstacles.Count-1].transform);
            Spawn(0, 8, -250, 0, true, true, true, false, currentObstacles[currentObstacles.Count-2].transform);
            Spawn(0, 8, 400, 400, true, false, true, false, currentObstacles[currentObstacles.Count-3].transform);
            Spawn(0, 8, -400, 400, true, false, true, false, currentObstacles[currentObstacles.Count-4].transform);
            Spawn(0, 8, 0, -500, true, false, true, false, currentObstacles[currentObstacles.Count-5].transform);
        }
        // 1 circle 4 short squares around
        else if (rand == 9) {
            Spawn(0, 9, 0, 0, true);
            // targetIsParent makes these short pieces children of the centre circle and stops
            // their own movement, so they travel with it. The angle sets each piece's starting
            // rotation.
            Spawn(3, 9, 250, 250, false, false, false, false, currentObstacles[currentObstacles.Count-1].transform, MMM_Obstacle.MovingDir.none, -45, true);
            Spawn(3, 9, 250, -250, false, false, false, false, currentObstacles[currentObstacles.Count-2].transform, MMM_Obstacle.MovingDir.none, 225, true);
            Spawn(3, 9, -250, 250, false, false, false, false, currentObstacles[currentObstacles.Count-3].transform, MMM_Obstacle.MovingDir.none, 45, true);
            Spawn(3, 9, -250, -250, false, false, false, false, currentObstacles[currentObstacles.Count-4].transform, MMM_Obstacle.MovingDir.none, 135, true);
        }
        // 2x long rotating rectangles on left/right side
        else if (rand == 10) {
            Spawn(4, 10, -450, 0, true, false, false, false, null, MMM_Obstacle.MovingDir.right);
            Spawn(4, 10, 450, 0, true, false, false, false, null, MMM_Obstacle.MovingDir.right);
        }
        // 1 full circle + 8 short squares moving around circle
        else if (rand == 11) {
            Spawn(5, 11, 0, 0, true);
            // Eight short pieces ring the empty target at radius 300. Each is angled to match its
            // place on the ring, from 90 at the top round to 135 at the upper left.
            Spawn(3, 11, 0, 300, false, false, false, false, currentObstacles[currentObstacles.Count-1].transform, MMM_Obstacle.MovingDir.none, 90, true);
            Spawn(3, 11, 225, 225, false, false, false, false, currentObstacles[currentObstacles.Count-2].transform, MMM_Obstacle.MovingDir.none, 45, true);
            Spawn(3, 11, 300, 0, false, false, false, false, currentObstacles[currentObstacles.Count-3].transform, MMM_Obstacle.MovingDir.none, 0, true);
            Spawn(3, 11, 225, -225, false, false, false, false, currentObstacles[currentObstacles.Count-4].transform, MMM_Obstacle.MovingDir.none, -45, true);
            Spawn(3, 11, 0, -300, false, false, false, false, currentObstacles[currentObstacles.Count-5].transform, MMM_Obstacle.MovingDir.none, -90, true);
            Spawn(3, 11, -225, -225, false, false, false, false, currentObstacles[currentObstacles.Count-6].transform, MMM_Obstacle.MovingDir.none, -135, true);
            Spawn(3, 11, -300, 0, false, false, false, false, currentObstacles[currentObstacles.Count-7].transform, MMM_Obstacle.MovingDir.none, 180, true);
            Spawn(3, 11, -225, 225, false, false, false, false, currentObstacles[currentObstacles.Count-8].transform, MMM_Obstacle.MovingDir.none, 135, true);
        }
        // 1 full circle + 2 rotating squares
        else if (rand == 12) {
            Spawn(5, 12, 0, 0, true);
            Spawn(1, 12, 125, 0, false, false, false, false, currentObstacles[currentObstacles.Count-1].transform, MMM_Obstacle.MovingDir.right, 0, true);
            Spawn(1, 12, -125, 0, false, false, false, false, currentObstacles[currentObstacles.Count-2].transform, MMM_Obstacle.MovingDir.left, 0, true);
        }
        // 2x full circles + 4 short squares around each of them
        else if (rand == 13) {
            Spawn(5, 13, -700, 0, true, true);
            Spawn(3, 13, -360, 0, false, false, false, false, currentObstacles[currentObstacles.Count-1].transform, MMM_Obstacle.MovingDir.none, 0, true);
            Spawn(3, 13, -1040, 0, false, false, false, false, currentObstacles[currentObstacles.Count-2].transform, MMM_Obstacle.MovingDir.none, 180, true);
            Spawn(3, 13, -700, 360, false, false, false, false, currentObstacles[currentObstacles.Count-3].transform, MMM_Obstacle.MovingDir.none, 90, true);
            Spawn(3, 13, -700, -360, false, false, false, false, currentObstacles[currentObstacles.Count-4].transform, MMM_Obstacle.MovingDir.none, -90, true);

            // The second anchor restarts the count: from here, Count-1 through Count-4 refer to
            // this circle, not the first.
            Spawn(5, 13, 700, 0, true);
            Spawn(3, 13, 955, 255, false, false, false, false, currentObstacles[currentObstacles.Count-1].transform, MMM_Obstacle.MovingDir.none, 45, true);
            Spawn(3, 13, 445, -255, false, false, false, false, currentObstacles[currentObstacles.Count-2].transform, MMM_Obstacle.MovingDir.none, 225, true);
            Spawn(3, 13, 445, 255, false, false, false, false, currentObstacles[currentObstacles.Count-3].transform, MMM_Obstacle.MovingDir.none, 135, true);
            Spawn(3, 13, 955, -255, false, false, false, false, currentObstacles[currentObstacles.Count-4].transform, MMM_Obstacle.MovingDir.none, -45, true);
        }
        // 2 rotating full circles + 4 copies of toughened square overlaping the circles
        else if (rand == 14) {
            // Only this first anchor has rotatingLeft, which gives it a negative rotation speed.
            // The second anchor, spawned with rotatingLeft false, keeps a positive one.
            Spawn(5, 14, -400, 0, true, true);
            Spawn(1, 14, -825, 425, false, false, true, false, currentObstacles[currentObstacles.Count-1].transform);
            Spawn(1, 14, 25, -425, false, false, true, false, currentObstacles[currentObstacles.Count-2].transform);
            Spawn(0, 14, 25, 425, true, false, true, false, currentObstacles[currentObstacles.Count-3].transform);
            Spawn(0, 14, -825, -425, true, false, true, false, currentObstacles[currentObstacles.Count-4].transform);

            Spawn(5, 14, 400, 0, true, false, false, false);
            Spawn(1, 14, -150, 0, false, false, true, false, currentObstacles[currentObstacles.Count-1].transform);
            Spawn(1, 14, 950, 0, false, false, true, false, currentObstacles[currentObstacles.Count-2].transform);
            Spawn(0, 14, 400, 550, true, false, true, false, currentObstacles[currentObstacles.Count-3].transform);
            Spawn(0, 14, 400, -550, true, false, true, false, currentObstacles[currentObstacles.Count-4].transform);
        }
        // 2 double, vertical, toughened squares
        else if (rand == 15) {
            Spawn(1, 15, -400, 0, false, false, false, false, null, MMM_Obstacle.MovingDir.right);
            // Each upper square is parented to the square spawned directly before it, so Count-1
            // is used once per pair.
            Spawn(1, 15, -400, 350, false, false, true, false, currentObstacles[currentObstacles.Count-1].transform, MMM_Obstacle.MovingDir.none, 0, true);
            Spawn(1, 15, 400, 0, false, false, false, false, null, MMM_Obstacle.MovingDir.right);
            Spawn(1, 15, 400, 350, false, false, true, false, currentObstacles[currentObstacles.Count-1].transform, MMM_Obstacle.MovingDir.none, 0, true);
        }
        else if (rand == 16) {
            Spawn(4, 16, 0, 0, true, true);
            // Ten circles orbit the long piece, each call reaching one step further back to find
            // it. Group 16 gives these circles rotation speed 1 and the long piece 1.5.
            Spawn(0, 16, -305, 625, true, false, true, false, currentObstacles[currentObstacles.Count-1].transform);
            Spawn(0, 16, 305, 625, true, false, true, false, currentObstacles[currentObstacles.Count-2].transform);
            Spawn(0, 16, 660, 235, true, false, true, false, currentObstacles[currentObstacles.Count-3].transform);
            Spawn(0, 16, 700, 0, true, false, true, false, currentObstacles[currentObstacles.Count-4].transform);
            Spawn(0, 16, 660, -235, true, false, true, false, currentObstacles[currentObstacles.Count-5].transform);
            Spawn(0, 16, 305, -625, true, false, true, false, currentObstacles[currentObstacles.Count-6].transform);
            Spawn(0, 16, -305, -625, true, false, true, false, currentObstacles[currentObstacles.Count-7].transform);
            Spawn(0, 16, -660, -235, true, false, true, false, currentObstacles[currentObstacles.Count-8].transform);
            Spawn(0, 16, -700, 0, true, false, true, false, currentObstacles[currentObstacles.Count-9].transform);
            Spawn(0, 16, -660, 235, true, false, true, false, currentObstacles[currentObstacles.Count-10].transform);
        }
        // double short triangles, moving
        else if (rand == 17) {
            // All four short pieces move left. Group 17 gives short pieces rotation speed 1.5
            // instead of 0.5, and the -90 and 90 angles alternate their facing.
            Spawn(3, 17, -600, 350, true, false, false, false, null, MMM_Obstacle.MovingDir.left, -90);
            Spawn(3, 17, -200, -350, true, false, false, false, null, MMM_Obstacle.MovingDir.left, 90);
            Spawn(3, 17, 200, 350, true, false, false, false, null, MMM_Obstacle.MovingDir.left, -90);
            Spawn(3, 17, 600, -350, true, false, false, false, null, MMM_Obstacle.MovingDir.left, 90);
        }
        // 1 rotating full circle + 5 short squares following circle - targets
        else if (rand == 18) {
            Spawn(5, 18, 0, 0, false, false, false, false, null, MMM_Obstacle.MovingDir.none, -45);
            // The short pieces become children of the tilted empty target and share its -45 angle,
            // each also carrying a downward direction.
            Spawn(3, 18, -160, 800, false, false, false, false, currentObstacles[currentObstacles.Count-1].transform, MMM_Obstacle.MovingDir.down, -45, true);
            Spawn(3, 18, -65, 275, false, false, false, false, currentObstacles[currentObstacles.Count-2].transform, MMM_Obstacle.MovingDir.down, -45, true);
            Spawn(3, 18, 30, -240, false, false, false, false, currentObstacles[currentObstacles.Count-3].transform, MMM_Obstacle.MovingDir.down, -45, true);
            Spawn(3, 18, 120, -755, false, false, false, false, currentObstacles[currentObstacles.Count-4].transform, MMM_Obstacle.MovingDir.down, -45, true);
        }
        // toughened square circle with 2 sets of rotating squares right / left
        else if (rand == 19) {
            // Both long pieces orbit the triangle; only the right one has rotatingLeft set.
            Spawn(2, 19);
            Spawn(4, 19, 600, 0, true, true, false, false, currentObstacles[currentObstacles.Count-1].transform);
            Spawn(4, 19, -600, 0, true, false, false, false, currentObstacles[currentObstacles.Count-2].transform);
        }
        // 12x squares - left and right moving squares in rows
        else if (rand == 20) {
            // Rows alternate direction, and the left-moving rows are shifted 300 along x so the
            // squares interleave.
            Spawn(1, 20, -600, 450, false, false, false, false, null, MMM_Obstacle.MovingDir.right);
            Spawn(1, 20, 0, 450, false, false, false, false, null, MMM_Obstacle.MovingDir.right);
            Spawn(1, 20, 600, 450, false, false, false, false, null, MMM_Obstacle.MovingDir.right);
            Spawn(1, 20, -300, 150, false, false, false, false, null, MMM_Obstacle.MovingDir.left);
            Spawn(1, 20, 300, 150, false, false, false, false, null, MMM_Obstacle.MovingDir.left);
            Spawn(1, 20, 900, 150, false, false, false, false, null, MMM_Obstacle.MovingDir.left);
            Spawn(1, 20, -600, -150, false, false, false, false, null, MMM_Obstacle.MovingDir.right);
            Spawn(1, 20, 0, -150, false, false, false, false, null, MMM_Obstacle.MovingDir.right);
            Spawn(1, 20, 600, -150, false, false, false, false, null, MMM_Obstacle.MovingDir.right);
            Spawn(1, 20, -300, -450, false, false, false, false, null, MMM_Obstacle.MovingDir.left);
            Spawn(1, 20, 300, -450, false, false, false, false, null, MMM_Obstacle.MovingDir.left);
            Spawn(1, 20, 900, -450, false, false, false, false, null, MMM_Obstacle.MovingDir.left);
        }
        // 3 circles full with toughened square inside
        else if (rand == 21) {
            Spawn(5, 21, -900, 0, true, false, false, false, null, MMM_Obstacle.MovingDir.right);
            // Each square becomes a child of the empty target spawned just before it. Group 21
            // gives these empty targets rotation speed 2 instead of 1.
            Spawn(1, 21, -500, 0, false, false, false, false, currentObstacles[currentObstacles.Count-1].transform, MMM_Obstacle.MovingDir.none, 0, true);

            Spawn(5, 21, -150, 0, true, false, false, false, null, MMM_Obstacle.MovingDir.right);
            Spawn(1, 21, 250, 0, false, false, false, false, currentObstacles[currentObstacles.Count-1].transform, MMM_Obstacle.MovingDir.none, 0, true);

            Spawn(5, 21, 600, 0, true, false, false, false, null, MMM_Obstacle.MovingDir.right);
            Spawn(1, 21, 1000, 0, false, false, false, false, currentObstacles[currentObstacles.Count-1].transform, MMM_Obstacle.MovingDir.none, 0, true);
        }
    }

    void Spawn(int id, int groupID, float x=0f, float yOffset=0f, bool rotating=false, bool rotatingLeft=false, bool rotatingAround=false, bool movingAround=false, Transform target=null, MMM_Obstacle.MovingDir dir=MMM_Obstacle.MovingDir.none, float angle=0f, bool targetIsParent=false) {
        GameObject obstacle;
        // The id chooses the pool and a base rotation speed that depends on the group. For
        // example, a circle gets 1 in group 14 and 2 elsewhere.
        if (id == 0) {
            obstacle = circlePool.Spawn();

            if (groupID == 14 || groupID == 16) {
                obstacle.GetComponent<MMM_Obstacle>().rotationSpeed = 1f;
            } else {
                obstacle.GetComponent<MMM_Obstacle>().rotationSpeed = 2f;
            }
        }
        else if (id == 1) {
            obstacle = squarePool.Spawn();

            if (groupID == 14) {
                obstacle.GetComponent<MMM_Obstacle>().rotationSpeed = 1f;
            } else {
                obstacle.GetComponent<MMM_Obstacle>().rotationSpeed = 2f;
            }
        }
        else if (id == 2) {
            obstacle = trianglePool.Spawn();
        }
        else if (id == 3) {
            obstacle = shortPool.Spawn();

            if (groupID == 17) {
                obstacle.GetComponent<MMM_Obstacle>().rotationSpeed = 1.5f;
            } else {
                obstacle.GetComponent<MMM_Obstacle>().rotationSpeed = 0.5f;
            }
        }
        else if (id == 4) {
            obstacle = longPool.Spawn();

            if (groupID == 16) {
                obstacle.GetComponent<MMM_Obstacle>().rotationSpeed = 1.5f;
            } else {
                obstacle.GetComponent<MMM_Obstacle>().rotationSpeed = 1f;
            }
        }
        else {
            // Any id above 4 lands here; the patterns only pass 5.
            obstacle = emptyTargetsPool.Spawn();

            if (groupID == 21) {
                obstacle.GetComponent<MMM_Obstacle>().rotationSpeed = 2f;
            } else {
                obstacle.GetComponent<MMM_Obstacle>().rotationSpeed = 1f;
            }
        }

        // Only the sign changes. For example, a group 16 long piece with rotatingLeft ends at
        // -1.5.
        if (rotatingLeft) {
            obstacle.GetComponent<MMM_Obstacle>().rotationSpeed *= -1f;
        }

        obstacle.transform.localEulerAngles = new Vector3(0,0,angle);

        // Assigning transform.parent keeps the world transform, so the world position set on the
        // next line is not shifted by the spawner's own offset.
        obstacle.transform.parent = transform;
        // 2500 is the spawn height and yOffset shifts it. For example, x 150 with yOffset -150
        // gives (150, 2350, 0).
        obstacle.transform.position = new Vector3(x, 2500 + yOffset, 0);
        obstacle.GetComponent<MMM_Obstacle>().moving = true;
        obstacle.GetComponent<MMM_Obstacle>().speed = currentSpeed;
        obstacle.GetComponent<MMM_Obstacle>().id = id;
        obstacle.GetComponent<MMM_Obstacle>().finger = finger;
        obstacle.GetComponent<MMM_Obstacle>().rotating = rotating;
        obstacle.GetComponent<MMM_Obstacle>().rotatingAround = rotatingAround;
        obstacle.GetComponent<MMM_Obstacle>().movingAround = movingAround;
        obstacle.GetComponent<MMM_Obstacle>().groupId = groupID;

        // rotateDistance is the offset from the target at spawn time. For example, a circle at
        // (250, 2500) around one at (0, 2500) stores (250, 0, 0).
        if (target != null) {
            obstacle.GetComponent<MMM_Obstacle>().target = target;
            obstacle.GetComponent<MMM_Obstacle>().rotateDistance = obstacle.transform.position - target.position;
        } else {
            obstacle.GetComponent<MMM_Obstacle>().target = transform;
            obstacle.GetComponent<MMM_Obstacle>().rotateDistance = obstacle.transform.position - transform.position;
        }
        // Parenting to the target and clearing moving lets the target carry this obstacle. If
        // target were null here, the obstacle would be left with no parent.
        if (targetIsParent) {
            obstacle.transform.parent = target;
            obstacle.GetComponent<MMM_Obstacle>().moving = false;
        }
        obstacle.GetComponent<MMM_Obstacle>().startPos = new Vector3(x, 2500 + yOffset, 0);
        // Obstacles with a direction keep their x in startPos but drop the offset, so every one of
        // them records a start height of 2500.
        if (dir != MMM_Obstacle.MovingDir.none) {
            obstacle.GetComponent<MMM_Obstacle>().startPos = new Vector3(x, 2500, 0);
        }
        obstacle.GetComponent<MMM_Obstacle>().dir = dir;

        // Appending last is what lets the next Spawn call find this obstacle at Count-1.
        currentObstacles.Add(obstacle);
    }

    void HandleSpawning () {
        // Once the newest obstacle crosses y 0, another pattern is added. Every pattern spawns
        // above y 1700, so the new last entry is back above 0 and only one pattern is added per
        // crossing.
        if (currentObstacles[currentObstacles.Count-1].transform.position.y < 0) {
            SpawnGroup(false);
        }

        // Only the oldest entry is checked, so at most one obstacle, together with its children,
        // is recycled per frame.
        if (currentObstacles[0].transform.position.y < -2000) {
            // The oldest obstacle is first moved back under the spawner, so it is no longer a
            // child of another obstacle when it is deactivated.
            currentObstacles[0].transform.parent = transform;
            List<GameObject> childs = new List<GameObject>();
            // Children are copied to a separate list before DetachChildren runs, because after
            // detaching they can no longer be found through this obstacle.
            if (currentObstacles[0].transform.childCount > 0) {
                foreach (GameObject go in currentObstacles[0].GetChildren()) {
                    childs.Add(go);
                }
            }
            currentObstacles[0].transform.DetachChildren();
            foreach (GameObject child in childs) {
                // Children were spawned after their parent, so removing them from the list leaves
                // the parent at index 0 for the removal below.
                currentObstacles.Remove(child);
                child.SetActive(false);
            }
            childs.Clear();
            currentObstacles[0].SetActive(false);
            currentObstacles.RemoveAt(0);
        }
    }

    /// <summary>
    /// Clears the road; a restart begins again with the first pattern, a continue with a random one.
    /// </summary>
    public void Reset(bool restart) {
        // Every pool is emptied, because any of them can hold obstacles from the patterns.
        circlePool.KillAll();
        squarePool.KillAll();
        trianglePool.KillAll();
        shortPool.KillAll();
        longPool.KillAll();
        emptyTargetsPool.KillAll();
        currentObstacles.Clear();
        // Clearing first means the new pattern's entries start at index 0, so the Count-based
        // links inside it reach only its own obstacles.
        SpawnGroup(restart);
    }
}
