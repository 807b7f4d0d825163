// Stand-in for Unity's UnityEngine.Events.UnityEvent family: the calls that the editor wires (persistent,
// serialized with the object, so Instantiate copies them), then the runtime listeners, in the order added.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public enum UnityEventCallState { Off = 0, EditorAndRuntime = 1, RuntimeOnly = 2 }

    /// <summary>A call that the editor wires: a method of a target object, with the argument the
    /// editor gives it (none, or the event's own when arguments is null).</summary>
    [Serializable]
    class PersistentCall
    {
        public Object target;
        public MethodInfo method;
        public object[] arguments;
        public UnityEventCallState state = UnityEventCallState.RuntimeOnly;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<PersistentCall> persistentCalls = new List<PersistentCall>();

        // Runtime listeners are not serialized in Unity, so Instantiate does not copy them.
        [NonSerialized] readonly List<Delegate> listeners = new List<Delegate>();

        internal void Add(Delegate call) { if (call != null) listeners.Add(call); }

        /// <summary>A copy, so that listeners added or removed while the event runs take effect the next time.</summary>
        internal Delegate[] Calls() { return listeners.ToArray(); }

        /// <summary>The persistent calls that are on and whose target still exists.</summary>
        internal void InvokePersistent(params object[] eventArguments)
        {
            foreach (var call in persistentCalls.ToArray())
                if (call.state != UnityEventCallState.Off && call.target != null)
                    call.method.Invoke(call.target, BindingFlags.DoNotWrapExceptions, null, call.arguments ?? eventArguments, null);
        }

        /// <summary>Removes the runtime listeners; the persistent calls stay, as in Unity.</summary>
        public void RemoveAllListeners() { listeners.Clear(); }

        public void SetPersistentListenerState(int index, UnityEventCallState state) { persistentCalls[index].state = state; }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void Invoke() { InvokePersistent(); foreach (UnityAction call in Calls()) call(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (UnityAction<T0> call in Calls()) call(arg0); }
    }
}

namespace UnityEditor.Events
{
    using UnityEngine.Events;

    /// <summary>Stand-in for the editor's UnityEventTools: what the host's scene builders wire, as the
    /// editor's inspector does, to a method of a scene object (the call's target), with at most one
    /// argument.</summary>
    public static class UnityEventTools
    {
        static void Add(UnityEventBase unityEvent, Delegate call, object[] arguments)
        {
            var target = call.Target as UnityEngine.Object;
            if (target == null) throw new ArgumentException("A persistent call's target must be a UnityEngine.Object: " + call.Method.Name);
            unityEvent.persistentCalls.Add(new PersistentCall { target = target, method = call.Method, arguments = arguments });
        }

        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) { Add(unityEvent, call, new object[0]); }
        public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call) { Add(unityEvent, call, null); }
        public static void AddVoidPersistentListener(UnityEventBase unityEvent, UnityAction call) { Add(unityEvent, call, new object[0]); }
        public static void AddIntPersistentListener(UnityEventBase unityEvent, UnityAction<int> call, int argument) { Add(unityEvent, call, new object[] { argument }); }
        public static void AddBoolPersistentListener(UnityEventBase unityEvent, UnityAction<bool> call, bool argument) { Add(unityEvent, call, new object[] { argument }); }
        public static void AddStringPersistentListener(UnityEventBase unityEvent, UnityAction<string> call, string argument) { Add(unityEvent, call, new object[] { argument }); }
    }
}
