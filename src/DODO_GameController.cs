/*
 * Runs a two-lane runner in which an upper and a lower group of dodos, each led by one big dodo,
 * share one speed value. While the current game reports isRunning, Update copies that speed into
 * the dodos, both scrolling backgrounds and both plant controllers, then raycasts around each big
 * dodo for hits. FixedUpdate adds score, ramps the speed about once a second and, once endGame is
 * set, waits out a timer before ending the round. Pause, resume, restart and continue edit the
 * same speed, timers and dodo flags and then rely on UpdateSpeed to spread them. Each dodo list is
 * indexed 0 to 2, and RestartGame makes entry 0 the big dodo.
 */
using UnityEngine;
using System.Collections.Generic;

public class DODO_GameController : MonoBehaviour {

	/// <summary>
	/// Jumps, collision checks and revivals act on the big dodos; RestartGame reassigns them to
	/// entry 0 of their lane list.
	/// </summary>
	public DODO_Dodo bigDodoUp, bigDodoDown;
	public DODO_BgLoop bgUp, bgDown;
	public DODO_PlantsController plantsUp, plantsDown;
	public List<DODO_Dodo> dodosUp, dodosDown;
	/// <summary>
	/// Only colliders on these layers count as hits in CheckCollisions.
	/// </summary>
	public LayerMask layer;

	/// <summary>
	/// Shared base speed; UpdateSpeed hands it to the two lanes with opposite signs.
	/// </summary>
	public float speed;
	public bool endGame;
	private float previousSpeed;
	/// <summary>
	/// Scale for each speed step, between 0.75 and 1.25 depending on the current game's difficulty.
	/// </summary>
	private float difficulty;

	//TIMERS
	private float speedTimer= 1;
	/// <summary>
	/// Seconds to wait after endGame is set before the round is closed; RestartGame and
	/// ContinueGame put it back to 1.
	/// </summary>
	private float endTimer = 1;

	// Use this for initialization
	void Start () {
		difficulty = IslandsManager.Instance.currentGameObject.GetDifficultyLerp(0.75f,1.25f);
	}
	
	// Update is called once per frame
	void Update () {
		if(IslandsManager.Instance.currentGameObject.isRunning){
			// Speed is pushed every frame so changes from input, pause or speed steps reach all
			// moving parts within one frame.
			UpdateSpeed();
			CheckCollisions();
		}
	}

	void FixedUpdate(){
		if(IslandsManager.Instance.currentGameObject.isRunning){
			// Runs on the fixed step, so the score grows by one per physics step while the upper
			// big dodo moves, whatever the frame rate.
			UpdatePoints();
			EndingGame();
			IncreaseSpeed();
		}
	}

	void PauseGame(){
		// previousSpeed is the only copy of the running speed until ResumeGame restores it.
		previousSpeed=speed;
		speed=0;
		foreach(DODO_Dodo d in dodosUp){
			// Small dodos animate through a dodo_small child and big ones through dodo; the dodo
			// child is checked first because RestartGame can move it to another lane entry.
			if(d.small){
				d.transform.FindChild("dodo_small").GetComponent<Animator>().speed=0;
			} else {
				if(d.transform.FindChild("dodo")) d.transform.FindChild("dodo").GetComponent<Animator>().speed=0;
			}
		}
		foreach(DODO_Dodo d in dodosDown){
			if(d.small){
				d.transform.FindChild("dodo_small").GetComponent<Animator>().speed=0;
			} else {
				if(d.transform.FindChild("dodo")) d.transform.FindChild("dodo").GetComponent<Animator>().speed=0;
			}
		}
		foreach(GameObject g in plantsUp.currentPlants){
			g.GetComponent<Animator>().speed=0;
		}
		foreach(GameObject g in plantsDown.currentPlants){
			g.GetComponent<Animator>().speed=0;
		}
		// Pushed at once because Update only applies speed while the game runs.
		UpdateSpeed();
	}

	void ResumeGame(){
		speed=previousSpeed;
		foreach(DODO_Dodo d in dodosUp){
			if(d.small){
				d.transform.FindChild("dodo_small").GetComponent<Animator>().speed=1;
			} else {
				if(d.transform.FindChild("dodo")) d.transform.FindChild("dodo").GetComponent<Animator>().speed=1;
			}
		}
		foreach(DODO_Dodo d in dodosDown){
			if(d.small){
				d.transform.FindChild("dodo_small").GetComponent<Animator>().speed=1;
			} else {
				if(d.transform.FindChild("dodo")) d.transform.FindChild("dodo").GetComponent<Animator>().speed=1;
			}
		}
		foreach(GameObject g in plantsUp.currentPlants){
			g.GetComponent<Animator>().speed=1;
		}
		foreach(GameObject g in plantsDown.currentPlants){
			g.GetComponent<Animator>().speed=1;
		}
		UpdateSpeed();
	}

