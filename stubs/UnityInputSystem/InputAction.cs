// Stand-in for the Input System's InputAction: an action bound to one control path of the stand-in devices, read as Unity's actions are read.
using System;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }

    public class InputAction
    {
        private readonly ButtonControl _button;
        private readonly Vector2Control _value;

        /// <summary>Binds one of <c>&lt;Pointer&gt;/press|position</c>, <c>&lt;Mouse&gt;/leftButton|rightButton|delta|scroll</c>, <c>&lt;Keyboard&gt;/KEY</c>.</summary>
        public InputAction(string name = null, InputActionType type = default, string binding = null)
        {
            this.name = name;
            switch (binding)
            {
                case "<Pointer>/press": _button = Pointer.current.press; break;
                case "<Pointer>/position": _value = Pointer.current.position; break;
                case "<Mouse>/leftButton": _button = Mouse.current.leftButton; break;
                case "<Mouse>/rightButton": _button = Mouse.current.rightButton; break;
                case "<Mouse>/delta": _value = Mouse.current.delta; break;
                case "<Mouse>/scroll": _value = Mouse.current.scroll; break;
                // A null binding or any path not listed above is read as a keyboard key, so it
                // throws here, unlike Unity, which accepts an action with no binding or with a
                // path it cannot resolve.
                default: _button = Keyboard.current[Enum.Parse<Key>(binding.Substring("<Keyboard>/".Length), true)]; break;
            }
        }

        public string name { get; }
        public bool enabled { get; private set; }

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;

        public bool IsPressed() => enabled && _button != null && _button.isPressed;
        public bool WasPressedThisFrame() => enabled && _button != null && _button.wasPressedThisFrame;

        public T ReadValue<T>() where T : struct
        {
            if (!enabled) return default;
            object value = _value != null ? _value.ReadValue() : _button.isPressed ? 1f : 0f;
            return (T)value;
        }
    }
}
