/*
 * Turns presses and drags on the input area into the shootDirection, power and angle that
 * GOLF_GameControll reads each frame. OnMouseDown opens a touch panel at the press point held
 * inside the screen margins, OnMouseDrag measures the pull from that panel to the pointer, and
 * OnMouseUp sets swipe to start the game's swing. isControll marks an aim in progress and
 * shootStarted a released aim.
 */
using UnityEngine;

public class GOLF_InputController : MonoBehaviour
{
    public Minigame minigame; // minigame instance this script belongs to

    public GameObject touchPanel;
    public Vector2 shootDirection;
    public float power;
    public float angle;
    public bool swipe;
    public bool shootStarted;
    public GOLF_BallController ball;
    public GOLF_CameraMove move;
    public bool isControll;
    public bool levelStart = true;

    /// <summary>
    /// Upper bound for power, set to 10 in Start.
    /// </summary>
    private float maxPower;

    private Vector3 min;
    private Vector3 max;
    private Vector3 screen;

    // Use this for initialization
    void Start()
    {
        // The minigame is made at run time by the scene's loader, so no inspector can point at it.
        minigame = IslandsManager.Instance.currentGameObject;
        shootDirection = Vector2.right;
        power = 0;
        angle = 0;
        maxPower = 10;
        swipe = false;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Aiming may only begin while the game runs, no level intro or camera move is on, and no
    /// tutorial plays.
    /// </summary>
    public void OnMouseDown()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning && !levelStart && !move.cameraMoving && !IslandsManager.Instance.currentGameObject.isPlayingTutorial)
        {
            // set min and max vectors
            min = Camera.main.ScreenToWorldPoint(Camera.main.pixelRect.min);
            min.x += 200;
            min.y += 270;
            max = Camera.main.ScreenToWorldPoint(Camera.main.pixelRect.max);
            max.x -= 200;
            max.y -= 30;

            screen = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            if (ball.stopped && !shootStarted && !isControll)
            {
                Vector3 temp = new Vector3(screen.x, screen.y, 0);

                temp.x = Mathf.Clamp(screen.x, min.x, max.x);
                temp.y = Mathf.Clamp(screen.y, min.y, max.y);

                // The panel is a UI element in screen pixels, so the clamped world point is turned
                // back into screen space.
                touchPanel.transform.position = Camera.main.WorldToScreenPoint(temp);
                touchPanel.SetActive(true);

                // activate controll arrow
                ball.game.arrow.GetComponent<SpriteRenderer>().enabled = true;
                ball.game.arrowHead.GetComponent<SpriteRenderer>().enabled = true;

                isControll = true;
            }
        }
    }

    public void OnMouseDrag()
    {
        // Screen pixels here, not world units as in OnMouseDown, to match the panel's screen
        // position.
        screen = Input.mousePosition;

        if (ball.stopped && !shootStarted && isControll)
        {
            // minimum swipe up position
            if (screen.y + 20 <= touchPanel.transform.position.y)
            {
                shootDirection = touchPanel.transform.position - screen;
            }
            else
            {
                shootDirection = touchPanel.transform.position - screen;
                shootDirection = new Vector2(shootDirection.x, 0);
            }

            // minimale distance
            if (Vector2.Distance(screen, touchPanel.transform.position) < 35)
            {
                power = 3f / maxPower / 2.5f;
            }
            else
            {
                // Pull distance over 25, divided by the minigame's X scale, minus 1.4: 200 pixels
                // at scale 1 gives 6.6; under 35 pixels power is fixed at 0.12.
                power = (Vector2.Distance(screen, touchPanel.transform.position) / maxPower / 2.5f) / minigame.transform.localScale.x - (35 / maxPower / 2.5f);
            }
        }

        shootDirection.Normalize();

        if (power > maxPower)
        {
            power = maxPower;
        }
        // Vector2.Angle is unsigned, so angle runs 0 to 180 and the game compares it with 90 to
        // tell right from left.
        angle = Vector2.Angle(Vector2.right, shootDirection);

        if (touchPanel.activeInHierarchy)
        {
            // Panel colour runs from green at no power to red at maxPower.
            touchPanel.GetComponentInChildren<UnityEngine.UI.Image>().color = Color.Lerp(Color.green, Color.red, power / maxPower);
        }
    }

    /// <summary>
    /// Releasing an active aim hands over to GOLF_GameControll by setting swipe and closes the
    /// panel.
    /// </summary>
    public void OnMouseUp()
    {
        if (isControll)
        {
            swipe = true;
            touchPanel.SetActive(false);
            shootStarted = true;
            isControll = false;
        }
        if (ball.stopped && shootStarted)
        {
            shootStarted = false;
        }
    }
}
