using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Moves between waypoints through the nested controller, and separately along an elliptic path
/// when onMove is set.
/// </summary>
public class FPD_Fireman : MonoBehaviour
{
	public float health = 100;
	private float animTotalTime = 3;
	// SHADOW
	public Vector3 ShadowOffset = new Vector3(15, -7);

	// Controller
	public FPD_CharacterController mController;
	private Animator mAnimator;
	internal Action OnMoveEnd;
	private bool onMove = false;
	private Vector3 from;
	private Vector3 to;
	private float animTime = 0;

	public FPD_CharacterController getController()
	{
		return mController;
	}

	/// <summary>
	/// True while either the waypoint controller or the elliptic move is running.
	/// </summary>
	public bool IsOnAnim { get { return mController.IsStarted || onMove; } }

	public bool IsOnMove {
		get {
			return onMove;
		}
		set {
			onMove = value;
			// Each elliptic move runs its clock from the start.
			animTime = 0;
		}
	}

	///
	/// Start this instance.
	/// Inicializa las variables y anade los callbacks necesarios
	///
	void Start()
	{

		mController = new FPD_CharacterController(this.gameObject);
		// The controller's end callback clears the moving animation, then forwards to OnMoveEnd if
		// set.
		mController.OnEnd = () => {
			mAnimator.SetBool("moving", false);
			if (this.OnMoveEnd != null)
				OnMoveEnd();
		};
		// mAnimator is assigned after the callback is built; the lambda reads the field only when
		// it runs.
		mAnimator = this.GetComponent<Animator>();
	}

	///
	/// Update this instance.
	/// Codigo a ejecutar en cada frame, am anadido codigo para el movimiento de los saltos.
	///
	void Update()
	{
		if (IslandsManager.Instance.currentGameObject.isRunning)
		{
			if (mController.IsStarted)
			{
				mController.Update(Time.deltaTime);
			}
			if (onMove)
			{
				animTime += Time.deltaTime;
				// With the 3 second duration, the flying animation is cleared from 2.85 seconds
				// on.
				float fraction = animTime / animTotalTime;
				if (fraction >= 0.95f)
				{
					mAnimator.SetBool("flying", false);
				}
				// The fraction is clamped to 1 so the last frame places the fireman exactly at the
				// destination.
				if (fraction > 1)
				{
					onMove = false;
					fraction = 1;
				}
				this.transform.position = (Vector3)Utils.InterpolateEliptic(from, to, fraction, 300);
			}
		}
	}

	/// <summary>
	/// Only the time and both points are used; movement starts immediately from the first point.
	/// </summary>
	public void GoTo(float time, Vector3 from, Vector3 to)
	{
		mAnimator.SetBool("moving", true);
		mAnimator.Play("moving");
		mController.Start(time, new Vector3[] { @from, @to });
	}

	public void Disappear()
	{
		this.transform.DOScale(0, 0.3f);
	}

	/// <summary>
	/// Walks a target object through a list of waypoints, spending intime seconds on each segment.
	/// </summary>
	public class FPD_CharacterController
	{
		public Action OnEnd;
		public Action<int> OnWaypointChanged;
		private Vector3 from;
		private Vector3 to;
		private int curtarget;
		private List<Vector3> waypoints = new List<Vector3>();
		private GameObject target;
		private float intime;
		private float time;
		private bool isStarted;
		private bool isEnd;
		private bool onMove = false;

		/// <summary>
		/// Initializes a new instance of the <see cref="FPD_CharacterController"/> class.
		/// </summary>
		/// <param name="target">Target.</param>
		/// <param name="onend">Delegado to end the posible action.</param>
		public FPD_CharacterController(GameObject target, Action onend = null)
		{
			this.target = target;
			OnEnd = onend;
		}

		//INFOS
		///
		/// Gets a value indicating whether this instance is started.
		///
		public bool IsStarted
		{
			get { return isStarted; }
		}

		//CONTROLER
		/// <summary>
		/// Gets a value indicating whether this <see cref="FPD_CharacterController"/> is on move.
		/// </summary>
		/// <value><c>true</c> if is on move; otherwise, <c>false</c>.</value>
		public bool IsOnMove
		{
			get
			{
				return onMove;
			}
		}
		public void Update(float dt)
		{
			//if started and not ended
			if (isStarted && !isEnd)
			{
				//increas the time by the delta time in the each frame
				time += dt;
				//normalized value beeen 0 and 1
				float fraction = time / intime;
				//if the time of this movement is up
				if (fraction >= 1)
				{
					//target position is the target of this movement
					target.transform.position = to;
					//go to next movement
					GoToNextWaypoint();
				}
				//else interpolate to the target position
				else
				{
					target.transform.position = (Vector3)Utils.Interpolate(from, to, time / intime, Utils.InterpolationFunction.SmoothStep);
				}
			}
		}
		/// <summary>
		/// Needs at least one waypoint, since the first one is read immediately; with only one,
		/// OnEnd fires at once.
		/// </summary>
		public void Start(float intime, params Vector3[] waypoints)
		{
			//time for each target
			this.intime = intime;
			this.waypoints.Clear();
			this.waypoints.AddRange(waypoints);
			curtarget = 0;
			isEnd = false;
			//go to first target
			GoToNextWaypoint();
			//resume the movment
			Resume();
		}

		///
		///Se va al siguiente target
		///
		private void GoToNextWaypoint()
		{
			// The onMove flag makes every other call toggle it back instead of advancing, so
			// arriving at a waypoint spends one extra call before the next segment begins.
			if (!onMove) {
				//resetamos el tiempo
				time = 0;
				from = waypoints[curtarget];

				//si el nuevo target esta dentro del array, lo movemos ahi
				if (curtarget + 1 < waypoints.Count)
				{
					curtarget++;
					to = waypoints[curtarget];
					//igualamos el tiempo al infromo del nuevo
					target.transform.position = from;
					time = 0;
					//y llamamos al evento
					if (OnWaypointChanged != null)
						OnWaypointChanged(curtarget);
					onMove = true;
				}
				//si el nuevo target no esta dentro del array, salimos del bucle y ponemos el flag de final y estrarted
				else
				{
					isEnd = true;
					isStarted = false;
					if (OnEnd != null)
						OnEnd();
				}
			}
			else
				onMove = false;
		}

		/// <summary>
		/// Resume this instance.
		/// Resume the movemet actually running.
		/// </summary>
		public void Resume()
		{
			isStarted = true;
		}

		/// <summary>
		/// Pause this instance.
		/// Pause the movemet running.
		/// </summary>
		public void Pause()
		{
			isStarted = false;
		}
	}
}
