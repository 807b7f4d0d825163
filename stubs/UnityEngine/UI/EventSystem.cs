// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: the current event system and the selected object; it casts no rays.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

        /// <summary>The first enabled event system, as in Unity.</summary>
        public static EventSystem current { get { return enabledSystems.Count > 0 ? enabledSystems[0] : null; } }

        /// <summary>Set when a Selectable is clicked (Unity selects it on the press that comes before the click).</summary>
        public GameObject currentSelectedGameObject { get; internal set; }

        /// <summary>Nothing is under the pointer: the stand-in draws nothing and casts no rays.</summary>
        public bool IsPointerOverGameObject() { return false; }

        protected virtual void OnEnable() { if (!enabledSystems.Contains(this)) enabledSystems.Add(this); }

        protected virtual void OnDisable() { enabledSystems.Remove(this); }
    }
}
