/*
 * State behaviour that resets the animator's playback speed to 1.3 each time its state is entered.
 */
using UnityEngine;

public class WM_MummyAnimator : StateMachineBehaviour {
	void Start () {
	
	}
	
	void Update () {
	
	}

	public void EndStartAnimation() {
	}

	override public void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		animator.speed = 1.3f;
	}
}
