/*
 * Turns a press and release on this object's collider into a launch strength for the launcher. A
 * press starts a charge: it shows a force bar above the press point and stops the barrel rotating.
 * While the bar is shown, FixedUpdate swings barTimer back and forth and derives pointerForce from
 * it. On release the bar is hidden, pointerForce becomes speed and shoot is set; the launcher
 * polls shoot in its Update and clears it after launching. Whether the "bar" Image is enabled is
 * the flag every method here and the launcher uses to mean a charge is in progress.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SS_InputController : MonoBehaviour {

    public SS_LaucherController launcher;
    public float speed;
    public bool shoot;
    private float pointerForce;
    public RectTransform forceBar;

    /// <summary>
    /// Swings between about -0.25 and 0.25; 0 is the bar's centre and gives the strongest force.
    /// </summary>
    public float barTimer = -0.25f;
    public bool rising = true;
    private Vector2 startPoint;
    private Vector2 endPoint;
    public bool previousRunning;

    void Start()
    {
        forceBar.GetComponentInParent<Canvas>().sortingLayerName = "Foreground";
        forceBar.GetComponentInParent<Canvas>().sortingOrder = 10;
        // The bar stays hidden until a press; its enabled state is the charging flag tested in
        // FixedUpdate, OnMouseUp and the launcher.
        forceBar.transform.FindChild("bar").GetComponent<Image>().enabled = false;
        forceBar.transform.FindChild("bar").FindChild("pointer").gameObject.SetActive(false);
        forceBar.transform.FindChild("frame").GetComponent<Image>().enabled = false;
        barTimer = -0.25f;
    }
	
    void FixedUpdate()
    {

        if (IslandsManager.Instance.currentGame.isRunning && forceBar.transform.FindChild("bar").GetComponent<Image>().enabled)
        {
            // Ping-pong: inside the range the timer moves in the current direction, and once it
            // reaches an end it steps back in and flips rising. A large deltaTime can push it
            // slightly past ±0.25 for a step.
            if (barTimer > -0.25f && barTimer < 0.25f)
            {
                if (rising)
                    barTimer += Time.deltaTime;
                else
                    barTimer -= Time.deltaTime;
            }
            else if (barTimer <= -0.25f)
            {
                barTimer += Time.deltaTime;
                rising = true;
            }
            else if (barTimer >= 0.25f)
            {
                barTimer -= Time.deltaTime;
                rising = false;
            }
            // pointerForce = 4 * (0.25 - |barTimer|). That gives 1 at the centre and 0 at either
            // end; for example, barTimer 0.1 gives 0.6.
            pointerForce = Mathf.Abs((0.25f - Mathf.Abs(barTimer)) * 4);

            // Pointer x = barTimer * 700, so ±0.25 maps to ±175 local units.
            forceBar.transform.FindChild("bar").FindChild("pointer").localPosition = new Vector3(barTimer * 4 * 175, 0);

        }
    }

    void LateUpdate()
    {
        // Stored after Update, so OnMouseUp and the launcher's Update read whether the game was
        // running at the end of the previous frame.
        previousRunning = IslandsManager.Instance.currentGame.isRunning;
    }

    void OnMouseDown()
    {
        // Charging starts only while the barrel still sweeps, the game runs and the pointer is not
        // over UI. Clearing launcher.rotating freezes the aim and blocks further presses until
        // rotating is set again.
        if (launcher.rotating && IslandsManager.Instance.currentGame.isRunning && !EventSystem.current.IsPointerOverGameObject())
        {
            startPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            forceBar.transform.position = new Vector3(startPoint.x, startPoint.y + 100);
            forceBar.transform.FindChild("bar").GetComponent<Image>().enabled = true;
            forceBar.transform.FindChild("bar").FindChild("pointer").gameObject.SetActive(true);
            forceBar.transform.FindChild("frame").GetComponent<Image>().enabled = true;
            shoot = false;
            speed = 0;
            launcher.rotating = false;
            
        }

    }

    void OnMouseUp()
    {
        if (IslandsManager.Instance.currentGame.isRunning && previousRunning && forceBar.transform.FindChild("bar").GetComponent<Image>().enabled && !EventSystem.current.IsPointerOverGameObject())
        {
            forceBar.transform.FindChild("bar").GetComponent<Image>().enabled = false;
            forceBar.transform.FindChild("bar").FindChild("pointer").gameObject.SetActive(false);
            forceBar.transform.FindChild("frame").GetComponent<Image>().enabled = false;
            // Example: pointerForce 0.6 gives speed 240000. Releasing at an end gives 0, which is
            // raised to the floor of 300.
            speed = Mathf.Abs(pointerForce * 400000);
            if (speed < 300)
                speed = 300;
            shoot = true;

        }
    }

}
