/*
 * Controls one block in the water game. While the game runs, the block can move back and forth
 * between startPos and targetPos. It can also fall and deactivate below y = -1500, and it keeps an
 * attached sea fish pinned at an offset and rotation set by its ID. Update calls Move only while
 * the game is running, but calls Drop and HandleSeaFish every frame, so a falling block keeps
 * falling during a pause. When the fall ends, the block is left with ID -1 and drop false.
 */
using DG.Tweening;
using UnityEngine;

public class WAT_Block : MonoBehaviour
{

    /// <summary>
    /// A finished drop leaves the value -1 here; 1, 2 and 3 choose the fish offset and rotation and
    /// the direction rules in Move.
    /// </summary>
    public int ID = -1;
    public bool right, drop;
    public GameObject currentSeaFish;
    public bool clock, arrows;

    public bool movingHorizontal;
    public bool movingVertical;
    /// <summary>
    /// A block falls at fallSpeed × speedfactor units per second, which is 600 by default.
    /// </summary>
    public float fallSpeed = 10;

    public Vector3 targetPos = Vector3.zero;
    public Vector3 startPos = Vector3.zero;
    private Vector3 velocity = Vector3.zero;
    /// <summary>
    /// This is true while the block heads from startPos to targetPos, and Move flips it at each end
    /// of the path.
    /// </summary>
    public bool movingToTarget;

    private float speedfactor=60;
    private WAT_GameController game;
	// Use this for initialization
	void Start ()
    {
        game = GameObject.Find("game_root").GetComponent<WAT_GameController>();
    }

    // Update is called once per frame
    void Update()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            Move();
        }
        Drop();
        HandleSeaFish();
    }

    private void Drop()
    {
        if (drop)
        {
            // Releasing the fish stops HandleSeaFish from carrying it while the block falls.
            if (currentSeaFish != null)
                currentSeaFish = null;
            if (transform.position.y > -1500)
            {
                transform.position = new Vector3(transform.position.x, transform.position.y - fallSpeed * Time.deltaTime*speedfactor, 0);
            }
            else
            {
                ID = -1;
                drop = false;
                gameObject.SetActive(false);
            }
        }
    }

    private void HandleSeaFish()
    {
        if (currentSeaFish != null)
        {

            if (ID == 1)
            {
                // ID 1 holds the fish at (+18, +32) from the block at 0°, re-snapping it whenever
                // it is off that spot or the block is moving. Subtracting dif from the fish's
                // position lands exactly on the target with z set to 0; a block at (100, 200) puts
                // the fish at (118, 232).
                if (currentSeaFish.transform.position.x != transform.position.x+18 || currentSeaFish.transform.position.y != transform.position.y + 32 || movingHorizontal || movingVertical)
                {
                    var dif = currentSeaFish.transform.position - new Vector3(transform.position.x + 18, transform.position.y + 32, 0);
                    currentSeaFish.transform.position = new Vector3(currentSeaFish.transform.position.x - dif.x, currentSeaFish.transform.position.y - dif.y, 0);
                    // DORotate eases the fish to the angle over 0.5 seconds through DOTween, so
                    // the fish turns smoothly while its position stays pinned.
                    if (currentSeaFish.transform.localEulerAngles.z != 0)
                        currentSeaFish.transform.DORotate(Vector3.zero, 0.5f);
                }
            }
            if (ID == 2)
            {
                // For ID 2 the offset is (-13, -19) and the fish is turned to 90°.
                if (currentSeaFish.transform.position.x != transform.position.x - 13 || currentSeaFish.transform.position.y != transform.position.y - 19 || movingHorizontal || movingVertical)
                {
                    var dif = currentSeaFish.transform.position - new Vector3(transform.position.x - 13, transform.position.y - 19, 0);
                    currentSeaFish.transform.position = new Vector3(currentSeaFish.transform.position.x - dif.x, currentSeaFish.transform.position.y - dif.y, 0);
                    if (currentSeaFish.transform.localEulerAngles.z != 90)
                        currentSeaFish.transform.DORotate(new Vector3(0, 0, 90), 0.5f);
                }

            }
            if (ID == 3)
            {
                // For ID 3 the offset is (-13, -23) and the fish is turned to 270°.
                if (currentSeaFish.transform.position.x != transform.position.x - 13 || currentSeaFish.transform.position.y != transform.position.y - 23 || movingHorizontal || movingVertical)
                {
                    var dif = currentSeaFish.transform.position - new Vector3(transform.position.x - 13, transform.position.y - 23, 0);
                    currentSeaFish.transform.position = new Vector3(currentSeaFish.transform.position.x - dif.x, currentSeaFish.transform.position.y - dif.y, 0);
                    if (currentSeaFish.transform.localEulerAngles.z != 270)
                        currentSeaFish.transform.DORotate(new Vector3(0, 0, 270), 0.5f);
                }

            }

        }
    }

    private void Move()
    {

        // A dropping block skips this motion, so only Drop sets its position.
        if (!drop)
        {
            // Each step moves a thirtieth of the span per sixtieth of a second, scaled by deltaTime;
            // for a 300-unit span that is 600 units per second at any frame rate.
            var distanceVector = (startPos - targetPos)/30 * Time.deltaTime * speedfactor;
            if (movingHorizontal)
            {
                // For IDs 1 and 2 the target lies at lower x than startPos. The block subtracts
                // distanceVector while x > targetPos.x, then adds it until x >= startPos.x. For
                // example, with start x 300, target x 0 and dt = 1/60, each step is 10 units: 300,
                // 290, …, 0, and then the direction flips.
                if (ID == 1 || ID == 2)
                {
                    if (transform.position.x > targetPos.x && movingToTarget)
                        transform.position = transform.position - distanceVector;
                    else if (transform.position.x <= targetPos.x && movingToTarget)
                        movingToTarget = false;
                    else if (transform.position.x < startPos.x && !movingToTarget)
                        transform.position = transform.position + distanceVector;
                    else if (transform.position.x >= startPos.x && !movingToTarget)
                        movingToTarget = true;
                }
                else
                {
                    // Other IDs run the mirror case, with targetPos at higher x than startPos.
                    if (transform.position.x < targetPos.x && movingToTarget)
                        transform.position = transform.position - distanceVector;
                    else if (transform.position.x >= targetPos.x && movingToTarget)
                        movingToTarget = false;
                    else if (transform.position.x > startPos.x && !movingToTarget)
                        transform.position = transform.position + distanceVector;
                    else if (transform.position.x <= startPos.x && !movingToTarget)
                        movingToTarget = true;
                }
            }

            if (movingVertical)
            {
                if (ID == 1)
                {
                    if (transform.position.x < targetPos.x && movingToTarget)
                        transform.position = transform.position - distanceVector;
                    else if (transform.position.x >= targetPos.x && movingToTarget)
                        movingToTarget = false;
                    else if (transform.position.x > startPos.x && !movingToTarget)
                        transform.position = transform.position + distanceVector;
                    else if (transform.position.x <= startPos.x && !movingToTarget)
                        movingToTarget = true;
                }
                else
                {
                    // Other IDs move on y with targetPos above startPos; the whole vector is
                    // applied, so any x difference between the two points moves x as well.
                    if (transform.position.y < targetPos.y && movingToTarget)
                        transform.position = transform.position - distanceVector;
                    else if (transform.position.y >= targetPos.y && movingToTarget)
                        movingToTarget = false;
                    else if (transform.position.y > startPos.y && !movingToTarget)
                        transform.position = transform.position + distanceVector;
                    else if (transform.position.y <= startPos.y && !movingToTarget)
                        movingToTarget = true;
                }
            }
        }

    }
}
