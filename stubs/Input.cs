// Stand-in for Unity's Input System, written from the scripts' use (not Unity's code): actions bound to control
// paths, a 2D-vector composite, and a mouse. The host presses and releases controls through InputSystem.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button }

    public class InputAction
    {
        internal static readonly List<InputAction> enabledActions = new List<InputAction>();
        internal static readonly HashSet<string> held = new HashSet<string>();
        internal readonly List<(string part, string path)> bindings = new List<(string, string)>();
        public readonly string name;
        public readonly InputActionType type;

        public event Action<CallbackContext> started, performed, canceled;

        /// <summary>
        /// CallbackContext is empty in this stub, so a handler gets no value or control from it,
        /// unlike Unity's, which carries both; handlers here have to read the action itself.
        /// </summary>
        public struct CallbackContext { }

        public InputAction(string name = null, InputActionType type = default, string binding = null)
        {
            this.name = name;
            this.type = type;
            if (binding != null) bindings.Add((null, binding));
        }

        /// <summary>
        /// The composite name is ignored: parts named Up, Down and Left give those directions and
        /// any other part name gives right, whatever composite is asked for, unlike Unity, which
        /// builds the named composite type.
        /// </summary>
        public CompositeSyntax AddCompositeBinding(string composite) => new CompositeSyntax(this);
        public bool enabled => enabledActions.Contains(this);
        public void Enable() { if (!enabled) enabledActions.Add(this); }
        public void Disable() => enabledActions.Remove(this);

        public TValue ReadValue<TValue>() where TValue : struct =>
            !enabled ? default : typeof(TValue) == typeof(Vector2) ? (TValue)(object)Composite() : (TValue)(object)(Pressed() ? 1f : 0f);

        Vector2 Composite()
        {
            Vector2 sum = Vector2.zero;
            foreach (var (part, path) in bindings.Where(b => b.part != null && held.Contains(b.path)))
                sum += part == "Up" ? new Vector2(0, 1) : part == "Down" ? new Vector2(0, -1) : part == "Left" ? new Vector2(-1, 0) : new Vector2(1, 0);
            return sum.normalized;
        }

        bool Pressed() => bindings.Any(b => b.part == null && held.Contains(b.path)) || Composite().sqrMagnitude > 0;

        // started and performed on press, performed on each change of a value, canceled on release.
        internal static void Set(string path, bool down)
        {
            var actions = enabledActions.Where(a => a.bindings.Any(b => b.path == path)).ToList();
            var before = actions.Select(a => a.Pressed()).ToList();
            if (down) held.Add(path);
            else held.Remove(path);
            for (int i = 0; i < actions.Count; i++)
            {
                InputAction action = actions[i];
                bool now = action.Pressed();
                if (now && !before[i])
                {
                    action.started?.Invoke(default);
                    action.performed?.Invoke(default);
                }
                else if (now && action.type == InputActionType.Value) action.performed?.Invoke(default);
                else if (!now && before[i]) action.canceled?.Invoke(default);
            }
        }
    }

    public struct CompositeSyntax
    {
        readonly InputAction action;
        internal CompositeSyntax(InputAction action) { this.action = action; }

        public CompositeSyntax With(string name, string binding)
        {
            action.bindings.Add((name, binding));
            return this;
        }
    }

    public class Vector2Control
    {
        public Vector2 value;
        public Vector2 ReadValue() => value;
    }

    public class Mouse
    {
        /// <summary>
        /// Mouse.current is never null in this stub, unlike Unity, where it is null when no mouse
        /// is present.
        /// </summary>
        public static readonly Mouse current = new Mouse();
        public readonly Vector2Control position = new Vector2Control();
    }

    // The host's hands on the keyboard and mouse: controls by path, such as "<Keyboard>/e" or "<Mouse>/leftButton".
    public static class InputSystem
    {
        public static void Press(string path) => InputAction.Set(path, true);
        public static void Release(string path) => InputAction.Set(path, false);

        internal static void Reset()
        {
            InputAction.enabledActions.Clear();
            InputAction.held.Clear();
            Mouse.current.position.value = new Vector2(Screen.width / 2f, Screen.height / 2f);
        }
    }
}
