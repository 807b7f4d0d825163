// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour: the base of the UI components, with its message hooks.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Start() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}
