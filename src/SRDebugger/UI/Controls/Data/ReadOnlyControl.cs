/*
 * Debugger control that displays a read-only string property: binding puts the property name in
 * the title, and each value update writes the value's string form to the value text.
 */
using System;
using JetBrains.Annotations;
using SRF;
using UnityEngine.UI;

namespace SRDebugger.UI.Controls.Data
{
    public class ReadOnlyControl : DataBoundControl
    {
        [RequiredField, UsedImplicitly]
        public Text ValueText;

        [RequiredField, UsedImplicitly]
        public Text Title;

        protected override void Start()
        {
            base.Start();
        }

        protected override void OnBind(string propertyName, Type t)
        {
            base.OnBind(propertyName, t);
            Title.text = propertyName;
        }

        protected override void OnValueUpdated(object newValue)
        {
            ValueText.text = Convert.ToString(newValue);
        }

        public override bool CanBind(Type type, bool isReadOnly)
        {
            // Writable or non-string properties are left to other controls.
            return type == typeof (string) && isReadOnly;
        }
    }
}
