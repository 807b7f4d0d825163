/*
 * Runs the decorative background: two fish sprites swim across the scene and a pair of light
 * sprites flash. Each frame, Update moves any fish whose moving flag is set, counts down to the
 * next spawn, and advances a light flash if one is active. SpawnFish places one of the two fish at
 * a random side and height, sets its transparency and starts it moving; Move stops it once it
 * passes the far edge. Other components start a flash by setting lights, red and lightsTimer, and
 * ChangeLights clears lights when the flash ends.
 */
using UnityEngine;

public class SPI_Background : MonoBehaviour
{
    public GameObject bgFish1, bgFish2;


    public SpriteRenderer lights1, lights2;
    /// <summary>
    /// Flash clock in seconds, counting down to 0. From above 0.5 the colour first fades from white
    /// toward tinted, then back to white; starting at exactly 0.5 skips the fade-in and begins
    /// fully tinted.
    /// </summary>
    public float lightsTimer = 0.5f;
    public bool lights, red;

    /// <summary>
    /// speed times speedFactor times deltaTime gives 300 world units per second.
    /// </summary>
    float speed = 5f;
    float speedFactor = 60f;

    /// <summary>
    /// The first fish appears after 5 seconds; later gaps are chosen in SpawnFish.
    /// </summary>
    float spawnFishTimer = 5f;

    /// <summary>
    /// Spawn height shifted up by 600, so the Y range -600..399 becomes 0..999, used only to pick
    /// transparency.
    /// </summary>
    float bgFishY;

    bool bgFish1Moving, bgFish2Moving;

    // Update is called once per frame
    void Update()
    {
        Move();

        SpawnFish();

        ChangeLights();
    }

    private void Move()
    {
        // Direction comes only from localScale.x: for bgFish1, 1 swims left to -1000 and -1 swims
        // right to 1000. Any other scale value leaves the fish still with its flag set.
        if (bgFish1Moving)
        {
            if (bgFish1.transform.localScale.x == 1f)
            {
                if (bgFish1.transform.position.x > -1000f)
                    bgFish1.transform.position = new Vector3(bgFish1.transform.position.x - speed * Time.deltaTime * speedFactor, bgFish1.transform.position.y, 0f);
                else if (bgFish1.transform.position.x <= -1000f)
                    bgFish1Moving = false;
            }
            else if (bgFish1.transform.localScale.x == -1f)
            {
                if (bgFish1.transform.position.x < 1000f)
                    bgFish1.transform.position = new Vector3(bgFish1.transform.position.x + speed * Time.deltaTime * speedFactor, bgFish1.transform.position.y, 0f);
                else if (bgFish1.transform.position.x >= 1000f)
                    bgFish1Moving = false;
            }
        }

        if (bgFish2Moving)
        {
            // bgFish2 uses the opposite scale convention from bgFish1: -1 swims left and 1 swims
            // right.
            if (bgFish2.transform.localScale.x == -1f)
            {
                if (bgFish2.transform.position.x > -1000f)
                    bgFish2.transform.position = new Vector3(bgFish2.transform.position.x - speed * Time.deltaTime * speedFactor, bgFish2.transform.position.y, 0f);
                else if (bgFish2.transform.position.x <= -1000f)
                    bgFish2Moving = false;
            }
            else if (bgFish2.transform.localScale.x == 1f)
            {
                if (bgFish2.transform.position.x < 1000f)
                    bgFish2.transform.position = new Vector3(bgFish2.transform.position.x + speed * Time.deltaTime * speedFactor, bgFish2.transform.position.y, 0f);
                else if (bgFish2.transform.position.x >= 1000f)
                    bgFish2Moving = false;
            }
        }

        
        

    }

