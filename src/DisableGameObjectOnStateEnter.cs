/*
 * Deactivates the animator's whole game object as soon as the state is entered.
 */
using UnityEngine;

public class DisableGameObjectOnStateEnter : StateMachineBehaviour {

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		animator.gameObject.SetActive(false);
	}
}
