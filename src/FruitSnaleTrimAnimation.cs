/*
 * Animator state hook: entering the state clears "visible" and "reset" and hides the object
 * through OnDissapear, and leaving the state shows it again.
 */
using UnityEngine;

public class FruitSnaleTrimAnimation : StateMachineBehaviour {

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
            animator.SetBool("visible", false);
            animator.SetBool("reset", false);
            animator.gameObject.SendMessage("OnDissapear");
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
            animator.gameObject.SendMessage("OnAppear");
        }
    }