    private void SpawnFish()
    {
        if (spawnFishTimer > 0f)
            spawnFishTimer -= Time.deltaTime;
        else
        {
            // The int overload of Random.Range excludes the maximum, so the next spawn waits a
            // whole 7 to 12 seconds.
            spawnFishTimer = Random.Range(7, 13);

            int fishIndex = Random.Range(0, 2);

            if (fishIndex == 0)
            {
                int side = Random.Range(0, 2);

                if (side == 0)
                {
                    // Side 0 starts the fish at the right edge, facing so that Move carries it
                    // left. Respawning overwrites the position even if this fish is still
                    // crossing.
                    bgFish1.transform.position = new Vector3(1000, Random.Range(-600, 400), 0f);

                    bgFish1.transform.localScale = Vector3.one;
                }
                else
                {
                    bgFish1.transform.position = new Vector3(-1000, Random.Range(-600, 400), 0f);

                    bgFish1.transform.localScale = new Vector3(-1f, 1f, 1f);
                }

                bgFishY = bgFish1.transform.position.y + 600f;
                

                SpriteRenderer[] sprites = bgFish1.GetComponentsInChildren<SpriteRenderer>();

                foreach (SpriteRenderer child in sprites)
                {
                    // Lower fish are fainter. InverseLerp clamps to 0..1, so Y = -600 gives
                    // bgFishY 0 and alpha 200/1000 = 0.2, and Y = 399 gives 1199/1000, clamped to
                    // 1.
                    child.color = new Color(1, 1, 1, Mathf.InverseLerp(0, 1000, bgFishY + 200));
                }

                bgFish1Moving = true;
            }
            else
            {
                int side = Random.Range(0, 2);
                
                if (side == 0)
                {
                    bgFish2.transform.position = new Vector3(1000, Random.Range(-600, 400), 0f);

                    bgFish2.transform.localScale = new Vector3(-1f, 1f, 1f);
                }
                else
                {
                    bgFish2.transform.position = new Vector3(-1000, Random.Range(-600, 400), 0f);

                    bgFish2.transform.localScale = Vector3.one;
                }

                bgFishY = bgFish2.transform.position.y + 600f;

                SpriteRenderer[] sprites = bgFish2.GetComponentsInChildren<SpriteRenderer>();

                foreach (SpriteRenderer child in sprites)
                {
                    // The smaller range of 700 makes bgFish2 more opaque: Y = -600 gives 200/700 ≈
                    // 0.29, and it is fully opaque from Y = -100 up.
                    child.color = new Color(1, 1, 1, Mathf.InverseLerp(0, 700, bgFishY + 200));
                }

                bgFish2Moving = true;
            }
        }
    }

    private void ChangeLights()
    {
        if (lights)
        {
            // Fade-in half. The tinted channels equal 2t-1, so t = 0.65 gives 0.3 and t = 0.5
            // gives 0. A red flash lowers green and blue to tint red; otherwise only blue is
            // lowered, tinting yellow.
            if (lightsTimer > 0.5f)
            {
                lightsTimer -= Time.deltaTime;

                if (red)
                {
                    lights1.color = new Color(1, lightsTimer * 2 - 1, lightsTimer * 2 - 1, 1);

                    lights2.color = new Color(1, lightsTimer * 2 - 1, lightsTimer * 2 - 1, 1);
                }
                else
                {
                    lights1.color = new Color(1, 1, lightsTimer * 2 - 1, 1);

                    lights2.color = new Color(1, 1, lightsTimer * 2 - 1, 1);
                }
            }
            else if (lightsTimer > 0f)
            {
                // Fade-out half. The tinted channels equal 1-2t, rising from 0 at t = 0.5 to 1 at
                // t = 0, back to white.
                lightsTimer -= Time.deltaTime;
                
                if (red)
                {
                    lights1.color = new Color(1, lightsTimer * 2 * -1 + 1, lightsTimer * 2 * -1 + 1, 1);

                    lights2.color = new Color(1, lightsTimer * 2 * -1 + 1, lightsTimer * 2 * -1 + 1, 1);
                }
                else
                {
                    lights1.color = new Color(1, 1, lightsTimer * 2 * -1 + 1, 1);

                    lights2.color = new Color(1, 1, lightsTimer * 2 * -1 + 1, 1);
                }
            }
            else
            {
                // Resets to the 0.5 default and restores white so that the next flash starts from
                // a clean colour.
                lights = false;

                lightsTimer = 0.5f;

                lights1.color = Color.white;
                lights2.color = Color.white;
            }
        }
    }
}
