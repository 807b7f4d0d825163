/*
 * Smoothly moves the camera along x toward a point 500 units ahead of the target, adds a
 * look-ahead offset in the target's direction of travel, and keeps the z offset captured at Start.
 * The damped step runs only while the minigame is running.
 */
using UnityEngine;

public class SRU_CameraFollow : MonoBehaviour
{
    public Transform target;
    public float damping = 0.3f;
    // Default: (3)
    public float lookAheadFactor = 3f;
    // Default: (0.5)
    public float lookAheadReturnSpeed = 0.5f;
    // Default: (0.1)
    public float lookAheadMoveThreshold = 0.1f;

    private float m_OffsetZ;
    public bool startindesiredposition;
    private Vector3 m_LastTargetPosition;
    private Vector3 m_CurrentVelocity;
    private Vector3 m_LookAheadPos;

    public float minY;
    
    void Start()
    {
        m_LastTargetPosition = target.position;
        m_OffsetZ = (transform.position - target.position).z;
        // Detaching the camera keeps the target's own movement from dragging it along.
        transform.parent = null;
        if (startindesiredposition)
        {
            transform.position = GetDesiredPosition();
        }
    }
    
    void Update()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            Vector3 aheadTargetPos = GetDesiredPosition();
            
            Vector3 newPos = Vector3.SmoothDamp(transform.position, aheadTargetPos, ref m_CurrentVelocity, damping);

            transform.position = newPos;
            // Stored after the move, so the next frame's delta covers exactly one frame of target
            // motion.
            m_LastTargetPosition = target.position;
        }
    }

    private Vector3 GetDesiredPosition()
    {
        float xMoveDelta = (target.position - m_LastTargetPosition).x;
        // For example, a frame move of +0.2 exceeds the 0.1 threshold and snaps the look-ahead to
        // (3, 0, 0). Smaller moves ease it back toward zero by lookAheadReturnSpeed × deltaTime.
        bool updateLookAheadTarget = Mathf.Abs(xMoveDelta) > lookAheadMoveThreshold;

        if (updateLookAheadTarget)
        {
            m_LookAheadPos = lookAheadFactor * Vector3.right * Mathf.Sign(xMoveDelta);
        }
        else
        {
            m_LookAheadPos = Vector3.MoveTowards(m_LookAheadPos, Vector3.zero, Time.deltaTime * lookAheadReturnSpeed);
        }


        Vector3 aheadTargetPos = Vector3.zero;
        // y is always built as 0, so the clamp below lifts it to minY whenever minY is positive.
        aheadTargetPos = new Vector3((target.position.x +500) , 0, 0) + m_LookAheadPos + Vector3.forward * m_OffsetZ;

        if (aheadTargetPos.y < minY)
            aheadTargetPos.y = minY;
        
        return aheadTargetPos;
    }
}
