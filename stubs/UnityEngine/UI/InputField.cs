// Stand-in for Unity's UnityEngine.UI.InputField: holds its text, passes what is set through onValidateInput and tells onValueChanged; no keyboard.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public enum CharacterValidation { None = 0 }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        string textValue = "";
        OnChangeEvent onValueChangedEvent = new OnChangeEvent();

        public CharacterValidation characterValidation { get; set; }

        public OnValidateInput onValidateInput { get; set; }

        public OnChangeEvent onValueChanged { get { return onValueChangedEvent; } set { onValueChangedEvent = value; } }

        /// <summary>As in Unity, a text that is set goes through onValidateInput a character at a time
        /// (a '\0' answer drops the character), and a change is sent to onValueChanged.</summary>
        public string text
        {
            get { return textValue; }
            set
            {
                if (textValue == value) return;
                value = value ?? "";
                if (onValidateInput != null)
                {
                    var kept = "";
                    foreach (var c in value)
                    {
                        var v = onValidateInput(kept, kept.Length, c);
                        if (v != 0) kept += v;
                    }
                    value = kept;
                }
                textValue = value;
                onValueChangedEvent.Invoke(textValue);
            }
        }
    }
}
