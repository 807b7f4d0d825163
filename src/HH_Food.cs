/*
 * Drives one piece of pooled food thrown toward the hydra. HH_GameManager spawns it and calls
 * InitData, which places it at a start point, picks its sprite, speed, mass and gravity from the
 * star rating, and launches it. Its trigger contacts then decide what happens to it: a tapped
 * tongue eats it for points or sickness, water sinks it, and an "end" trigger disables it. Update
 * freezes the body while the game is paused and runs the short countdown that disables eaten food.
 * The food writes back into the manager's foodMidExsist flag, spawn interval, extra-spawn cap and
 * lives.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class HH_Food : MonoBehaviour
{
    /// <summary>
    /// bubbles and waterUp are particle objects kept as children while the food flies, then moved
    /// under "game" on a splash so they keep playing where it hit the water.
    /// </summary>
    public GameObject bubbles;
    public GameObject waterUp;
    public Sprite good;
    public Sprite bad;

    private HH_GameManager gameManager;
    private List<GameObject> side;

    private Animator animHydra;
    private float velX;
    private float velY;
    /// <summary>
    /// Seconds left before eaten food is disabled; -10 means no countdown is running.
    /// </summary>
    private float deactivateTime;
    /// <summary>
    /// True for the good sprite (id 0); decides whether the tongue scores or sickens, and whether
    /// water costs a life.
    /// </summary>
    private bool goodToEat;

    /// <summary>
    /// Set while the game is not running, so Update restores velocityLast only once on resume.
    /// </summary>
    private bool pause;
    /// <summary>
    /// Set once the food is eaten, so the Stay and Exit callbacks do not process the same catch
    /// again.
    /// </summary>
    private bool triggerStay;
    private int idScore;
    /// <summary>
    /// Start point index 0, 1 or 2; index 0 is the one tracked by the manager's foodMidExsist flag.
    /// </summary>
    private int idStart;
    private Vector2 velocityLast;
    private string scoreText;

    void Start ()
    {
        
    }

    void Update ()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            // The countdown only runs while deactivateTime is above the -10 sentinel; the sentinel
            // is restored before disabling, so DeactivateFood fires once.
            if (deactivateTime > -10f)
            {
                if (deactivateTime > 0)
                {
                    deactivateTime -= Time.deltaTime;
                }
                else
                {
                    deactivateTime = -10f;
                    DeactivateFood();
                }
            }

            // On resume the body is made dynamic again and given back the velocity saved when it
            // froze.
            if (pause)
            {
                GetComponent<Rigidbody2D>().isKinematic = false;
                GetComponent<Rigidbody2D>().velocity = velocityLast;
                pause = false;
            }
        }
        else if (!pause && gameObject.activeSelf)
        {
            // Freezing happens once per pause and only for active food; velocity is saved before
            // the body is made kinematic and stopped.
            pause = true;
            velocityLast = GetComponent<Rigidbody2D>().velocity;
            GetComponent<Rigidbody2D>().isKinematic = true;
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        }
    }

    /// <summary>
    /// Must run after each pool spawn because it resets every per-flight field; id 0 gives good
    /// food, idSide 0 uses the left points, and idStartPoint indexes the point list and sets the
    /// speed.
    /// </summary>
    internal void InitData(int id, int idSide, int idStartPoint)
    {
        // The manager is looked up by name each time, so a scene object called "game" must carry
        // HH_GameManager.
        gameManager = GameObject.Find("game").GetComponent<HH_GameManager>();
        deactivateTime = -10f;

        pause = false;
        triggerStay = false;
        idStart = idStartPoint;

        if (id == 0)
        {
            GetComponent<SpriteRenderer>().sprite = good;
            goodToEat = true;
        }
        else
        {
            GetComponent<SpriteRenderer>().sprite = bad;
            goodToEat = false;
        }

        // Base horizontal speed rises with the start point index (240, 400, 470), and the last
        // point gets a lighter body.
        if (idStartPoint == 0)
        {
            velX = 240;
            idScore = 0;
            GetComponent<Rigidbody2D>().mass = 1;
        }
        else if (idStartPoint == 1)
        {
            velX = 400f;
            idScore = 1;
            GetComponent<Rigidbody2D>().mass = 1f;
        }
        else
        {
            velX = 470f;
            idScore = 2;
            GetComponent<Rigidbody2D>().mass = 0.8f;
        }

        // At 1.75 stars or less, every point loses 90 and point 0 loses a further 40, so point 0
        // goes from 240 to 110 and point 2 from 470 to 380. Above that rating only point 0 is
        // slowed, to 160.
        if (IslandsManager.Instance.currentGameObject.GetStars() <= 1.75f)
        {
            velX -= 90f;

            if (idStartPoint == 0)
            {
                velX -= 40f;
            }
        }
        else if (idStartPoint == 0)
        {
            velX -= 80f;
        }

        // Right-side food starts from rightPoints with its speed negated, giving a negative x
        // velocity; left-side food keeps a positive one.
        if (idSide == 0)
        {
            side = gameManager.leftPoints;
        }
        else
        {
            side = gameManager.rightPoints;
            velX = -velX;
        }

        velY = 0f;
        transform.position = side[idStartPoint].transform.position;

        GetComponent<Rigidbody2D>().isKinematic = false;
        GetComponent<Rigidbody2D>().velocity = new Vector2(velX, velY);

        animHydra = GameObject.Find("body").GetComponent<Animator>();
        // Restores the sorting order and full opacity, undoing the sunk look a previous water
        // contact may have left on this reused object.
        GetComponent<SpriteRenderer>().sortingOrder = 10;
        GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);

        //bubbles
        bubbles.GetComponent<ParticleSystem>().Stop();
        // Particles detached on an earlier splash are stopped and reattached at the food's
        // position, so they travel with it again.
        bubbles.transform.SetParent(transform, true);
        bubbles.transform.position = transform.position;
        //up
        waterUp.GetComponent<ParticleSystem>().Stop();
        waterUp.transform.SetParent(transform, true);
        waterUp.transform.position = transform.position;

        // Higher ratings make food fall faster: gravity 0.9 instead of 0.6.
        if (IslandsManager.Instance.currentGameObject.GetStars() > 1.75f)
        {
            GetComponent<Rigidbody2D>().gravityScale = 0.9f;
        }
        else
        {
            GetComponent<Rigidbody2D>().gravityScale = 0.6f;
        }

        transform.localScale = Vector3.one;
        // The integer Random.Range gives a starting tilt from -20 to 19 degrees.
        transform.eulerAngles = new Vector3(0f, 0f, Random.Range(-20, 20));
    }

    /// <summary>
    /// Food that was already touching a tongue before its head was tapped is retried every physics
    /// step until the tap flag is set; triggerStay stops retries after a catch.
    /// </summary>
    void OnTriggerStay2D(Collider2D col)
    {
        if (col.name.Contains("tongue") && !triggerStay)
        {
            OnTriggerEnter2D(col);
        }
    }

    /// <summary>
    /// Leaving the tongue gives one last catch attempt under the same rule.
    /// </summary>
    void OnTriggerExit2D(Collider2D col)
    {
        if (col.name.Contains("tongue") && !triggerStay)
        {
            OnTriggerEnter2D(col);
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        // The end trigger removes missed food; clearing the flag for point 0 lets the manager
        // place food there again.
        if (col.name.Contains("end"))
        {
            if (idStart == 0)
            {
                gameManager.foodMidExsist = false;
            }

            gameObject.SetActive(false);
        }
        else if (col.name.Contains("tongue"))
        {
            // A catch counts only when the tongue's parent name (Left, Mid or Right) matches a
            // head whose tap flag is set on the hydra.
            if ((col.transform.parent.name.Contains("Left") && gameManager.hydra.tapLeft) || (col.transform.parent.name.Contains("Mid") && gameManager.hydra.tapMid) || (col.transform.parent.name.Contains("Right") && gameManager.hydra.tapRight))
            {
                triggerStay = true;
                // The 0.2 s shrink tween and the 0.2 s deactivateTime match, so the food
                // disappears as the tween ends.
                transform.DOScale(Vector3.zero, 0.2f);

                if (!col.transform.GetChild(0).GetComponent<ParticleSystem>().isPlaying)
                {
                    col.transform.GetChild(0).GetComponent<ParticleSystem>().Play();
                }

                deactivateTime = 0.2f;

                if (goodToEat)
                {
                    if (IslandsManager.Instance.currentGameObject.GetStars() < 0.7f)
                    {
                        scoreText = "+" + 60;
                        IslandsManager.Instance.currentGameObject.ChangeScore(60);
                    }
                    else
                    {
                        scoreText = "+" + 60;
                        IslandsManager.Instance.currentGameObject.ChangeScore(60);
                    }

                    col.GetComponent<AudioSource>().Play();
                    // The score popup is the head's "text" child, restarted at its "textPoint". It
                    // scales from 0 to 1 and back over two 0.5 s yoyo loops while rising 100 units
                    // over 1 s. DOKill first drops any popup still running.
                    Transform tex = col.transform.parent.FindChild("text");
                    tex.GetComponent<TextMesh>().text = scoreText;
                    tex.gameObject.SetActive(true);
                    tex.transform.DOKill();
                    tex.transform.position = col.transform.parent.FindChild("textPoint").transform.position;
                    tex.transform.localScale = Vector2.zero;
                    tex.transform.DOScale(Vector2.one, 0.5f).SetLoops(2, LoopType.Yoyo);
                    tex.transform.DOMoveY(tex.transform.position.y + 100, 1f);

                    // Each good catch shortens the manager's spawn interval by 0.0085 s while it
                    // is above 0.1. For example, 1.5 s falls to about 1.16 s after 40 catches.
                    if (gameManager.timeToSpawn > 0.1f)
                    {
                        gameManager.timeToSpawn -= 0.0085f;
                    }

                    if (velY > -70)
                    {
                        velY -= 2;
                    }

                    // Above 0.75 stars the middle head wakes once and the spawn weights shift.
                    // Between 0.3 and 0.75 stars each catch raises the extra-spawn cap, up to 2.
                    if (IslandsManager.Instance.currentGameObject.GetStars() > 0.75f)
                    {
                        if (!gameManager.hydra.wakeUpHead)
                        {
                            gameManager.hydra.wakeUpHead = true;
                            gameManager.hydra.WakeUpMidHead();
                        }

                        // Each catch raises the cap by one, up to 3 above 1.3 stars and up to 4
                        // above 2.3 stars. At 2.5 stars the cap goes from 1 to 2 to 3 through the
                        // first branch, then reaches 4 on the third catch through the second.
                        if (IslandsManager.Instance.currentGameObject.GetStars() > 1.3f && gameManager.maxAddSpawnerCount < 3f)
                        {
                            gameManager.maxAddSpawnerCount += 1f;
                        }
                        else if (IslandsManager.Instance.currentGameObject.GetStars() > 2.3f && gameManager.maxAddSpawnerCount < 4f)
                        {
                            gameManager.maxAddSpawnerCount += 1f;
                        }

                        gameManager.ChangePropability();
                    }
                    else if (IslandsManager.Instance.currentGameObject.GetStars() > 0.3 && gameManager.maxAddSpawnerCount < 2f)
                    {
                        gameManager.maxAddSpawnerCount += 1f;
                    }
                }
                else
                {
                    // Bad food plays "sick" on the Animator layer named after the head plus
                    // "Sick", then sets layer 7, 8 or 9 to full weight for Left, Mid or any other
                    // head. A sick timer and a lost life follow.
                    animHydra.Play("sick", animHydra.GetLayerIndex(col.transform.parent.name + "Sick"));
                    gameManager.hydra.audio.PlayOneShot(gameManager.hydra.barf);

                    if (col.transform.parent.name.Contains("Left"))
                    {
                        animHydra.SetLayerWeight(7, 1);
                    }
                    else if (col.transform.parent.name.Contains("Mid"))
                    {
                        animHydra.SetLayerWeight(8, 1);
                    }
                    else
                    {
                        animHydra.SetLayerWeight(9, 1);
                    }

                    gameManager.hydra.sickTimer = 1f;

                    gameManager.SetLifes(0);
                }
            }
        }
        else if (col.name.Contains("woda"))
        {
            // Good food reaching water costs a life. The broken heart appears at the splash point
            // and fades over 2 s while rising to a third of the orthographic size above the camera
            // centre. Bad food sinks without penalty.
            if (goodToEat)
            {
                gameManager.SetLifes(0);

                gameManager.heartBroken.transform.DOKill();
                gameManager.heartBroken.GetComponent<SpriteRenderer>().DOKill();
                gameManager.heartBroken.transform.position = transform.position;
                gameManager.heartBroken.GetComponent<SpriteRenderer>().color = new Color(0.3f, 0.05f, 0.9f, 1f);
                gameManager.heartBroken.GetComponent<SpriteRenderer>().DOFade(0f, 2f);
                gameManager.heartBroken.transform.DOMoveY(Camera.main.transform.position.y + (Camera.main.orthographicSize / 3f), 2f);
            }

            // Sinking look: the food is drawn behind (order 3) and tinted blue. It drifts 60
            // sideways in its old direction and 70 down, with tiny mass and gravity so it settles
            // slowly.
            GetComponent<SpriteRenderer>().sortingOrder = 3;
            GetComponent<SpriteRenderer>().color = new Color(0.45f, 0.6f, 0.95f, 1f);

            if (GetComponent<Rigidbody2D>().velocity.x > 0)
            {
                GetComponent<Rigidbody2D>().velocity = new Vector2(60, -70f);
            }
            else
            {
                GetComponent<Rigidbody2D>().velocity = new Vector2(-60, -70);
            }

            GetComponent<Rigidbody2D>().mass = 0.01f;
            GetComponent<Rigidbody2D>().gravityScale = 0.05f;

            //bubbles
            bubbles.GetComponent<ParticleSystem>().Play();
            // The splash particles move under "game", so they stay and play where the food entered
            // the water.
            bubbles.transform.SetParent(GameObject.Find("game").transform);
            //up
            waterUp.GetComponent<ParticleSystem>().Play();
            waterUp.transform.SetParent(GameObject.Find("game").transform);

            GetComponent<AudioSource>().Play();
        }
    }

    /// <summary>
    /// Same cleanup as the end trigger, used once the eat countdown finishes.
    /// </summary>
    void DeactivateFood()
    {
        if (idStart == 0)
        {
            gameManager.foodMidExsist = false;
        }

        gameObject.SetActive(false);
    }
}
