// Stand-in for Unity's UnityEngine.UI.Scrollbar: holds its value, snapped to its number of steps; draws nothing.
namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        float valueValue;
        int steps;

        public float value
        {
            get
            {
                float v = valueValue;
                if (steps > 1) v = Mathf.Round(v * (steps - 1)) / (steps - 1);
                return v;
            }
            set { valueValue = Mathf.Clamp01(value); }
        }

        public int numberOfSteps { get { return steps; } set { steps = value; } }
    }
}
