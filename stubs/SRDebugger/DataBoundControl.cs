// Stand-in for the SRDebugger options panel's DataBoundControl: the base of a control that shows one
// property of an object. Bind takes the object and its property; the control reads the value when it
// is bound and when it starts, and again whenever the object tells (INotifyPropertyChanged) that the
// property changed, handing each new value to OnValueUpdated.
using System;
using System.ComponentModel;
using System.Reflection;
using UnityEngine;

namespace SRDebugger.UI.Controls
{
    public abstract class DataBoundControl : MonoBehaviour
    {
        object prevValue;
        bool hasValue;

        public object PropertyTarget { get; private set; }
        public PropertyInfo Property { get; private set; }
        public bool IsReadOnly { get; private set; }

        public void Bind(string propertyName, object obj, PropertyInfo prop)
        {
            PropertyTarget = obj;
            Property = prop;
            IsReadOnly = !prop.CanWrite;
            OnBind(propertyName, prop.PropertyType);
            var notify = obj as INotifyPropertyChanged;
            if (notify != null)
                notify.PropertyChanged += (sender, e) => { if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == prop.Name) Refresh(); };
            Refresh();
        }

        /// <summary>Reads the property and passes its value on when it differs from the last one.</summary>
        public void Refresh()
        {
            if (Property == null) return;
            var value = Property.GetValue(PropertyTarget, null);
            if (hasValue && Equals(value, prevValue)) return;
            prevValue = value;
            hasValue = true;
            OnValueUpdated(value);
        }

        protected virtual void Start()
        {
            Refresh();
        }

        protected virtual void OnBind(string propertyName, Type t)
        {
        }

        protected abstract void OnValueUpdated(object newValue);

        public abstract bool CanBind(Type type, bool isReadOnly);
    }
}
