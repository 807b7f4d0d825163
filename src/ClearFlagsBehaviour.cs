/*
 * On entering an animator state, sets every listed animator bool parameter to the one configured
 * value.
 */
using UnityEngine;

public class ClearFlagsBehaviour : StateMachineBehaviour {

	public string[] flagsToClear;
	public bool value;
	
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		foreach(string flag in flagsToClear) {
			animator.SetBool(flag, value);	
		}
	}
}
