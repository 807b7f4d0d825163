// Stand-in for Unity's UnityEngine.UI.Toggle: holds isOn and tells onValueChanged listeners when it changes; a click flips it while active and interactable.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        /// <summary>The checkmark shown while the toggle is on.</summary>
        public Graphic graphic;

        public ToggleEvent onValueChanged = new ToggleEvent();

        bool isOnValue;

        public bool isOn
        {
            get { return isOnValue; }
            set
            {
                if (isOnValue == value) return;
                isOnValue = value;
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>What the event system sends for a click on the toggle.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            SelectOnClick();
            isOn = !isOn;
        }
    }
}
