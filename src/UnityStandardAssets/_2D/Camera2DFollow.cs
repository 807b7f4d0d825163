/*
 * Makes the camera trail a target with SmoothDamp, leading it horizontally toward its recent
 * movement and shifting the view by a fraction of the screen. GetDesiredPosition updates the
 * look-ahead state each time it runs. Update calls it once per frame, then stores the target
 * position that the next frame's movement is measured from.
 */
using UnityEngine;

namespace UnityStandardAssets._2D
{
    public class Camera2DFollow : MonoBehaviour
    {
        public Transform target;
        public Vector2 normalizedoffset = new Vector2(0f, 0f);
        public float damping = 1;
        public float lookAheadFactor = 3;
        public float lookAheadReturnSpeed = 0.5f;
        public float lookAheadMoveThreshold = 0.1f;
		public bool startindesiredposition = false;
		public bool horizontalonly = false;
		public bool verticalonly = false;

        private float m_OffsetZ;
        private Vector3 m_LastTargetPosition;
        private Vector3 m_CurrentVelocity;
        private Vector3 m_LookAheadPos;
        private Camera m_Camera;

		private void Start()
        {
			m_Camera = GetComponent<Camera>();
            m_LastTargetPosition = target.position;
            // Keeps the starting depth gap. The camera is then unparented so that moving the
            // target does not move it directly.
            m_OffsetZ = (transform.position - target.position).z;
            transform.parent = null;
			
			if (startindesiredposition)
			{
				transform.position = GetDesiredPosition();
			}
        }


        private void Update()
        {
			Vector3 newPos = Vector3.SmoothDamp(transform.position, GetDesiredPosition(), ref m_CurrentVelocity, damping);

			transform.position = newPos;

            m_LastTargetPosition = target.position;
        }

		private Vector3 GetDesiredPosition()
		{
            // only update lookahead pos if accelerating or changed direction
            float xMoveDelta = (target.position - m_LastTargetPosition).x;

            // The look-ahead is refreshed only when the target moved more than the threshold in x
            // since the last frame. Otherwise it eases back toward zero at lookAheadReturnSpeed
            // units per second.
            bool updateLookAheadTarget = Mathf.Abs(xMoveDelta) > lookAheadMoveThreshold;

            if (updateLookAheadTarget)
            {
                m_LookAheadPos = lookAheadFactor*Vector3.right*Mathf.Sign(xMoveDelta);
            }
            else
            {
                m_LookAheadPos = Vector3.MoveTowards(m_LookAheadPos, Vector3.zero, Time.deltaTime*lookAheadReturnSpeed);
            }

			Vector3 aheadTargetPos = target.position + m_LookAheadPos + Vector3.forward*m_OffsetZ;
			// The offset is measured in half-screens: orthographicSize is half the view height,
			// and times aspect it is half the width. For example, with normalizedoffset.x 0.5,
			// size 5 and aspect 2, the target sits 5 units right of centre.
			aheadTargetPos.x = verticalonly ? transform.position.x : aheadTargetPos.x - normalizedoffset.x * m_Camera.orthographicSize * m_Camera.aspect;
			aheadTargetPos.y = horizontalonly ? transform.position.y : aheadTargetPos.y - normalizedoffset.y * m_Camera.orthographicSize;

			return aheadTargetPos;
		}
    }
}
