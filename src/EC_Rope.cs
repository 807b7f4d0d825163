/*
 * Drives the hook rope: while idle it swings back and forth about its pivot, a tap below the boat
 * starts a linear stretch and opens the claws, and while stretching or pulling back it rescales
 * the hook each frame so the hook keeps its size. The flags scale and returnToBoat choose the
 * phase, and returnToBoat is internal and only ever set false in this class. The EC_Hook component
 * on the left claw holds the rotate flag that allows the swing and the saved claw angles. Stopping
 * the game pauses the rope tween, which resumes only once the rope is past a tiny scale.
 */
using UnityEngine;
using DG.Tweening;
using GamePackAsTools;
using GamePackForCasual;
public class EC_Rope : MonoBehaviour
{
    internal bool returnToBoat;
    private GameObject hookLeft;
    private GameObject hookRight;
    private GameObject hook;
    private GameObject escimo;
    internal GameObject escimoHand;
    private EC_GameManager gameMain;
    private GameObject hookPivot;
    /// <summary>
    /// Degrees per second of the idle swing, set to 65 in InitData.
    /// </summary>
    private float rotateSpeed;
    /// <summary>
    /// Rope and hook y scales from the previous ScaleRope call; their ratio to the current scale is
    /// that frame's stretch.
    /// </summary>
    private float orgParentLastScale;
    private float orgChildLastScale;
    private float coe;
    private float orgHookRot;
    internal float coeRopeSpeed;
    internal float timeRopeScale;
    /// <summary>
    /// Swing direction: true turns counterclockwise (positive z), false turns clockwise.
    /// </summary>
    private bool right;
    private bool pause;
    /// <summary>
    /// True from OpenHook until the rope is back at 0.01; while set, the swing stops and new taps
    /// are ignored.
    /// </summary>
    internal bool scale;
    void Start()
    {
        InitData();
    }
    void Update()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning || IslandsManager.Instance.currentGameObject.RemainingTime <= 0)
        {
            if (!gameMain.startAnimation)
            {
                if (Input.GetMouseButtonDown(0))//if player touched screen when rope isn`t returning and otherwise rotates - open le chuck
                {
                    // The tap's world y must be below the boat, and an empty hook_pivot means
                    // nothing is being carried.
                    if (Camera.main.ScreenToWorldPoint(Input.mousePosition).y < escimo.transform.position.y && !returnToBoat && hookPivot.transform.childCount == 0 && IslandsManager.Instance.currentGameObject.isRunning && !scale)
                    {
                        hookLeft.GetComponent<EC_Hook>().orgAngleLeftMainZ = hookLeft.transform.localEulerAngles.z;//get start angles for restoring them at the end of animation
                        hookLeft.GetComponent<EC_Hook>().orgAngleRightMainZ = hookRight.transform.localEulerAngles.z;
                        hook.GetComponent<AudioSource>().pitch = 1;
                        hook.GetComponent<AudioSource>().Play();
                        OpenHook();
                    }
                }
                if (pause)
                {
                    if (transform.localScale.y > 0.015)//to continue animation not from zero lose effect
                    {
                        transform.DOPlay();
                        pause = false;
                    }
                }
                if (!scale)
                {
                    if (!returnToBoat)
                    {
                        if (hookLeft.GetComponent<EC_Hook>().rotate)
                        {
                            if (right)
                            {
                                transform.Rotate(new Vector3(0, 0, rotateSpeed * Time.deltaTime));
                            }
                            else
                            {
                                transform.Rotate(new Vector3(0, 0, -rotateSpeed * Time.deltaTime));

                            }
                            // localEulerAngles.z is reported in 0..360, so the swing stays between
                            // +45 and -45 (315). Going clockwise past 0 wraps to about 359, which
                            // is outside both bands, and turns back only once z drops into the
                            // band: 320 - 65 * 0.1 = 313.5 sets right to true.
                            if (transform.localEulerAngles.z >= 45 && transform.localEulerAngles.z < 90)
                            {
                                right = false;
                            }
                            else if (transform.localEulerAngles.z >= 90 && transform.localEulerAngles.z <= 315)
                            {
                                right = true;
                            }
                        }
                    }
                }
                else
                {
                    // Pull-back phase; a scale of 0.03 or less counts as fully retracted and
                    // restores the 0.01 rope and 100 hook pair.
                    if (returnToBoat)
                    {
                        if (transform.localScale.y > 0.01)//to close le chuck in another way. scale rope y {0.01 to x, where x is max value which we scaled before}
                        {
                            ScaleRope();
                            if (transform.localScale.y <= 0.03)//0.03 is min value
                            {
                                transform.DOKill();
                                transform.localScale = new Vector2(1, 0.01f);
                                hook.transform.localScale = new Vector2(1, 100);
                                scale = false;
                                escimoHand.GetComponent<Animator>().speed = 0;
                                returnToBoat = false;
                            }
                        }
                        else//if animation is end all params get new default
                        {
                            transform.DOKill();
                            transform.localScale = new Vector2(1, 0.01f);
                            hook.transform.localScale = new Vector2(1, 100);
                            scale = false;
                            escimoHand.GetComponent<Animator>().speed = 0;
                            returnToBoat = false;
                        }
                    }
                    else
                    {
                        // Stretch phase: the DOScaleY tween from OpenHook grows the rope and
                        // ScaleRope shrinks the hook to match.
                        ScaleRope();
                    }
                }
            }
        }
        else if (!pause)// when game is stopped
        {
            transform.DOPause();
            pause = true;
        }
    }
    internal void InitData()
    {
        rotateSpeed = 65;
        right = true;
        returnToBoat = false;
        pause = false;
        scale = false;
        hook = transform.Find("hook").gameObject;
        hookRight = hook.transform.Find("hook_right").gameObject;
        hookLeft = hook.transform.Find("hook_left").gameObject;
        hookPivot = hook.transform.Find("hook_pivot").gameObject;
        hookPivot.transform.localEulerAngles = Vector3.zero;
        gameMain = GameObject.Find("game").gameObject.GetComponent<EC_GameManager>();
        escimo = GameObject.Find("boat");
        escimoHand = GameObject.Find("eskimo_hand");
        // Both last scales are read before the rope is reset to 0.01, so the first ScaleRope ratio
        // is taken against the scene's own scale.
        orgParentLastScale = gameObject.transform.localScale.y;
        orgChildLastScale = hook.transform.localScale.y;
        coe = 0;
        coeRopeSpeed = 500;
        timeRopeScale = 0;
        transform.eulerAngles = Vector3.zero;
        hookLeft.transform.eulerAngles = Vector3.zero;
        hookRight.transform.eulerAngles = Vector3.zero;
        // A rope of 0.01 times a hook of 100 gives the hook a net y scale of 1.
        transform.localScale = new Vector2(1, 0.01f);
        hook.transform.localScale = new Vector2(1, 100);
        hookLeft.transform.localScale = new Vector2(1, 1);
        hookRight.transform.localScale = new Vector2(1, 1);
        escimoHand.GetComponent<Animator>().speed = 0;
        hook.transform.DOKill();
        hookLeft.transform.DOKill();
        hookRight.transform.DOKill();
        gameObject.transform.DOKill();
    }
    private void ScaleRope()//scale rope and hook method. do it because rope sprite have written value for x1 to x40
    {
        // Keeps rope y times hook y constant: the rope grows from 0.5 to 0.75, so coe = 1.5 and
        // the hook goes from 2 to 1.333, and both products are 1.
        coe = transform.localScale.y / orgParentLastScale;
        hook.transform.localScale = new Vector2(1, orgChildLastScale / coe);
        orgChildLastScale = hook.transform.localScale.y;
        orgParentLastScale = gameObject.transform.localScale.y;
        if (!hook.GetComponent<AudioSource>().isPlaying)
        {
            hook.GetComponent<AudioSource>().pitch = 1;
            hook.GetComponent<AudioSource>().Play();
        }
    }
    private void OpenHook()//prepare chuck objects for animation
    {
        // Every object so far took orders below the current globalOrder, so +1 and +2 draw the
        // rope and left claw above them.
        hookLeft.GetComponent<SpriteRenderer>().sortingOrder = gameMain.globalOrder + 2;
        GameObject.Find("ropeSprite").GetComponent<SpriteRenderer>().sortingOrder = gameMain.globalOrder + 1;
        scale = true;
        hookLeft.GetComponent<EC_Hook>().orgAngleLeftZ = hookLeft.transform.localEulerAngles.z;
        hookLeft.GetComponent<EC_Hook>().orgAngleRightZ = hookRight.transform.localEulerAngles.z;
        // From 0.01 to 1.5 in 2.5 s at a steady rate, about 0.6 scale per second.
        transform.DOScaleY(1.5f, 2.5f).SetEase(Ease.Linear);
        escimoHand.GetComponent<Animator>().speed = 1;
        escimoHand.GetComponent<Animator>().Play("hand");
        hookRight.transform.DOPause();
        hookLeft.transform.DOPause();
        // Each claw turns 25 degrees outward over one second to open.
        hookRight.transform.DOLocalRotate(new Vector3(0, 0, hookRight.transform.localEulerAngles.z + 25), 1, RotateMode.Fast);
        hookLeft.transform.DOLocalRotate(new Vector3(0, 0, hookLeft.transform.localEulerAngles.z - 25), 1, RotateMode.Fast);
    }
    internal void SetRopeCoeSpeed(float way)
    {
        // A way of 250 gives 500 / 250 = 2; a way of 0 gives positive infinity, since this is
        // float division.
        timeRopeScale = coeRopeSpeed / way;
    }
}
