// Stand-in for Unity's UnityEngine.StateMachineBehaviour: a script on an animator state, whose
// OnStateEnter/OnStateUpdate/OnStateExit Unity calls as the state machine runs. The stand-in runs no
// state machine: the host (a test) calls them, as Unity would.
namespace UnityEngine
{
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
