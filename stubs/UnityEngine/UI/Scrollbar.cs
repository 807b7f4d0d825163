// Stand-in for Unity's UnityEngine.UI.Scrollbar: holds its value, snapped to its number of steps, and tells onValueChanged listeners when it changes; draws nothing.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        float valueValue;
        int steps;

        public ScrollEvent onValueChanged = new ScrollEvent();

        public float value
        {
            get
            {
                float v = valueValue;
                if (steps > 1) v = Mathf.Round(v * (steps - 1)) / (steps - 1);
                return v;
            }
            set
            {
                float was = valueValue;
                valueValue = Mathf.Clamp01(value);
                if (valueValue != was) onValueChanged.Invoke(this.value);
            }
        }

        public int numberOfSteps { get { return steps; } set { steps = value; } }
    }
}
