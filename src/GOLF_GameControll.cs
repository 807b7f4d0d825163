/*
 * Runs a multi-level minigolf round frame by frame. It reads aim angle and power from
 * GOLF_InputController to turn the arrow and putter, fires the ball when the ball flags a shot,
 * and puts the ball back after it goes out or comes to rest. ResetBall adds a stroke only when the
 * ball was hit, and the round ends as a loss once strokes pass the level's par while the ball is
 * not in the hole. Sinking the ball starts a one-second countdown, then EndLevel awards score,
 * advances currentLevel and calls LoadLevel to activate the next level and set its start point,
 * par and camera delay.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;

public class GOLF_GameControll : MonoBehaviour
{
    public List<GameObject> levels;
    public GOLF_InputController controll;
    public GOLF_BallController ball;
    public List<GOLF_CameraFollow> cams;
    public GameObject putter;
    public GameObject arrow;
    public GameObject arrowHead;
    public Text strokeText;
    public AudioSource ballSound;
    public AudioSource shootSound;
    public AudioSource crowdSound;
    public AudioClip strongShoot;
    public AudioClip mediumShoot;
    public AudioClip weakShoot;
    public AudioClip hitSand;
    public AudioClip hitLava;
    public AudioClip hitGround;
    public AudioClip hitWall;
    public AudioClip intoHole;
    public AudioClip applauseBig;
    public AudioClip applauseSmall;
    public AudioClip boo;

    /// <summary>
    /// Set in Update from the aim angle: true when aiming past 90 degrees (leftward), so the putter
    /// and its swing in Swipe are mirrored 180 degrees around Y.
    /// </summary>
    private bool isReversed = false;


    // stroke stuff
    // updates the hole counter display
    private int m_strokes;

    /// <summary>
    /// Each write also rewrites the counter text, with the shown count capped at par, so strokes 4
    /// on a par 3 hole still reads 3/3.
    /// </summary>
    private int strokes
    {
        set
        {
            m_strokes = value;

            strokeText.text = string.Format("{0}: {1}/{2}", strokesString, Mathf.Min(strokes, par), par);
        }
        get
        {
            return m_strokes;
        }
    }

    /// <summary>
    /// One-based: the active level object is levels[currentLevel - 1] and cams[currentLevel - 1]
    /// holds its camera.
    /// </summary>
    public int currentLevel;
    private int par;
    /// <summary>
    /// Countdowns in seconds, reduced by Time.deltaTime in Update and Swipe and restored to their
    /// start values in Start, ResetBall, EndLevel and Swipe.
    /// </summary>
    private float endLevelTimer;
    private float swipeTimer;
    private float isOutTimer;
    private float stopTimer;

    private string strokesString;
    private string holeInOneString;
    private string bonusString;

    private void Awake()
    {
        // get translations
        holeInOneString = TranslationManager.Instance.GetTranslation("golf", "hole_in_one");
        strokesString = TranslationManager.Instance.GetTranslation("golf", "strokes");
        bonusString = TranslationManager.Instance.GetTranslation("golf", "bonus");

        // Formatted with "+150" to match the 150 points EndLevel adds for a one-stroke hole; Awake
        // then appends it to the hole-in-one text after a newline so ShowText shows both lines.
        bonusString = TranslationManager.Instance.GetTranslationFormat("golf", "bonus", "+150");

        // combine bonus with holeInOneString
        holeInOneString = holeInOneString + "\n" + bonusString;
    }

    // Use this for initialization
    void Start()
    {
        // Registers each audio source with the current minigame under the Stop behaviour, so the
        // minigame handles them with that behaviour.
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(ballSound, Minigame.ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(shootSound, Minigame.ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(crowdSound, Minigame.ManagedItemBehaviour.Stop);

        // Temporary value; LoadLevel replaces startPos with the first level's position before the
        // ball is placed.
        ball.startPos = new Vector3(-650, 0, 0);

        strokes = 1;

        endLevelTimer = 1;
        isOutTimer = 1;
        swipeTimer = 0.5f;
        stopTimer = 0.3f;

        // Order matters: StopBall freezes the ball, LoadLevel activates level 1 and sets par and
        // start point, and ResetBall then places arrow and putter there without counting a stroke
        // because the ball is not yet hit.
        currentLevel = 1;
        StopBall();
        LoadLevel();
        ResetBall();
    }

    // Update is called once per frame
    void Update()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            // Arrow length follows power as 0.15 per unit, floored at 0.3: power 10 gives 1.5,
            // power 1 gives 0.15 raised to 0.3.
            arrow.transform.eulerAngles = new Vector3(0, 0, controll.angle);
            float scale = 1.5f * controll.power / 10f;

            if (scale < 0.3f)
            {
                scale = 0.3f;
            }

            Vector3 lScale = new Vector3(scale, 1.5f, 1);
            arrow.transform.localScale = lScale;

            // Moves the separate head onto the arrow's "end" child so it stays at the tip as the
            // arrow is scaled.
            arrowHead.transform.position = arrow.transform.FindChild("end").position;
            arrowHead.transform.eulerAngles = arrow.transform.eulerAngles;

            // With no power the arrow is pushed to the Background layer so it is drawn behind the
            // scene.
            if (controll.power == 0)
            {
                arrow.GetComponent<SpriteRenderer>().sortingLayerName = "Background";
                arrowHead.GetComponent<SpriteRenderer>().sortingLayerName = "Background";
            }
            else
            {
                arrow.GetComponent<SpriteRenderer>().sortingLayerName = "Foreground";
                arrowHead.GetComponent<SpriteRenderer>().sortingLayerName = "Foreground";
            }

            // Angles under 90 aim right and tilt the putter back by power times 5 degrees (power 4
            // gives -20); exactly 90 keeps the last pose, and during a swipe the swing in Swipe is
            // left alone.
            if (controll.angle < 90 && !controll.swipe)
            {
                putter.transform.eulerAngles = new Vector3(0, 0, -controll.power * 5);
                isReversed = false;
            }
            else if (controll.angle > 90 && !controll.swipe)
            {
                putter.transform.eulerAngles = new Vector3(0, 180, -controll.power * 5);
                isReversed = true;
            }

            // The ball sets shoot; Shoot applies the impulse and clears the flag so it fires once.
            if (ball.shoot)
            {
                Shoot();
            }

            // Two ways a shot finishes: out of bounds, or at rest after a hit and not in the hole.
            if (ball.isOut || (ball.stopped && ball.hitted && !ball.inHole))
            {
                if (ball.isOut)
                {
                    // An out ball waits isOutTimer (1 s) then goes back; StopBall skips saving its
                    // position while isOut, so it returns to the spot it was last shot from.
                    if (isOutTimer > 0)
                    {
                        isOutTimer -= Time.deltaTime;
                    }
                    else
                    {
                        StopBall();
                        ResetBall();
                    }
                }
                else
                {
                    // StopBall runs every frame here and saves the resting spot as the new start
                    // point; after 0.3 s ResetBall counts the stroke and brings the putter there.
                    StopBall();
                    if (stopTimer > 0)
                    {
                        stopTimer -= Time.deltaTime;
                    }
                    else
                    {
                        ResetBall();
                    }
                }
            }

            if (ball.inHole)
            {
                // endLevelTimer equals exactly 1 only on the first frame in the hole, since it
                // then counts down, so the applause starts once.
                if (endLevelTimer == 1)
                {
                    // strokes starts at 1 and only grows in ResetBall after a shot ends, so 1 here
                    // means the ball went in on the first shot.
                    if (strokes == 1)
                    {
                        IslandsManager.Instance.currentGameObject.ShowText(holeInOneString, Vector3.zero, 0.2f, Color.white, Vector3.one, Minigame.TextAnimType.Scale, Minigame.TextAnimType.Fade, null);

                        // crowd sound
                        crowdSound.clip = applauseBig;
                        crowdSound.Play();
                    }
                    else
                    {
                        // crowd sound
                        crowdSound.clip = applauseSmall;
                        crowdSound.Play();
                    }
                }
                if (endLevelTimer > 0)
                {
                    endLevelTimer -= Time.deltaTime;
                }
                else
                {
                    // EndLevel loads the next level and resets endLevelTimer to 1; ResetBall adds
                    // no stroke because hitted was cleared below on earlier frames.
                    EndLevel();
                    ResetBall();
                    ball.inHole = false;
                }
                // Clearing hitted on every frame in the hole keeps the at-rest branch above from
                // firing and keeps the final ResetBall from counting a stroke.
                ball.hitted = false;
            }

            if (controll.swipe)
            {
                Swipe();
            }

            // Checked every frame: on par 3, when the third shot comes to rest ResetBall raises
            // strokes to 4, and the game ends as a loss with the ball frozen.
            if (strokes > par && !ball.inHole)
            {
                IslandsManager.Instance.currentGameObject.EndGame(false);

                ball.GetComponent<Rigidbody2D>().isKinematic = true;
            }

            // While levelStart is set (LoadLevel sets it), arrow, head and putter stay hidden.
            if (controll.levelStart)
            {
                arrow.GetComponent<SpriteRenderer>().enabled = false;
                arrowHead.GetComponent<SpriteRenderer>().enabled = false;
                putter.GetComponent<SpriteRenderer>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Clears every aiming flag in GOLF_InputController and flattens the arrow to zero length
    /// before hiding it, so no aim state is left over.
    /// </summary>
    private void PauseGame()
    {
        controll.swipe = false;
        controll.touchPanel.SetActive(false);
        controll.shootStarted = false;
        controll.isControll = false;

        // controll arrow
        controll.angle = 0;
        controll.power = 0f;
        putter.transform.eulerAngles = new Vector3(0, 0, 0);
        arrow.GetComponent<SpriteRenderer>().sortingLayerName = "Background";
        arrowHead.GetComponent<SpriteRenderer>().sortingLayerName = "Background";
        arrow.transform.eulerAngles = new Vector3(0, 0, 0);
        Vector3 lScale = new Vector3(0, 1.5f, 1);
        arrow.transform.localScale = lScale;
        arrowHead.transform.position = arrow.transform.FindChild("end").position;
        arrowHead.transform.eulerAngles = arrow.transform.eulerAngles;

        arrow.GetComponent<SpriteRenderer>().enabled = false;
        arrowHead.GetComponent<SpriteRenderer>().enabled = false;
    }

    /// <summary>
    /// EndLevel runs first and loads the next level, so the object to hide is at currentLevel - 1,
    /// or at currentLevel - 2 once currentLevel is held at 9; the score it awards is then wiped by
    /// SetScore(0).
    /// </summary>
    private void RestartGame()
    {
        EndLevel();

        if (currentLevel < 9)
        {
            levels[currentLevel - 1].SetActive(false);
        }
        else
        {
            levels[currentLevel - 2].SetActive(false);
        }
        currentLevel = 1;
        StopBall();
        LoadLevel();
        ResetBall();

        IslandsManager.Instance.currentGameObject.SetScore(0);
        strokes = 1;
    }

    /// <summary>
    /// currentLevel stops at 9; with 8 levels, finishing level 8 gives 9 - 1 &gt;= 8, so the last
    /// hole pays 500 and ends the game with the ball frozen.
    /// </summary>
    private void EndLevel()
    {
        if (currentLevel < 9)
        {
            currentLevel++;
        }
        if (currentLevel - 1 >= levels.Count)
        {
            IslandsManager.Instance.currentGameObject.ChangeScore(500);
            IslandsManager.Instance.currentGameObject.EndGame(false);
            ball.GetComponent<Rigidbody2D>().isKinematic = true;
        }
        else
        {
            // Hides the level just finished, now at index currentLevel - 2, before LoadLevel shows
            // the next one.
            if (currentLevel > 1 && currentLevel - 1 < levels.Count)
            {
                levels[currentLevel - 2].SetActive(false);
            }

            IslandsManager.Instance.currentGameObject.ChangeScore(500);
            if (strokes == 1)
            {
                IslandsManager.Instance.currentGameObject.ChangeScore(150);
            }

            LoadLevel();
            endLevelTimer = 1;
        }
    }

    /// <summary>
    /// Draws a 200 by 200 button in the top-left corner that calls EndLevel to jump to the next
    /// level.
    /// </summary>
    void OnGui()
    {
        if (GUI.Button(new Rect(0, 0, 200, 200), "EndLevel"))
        {
            EndLevel();
        }
    }

    /// <summary>
    /// Shows the level object, then sets start point, par and camera delay for levels 1 to 8; any
    /// other level number keeps the previous values.
    /// </summary>
    private void LoadLevel()
    {
        levels[currentLevel - 1].SetActive(true);

        switch (currentLevel)
        {
            case 1:
                ball.startPos = new Vector3(-650, -5, 0);
                par = 3;
                cams[0].startTime = 1.5f;
                break;
            case 2:
                ball.startPos = new Vector3(440, -240, 0);
                par = 5;
                cams[1].startTime = 1.5f;
                break;
            case 3:
                ball.startPos = new Vector3(-800, 16, 0);
                par = 5;
                cams[2].startTime = 1.5f;
                break;
            case 4:
                ball.startPos = new Vector3(-520, -420, 0);
                par = 7;
                cams[3].startTime = 1.5f;
                break;
            case 5:
                ball.startPos = new Vector3(470, -1380, 0);
                par = 15;
                cams[4].startTime = 2f;
                break;
            case 6:
                ball.startPos = new Vector3(-2550, -333, 0);
                par = 7;
                cams[5].startTime = 2f;
                break;
            case 7:
                ball.startPos = new Vector3(-100, -385, 0);
                par = 15;
                cams[6].startTime = 1.5f;
                break;
            case 8:
                ball.startPos = new Vector3(500, 1250, 0);
                par = 15;
                cams[7].startTime = 2f;
                break;
        }

        controll.levelStart = true;

        // The ball is zeroed, moved to the start and made kinematic so it waits still until Shoot
        // releases it.
        ball.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        ball.GetComponent<Rigidbody2D>().angularVelocity = 0;
        ball.transform.position = ball.startPos;
        ball.GetComponent<Rigidbody2D>().isKinematic = true;

        ball.GetComponent<SpriteRenderer>().sortingLayerName = "Foreground";
        ball.transform.FindChild("onBallShadow").GetComponent<SpriteRenderer>().sortingLayerName = "Foreground";

        controll.shootStarted = false;
        ball.stopped = true;

        // Each level's stroke count starts again at 1 and the counter text shows the new par.
        strokes = 1;
    }

    /// <summary>
    /// Called every frame while swipe is set. Power is raised to at least 1, and the putter eases
    /// toward +power times 5 degrees, the mirror of the aim tilt, with Lerp weight swipeTimer that
    /// shrinks from 0.5; after 0.5 s power and swipe are cleared and the timer restored.
    /// </summary>
    public void Swipe()
    {
        if (controll.power < 1)
        {
            controll.power = 1f;
        }

        if (swipeTimer > 0)
        {
            swipeTimer -= Time.deltaTime;
        }
        else
        {
            controll.power = 0f;
            controll.swipe = false;
            swipeTimer = 0.5f;
        }

        if (!isReversed)
        {
            putter.transform.rotation = Quaternion.Lerp(putter.transform.rotation, Quaternion.Euler(new Vector3(0, 0, controll.power * 5)), swipeTimer);
        }
        else
        {
            putter.transform.rotation = Quaternion.Lerp(putter.transform.rotation, Quaternion.Euler(new Vector3(0, 180, controll.power * 5)), swipeTimer);
        }
    }

    /// <summary>
    /// Impulse is the unit shootDirection times 65 times power, so power 4 gives magnitude 260.
    /// </summary>
    private void Shoot()
    {
        ball.stopped = false;
        ball.GetComponent<Rigidbody2D>().isKinematic = false;
        // The putter collider is turned off so the putter cannot touch the ball during the shot;
        // ResetBall turns it back on.
        putter.GetComponent<BoxCollider2D>().enabled = false;
        ball.GetComponent<Rigidbody2D>().AddForce(controll.shootDirection * 65 * controll.power, ForceMode2D.Impulse);
        arrow.GetComponent<SpriteRenderer>().enabled = false;
        arrowHead.GetComponent<SpriteRenderer>().enabled = false;
        ball.hitted = true;
        ball.shoot = false;
        putter.GetComponent<SpriteRenderer>().enabled = false;

        // shoot sound
        if (controll.power > 5)
        {
            shootSound.clip = strongShoot;
        }
        else if (controll.power > 2)
        {
            shootSound.clip = mediumShoot;
        }
        else
        {
            shootSound.clip = weakShoot;
        }
        shootSound.Play();
    }

    /// <summary>
    /// Counts the finished shot, then moves the ball, arrow and putter (305 units above the ball)
    /// to startPos only while strokes are within par; past par the ball stays where it is and
    /// Update ends the game.
    /// </summary>
    private void ResetBall()
    {
        if (ball.hitted)
        {
            strokes++;
        }

        if (strokes <= par)
        {
            arrow.transform.position = ball.startPos;
            putter.transform.position = new Vector2(ball.startPos.x, ball.startPos.y + 305);
            putter.transform.eulerAngles = Vector3.zero;

            arrow.GetComponent<SpriteRenderer>().enabled = true;
            arrowHead.GetComponent<SpriteRenderer>().enabled = true;
            putter.GetComponent<BoxCollider2D>().enabled = true;
            putter.GetComponent<SpriteRenderer>().enabled = true;

            ball.transform.position = ball.startPos;
        }

        ball.GetComponent<SpriteRenderer>().sortingLayerName = "Foreground";
        ball.transform.FindChild("onBallShadow").GetComponent<SpriteRenderer>().sortingLayerName = "Foreground";

        // Clears the shot flags and restores the out and stop countdowns so the next shot starts
        // fresh.
        ball.isOut = false;
        ball.hitted = false;
        controll.shootStarted = false;
        ball.castShadow = true;
        isOutTimer = 1;
        stopTimer = 0.3f;
    }

    /// <summary>
    /// Within par, freezes the ball and stores its spot as the next start point unless it is out,
    /// and clears its saved pause velocities; stopped is set in every case.
    /// </summary>
    private void StopBall()
    {
        if (strokes <= par)
        {
            if (!ball.isOut)
            {
                ball.startPos = ball.transform.position;
            }
            ball.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            ball.GetComponent<Rigidbody2D>().angularVelocity = 0;
            ball.GetComponent<Rigidbody2D>().isKinematic = true;

            ball.pauseAngularVelocity = 0;
            ball.pauseVelocity = Vector3.zero;
        }

        ball.stopped = true;
    }
}
