// Stand-in for the game engine's input package: the mouse, and input actions bound by path to the
// pointer and touches that the player sets; an enabled action is polled once a frame and raises
// started / performed / canceled as its control is pressed and let go.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }

    public class Vector2Control
    {
        readonly Func<Vector2> read;
        internal Vector2Control(Func<Vector2> read) { this.read = read; }
        public Vector2 ReadValue() => read();
    }

    public class Mouse
    {
        public static Mouse current { get; } = new Mouse();
        public Vector2Control position { get; } = new Vector2Control(() => UnityEngine.Input.mousePosition);
    }

    public class InputAction
    {
        public struct CallbackContext
        {
            internal InputAction action;
        }

        static readonly List<InputAction> enabledActions = new List<InputAction>();
        readonly List<string> bindings = new List<string>();
        bool wasPressed;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            this.name = name;
            if (binding != null) bindings.Add(binding);
        }

        public string name { get; }
        public bool enabled { get; private set; }
        public event Action<CallbackContext> started, performed, canceled;

        public void AddBinding(string path) => bindings.Add(path);
        public void Enable() { if (!enabled) { enabled = true; enabledActions.Add(this); } }
        public void Disable() { enabled = false; enabledActions.Remove(this); }

        /// <summary>Reads the first bound control that is in use: touches before the mouse.</summary>
        public T ReadValue<T>() where T : struct
        {
            object value = typeof(T) == typeof(Vector2) ? (object)Position() : IsPressed() ? 1f : 0f;
            return (T)value;
        }

        static Touch? Finger(string path)
        {
            int index = path.Contains("touch1") ? 1 : 0;
            return UnityEngine.Input.touchCount > index ? UnityEngine.Input.GetTouch(index) : (Touch?)null;
        }

        bool IsPressed() => bindings.Any(b => b.StartsWith("<Mouse>") ? UnityEngine.Input.GetMouseButton(0) : Finger(b) != null);

        Vector2 Position()
        {
            foreach (string b in bindings)
            {
                if (b.StartsWith("<Mouse>")) return UnityEngine.Input.mousePosition;
                Touch? t = Finger(b);
                if (t != null) return t.Value.position;
            }
            return Vector2.zero;
        }

        /// <summary>Called by the loop once a frame.</summary>
        internal static void Poll()
        {
            foreach (InputAction a in enabledActions.ToList())
            {
                bool pressed = a.IsPressed();
                var context = new CallbackContext { action = a };
                if (pressed && !a.wasPressed) { a.wasPressed = true; a.started?.Invoke(context); a.performed?.Invoke(context); }
                else if (!pressed && a.wasPressed) { a.wasPressed = false; a.canceled?.Invoke(context); }
            }
        }
    }
}

namespace UnityEngine.InputSystem.EnhancedTouch
{
    public class Touch
    {
    }
}

namespace UnityEngine.InputSystem.LowLevel
{
    public struct TouchState
    {
    }
}
