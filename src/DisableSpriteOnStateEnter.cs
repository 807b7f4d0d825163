/*
 * On state entry, hides the sprite renderer of the animator's object if it has one, and otherwise
 * does nothing.
 */
using UnityEngine;

public class DisableSpriteOnStateEnter : StateMachineBehaviour {

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		SpriteRenderer renderer = animator.gameObject.GetComponent<SpriteRenderer>();
		
		if(renderer) {
			renderer.enabled = false;
		}
	}
}
