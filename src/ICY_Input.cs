/*
 * Turns touches into horizontal movement for the fox. TouchManager runs each Update and tracks
 * active finger ids. It sets movingLeft or movingRight from the screen half of the newest finger,
 * or it starts the game on a tap before the game has begun. FixedUpdate reads those flags and
 * writes the Rigidbody2D velocity, easing in from the velocity captured after SetInteria.
 * OnPointerUp and Reset clear the flags from outside, and either start path sets fade for
 * FadeButtons.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ICY_Input : MonoBehaviour
{
    public ICY_Fox fox;

    public UnityEngine.UI.Image right;
    public UnityEngine.UI.Image left;
    public bool fade = false;
    /// <summary>
    /// Seconds left in the button fade; FadeButtons divides it by 5 to get alpha, so the buttons go
    /// from opaque to clear.
    /// </summary>
    public float fadeTimer = 5;

    public float Interia = 0.1f;
    private float interiaStart = 0.1f;
    private float inertiaTimer;
    private Rigidbody2D foxRigidbody;

    /// <summary>
    /// Both rects are rebuilt from the current screen size before each touch check.
    /// </summary>
    private Rect leftRect = new Rect(0, 0, Screen.width / 2, Screen.height);
    private Rect rightRect = new Rect(Screen.width / 2, 0, Screen.width / 2, Screen.height);
    private List<int> touchesIDQueue = new List<int>();
    /// <summary>
    /// Set by SetInteria and read by the next FixedUpdate, so the velocity snapshot and timer reset
    /// happen inside the physics step.
    /// </summary>
    private bool setupInteria = false;
    public bool movingLeft;
    public bool movingRight;
    private Vector2 startVelocity = Vector2.zero;

    void Awake()
    {
        foxRigidbody = fox.GetComponent<Rigidbody2D>();
    }
    void FixedUpdate()
    {
        if (!IslandsManager.Instance.currentGameObject.isRunning)
            return;
        if (setupInteria)
        {
            inertiaTimer = interiaStart;
            startVelocity = foxRigidbody.velocity;
            setupInteria = false;
        }
        if (!fox.onWall && !fox.game.jetpackFlying)
        {
            if (movingLeft && !fox.leftBorder)
            {
                // The lerp weight is inertiaTimer / interiaStart, so the first step keeps
                // startVelocity's x and later steps approach -900. With interiaStart 0.1, a 0.02
                // step and a start x of 0, x goes 0, -180, -360, -540, -720, -900.
                foxRigidbody.velocity = Vector2.Lerp(new Vector2(-900, foxRigidbody.velocity.y), startVelocity.SetY(foxRigidbody.velocity.y), inertiaTimer / interiaStart);
                fox.transform.eulerAngles = new Vector3(0, 180, 0);
            }

            else if (movingRight && !fox.rightBorder)
            {
                foxRigidbody.velocity = Vector2.Lerp(new Vector2(900, foxRigidbody.velocity.y), startVelocity.SetY(foxRigidbody.velocity.y), inertiaTimer / interiaStart);
                fox.transform.eulerAngles = new Vector3(0, 0, 0);
            }
        }
        // Clamped at 0, so once the ease-in is over the full ±900 is used; Reset zeroing the timer
        // skips the ease-in the same way.
        inertiaTimer = Mathf.Max(inertiaTimer - Time.fixedDeltaTime, 0);
        FadeButtons();
    }
    void Update()
    {
        TouchManager();
    }
   
    /// <summary>
    /// While running with no pause popup, a release stops horizontal motion and keeps vertical
    /// speed. Otherwise, outside the tutorial, a release starts the game without the jump that
    /// TouchManager adds.
    /// </summary>
    public void OnPointerUp()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning && !IslandsManager.Instance.currentGameObject.pausePopup.activeSelf)
        {
            fox.GetComponent<Rigidbody2D>().velocity = new Vector2(0, fox.GetComponent<Rigidbody2D>().velocity.y);
            movingRight = false;
            movingLeft = false;
        }
        else if (!IslandsManager.Instance.currentGameObject.isPlayingTutorial && !IslandsManager.Instance.currentGameObject.pausePopup.activeSelf)
        {
            IslandsManager.Instance.currentGameObject.StartGame();
            fox.GetComponent<Rigidbody2D>().isKinematic = false;
            fox.GetComponent<Animator>().enabled = true;
            fade = true;
        }
    }

    private void FadeButtons()
    {
        if (fade)
        {
            if (fadeTimer > 0)
            {
                fadeTimer -= Time.deltaTime;
                right.color = new Color(1, 1, 1, fadeTimer / 5);
                left.color = new Color(1, 1, 1, fadeTimer / 5);
            }
            else
            {
                fade = false;
                fadeTimer = 5;
                right.color = new Color(1, 1, 1, 0);
                left.color = new Color(1, 1, 1, 0);
            }

        }
    }
    public void Reset()
    {
        touchesIDQueue.Clear();
        movingRight = false;
        movingLeft = false;
        inertiaTimer = 0;
    }
    public void SetInteria()
    {
        SetInteria(Interia);
    }
    public void SetInteria(float time)
    {
        interiaStart = time;
        setupInteria = true;
    }
    void TouchManager()
    {
        Touch[] currentTouches = TouchCreator.GetMultiplatformTouches().ToArray();
        leftRect = new Rect(0, 0, Screen.width / 2, Screen.height);
        rightRect = new Rect(Screen.width / 2, 0, Screen.width / 2, Screen.height);
        // With no touches nothing changes here, so the movement flags persist until a touch ends
        // or OnPointerUp or Reset clears them.
        if (currentTouches.Length > 0 && !IslandsManager.Instance.currentGameObject.IsOverPauseButton())
        {
            if (IslandsManager.Instance.currentGameObject.isGameStarted && !IslandsManager.Instance.currentGameObject.isPlayingTutorial && !IslandsManager.Instance.currentGameObject.isGamePaused)
            {
                foreach (Touch touch in currentTouches)
                {
                    // Ids are appended in first-seen order, so the last entry is the newest finger
                    // still down; a finger that ends is removed in that same frame.
                    if (!touchesIDQueue.Contains(touch.fingerId))
                        touchesIDQueue.Add(touch.fingerId);
                    if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                        touchesIDQueue.Remove(touch.fingerId);
                }
                if (Input.touchCount < touchesIDQueue.Count)
                {
                    // Drops ids with no matching touch: FirstOrDefault then returns the default
                    // Touch, which IsDefault is asked to detect.
                    touchesIDQueue.RemoveAll(touch => currentTouches.FirstOrDefault(t => t.fingerId == touch).IsDefault());
                }
                if (touchesIDQueue.Count > 0)
                {
                    // Only the newest finger steers: hold left, press right and the fox moves
                    // right; lift the right finger and the left one steers again.
                    var touch = currentTouches.FirstOrDefault(t => t.fingerId == touchesIDQueue.Last());
                    if (touch.phase == TouchPhase.Began)
                        SetInteria();
                    if (leftRect.Contains(touch.position))
                    {
                        movingLeft = true;
                        movingRight = false;
                    }
                    else if (rightRect.Contains(touch.position))
                    {
                        movingLeft = false;
                        movingRight = true;
                    }
                }
                else
                {
                    // The list empties when the last finger's Ended or Canceled phase arrives,
                    // which stops horizontal motion at once.
                    fox.GetComponent<Rigidbody2D>().velocity = new Vector2(0, fox.GetComponent<Rigidbody2D>().velocity.y);
                    movingRight = false;
                    movingLeft = false;
                }

            }
            else if (!IslandsManager.Instance.currentGameObject.isPlayingTutorial && !IslandsManager.Instance.currentGameObject.isGamePaused)
            {

                foreach (Touch touch in currentTouches)
                {
                    if (touch.phase == TouchPhase.Began)
                    {
                        // Before the start, a press launches only with exactly zero vertical
                        // velocity and no jetpack flight. It then enables physics and animation,
                        // begins the fade and jumps.
                        if (fox.GetComponent<Rigidbody2D>().velocity.y == 0 && !fox.game.jetpackFlying)
                        {
                            IslandsManager.Instance.currentGameObject.StartGame();
                            fox.GetComponent<Rigidbody2D>().isKinematic = false;
                            fox.GetComponent<Animator>().enabled = true;
                            fade = true;
                            fox.Jump();
                        }
                    }
                }
            }
        }
    }

}
