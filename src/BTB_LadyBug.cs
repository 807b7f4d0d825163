/*
 * Moves a character in two ways and keeps a shadow object following it. Walking, which can be
 * straight or through several waypoints, is done by the nested controller, and flying along a
 * timed arc is done in Update. Both only advance while the current game reports it is running.
 * Start must run before GoTo, FlyTo or AddWaypoint, because it creates the controller and fetches
 * the Animator. The controller's end callback clears the moving flag and then forwards to
 * OnMoveEnd.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections.Generic;

public class BTB_LadyBug : MonoBehaviour {

	/// <summary>
	/// Determina se é possível receber novos comandos da Fred,
	/// é necessário utilizar essa propriedade para bloquear novos inputs durante animações.
	/// </summary>
	public bool IsOnAnim
	{
		get
		{
			// Callers should treat the character as busy while a walk is in progress or a flight
			// has not yet finished.
			return mController.IsStarted || onFly;
		}
	}

	/// <summary>
	/// Determina se está voando.
	/// </summary>
	public bool IsOnFly
	{
		get
		{
			return onFly;
		}
	}

	public GameObject Shadow = null;

	public AudioSource FlySound = null;
	public AudioSource MoveSound = null;
	public AudioSource RunSound = null;

	/// <summary>
	/// Shadow offset at rest; during a flight the shadow starts at (40, -40) from the body and
	/// eases to this value.
	/// </summary>
	public Vector3 ShadowOffset = new Vector3(15f, -7f);
	
	private BTB_CharacterController mController = null;
	private Animator mAnimator = null;
	/// <summary>
	/// FlyTo overwrites this from the flight distance, so the 3 seconds only holds before the first
	/// flight.
	/// </summary>
	private float animTotalTime = 3f;

	// Use this for initialization
	void Start () {

		mController = new BTB_CharacterController(gameObject);
		mController.OnEnd = () => {

			mAnimator.SetBool("moving", false);
			if (OnMoveEnd != null)
				OnMoveEnd();
		};

		mController.OnWaypointChanged = (int i) => {
			// Index 1 is reported when GoTo's single leg begins. Index 2 is only reached once a
			// point added through AddWaypoint becomes the next target, so the run sound marks the
			// second leg.
			if ( i == 2 )
			{
				RunSound.Play();
			}
		};

		mAnimator = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {

		if (IslandsManager.Instance.currentGameObject.isRunning) {
	
			if (mController.IsStarted) {
	
				mController.Update(Time.deltaTime);
			}
	
			if (onFly) {
	
				animTime += Time.deltaTime;
	
				// Progress as a fraction of the flight. At 95% the flying flag is cleared so the
				// animator can leave the fly state just before arrival. Past 100% it is clamped to
				// 1 so the last frame lands exactly on the destination.
				float time = animTime / animTotalTime;
	
				if (time >= 0.95f)
					mAnimator.SetBool("flying", false);
	
				if (time > 1f) {
	
					onFly = false;
					time = 1f;
					FlySound.Stop();
				}
	
				// Position comes from Utils.InterpolateEliptic between the stored endpoints, and
				// the scale shrinks from 1.2 to 1 over the flight.
				transform.position = Utils.InterpolateEliptic(from, to, time, 300f);
	
				transform.localScale = Vector3.Lerp(new Vector3(1.2f, 1.2f, 1.2f), Vector3.one, time);
	
				Shadow.transform.position = transform.position + Vector3.Lerp(new Vector3(40f, -40f), ShadowOffset, time);
			} else {
				Shadow.transform.position = transform.position + ShadowOffset;
			}

			// The shadow copies the body's rotation every running frame, whether or not it is
			// flying.
			Shadow.transform.rotation = transform.rotation;
		}
	}

	/// <summary>
	/// Move o personagem em um caminho reto
	/// </summary>
	/// <param name="time">duração do percurso em segundos</param>
	/// <param name="from">posição inicial</param>
	/// <param name="to">posição final</param>
	public void GoTo(float time, Vector3 from, Vector3 to)
	{
		MoveSound.Play();
		mAnimator.SetBool("moving", true);
		mAnimator.Play("moving");

		// GoTo is a two-waypoint path, so OnMoveEnd fires after one leg unless AddWaypoint extends
		// the list first.
		mController.Start(time, from, to);
	}

	/// <summary>
	/// Efetua a animação de sumiço.
	/// </summary>
	public void Disappear()
	{
		// Only tweens the scale to zero over 0.3 s and leaves the walk and flight state alone.
		transform.DOScale(0f, 0.3f);
	}

	private bool onFly = false;
	

	/// <summary>
	/// Inicia a animação de voo, a ação deve ser acompanhada pela animação e movimento do personagem alvo
	/// </summary>
	/// <param name="from">Posição de origem</param>
	/// <param name="to">Posição de destino</param>
	public void FlyTo(Vector3 from, Vector3 to)
	{
		mAnimator.SetBool("flying", true);
		mAnimator.Play("fly");

		// Turns the local up axis toward the destination. For example, from (0,0) to (100,0):
		// Atan2(0, -100) is 180°, and minus 270 gives -90° about z, which maps up onto +x.
		transform.localRotation = Quaternion.AngleAxis(Mathf.Atan2(from.y - to.y, from.x - to.x) * Mathf.Rad2Deg - 270f, Vector3.forward);

		transform.position = from;
		animTime = 0f;
		// The flight lasts 0.003 s per unit, so 500 units take 1.5 s. A zero distance makes the
		// first Update exceed 1 and end the flight at once.
		animTotalTime = Vector3.Distance(from, to) * 0.003f;
		onFly = true;
		this.from = from;
		this.to = to;

		FlySound.Play();
	}

	/// <summary>
	/// Interrompe a animação de voo, configurando o estado final do personagem
	/// </summary>
	public void StopFly()
	{
		// Does nothing when not flying. Otherwise it snaps to the destination at scale 1 instead
		// of finishing the arc.
		if (onFly)
		{
			FlySound.Stop();
			onFly = false;
			transform.position = to;
			transform.localScale = Vector3.one;
			mAnimator.SetBool("flying", true);
			mAnimator.Play("static");
		}
	}

	/// <summary>
	/// Interrompe a animação de movimento.
	/// Utilizado para forçar a volta para a idle
	/// </summary>
	public void Stop(bool fireevent = false)
	{
		mAnimator.SetBool("moving", false);
		mAnimator.Play("static");

		// The controller snaps to the current leg's end. OnEnd, and so OnMoveEnd, runs only when
		// fireevent is true and a walk was in progress.
		mController.Stop(fireevent);
	}

	private float animTime;
	private Vector3 from;
	private Vector3 to;

	internal Action OnMoveEnd;


    /// <summary>
    /// Moves a target through a list of waypoints, each leg taking intime seconds with SmoothStep
    /// easing, and turns the target toward the leg's direction during the first part of the leg.
    /// </summary>
    public class BTB_CharacterController
    {
        public Action OnEnd;
        public Action<int> OnWaypointChanged;

        private Vector3 from;
        private Vector3 to;
        private Quaternion qfrom;
        private Quaternion qto;
        private float rotateTime;
        private int curtarget;

        List<Vector3> waypoints = new List<Vector3>();

        public BTB_CharacterController(GameObject target, Action onend = null)
        {
            this.target = target;
            this.OnEnd = onend;
        }

        bool isStarted;

        public bool IsStarted
        {
            get
            {
                return isStarted;
            }
        }

        GameObject target = null;
        float intime;
        float time;
        /// <summary>
        /// isStarted gates Update, and isEnd marks that the path ran out of waypoints or was
        /// stopped.
        /// </summary>
        bool isEnd = false;

        public void Update(float dt)
        {
            if (isStarted && !isEnd)
            {
                time += dt;
                float percent = time / intime;

                if (percent >= 1)
                {
                    target.transform.position = to;
                    GoToNextWaypoint();
                }
                else
                {
                    // rotateTime is a fraction of the leg, so the turn completes when percent
                    // reaches it. A 90° turn gives 0.5, finishing halfway, and any turn of 108° or
                    // more is capped to finish at 60%.
                    target.transform.rotation = Quaternion.Lerp(qfrom, qto, Mathf.Min(1, percent / rotateTime));
                    target.transform.position = Utils.Interpolate(from, to, time / intime, Utils.InterpolationFunction.SmoothStep);
                }
            }
        }

        /// <summary>
        /// At least one waypoint is required, because the first one is read without a check.
        /// </summary>
        public void Start(float intime, params Vector3[] waypoints)
        {
            this.intime = intime;
            this.waypoints.Clear();
            this.waypoints.AddRange(waypoints);
            this.curtarget = 0;
            this.isEnd = false;
            // The first leg is set up before Resume so that Update never runs with stale
            // endpoints.
            this.GoToNextWaypoint();
            Resume();
        }

        private void GoToNextWaypoint()
        {
            time = 0;
            from = waypoints[curtarget];

            // With no waypoint left, the path ends here and OnEnd fires.
            if (curtarget + 1 < waypoints.Count)
            {
                curtarget++;
                to = waypoints[curtarget];

                qfrom = target.transform.rotation;
                qto = Quaternion.AngleAxis(Mathf.Atan2(from.y - to.y, from.x - to.x) * Mathf.Rad2Deg - 270f, Vector3.forward);

                float angle = Quaternion.Angle(qfrom, qto);

                rotateTime = Mathf.Min(Mathf.Abs(Quaternion.Angle(qfrom, qto)) / 180f, 0.6f);


                target.transform.position = from;
                time = 0;

                if (OnWaypointChanged != null)
                    OnWaypointChanged(curtarget);
            }
            else
            {
                isEnd = true;
                isStarted = false;

                if (OnEnd != null)
                    OnEnd();
            }
        }

        public void Resume()
        {
            isStarted = true;
        }

        public void Pause()
        {
            isStarted = false;
        }

        public void Stop(bool fireEvent = false)
        {
            // A controller that is paused or already finished ignores Stop.
            if (isStarted)
            {
                Pause();

                isEnd = true;
                target.transform.rotation = qto;
                target.transform.position = to;

                if (fireEvent && OnEnd != null)
                    OnEnd();
            }
        }

        public void AddWaypoint(Vector3 waypoint)
        {
            waypoints.Add(waypoint);

            // If the path had finished, the new point becomes the next leg's target, starting from
            // the last reached waypoint. While a leg is running, the point is just queued.
            if (isEnd)
            {
                isEnd = false;
                GoToNextWaypoint();
            }
        }
    }


    internal void AddWaypoint(Vector3 target)
    {
        mController.AddWaypoint(target);
    }
}