	void RestartGame(){
		// The shared dodo visual moves from the current big dodo to entry 0 before bigDodoDown is
		// reassigned; swapping these lines would look up the child on the new holder, which may
		// not have it yet.
		bigDodoDown.transform.FindChild("dodo").parent=dodosDown[0].transform;
		bigDodoDown=dodosDown[0];
		// Zeroing the local position snaps the moved visual onto its new parent.
		bigDodoDown.transform.FindChild("dodo").localPosition=Vector3.zero;

		bigDodoUp.transform.FindChild("dodo").parent=dodosUp[0].transform;
		bigDodoUp=dodosUp[0];
		bigDodoUp.transform.FindChild("dodo").localPosition=Vector3.zero;

		// Expects at least three entries per list: index 0 becomes the big dodo with the full
		// animator, and indexes 1 and 2 become small dodos.
		for(int i=0;i<3;i++){
			dodosUp[i].Reset();
			dodosDown[i].Reset();
			if(i==0){
				dodosUp[i].small=false;
				dodosDown[i].small=false;
				dodosUp[i].transform.FindChild("death").gameObject.SetActive(false);
				dodosUp[i].transform.FindChild("dodo").gameObject.SetActive(true);
				dodosUp[i].transform.FindChild("dodo").GetComponent<Animator>().SetBool("moving",dodosUp[i].moving);
				dodosUp[i].transform.FindChild("dodo").GetComponent<Animator>().SetBool("jumping",dodosUp[i].jumping);
				// Play followed by Update(0) applies the idle pose in this frame rather than on
				// the next animator tick.
				dodosUp[i].transform.FindChild("dodo").GetComponent<Animator>().Play("idle",0,0);
				dodosUp[i].transform.FindChild("dodo").GetComponent<Animator>().Update(0);

				dodosDown[i].transform.FindChild("death").gameObject.SetActive(false);
				dodosDown[i].transform.FindChild("dodo").gameObject.SetActive(true);
				dodosDown[i].transform.FindChild("dodo").GetComponent<Animator>().SetBool("moving",dodosUp[i].moving);
				dodosDown[i].transform.FindChild("dodo").GetComponent<Animator>().SetBool("jumping",dodosUp[i].jumping);
				dodosDown[i].transform.FindChild("dodo").GetComponent<Animator>().Play("idle",0,0);
				dodosDown[i].transform.FindChild("dodo").GetComponent<Animator>().Update(0);
			} else {
				dodosUp[i].small=true;
				dodosDown[i].small=true;
				dodosUp[i].transform.FindChild("death").gameObject.SetActive(false);
				dodosUp[i].transform.FindChild("dodo_small").gameObject.SetActive(true);
				dodosUp[i].transform.FindChild("dodo_small").GetComponent<Animator>().Play("idle",0,0);
				dodosUp[i].transform.FindChild("dodo_small").GetComponent<Animator>().Update(0);

				dodosDown[i].transform.FindChild("death").gameObject.SetActive(false);
				dodosDown[i].transform.FindChild("dodo_small").gameObject.SetActive(true);
				dodosDown[i].transform.FindChild("dodo_small").GetComponent<Animator>().Play("idle",0,0);
				dodosDown[i].transform.FindChild("dodo_small").GetComponent<Animator>().Update(0);
			}
		}
		bgUp.Reset();
		bgDown.Reset();

		plantsUp.Reset();
		plantsDown.Reset();

		endGame=false;
		endTimer=1;
		speedTimer=1;
		// Speed stays zero until a tap in DODO_Input sets the start speed.
		speed=0;
	}

