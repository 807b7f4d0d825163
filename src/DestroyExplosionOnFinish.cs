/*
 * Destroys the animated object once its animator leaves the state carrying this behaviour.
 */
using UnityEngine;

public class DestroyExplosionOnFinish : StateMachineBehaviour {
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        Destroy(animator.gameObject);
    }
}
