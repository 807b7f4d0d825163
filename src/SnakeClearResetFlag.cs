/*
 * Entering the state clears "reset", so each reset request triggers once.
 */
using UnityEngine;

public class SnakeClearResetFlag : StateMachineBehaviour {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
            animator.SetBool("reset", false);
        }
    }
