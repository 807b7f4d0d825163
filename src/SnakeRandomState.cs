using UnityEngine;

/// <summary>
/// Animator state that, after a random delay between minTime and maxTime, sets the chosen bool
/// parameter and plays the "tongue" sound. After the delay expires it reapplies this every update
/// while the state lasts, restarting the sound only when it has stopped.
/// </summary>
public class SnakeRandomState : StateMachineBehaviour {

        public string parameterName;
        public bool targetValue;
        public float minTime = 1.0f;
        public float maxTime = 5.0f;

        private float targetTime;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
            targetTime = Random.Range(minTime, maxTime);
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
            targetTime -= Time.deltaTime;
            if (targetTime <= 0) {
                animator.SetBool(parameterName, targetValue);
                // The sound is looked up by the object name "tongue" on each expired update.
                var tongueSound = GameObject.Find("tongue").GetComponent<AudioSource>();
                if(!tongueSound.isPlaying)
                {
                    tongueSound.Play();
                }
            }
        }

    }
