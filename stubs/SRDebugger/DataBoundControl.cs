// Stand-in for the SRDebugger options panel's DataBoundControl: the base of a control that shows one
// property of an object; the members that the game's ReadOnlyControl overrides.
using System;
using UnityEngine;

namespace SRDebugger.UI.Controls
{
    public abstract class DataBoundControl : MonoBehaviour
    {
        protected virtual void Start()
        {
        }

        protected virtual void OnBind(string propertyName, Type t)
        {
        }

        protected abstract void OnValueUpdated(object newValue);

        public abstract bool CanBind(Type type, bool isReadOnly);
    }
}