	void ContinueGame(){
		endGame=false;
		endTimer=1;
		speedTimer=1;
		// A continue always restarts at speed 10, not at the speed reached before the lanes died.
		speed=10;
		endGame=false;

		bool up=false;
		bool down=false;

		// A lane counts as wiped out only when three of its dodos are dead, matching the three
		// entries RestartGame sets up.
		int i=0;
		foreach(DODO_Dodo d in dodosUp){
			if(d.Dead){
				i++;
			}
		}
		if(i==3){
			up=true;
		}

		i=0;
		foreach(DODO_Dodo d in dodosDown){
			if(d.Dead){
				i++;
			}
		}
		if(i==3){
			down=true;
		}

		// When one lane is wiped out, its big dodo is revived and the other lane's survivors are
		// restarted with the same timers; when neither lane is wiped out, no dodo is revived here.
		if(up && !down){
			bigDodoUp.Dead=false;
			bigDodoUp.Hurt=true;
			bigDodoUp.moving=true;
			// justSpawned makes CheckCollisions skip this dodo; DeadTimer, HurtTimer and
			// ColliderTimer are handed to DODO_Dodo as 0.4, 0.3 and 1.
			bigDodoUp.justSpawned=true;
			bigDodoUp.DeadTimer=0.4f;
			bigDodoUp.HurtTimer=0.3f;
			bigDodoUp.ColliderTimer=1;
			bigDodoUp.transform.FindChild("dodo").gameObject.SetActive(true);
			bigDodoUp.transform.FindChild("dodo").GetComponent<Animator>().SetBool("moving", bigDodoUp.moving);
			bigDodoUp.transform.FindChild("dodo").GetComponent<Animator>().speed=1;

			foreach(DODO_Dodo d in dodosDown){
				if(!d.Dead){
					d.Hurt=true;
					d.justSpawned=true;
					d.moving=true;
					d.DeadTimer=0.4f;
					d.HurtTimer=0.3f;
					d.ColliderTimer=1;
					if(d.small){
						// Small dodos are restarted by playing the run state from its first frame,
						// big ones through the moving bool.
						d.transform.FindChild("dodo_small").GetComponent<Animator>().Play("run",0,0);
						d.transform.FindChild("dodo_small").GetComponent<Animator>().speed=1;
					} else {
						d.transform.FindChild("dodo").GetComponent<Animator>().SetBool("moving",d.moving);
						d.transform.FindChild("dodo").GetComponent<Animator>().speed=1;
					}
				}
			}
		} else if(down && !up) {
			bigDodoDown.Dead=false;
			bigDodoDown.Hurt=true;
			bigDodoDown.moving=true;
			bigDodoDown.justSpawned=true;
			bigDodoDown.DeadTimer=0.4f;
			bigDodoDown.HurtTimer=0.3f;
			bigDodoDown.ColliderTimer=1;
			bigDodoDown.transform.FindChild("dodo").gameObject.SetActive(true);
			bigDodoDown.transform.FindChild("dodo").GetComponent<Animator>().SetBool("moving", bigDodoDown.moving);
			bigDodoDown.transform.FindChild("dodo").GetComponent<Animator>().speed=1;

			foreach(DODO_Dodo d in dodosUp){
				if(!d.Dead){
					d.Hurt=true;
					d.justSpawned=true;
					d.moving=true;
					d.DeadTimer=0.4f;
					d.HurtTimer=0.3f;
					d.ColliderTimer=1;
					if(d.small){
						d.transform.FindChild("dodo_small").GetComponent<Animator>().Play("run",0,0);
						d.transform.FindChild("dodo_small").GetComponent<Animator>().speed=1;
					} else {
						d.transform.FindChild("dodo").GetComponent<Animator>().SetBool("moving",d.moving);
						d.transform.FindChild("dodo").GetComponent<Animator>().speed=1;
					}
				}
			}
		} else if(down && up) {
			bigDodoUp.Dead=false;
			bigDodoUp.Hurt=true;
			bigDodoUp.moving=true;
			bigDodoUp.justSpawned=true;
			bigDodoUp.DeadTimer=0.4f;
			bigDodoUp.HurtTimer=0.3f;
			bigDodoUp.ColliderTimer=1;
			bigDodoUp.transform.FindChild("dodo").gameObject.SetActive(true);
			bigDodoUp.transform.FindChild("dodo").GetComponent<Animator>().SetBool("moving", bigDodoUp.moving);
			bigDodoUp.transform.FindChild("dodo").GetComponent<Animator>().speed=1;

			bigDodoDown.Dead=false;
			bigDodoDown.Hurt=true;
			bigDodoDown.moving=true;
			bigDodoDown.justSpawned=true;
			bigDodoDown.DeadTimer=0.4f;
			bigDodoDown.HurtTimer=0.3f;
			bigDodoDown.ColliderTimer=1;
			bigDodoDown.transform.FindChild("dodo").gameObject.SetActive(true);
			bigDodoDown.transform.FindChild("dodo").GetComponent<Animator>().SetBool("moving", bigDodoDown.moving);
			bigDodoDown.transform.FindChild("dodo").GetComponent<Animator>().speed=1;


		}
		// Runs in every case, so both big dodo visuals are active after a continue.
		if(!bigDodoDown.transform.FindChild("dodo").gameObject.activeSelf) bigDodoDown.transform.FindChild("dodo").gameObject.SetActive(true);
		if(!bigDodoUp.transform.FindChild("dodo").gameObject.activeSelf) bigDodoUp.transform.FindChild("dodo").gameObject.SetActive(true);
	}

