/*
 * Reads the last touch from the current minigame's input module and turns swipes into viking
 * moves. Until started is set, touches go to TapToStart: the press starts the game, and only the
 * release sets started, so the starting tap is not read as a swipe. After that, TouchManager sends
 * a direction each time a drag covers 300 world units, and once more on release; Reset returns to
 * the tap-to-start state.
 */
using UnityEngine;

public class RUN_Input : MonoBehaviour
{
    public RUN_Viking viking;
    bool started = false;

    Vector3 startPos = Vector3.zero;
    Vector3 endPos = Vector3.zero;

    // Use this for initialization
    void Start()
    {
        IslandsManager.Instance.currentGameObject.InitInputModule();
    }

    // Update is called once per frame
    void Update()
    {
        // Touches are ignored while paused or during the tutorial. Swipes also need the game to be
        // started and running; otherwise the touch counts as a tap to start.
        if (IslandsManager.Instance.currentGameObject.Input.touchCount > 0 && !IslandsManager.Instance.currentGameObject.isGamePaused && !IslandsManager.Instance.currentGameObject.isPlayingTutorial)
        {           
            if (started && IslandsManager.Instance.currentGameObject.isGameStarted && IslandsManager.Instance.currentGameObject.isRunning)
            {
                TouchManager();
            }
            else
            {
                TapToStart();
            }
        }
    }

    void TouchManager()
    {            
        Touch touch = IslandsManager.Instance.currentGameObject.Input.GetLastTouch();

        if (!IslandsManager.Instance.currentGameObject.IsOverPauseButton()) {
            if (touch.phase == TouchPhase.Began)
            {
                // Start point for both the drag distance and the release direction.
                startPos = Camera.main.ScreenToWorldPoint(touch.position);

            }
            else if (touch.phase == TouchPhase.Moved)
            {
                endPos = Camera.main.ScreenToWorldPoint(touch.position);
                float distance = Vector2.Distance(startPos, endPos);
                // For example, a drag from (0, 0) to (250, 200) covers about 320 units; x
                // dominates, so the viking moves right. Moving startPos to endPos makes a
                // continued drag trigger another move after each further 300 units.
                if (distance >= 300)
                {
                    Vector3 direction = endPos - startPos;

                    if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
                    {
                        // Horizontal Movement
                        if (direction.x > 0)
                        {
                            // right
                            viking.SetTargetPos("right");
                        }
                        else
                        {
                            // left
                            viking.SetTargetPos("left");
                        }
                    }
                    else
                    {
                        // Vertical Movement
                        if (direction.y > 0)
                        {
                            // up
                            viking.SetTargetPos("up");
                        }
                        else
                        {
                            // down
                            viking.SetTargetPos("down");
                        }
                    }
                    startPos = endPos;
                }

            }
            else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                endPos = Camera.main.ScreenToWorldPoint(touch.position);

                // On release a direction is sent whatever the distance. Ties, including no
                // movement at all, go to the vertical branch, and a y of 0 gives "down".
                Vector3 direction = endPos - startPos;

                if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
                {
                    // Horizontal Movement
                    if (direction.x > 0)
                    {
                        // right
                        viking.SetTargetPos("right");
                    }
                    else
                    {
                        // left
                        viking.SetTargetPos("left");
                    }
                }
                else
                {
                    // Vertical Movement
                    if (direction.y > 0)
                    {
                        // up
                        viking.SetTargetPos("up");
                    }
                    else
                    {
                        // down
                        viking.SetTargetPos("down");
                    }
                }
            }
        }
    }

    void TapToStart()
    {
        Touch touch = IslandsManager.Instance.currentGameObject.Input.GetLastTouch();

        if (touch.phase == TouchPhase.Began)
        {
            IslandsManager.Instance.currentGameObject.StartGame();
        }
        else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
        {
            started = true;
        }
    }

    /// <summary>
    /// Sends the next touch back through TapToStart.
    /// </summary>
    public void Reset()
    {
        started = false;
    }
}
