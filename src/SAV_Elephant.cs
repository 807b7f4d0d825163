/*
 * Drives the elephant. Its triggers decide death, reaching safety on a bridge and leaving it,
 * switching the looping sound and the dust. Each running frame it syncs animation, dust and pitch
 * to the speed the game controller sets, and while sideMoving is on it sways between random bounds
 * with a DOTween tilt. The game controller reads dead to stop the run; the bridges read safe to
 * lock dragging.
 */
using UnityEngine;
using DG.Tweening;

public class SAV_Elephant : MonoBehaviour {

	public SAV_GameController game;

	public bool sideMoving;
	public bool moving;
	public float speed;
	public bool movingLeft;
	public bool dead;
	public bool safe;

	private float animationSpeed;
	private float speedFactor = 60f;
	private float minX = -200;
	private float maxX = 200;

	private ParticleSystem dust;

	private Animator _animator;

	private SAV_Bridge lastBridge;

	private Tween _rotationTween;

	/// <summary>
	/// Only one rotation tween runs at a time: each new one kills the previous one first.
	/// </summary>
	public Tween RotationTween {
		get { return _rotationTween; }
		set { _rotationTween = value; }
	}

	public Animator Anim {
		get { return _animator; }
	}

	// Taken on waking: the game's first PauseGame, sent as it starts, may come before Start.
	void Awake () {
		_animator = GetComponent<Animator> ();
	}

	void Start () {
		dust = game.elephant.transform.FindChild ("dust").gameObject.GetComponent<ParticleSystem> ();
		dust.SetEmission (false);
	}

	void Update () {
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			UpdateAnimations ();
			MoveElephant ();
		}
	}

	void OnTriggerEnter2D(Collider2D other) {

		// Deadly colliders kill only while the elephant is not safe on a bridge.
		if (other.tag == "Deadly" && !safe) {
			moving = false;
			dead = true;
			
			game.elephantSound.clip = game.stopClip;
			game.elephantSound.loop = false;
			game.elephantSound.pitch = 1f;
			game.elephantSound.Play ();
			
			_animator.SetBool ("moving", moving);
			sideMoving = false;
			_rotationTween.Kill ();
			_rotationTween = transform.DORotate (new Vector3 (0, 0, 0), 0.1f);
			dust.SetEmission (false);
		}
		
		// Enemies kill even on a bridge and also show the poof effect, which the game controller
		// hides when the run ends.
		if (other.tag == "Enemy") {
			moving = false;
			dead = true;
			
			game.elephantSound.clip = game.stopClip;
			game.elephantSound.loop = false;
			game.elephantSound.pitch = 1f;
			game.elephantSound.Play ();
			
			_animator.SetBool ("moving", moving);
			sideMoving = false;
			_rotationTween.Kill ();
			_rotationTween = transform.DORotate (new Vector3 (0, 0, 0), 0.1f);
			dust.SetEmission (false);
			
			game.elephant.transform.FindChild ("poof").gameObject.SetActive (true);
		}

		if (other.tag == "Safe") {
			
			dust.SetEmission (false);
			
			game.elephantSound.clip = game.woodRunClip;
			game.elephantSound.loop = true;
			game.elephantSound.pitch = 1f;
			game.elephantSound.Play ();

			safe = true;

			// The Safe collider is a child of the bridge, so its parent carries the SAV_Bridge.
			other.transform.parent.GetComponent<SAV_Bridge>().haveElephant = true;
			
			lastBridge = other.transform.parent.GetComponent<SAV_Bridge>();
		}

		// Finish clears what Safe set, using the lastBridge stored when Safe was entered.
		if (other.tag == "Finish") {

			safe = false;
			
			game.elephantSound.clip = game.runClip;
			game.elephantSound.loop = true;
			game.elephantSound.pitch = 1f;
			game.elephantSound.Play ();
			
			dust.SetEmission (true);
			
			lastBridge.haveElephant = false;

		}

	}

	private void UpdateAnimations(){

		// At speed 8 the animation runs at 2, dust emits 8 a second and the running pitch is 0.8.
		animationSpeed = speed / 4;



		_animator.SetBool("moving", moving);
		_animator.SetFloat ("speed", animationSpeed);

		var emission = dust.emission;
		emission.rate = new ParticleSystem.MinMaxCurve (speed);

		if(game.elephantSound.clip == game.runClip || game.elephantSound.clip == game.woodRunClip){
			game.elephantSound.pitch = speed/10;
		}else{
			game.elephantSound.pitch = 1;
		}

	}

	private void MoveElephant(){
		if (sideMoving) {
		
			if (movingLeft) {
				// Moves 60 units a second. On reaching a bound it picks a new opposite bound, for
				// example maxX from 0..199 after reaching minX, so each sway differs, and it tilts
				// 5 degrees toward the new direction over one second.
				if (transform.position.x > minX) {
					transform.position = new Vector3 (transform.position.x -1*Time.deltaTime*speedFactor, transform.position.y, 0);
				} else {
					movingLeft = false;
					maxX = Random.Range(0, 200);
					_rotationTween.Kill ();
					_rotationTween = transform.DORotate (new Vector3 (0, 0, -5), 1.0f);
				}
			} else {
				if (transform.position.x < maxX) {
					transform.position = new Vector3 (transform.position.x +1*Time.deltaTime*speedFactor, transform.position.y, 0);
				} else {
					movingLeft = true;
					minX = Random.Range(-200, 0);
					_rotationTween.Kill ();
					_rotationTween = transform.DORotate (new Vector3 (0, 0, 5), 1.0f);
				}
			}
		
		}
	}

	public void Reset(){
		_rotationTween.Kill ();
		transform.eulerAngles = Vector2.zero;
		// Puts the elephant back at (0, -600) with the idle animation and all flags and speed
		// cleared.
		transform.position = new Vector3 (0, -600, 0);
		transform.localScale = Vector3.one;

		movingLeft = false;
		dead = false;
		moving = false;
		safe = false;
		sideMoving = false;
		speed = 0;
		animationSpeed = 0;
		_animator.speed = 1;
		_animator.Play ("idle", 0, 0);
	}

}
