// Stand-in for Unity's UnityEngine.UI.Button: holds its onClick listeners and calls them when clicked while active and interactable; draws nothing.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent onClickEvent = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return onClickEvent; } set { onClickEvent = value; } }

        /// <summary>What the event system sends for a click on the button.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            SelectOnClick();
            onClickEvent.Invoke();
        }
    }
}
