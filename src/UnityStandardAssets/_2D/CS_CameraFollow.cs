/*
 * Moves this camera toward a point derived from the target, but only forward along x. Update
 * applies SmoothDamp only when that point lies right of the camera and the target is right of the
 * view's left edge. GetDesiredPosition builds the point from a horizontal look-ahead and
 * screen-fraction offsets, and it changes the shared look-ahead state on every call. Start must
 * run first because it caches the camera, the z offset and half the view width.
 */
using UnityEngine;

namespace UnityStandardAssets._2D
{
    public class CS_CameraFollow : MonoBehaviour
    {
		public bool startindesiredposition;
        public bool horizontalonly;
        public bool verticalonly;
        public Vector2 normalizedoffset = new Vector2(0, 0);
        public float damping = 1;
        public float lookAheadFactor = 3;
        public float lookAheadReturnSpeed = 0.5f;
        public float lookAheadMoveThreshold = 0.1f;
        public Transform target;

        private float m_OffsetZ;
        private float m_CameraWidthHalf;
        private float m_lastPosX;
        private Vector3 m_LastTargetPosition;
        private Vector3 m_CurrentVelocity;
        private Vector3 m_LookAheadPos;
        private Camera m_Camera;

        // Use this for initialization
        private void Start()
        {
            m_Camera = GetComponent<Camera>();
            m_LastTargetPosition = target.position;
            // Stored so the desired point keeps the camera's starting depth relative to the
            // target.
            m_OffsetZ = (transform.position - target.position).z;
            m_CameraWidthHalf = Camera.main.orthographicSize * Camera.main.aspect;
            // Detached so that a parent's movement no longer carries the camera.
            transform.parent = null;

			if (startindesiredposition)
            {
				transform.position = GetDesiredPosition();
			}
        }


        // Update is called once per frame
        private void Update()
        {
			if (target.position.x > Camera.main.transform.position.x - m_CameraWidthHalf) {
				// Each GetDesiredPosition call advances m_LookAheadPos, so both calls in this step
				// change it.
				if (GetDesiredPosition ().x > transform.position.x) {
					Vector3 desiredpos = Vector3.SmoothDamp (transform.position, GetDesiredPosition (), ref m_CurrentVelocity, damping);
					transform.position = desiredpos;
					// The reference advances only when the camera moves, so xMoveDelta measures
					// target travel since the last camera step, not since the last frame.
					m_LastTargetPosition = target.position;
				}
			}
		
        }

		  
        private Vector3 GetDesiredPosition()
        {
            float xMoveDelta = (target.position - m_LastTargetPosition).x;

            bool updateLookAheadTarget = Mathf.Abs(xMoveDelta) > lookAheadMoveThreshold;

            if (updateLookAheadTarget)
            {
                // Example: with lookAheadFactor 3, a 0.5 step right gives (3,0,0) and a step left
                // gives (-3,0,0). Smaller steps let the look-ahead drift to zero at
                // lookAheadReturnSpeed units per second.
                m_LookAheadPos = lookAheadFactor*Vector3.right*Mathf.Sign(xMoveDelta);
            }
            else
            {
                m_LookAheadPos = Vector3.MoveTowards(m_LookAheadPos, Vector3.zero, Time.deltaTime*lookAheadReturnSpeed);
            }

            Vector3 aheadTargetPos = target.position + m_LookAheadPos + Vector3.forward*m_OffsetZ;

            // normalizedoffset is a fraction of the view half-extents. For example, x 0.25 with
            // orthographicSize 5 and aspect 1.6 shifts the point 2 units left. verticalonly and
            // horizontalonly pin an axis to the camera's current value.
            aheadTargetPos.x = verticalonly ? transform.position.x : aheadTargetPos.x - normalizedoffset.x * m_Camera.orthographicSize * m_Camera.aspect;
            aheadTargetPos.y = horizontalonly ? transform.position.y : aheadTargetPos.y - normalizedoffset.y * m_Camera.orthographicSize;

            return aheadTargetPos;
        }
    }
}
