// Stand-in for Unity's UnityEngine.Input: it reads a state that the start example or a test sets
// (SetMouseButton, SetKey, SetTouches, mousePosition, acceleration); a button or key is "down" or
// "up" in the first frame that sees the change.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None = 0, Escape = 27 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<int> buttons = new HashSet<int>(), buttonsBefore = new HashSet<int>(), buttonsSeen = new HashSet<int>();
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysBefore = new HashSet<KeyCode>(), keysSeen = new HashSet<KeyCode>();
        static Touch[] touchList = new Touch[0];

        public static Vector3 mousePosition { get; set; }
        public static Vector3 acceleration { get; set; }

        /// <summary>Not Unity's: presses or releases a mouse button.</summary>
        public static void SetMouseButton(int button, bool pressed) { if (pressed) buttons.Add(button); else buttons.Remove(button); }

        /// <summary>Not Unity's: presses or releases a key.</summary>
        public static void SetKey(KeyCode key, bool pressed) { if (pressed) keys.Add(key); else keys.Remove(key); }

        /// <summary>Not Unity's: the touches that the next frames see.</summary>
        public static void SetTouches(params Touch[] touches) { touchList = touches ?? new Touch[0]; }

        internal static void BeginFrame()
        {
            buttonsBefore.Clear(); buttonsBefore.UnionWith(buttonsSeen); buttonsSeen.Clear(); buttonsSeen.UnionWith(buttons);
            keysBefore.Clear(); keysBefore.UnionWith(keysSeen); keysSeen.Clear(); keysSeen.UnionWith(keys);
        }

        internal static void Reset()
        {
            buttons.Clear(); buttonsBefore.Clear(); buttonsSeen.Clear(); keys.Clear(); keysBefore.Clear(); keysSeen.Clear();
            touchList = new Touch[0]; mousePosition = Vector3.zero; acceleration = Vector3.zero;
        }

        public static bool GetMouseButton(int button) { return buttonsSeen.Contains(button); }
        public static bool GetMouseButtonDown(int button) { return buttonsSeen.Contains(button) && !buttonsBefore.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return !buttonsSeen.Contains(button) && buttonsBefore.Contains(button); }

        public static bool GetKeyUp(KeyCode key) { return !keysSeen.Contains(key) && keysBefore.Contains(key); }

        public static int touchCount { get { return touchList.Length; } }
        public static Touch[] touches { get { return touchList.ToArray(); } }
        public static Touch GetTouch(int index) { return touchList[index]; }
    }
}
