/*
 * Animates three background fish that cross the screen sideways. After a random wait, SpawnFish
 * picks one fish, places it at x = 1000 or x = -1000 at a random height, sets its horizontal scale
 * to 1 or -1 and raises its moving flag. Each frame, Move slides every flagged fish toward the
 * other edge and clears the flag once the fish passes ±1000. The sign of localScale.x sets both
 * facing and direction, and the mapping differs between fish. Update never checks whether the game
 * is running.
 */
using UnityEngine;

public class WAT_Background : MonoBehaviour
{
    public GameObject bigFish;
    public GameObject smallFish1;
    public GameObject smallFish2;
    private bool smallFish1moving;
    private bool smallFish2moving;
    private bool bigFishMoving;
    /// <summary>
    /// After deltaTime scaling, speed × speedFactor gives 300 units per second, so a 2000-unit
    /// crossing takes about 6.7 seconds.
    /// </summary>
    private float speed = 5f;
    private float speedFactor = 60f;
    /// <summary>
    /// The first spawn comes after 5 seconds; SpawnFish sets every later interval.
    /// </summary>
    private float spawnFishTimer = 5f;
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
        Move();
        SpawnFish();
    }
    private void Move()
    {
        // The big fish moves left toward -1000 when its x scale is 1, and right toward 1000 when
        // it is -1. The checks use exact equality, so any other scale value matches neither branch
        // and leaves the fish still with its flag set.
        if (bigFishMoving)
        {
            if (bigFish.transform.localScale.x == 1)
            {
                if (bigFish.transform.position.x > -1000)
                    bigFish.transform.position = new Vector3(bigFish.transform.position.x - speed * Time.deltaTime*speedFactor, bigFish.transform.position.y, 0);
                else if (bigFish.transform.position.x <= -1000 && bigFish.transform.localScale.x == 1)
                    bigFishMoving = false;
            }
            else if (bigFish.transform.localScale.x == -1)
            {
                if (bigFish.transform.position.x < 1000)
                    bigFish.transform.position = new Vector3(bigFish.transform.position.x + speed * Time.deltaTime*speedFactor, bigFish.transform.position.y, 0);
                else if (bigFish.transform.position.x >= 1000 && bigFish.transform.localScale.x == -1)
                    bigFishMoving = false;
            }
        }
        // Small fish 1 uses the opposite mapping: scale 1 moves it right and -1 moves it left.
        if (smallFish1moving)
        {
            if (smallFish1.transform.localScale.x == 1)
            {
                if (smallFish1.transform.position.x < 1000)
                    smallFish1.transform.position = new Vector3(smallFish1.transform.position.x + speed * Time.deltaTime*speedFactor, smallFish1.transform.position.y, 0);
                else if (smallFish1.transform.position.x >= 1000 && smallFish1.transform.localScale.x == 1)
                    smallFish1moving = false;
            }
            else if (smallFish1.transform.localScale.x == -1)
            {
                if (smallFish1.transform.position.x > -1000)
                    smallFish1.transform.position = new Vector3(smallFish1.transform.position.x - speed * Time.deltaTime*speedFactor, smallFish1.transform.position.y, 0);
                else if (smallFish1.transform.position.x <= -1000 && smallFish1.transform.localScale.x == -1)
                    smallFish1moving = false;
            }
        }
        // Small fish 2 maps like the big fish: scale -1 moves it right and 1 moves it left.
        if (smallFish2moving)
        {
            if (smallFish2.transform.localScale.x == -1)
            {
                if (smallFish2.transform.position.x < 1000)
                    smallFish2.transform.position = new Vector3(smallFish2.transform.position.x + speed * Time.deltaTime*speedFactor, smallFish2.transform.position.y, 0);
                else if (smallFish2.transform.position.x >= 1000 && smallFish2.transform.localScale.x == -1)
                    smallFish2moving = false;
            }
            else if (smallFish2.transform.localScale.x == 1)
            {
                if (smallFish2.transform.position.x > -1000)
                    smallFish2.transform.position = new Vector3(smallFish2.transform.position.x - speed * Time.deltaTime*speedFactor, smallFish2.transform.position.y, 0);
                else if (smallFish2.transform.position.x <= -1000 && smallFish2.transform.localScale.x == 1)
                    smallFish2moving = false;
            }
        }
    }
    private void SpawnFish()
    {
        if (spawnFishTimer > 0)
            spawnFishTimer -= Time.deltaTime;
        else
        {
            // The int overload excludes its upper bound, so the next wait is a whole 7 to 12
            // seconds.
            spawnFishTimer = Random.Range(7, 13);
            // The values 0, 1 and 2 pick the big fish, small fish 1 or small fish 2 with equal
            // odds; a fish that is already crossing restarts at an edge.
            int type = Random.Range(0, 3);
            if (type == 0)
            {
                int left = Random.Range(0, 2);
                if (left == 0)
                {
                    // Heights are whole numbers from 400 to 949. Starting at x = 1000 with scale 1
                    // sends the big fish leftward.
                    bigFish.transform.position = new Vector3(1000, Random.Range(400, 950), 0);
                    bigFish.transform.localScale = Vector3.one;
                }
                else
                {
                    bigFish.transform.position = new Vector3(-1000, Random.Range(400, 950), 0);
                    bigFish.transform.localScale = new Vector3(-1, 1, 1);
                }
                bigFishMoving = true;
            }
            else if (type == 1)
            {
                int left = Random.Range(0, 2);
                if (left == 0)
                {
                    smallFish1.transform.position = new Vector3(1000, Random.Range(400, 950), 0);
                    // Scale -1 selects Move's leftward branch for small fish 1, so it crosses from
                    // the right edge.
                    smallFish1.transform.localScale = new Vector3(-1, 1, 1);
                }
                else
                {
                    smallFish1.transform.position = new Vector3(-1000, Random.Range(400, 950), 0);
                    smallFish1.transform.localScale = Vector3.one;
                }
                smallFish1moving = true;
            }
            else
            {
                int left = Random.Range(0, 2);
                if (left == 0)
                {
                    smallFish2.transform.position = new Vector3(1000, Random.Range(400, 950), 0);
                    // For small fish 2, scale 1 selects the leftward branch.
                    smallFish2.transform.localScale = Vector3.one;
                }
                else
                {
                    smallFish2.transform.position = new Vector3(-1000, Random.Range(400, 950), 0);
                    smallFish2.transform.localScale = new Vector3(-1, 1, 1);
                }
                smallFish2moving = true;
            }
        }
    }
}
