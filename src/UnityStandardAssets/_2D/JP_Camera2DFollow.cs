/*
 * Moves the camera smoothly toward a target with a horizontal look-ahead and an offset measured in
 * screen halves. It only moves while the game manager's start flag is set and the desired point
 * lies below the camera's current y, so the camera never moves upward. Each call to
 * GetDesiredPosition also updates the look-ahead state.
 */
using UnityEngine;

namespace UnityStandardAssets._2D
{
    public class JP_Camera2DFollow : MonoBehaviour
    {
        public bool startindesiredposition;
        public bool horizontalonly;
        public bool verticalonly;
        public Transform target;
		public Vector2 normalizedoffset=new Vector2(0f,0f);
		
		private float m_OffsetZ;
        private float m_CameraHeightHalf;
        private float m_lastPosX;

        public float damping = 1;
        public float lookAheadFactor = 3;
        public float lookAheadReturnSpeed = 0.5f;
        public float lookAheadMoveThreshold = 0.1f;

        private Vector3 m_LastTargetPosition;
        private Vector3 m_CurrentVelocity;
        private Vector3 m_LookAheadPos;

        private Camera m_Camera;
        JP_GameManager gameManager;
        
        private void Start()
        {
            InitData();
        }

        /// <summary>
        /// Start calls this; it needs a "game" object with JP_GameManager. It keeps the camera's
        /// starting z distance to the target and unparents the camera so only this script moves it.
        /// </summary>
        internal void InitData()
        {
            gameManager = GameObject.Find("game").GetComponent<JP_GameManager>();
            m_Camera = GetComponent<Camera>();
            m_LastTargetPosition = target.position;
            m_OffsetZ = (transform.position - target.position).z;
            m_CameraHeightHalf = Camera.main.orthographicSize;
            transform.parent = null;

            if (startindesiredposition)
            {
                transform.position = GetDesiredPosition();
            }            
        }


        // Update is called once per frame
        private void Update()
        {
            if (gameManager.start)
            {
                if (GetDesiredPosition().y<transform.position.y)
                {
                    Vector3 newPos = Vector3.SmoothDamp(transform.position, GetDesiredPosition(), ref m_CurrentVelocity, damping);

                    transform.position = newPos;

                    // The last target position is stored only when the camera moves, so the next x
                    // delta covers every frame since then.
                    m_LastTargetPosition = target.position;
                }
            }
        }

       
        private Vector3 GetDesiredPosition()
        {
            float xMoveDelta = (target.position - m_LastTargetPosition).x;

            // A jump in x beyond the threshold sets the look-ahead at once; for example factor 3
            // and delta -0.5 give (-3, 0, 0). Smaller moves let it decay toward zero at
            // lookAheadReturnSpeed per second.
            bool updateLookAheadTarget = Mathf.Abs(xMoveDelta) > lookAheadMoveThreshold;

            if (updateLookAheadTarget)
            {
                m_LookAheadPos = lookAheadFactor*Vector3.right*Mathf.Sign(xMoveDelta);
            }
            else
            {
                m_LookAheadPos = Vector3.MoveTowards(m_LookAheadPos, Vector3.zero, Time.deltaTime*lookAheadReturnSpeed);
            }

            Vector3 desiredposition = target.position + m_LookAheadPos + Vector3.forward*m_OffsetZ;
            // orthographicSize times aspect is half the view width, so the offsets are in
            // half-widths and half-heights; normalizedoffset.y 0.5 with size 5 puts the camera 2.5
            // below the target. verticalonly and horizontalonly keep the current x or y.
            desiredposition.x=verticalonly?transform.position.x:desiredposition.x-normalizedoffset.x*m_Camera.orthographicSize*m_Camera.aspect;
            desiredposition.y=horizontalonly?transform.position.y:desiredposition.y-normalizedoffset.y*m_Camera.orthographicSize;
            return desiredposition;
        }
    }
}
