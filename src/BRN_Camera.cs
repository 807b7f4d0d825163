using UnityEngine;

public class BRN_Camera : MonoBehaviour {

	// if a target is specified, the Camera focuses on the target
	public Transform target;

	public bool startindesiredposition;

	public bool horizontalonly;
	public bool verticalonly;

	// offsets in normalized screen space (-1 ~ 1)
	public Vector2 normalizedoffset = new Vector2 (0f, 0f);

	// how much the camera is delayed
	public float damping = 1f;

	// forward speed
	public float lookAheadFactor = 3f;

	// speed of return to 0 when no motion
	public float lookAheadReturnSpeed = 0.5f;

	// camera will move only if the target exceeds that distance
	public float lookAheadMoveThreshold = 0.1f;

	private float m_OffsetZ;
	private Vector3 m_LastTargetPosition;
	private Vector3 m_CurrentVelocity;
	private Vector3 m_LookAheadPos;

	private Camera m_Camera;


	/// <summary>
	/// Start reads target, so a target must be assigned; the camera is unparented so it no longer
	/// inherits the target's motion.
	/// </summary>
	private void Start () {
		m_Camera = GetComponent<Camera> ();
		m_LastTargetPosition = target.position;
		m_OffsetZ = (transform.position - target.position).z;
		transform.parent = null;

		if (startindesiredposition) {
			transform.position = GetDesiredPosition ();
		}
	}


	// update position
	private void FixedUpdate () {
		// SmoothDamp with damping as smooth time makes the camera trail the target; a larger
		// damping means a slower catch-up.
		Vector3 newPos = Vector3.SmoothDamp (transform.position, GetDesiredPosition(), ref m_CurrentVelocity, damping);

		transform.position = newPos;

		// Recorded after moving so the next step measures only the target's motion since this
		// step.
		m_LastTargetPosition = target.position;
	}


	private Vector3 GetDesiredPosition () {
		float xMove = (target.position - m_LastTargetPosition).x;

		// Look-ahead only jumps when the target moved more than the threshold in one step, so tiny
		// jitters do not flip its side.
		bool updateLookAheadTarget = Mathf.Abs (xMove) > lookAheadMoveThreshold;

		if (updateLookAheadTarget) {
			// Look-ahead is a fixed lookAheadFactor in the direction of horizontal motion, e.g.
			// factor 3 moving left gives (-3,0,0).
			m_LookAheadPos = lookAheadFactor * Vector3.right * Mathf.Sign (xMove);
		}else {
			m_LookAheadPos = Vector3.MoveTowards (m_LookAheadPos, Vector3.zero, Time.deltaTime * lookAheadReturnSpeed);
		}

		// Keeps the camera's starting Z distance from the target so a 2D view stays at the same
		// depth.
		Vector3 newPos = target.position + m_LookAheadPos + Vector3.forward * m_OffsetZ;
		// A normalized offset of 1 shifts by half the view width (orthographicSize * aspect);
		// verticalonly holds the current X.
		newPos.x = verticalonly ? transform.position.x : newPos.x - normalizedoffset.x * m_Camera.orthographicSize * m_Camera.aspect;
		newPos.y = horizontalonly ? transform.position.y : newPos.y - normalizedoffset.y * m_Camera.orthographicSize;

		return newPos;
	}

}
