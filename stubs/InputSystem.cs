// Stand-in for the Unity engine (not the engine): input actions read the stand-in keyboard; only
// bindings inside the map's binding mask act, and each change of an action's value calls back
// with the phases Started, Performed and Canceled.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    /// <summary>Only here because the scripts name this namespace.</summary>
    public class UnityEvent
    {
    }
}

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase
    {
        Disabled,
        Waiting,
        Started,
        Performed,
        Canceled
    }

    public enum InputActionType
    {
        Value,
        Button
    }

    public struct InputBinding
    {
        /// <summary>Such as "&lt;Keyboard&gt;/w".</summary>
        public string path;
        /// <summary>Binding groups, separated by ';'.</summary>
        public string groups;
        /// <summary>For a part of a 2D vector composite: Up, Down, Left or Right.</summary>
        public string name;

        public static InputBinding MaskByGroup(string group) => new InputBinding { groups = group };

        internal bool Matches(InputBinding? mask)
        {
            return mask == null || (groups ?? string.Empty).Split(';').Contains(mask.Value.groups);
        }

        internal KeyCode Key => Enum.Parse<KeyCode>(path.Substring(path.IndexOf('/') + 1), ignoreCase: true);
    }

    public class InputAction
    {
        private readonly List<InputBinding> m_Bindings = new List<InputBinding>();
        private readonly InputActionMap m_Map;
        internal Vector2 m_Value;

        internal InputAction(InputActionMap map, string name, InputActionType type)
        {
            m_Map = map;
            this.name = name;
            this.type = type;
        }

        public string name { get; }
        public InputActionType type { get; }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void AddBinding(string path, string groups = null)
        {
            m_Bindings.Add(new InputBinding { path = path, groups = groups });
        }

        /// <summary>
        /// The composite name is ignored, so every composite built here reads as a 2D vector of Up,
        /// Down, Left and Right parts, whereas Unity picks the composite type from this name.
        /// </summary>
        public CompositeSyntax AddCompositeBinding(string composite) => new CompositeSyntax(this);

        /// <summary>A button reads 1 while held; a 2D vector reads the held directions, normalized.</summary>
        public TValue ReadValue<TValue>() where TValue : struct
        {
            // Reads the keys afresh on each call and never checks that the map is enabled, so a
            // disabled action still reads its held keys, whereas Unity gives the default value for
            // a disabled action.
            Vector2 value = Evaluate();
            return typeof(TValue) == typeof(float) ? (TValue)(object)value.magnitude : (TValue)(object)value;
        }

        private Vector2 Evaluate()
        {
            Vector2 sum = Vector2.zero;
            foreach (InputBinding binding in m_Bindings.Where(b => b.Matches(m_Map.bindingMask) && Engine.IsHeld(b.Key)))
            {
                sum = sum + binding.name switch
                {
                    "Up" => new Vector2(0f, 1f),
                    "Down" => new Vector2(0f, -1f),
                    "Left" => new Vector2(-1f, 0f),
                    "Right" => new Vector2(1f, 0f),
                    _ => new Vector2(1f, 0f)
                };
            }
            if (type == InputActionType.Button)
            {
                return sum == Vector2.zero ? sum : new Vector2(1f, 0f);
            }
            return sum == Vector2.zero ? sum : sum * (1f / sum.magnitude);
        }

        internal void Update()
        {
            Vector2 previous = m_Value;
            m_Value = Evaluate();
            if (previous == Vector2.zero && m_Value != Vector2.zero)
            {
                started?.Invoke(new CallbackContext(this, InputActionPhase.Started));
                performed?.Invoke(new CallbackContext(this, InputActionPhase.Performed));
            }
            else if (m_Value != Vector2.zero && m_Value != previous)
            {
                performed?.Invoke(new CallbackContext(this, InputActionPhase.Performed));
            }
            else if (m_Value == Vector2.zero && previous != Vector2.zero)
            {
                Cancel();
            }
        }

        internal void Cancel()
        {
            m_Value = Vector2.zero;
            canceled?.Invoke(new CallbackContext(this, InputActionPhase.Canceled));
        }

        public readonly struct CallbackContext
        {
            private readonly InputAction m_Action;

            internal CallbackContext(InputAction action, InputActionPhase phase)
            {
                m_Action = action;
                this.phase = phase;
            }

            public InputActionPhase phase { get; }
            public TValue ReadValue<TValue>() where TValue : struct => m_Action.ReadValue<TValue>();
        }

        public readonly struct CompositeSyntax
        {
            private readonly InputAction m_Action;

            internal CompositeSyntax(InputAction action)
            {
                m_Action = action;
            }

            public CompositeSyntax With(string name, string binding, string groups = null)
            {
                m_Action.m_Bindings.Add(new InputBinding { path = binding, groups = groups, name = name });
                return this;
            }
        }
    }

    public class InputActionMap
    {
        private static readonly List<InputActionMap> s_Enabled = new List<InputActionMap>();
        private readonly List<InputAction> m_Actions = new List<InputAction>();

        public InputActionMap(string name)
        {
            this.name = name;
        }

        public string name { get; }
        public InputBinding? bindingMask { get; set; }

        public InputAction AddAction(string name, InputActionType type = InputActionType.Value)
        {
            var action = new InputAction(this, name, type);
            m_Actions.Add(action);
            return action;
        }

        public void Enable()
        {
            if (!s_Enabled.Contains(this))
            {
                s_Enabled.Add(this);
            }
        }

        /// <summary>An action that is held is canceled.</summary>
        public void Disable()
        {
            if (s_Enabled.Remove(this))
            {
                foreach (InputAction action in m_Actions.Where(a => a.m_Value != Vector2.zero))
                {
                    action.Cancel();
                }
            }
        }

        internal static void UpdateEnabled()
        {
            foreach (InputAction action in s_Enabled.ToList().SelectMany(map => map.m_Actions))
            {
                action.Update();
            }
        }
    }
}