	void CheckCollisions(){
		if(!bigDodoDown.justSpawned){
			// Rays start 50 units below the bone_000 point and run horizontally along the dodo's
			// right axis.
			Vector3 offset = bigDodoDown.transform.FindChild("dodo").FindChild("bone_000").position;
			// Lower lane: 25 units against the right axis, then 75 along it; the upper lane
			// mirrors these directions. Either hit calls Die, so both may fire in the same frame.
			RaycastHit2D hit = Physics2D.Raycast(new Vector3(offset.x,offset.y-50,0),-bigDodoDown.transform.right,25,layer);

			if(hit.collider!=null){
				bigDodoDown.Die();
			}
			hit = Physics2D.Raycast(new Vector3(offset.x,offset.y-50,0),bigDodoDown.transform.right,75,layer);
			if(hit.collider!=null){
				bigDodoDown.Die();
			}
		}

		if(!bigDodoUp.justSpawned){
			Vector3 offset = bigDodoUp.transform.FindChild("dodo").FindChild("bone_000").position;
			RaycastHit2D hit = Physics2D.Raycast(new Vector3(offset.x,offset.y-50,0),bigDodoUp.transform.right,25,layer);
			if(hit.collider!=null){
				bigDodoUp.Die();
			}
			hit = Physics2D.Raycast (new Vector3(offset.x,offset.y-50,0),-bigDodoUp.transform.right,75,layer);
			if(hit.collider!=null){
				bigDodoUp.Die();
			}
		}
	}

	/// <summary>
	/// Example with speed 10: the upper front layer scrolls at 0.333 and the back at 0.167, lights
	/// at 10.7, bushes and lianas at 12, and palms at 7.5; the lower lane gets negative values,
	/// with lights, bushes and lianas all at -10.7 and palms at -7.5.
	/// </summary>
	void UpdateSpeed(){
		// Only indexes 0 to 2 are updated; any further list entries keep their old speed.
		for(int i=0;i<3;i++){
			dodosUp[i].speed=speed;
			dodosDown[i].speed=speed;
		}
		bgUp.speed = speed; bgUp.front.Speed = new Vector2(speed/30f,0);  bgUp.back.Speed = new Vector2(speed/60f,0);
		foreach(DODO_BgElement e in bgUp.elements){
			if(e.elementName == "light") e.speed = speed*1.07f;
			else if(e.elementName == "bush" || e.elementName == "liana") e.speed = speed*1.2f;
			else if(e.elementName == "palm") e.speed = speed*0.75f;
		}
		bgDown.speed = speed; bgDown.front.Speed = new Vector2(-speed/30f,0); bgDown.back.Speed = new Vector2(-speed/60f,0);
		foreach(DODO_BgElement e in bgDown.elements){
			if(e.elementName == "light" || e.elementName == "bush" || e.elementName == "liana") e.speed = -speed*1.07f;
			else if(e.elementName == "palm") e.speed = -speed*0.75f;
		}
		// While speed is positive, upper plants move toward negative x and lower plants toward
		// positive x.
		plantsUp.speed=-speed;
		plantsDown.speed=speed;
	}

	void IncreaseSpeed(){
		// Speed only ramps while the upper big dodo moves. FixedUpdate calls this, so
		// Time.deltaTime is the fixed step and a step lands about once a second; with difficulty
		// 1.25, speed 10 reaches 11.25 after about ten seconds.
		if(bigDodoUp.moving){
			if(speedTimer>0) speedTimer-=Time.deltaTime;
			else{
				speed+=0.1f*difficulty;
				speedTimer=1;
			}
		}
	}

	void UpdatePoints(){
		if(bigDodoUp.moving){
			IslandsManager.Instance.currentGameObject.ChangeScore(1);
		}
	}

	void EndingGame(){
		// Once endGame is set, the round ends after one second of endTimer, and the death markers
		// on every dodo are hidden before EndGame(false) is called.
		if(endGame){
			if(endTimer>0) endTimer-=Time.deltaTime;
			else{
				foreach(DODO_Dodo d in dodosUp){
					d.transform.FindChild("death").gameObject.SetActive(false);
				}
				foreach(DODO_Dodo d in dodosDown){
					d.transform.FindChild("death").gameObject.SetActive(false);
				}
				IslandsManager.Instance.currentGameObject.EndGame(false);
			}
		}
	}

}
