/*
 * Runs a player ship that can take three bullet hits. The first two hits swap the hull and cannon
 * sprites to the next damage stage and play the explosion sound. The third hit hides the ship,
 * turns off its colliders, plays an enlarged explosion and flags it as destroyed. Update acts only
 * while the current game reports isRunning: it keeps the tail animation and dust particles going,
 * and once the fatal explosion finishes it reports a loss through EndGame(false). While the game
 * is not running, Update stops the tail, pauses the dust and halts any explosion. InitData, called
 * from Start, caches components and restores the undamaged state.
 */
using UnityEngine;

public class PM_Ship : MonoBehaviour
{
	public Sprite spr1, spr2, spr3;
	public Sprite dzialkoSpr1, dzialkoSpr2, dzialkoSpr3;
	public bool anim;
	/// <summary>
	/// destroy is set by the fatal hit and cleared when the loss is reported, so EndGame runs once.
	/// </summary>
	private bool destroy, up;
	public AudioClip explo;
	public AudioClip die;
	private SpriteRenderer sprRen;
	private ParticleSystem dustParticle;
	private Animation tailAnim;
	private Animation explosionAnim;
	private PM_InputManager dzialkoInput;
	// Use this for initialization
	void Start ()
	{
		InitData ();
	}

	void Update ()
	{
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			// anim is set when a pause cut an explosion short, so the explosion restarts once
			// after the game resumes.
			if (anim) {
				anim = false;
				explosionAnim.Play ();
			}

			if(GetComponent<SpriteRenderer>().enabled){
				if(!tailAnim.isPlaying)
					tailAnim.Play();
			}

			if(dustParticle.isPaused){
				dustParticle.Play();
			}


			//PRZEGRANA
			if (destroy && !explosionAnim.isPlaying) {
				// Waiting for the explosion to end lets it play out before the loss is reported.
				// Clearing the flag first keeps EndGame from being called every frame.
				destroy = false;
				IslandsManager.Instance.currentGameObject.EndGame (false);
			}
		} else {
			tailAnim.Stop ();
			transform.Find ("scope").transform.Find ("dust").GetComponent<ParticleSystem> ().Pause ();
			// Stopping a running explosion and setting anim makes Update replay it from the start
			// when the game runs again.
			if (transform.Find ("explosion").GetComponent<Animation> ().isPlaying) {
				transform.Find ("explosion").GetComponent<Animation> ().Stop ();
				anim = true;
			}
		}

	}

	void OnTriggerStay2D (Collider2D col)
	{
		// Only colliders whose object is named exactly "bullet" count as hits.
		if (col.name == "bullet") {
			
			if(!transform.Find ("explosion").GetComponent<Animation>().isPlaying)
				transform.Find ("explosion").GetComponent<Animation>().Play();

			GameObject.Find ("game").GetComponent<PM_GameManager> ().bullets.Remove (col.gameObject);
			Destroy (col.gameObject);
            // The counter drops only for bullets marked inScope and never goes below zero.
            if (dzialkoInput.countBullets > 0 && col.gameObject.GetComponent<PM_Bullet>().inScope)
                dzialkoInput.countBullets--;

			// The damage stage is read from the current sprite: spr1 becomes spr2, spr2 becomes
			// spr3, and any other sprite, in practice spr3, means the third and fatal hit.
			if (sprRen.sprite == spr1) {
				sprRen.sprite = spr2;

				transform.Find ("dzialkoGrafika").GetComponent<SpriteRenderer> ().sprite = dzialkoSpr2;
				if (GetComponent<AudioSource> ()) {
					GetComponent<AudioSource> ().clip = explo;
					GetComponent<AudioSource> ().Play ();
				}
			} else if (sprRen.sprite == spr2) {
				sprRen.sprite = spr3;
				transform.Find ("dzialkoGrafika").GetComponent<SpriteRenderer> ().sprite = dzialkoSpr3;

				if (GetComponent<AudioSource> ()) {
					GetComponent<AudioSource> ().clip = explo;
					GetComponent<AudioSource> ().Play ();
				}
			} else {
				// Explosion children are scaled to 4 for the fatal blast; InitData scales them
				// back to 1.
				foreach (Transform child in transform.Find ("explosion").transform)
				{
					child.localScale = new Vector3(4,4,4);
				}

				tailAnim.Stop ();

				transform.Find ("explosion").GetComponent<Animation> ().Play ();

				GetComponent<Collider2D> ().enabled = false;
				foreach (SpriteRenderer sprite in GetComponentsInChildren<SpriteRenderer>())
					sprite.enabled = false;
				foreach (SpriteRenderer sprite in transform.Find("tail").GetComponentsInChildren<SpriteRenderer>())
					sprite.enabled = false;
				transform.Find ("dzialkoGrafika").GetComponent<SpriteRenderer> ().enabled = false;
				transform.Find ("dzialko").GetComponent<Collider2D> ().enabled = false;
				transform.Find ("dzialko").transform.Find ("gradient").GetComponent<Collider2D> ().enabled = false;

				// scope is looked up by name across the whole scene, not under this ship, so the
				// first object named "scope" is used.
				GameObject scope = GameObject.Find ("scope");
				scope.GetComponent<SpriteRenderer> ().enabled = false;
				scope.GetComponent<Collider2D> ().enabled = false;
				scope.transform.Find ("dust").GetComponent<Renderer> ().enabled = false;
				GetComponent<Collider2D> ().enabled = false;

				if (GetComponent<AudioSource> ()) {
					GetComponent<AudioSource> ().clip = die;
					GetComponent<AudioSource> ().Play ();
				}
				// Update sees this flag and ends the game once the explosion animation stops.
				destroy = true;
			}

		}

	}

	/// <summary>
	/// Reset game object initial state
	/// </summary>
	internal void InitData ()
	{
		// Clearing anim keeps a leftover pause flag from replaying the explosion after a reset.
		anim = false;

		sprRen = GetComponent<SpriteRenderer>();
		sprRen.sprite = spr1;
		sprRen.enabled = true;
		GetComponent<Collider2D>().enabled = true;
		dustParticle = transform.Find("scope").transform.Find("dust").GetComponent<ParticleSystem>();


		tailAnim = transform.Find("tail").GetComponent<Animation>();
		dzialkoInput = transform.Find("dzialko").GetComponent<PM_InputManager>();
		explosionAnim = transform.Find ("explosion").GetComponent<Animation>();

		// Undoes the 4x scale applied by the fatal hit.
		foreach (Transform child in transform.Find ("explosion").transform)
		{
			child.localScale = new Vector3(1f,1f,1f);
		}

		transform.Find("tail").GetComponent<Animation>().Play();
		foreach (SpriteRenderer sprite in transform.Find("tail").GetComponentsInChildren<SpriteRenderer>())
			sprite.enabled = true;
		
		transform.Find("dzialkoGrafika").GetComponent<SpriteRenderer>().sprite = dzialkoSpr1;
		transform.Find ("dzialkoGrafika").GetComponent<SpriteRenderer> ().enabled = true;
		transform.Find ("dzialko").GetComponent<Collider2D> ().enabled = true;
		transform.Find ("dzialko").transform.Find ("gradient").GetComponent<SpriteRenderer> ().enabled = true;
		transform.Find ("dzialko").transform.Find ("gradient").GetComponent<Collider2D> ().enabled = true;

		GameObject scopeLocal = GameObject.Find ("scope");
		scopeLocal.GetComponent<Collider2D> ().enabled = true;
		transform.Find ("dzialko").transform.Find ("gradient").GetComponent<Collider2D> ().enabled = true;
	}
}
