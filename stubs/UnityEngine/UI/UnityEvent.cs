// Stand-in for Unity's UnityEngine.Events.UnityEvent family: runtime listeners that Invoke really calls, in the order added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public enum UnityEventCallState { Off = 0, EditorAndRuntime = 1, RuntimeOnly = 2 }

    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are not serialized in Unity, so Instantiate does not copy them.
        [NonSerialized] readonly List<Delegate> listeners = new List<Delegate>();

        internal void Add(Delegate call) { if (call != null) listeners.Add(call); }

        /// <summary>A copy, so that listeners added or removed while the event runs take effect the next time.</summary>
        internal Delegate[] Calls() { return listeners.ToArray(); }

        public void RemoveAllListeners() { listeners.Clear(); }

        /// <summary>The stand-in has no inspector-wired (persistent) calls: the host wires a scene's
        /// listeners with AddListener, so there is nothing here to switch.</summary>
        public void SetPersistentListenerState(int index, UnityEventCallState state) { }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void Invoke() { foreach (UnityAction call in Calls()) call(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in Calls()) call(arg0); }
    }
}
