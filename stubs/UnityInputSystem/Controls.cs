// Stand-in for the Input System's controls (ButtonControl, Vector2Control): values a device sets once a frame, read as Unity's controls are read.
namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        private bool _now;
        private bool _before;

        public bool isPressed => _now;
        public bool wasPressedThisFrame => _now && !_before;
        public bool wasReleasedThisFrame => !_now && _before;

        internal void Step(bool pressed)
        {
            _before = _now;
            _now = pressed;
        }
    }

    public class Vector2Control
    {
        internal Vector2 Value;

        public Vector2 ReadValue() => Value;
    }
}
