/*
 * An Animator state callback that, on entering its state, rewinds the hero's "yeti" state, stops
 * and disables its Animator, and clears PEN_Yeti.startAnimation.
 */
using UnityEngine;

public class PEN_YetiAnimator : StateMachineBehaviour {

	void Start () {
		
	}

	void Update () {
		
	}

	public void EndStartAnimation () {
		GameObject.Find ("hero").GetComponent<Animator>().Play("yeti",0,0);
		GameObject.Find ("hero").GetComponent<Animator>().speed = 0;
		GameObject.Find ("hero").GetComponent<Animator>().enabled = false;
		GameObject.Find ("hero").GetComponent<PEN_Yeti>().startAnimation = false;
	}

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		EndStartAnimation ();
	}
}
