// Stand-in for Unity's UnityEngine.UI.Selectable: the interactable flag shared by buttons, toggles and the rest; no transitions.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        bool interactableValue = true;

        public bool interactable { get { return interactableValue; } set { interactableValue = value; } }

        public virtual bool IsInteractable() { return interactableValue; }

        /// <summary>The press before a click selects the object, as Unity's event system does.</summary>
        internal void SelectOnClick()
        {
            var system = EventSystem.current;
            if (system != null) system.currentSelectedGameObject = gameObject;
        }
    }
}
