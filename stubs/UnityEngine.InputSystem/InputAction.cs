// Stand-in for Unity's Input System (UnityEngine.InputSystem): InputAction with Enable/Disable,
// performed and ReadValue, its CallbackContext and InputActionType. There are no devices: the
// host or a test delivers input by action name through the engine stand-in, which forwards to
// InputAction.Deliver (raise performed) and InputAction.SetValue (a held value for polling).
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem {
    public enum InputActionType {
        Value,
        Button,
    }

    public sealed class InputAction {
        /// <summary>What a callback receives: the action's value at the time it fired.</summary>
        public struct CallbackContext {
            private readonly object m_value;

            internal CallbackContext(object a_value) {
                m_value = a_value;
            }

            public TValue ReadValue<TValue>() where TValue : struct {
                return Convert<TValue>(m_value);
            }
        }

        private static readonly List<WeakReference<InputAction>> s_actions = new List<WeakReference<InputAction>>();

        static InputAction() {
            Engine.Resetting += ResetState;
        }

        private readonly string m_name;
        private bool m_enabled;
        private object m_value;

        public event Action<CallbackContext> performed;

        public InputAction(string name = null, InputActionType type = default) {
            m_name = name;
            s_actions.Add(new WeakReference<InputAction>(this));
        }

        public void Enable() {
            m_enabled = true;
        }

        public void Disable() {
            m_enabled = false;
        }

        /// <summary>The held value; a disabled action reads as the default, as in Unity.</summary>
        public TValue ReadValue<TValue>() where TValue : struct {
            return m_enabled ? Convert<TValue>(m_value) : default;
        }

        private static TValue Convert<TValue>(object a_value) where TValue : struct {
            if (a_value == null) {
                return default;
            }

            if (a_value is TValue value) {
                return value;
            }

            if (a_value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(TValue))) {
                return (TValue)System.Convert.ChangeType(a_value, typeof(TValue), System.Globalization.CultureInfo.InvariantCulture);
            }

            throw new InvalidOperationException("Cannot read a value of type " + a_value.GetType().Name + " as " + typeof(TValue).Name);
        }

        /// <summary>Live actions with the given name, oldest first; forgets collected ones.</summary>
        private static List<InputAction> FindActions(string a_actionName) {
            var found = new List<InputAction>();
            for (int i = s_actions.Count - 1; i >= 0; i--) {
                if (!s_actions[i].TryGetTarget(out InputAction action)) {
                    s_actions.RemoveAt(i);
                }
                else if (action.m_name == a_actionName) {
                    found.Add(action);
                }
            }

            found.Reverse();
            return found;
        }

        /// <summary>
        /// Stand-in only: every enabled action with this name takes the value and raises performed.
        /// Disabled actions get nothing.
        /// </summary>
        internal static void Deliver(string a_actionName, object a_value) {
            List<InputAction> actions = FindActions(a_actionName);
            for (int i = 0; i < actions.Count; i++) {
                InputAction action = actions[i];
                // A handler earlier in this delivery may have disabled it.
                if (!action.m_enabled) {
                    continue;
                }

                action.m_value = a_value;
                action.performed?.Invoke(new CallbackContext(a_value));
            }
        }

        /// <summary>
        /// Stand-in only: every action with this name holds the value (read by ReadValue), without
        /// raising any event; e.g. a Move stick held in one direction.
        /// </summary>
        internal static void SetValue(string a_actionName, object a_value) {
            List<InputAction> actions = FindActions(a_actionName);
            for (int i = 0; i < actions.Count; i++) {
                actions[i].m_value = a_value;
            }
        }

        /// <summary>Stand-in only: forgets every action (engine reset between tests).</summary>
        internal static void ResetState() {
            s_actions.Clear();
        }
    }
}
