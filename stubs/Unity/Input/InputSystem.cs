// Stand-in for UnityEngine.InputSystem (engine not available here): actions and the mouse answer from values the
// host sets (plain public members).
using UnityEngine;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public string name;

        // Set by the host: the action's current value (for example a Vector2 or a float) and its trigger flag.
        public object value;
        public bool triggered;

        public InputAction(string name = null) { this.name = name; }

        public T ReadValue<T>() where T : struct { return value is T t ? t : default; }
    }

    public class Vector2Control
    {
        // Set by the host.
        public Vector2 value;

        public Vector2 ReadValue() { return value; }
    }

    public class Mouse
    {
        public static Mouse current { get; set; } = new Mouse();

        public Vector2Control position { get; } = new Vector2Control();
    }

    public class PlayerInput : MonoBehaviour
    {
    }
}
