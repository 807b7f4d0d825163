// Stand-in for Unity's UnityEngine.EventSystems.BaseEventData and PointerEventData: the data an input event carries.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }

        public bool used { get; private set; }

        public void Use() { used = true; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        /// <summary>How far the pointer moved since the last event, in screen pixels.</summary>
        public Vector2 delta { get; set; }
    }
}
