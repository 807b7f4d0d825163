/*
 * Moves the camera to follow a target upward using SmoothDamp, keeping its starting z offset and
 * holding x at zero. Update picks the damping from the target's vertical speed and the game's
 * jetpack and higher-jump flags. It then follows only when the target is above y 100 and no more
 * than 300 below the fox's currentY.
 */
using UnityEngine;

public class ICY_CameraFollow : MonoBehaviour
{
    public bool verticalonly = true;
    public Vector2 normalizedoffset = new Vector2(0f, 0f);
    public float damping = 1f;
    public float lookAheadFactor = 3f;
    public float lookAheadReturnSpeed = 0.5f;
    public float lookAheadMoveThreshold = 0.1f;
    public bool startindesiredposition;
    public Transform target;
    public GameObject fox;
    private float m_OffsetZ;
    private Vector3 m_LastTargetPosition;
    private Vector3 m_CurrentVelocity;
    private Vector3 m_LookAheadPos;

    // Use this for initialization
    private void Start()
    {
        m_LastTargetPosition = target.position;
        // Keeps the starting depth gap, and detaching from the parent lets the camera move in
        // world space alone.
        m_OffsetZ = (transform.position - target.position).z;
        transform.parent = null;

        if (startindesiredposition)
        {
            transform.position = GetDesiredPosition();
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if (target.GetComponent<Rigidbody2D>().velocity.y > 3000 || target.GetComponent<ICY_Fox>().game.jetpackFlying || target.GetComponent<ICY_Fox>().game.higherJumps)
        {
            // A near-zero damping (0.01 s) makes the camera catch up almost at once during fast
            // rises or boosts; otherwise it smooths over 0.3 s.
            damping = 0.01f;
        }
        else
        {
            damping = 0.3f;
        }

        if (target.position.y > 100)
        {
            // When the target is more than 300 below currentY, the camera holds still and
            // m_LastTargetPosition is not updated.
            if (target.position.y >= target.GetComponent<ICY_Fox>().currentY - 300)
            {
                var aheadTargetPos = GetDesiredPosition();
                var newPos = Vector3.SmoothDamp(transform.position, aheadTargetPos, ref m_CurrentVelocity, damping);
                transform.position = newPos;

                m_LastTargetPosition = target.position;
            }
        } 
    }
    private Vector3 GetDesiredPosition()
    {
        // A move in x beyond the threshold sets the look-ahead to ±lookAheadFactor along x.
        // Otherwise the look-ahead eases back toward zero at lookAheadReturnSpeed per second.
        var xMoveDelta = (target.position - m_LastTargetPosition).x;

        var updateLookAheadTarget = Mathf.Abs(xMoveDelta) > lookAheadMoveThreshold;

        if (updateLookAheadTarget)
        {
            m_LookAheadPos = lookAheadFactor * Vector3.right * Mathf.Sign(xMoveDelta);
        }
        else
        {
            m_LookAheadPos = Vector3.MoveTowards(m_LookAheadPos, Vector3.zero, Time.deltaTime * lookAheadReturnSpeed);
        }

        var aheadTargetPos = target.position + m_LookAheadPos + Vector3.forward * m_OffsetZ;
        // Zeroing x keeps the camera centred horizontally, so the x-only look-ahead does not reach
        // the returned position.
        aheadTargetPos.x = 0;

        return aheadTargetPos;
    }
}
