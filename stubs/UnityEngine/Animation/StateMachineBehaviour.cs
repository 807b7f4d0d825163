// Stand-in for Unity's UnityEngine.StateMachineBehaviour: a script on an animator state, whose
// OnStateEnter/OnStateUpdate/OnStateExit Unity calls as the state machine runs. The stand-in's Animator
// calls OnStateEnter and OnStateExit as its layers enter and leave the states that hold them
// (RuntimeAnimatorController.behaviours); OnStateUpdate it never calls.
namespace UnityEngine
{
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
