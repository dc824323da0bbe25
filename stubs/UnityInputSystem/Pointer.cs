// Stand-in for the Input System's Pointer (mouse or touch): one current pointer with position, delta and press, fed from the host's input lines.
using System.Globalization;
using System.Runtime.CompilerServices;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public partial class Pointer
    {
        public static Pointer current { get; } = new Pointer();

        private Vector2 _target;
        private bool _pressed;

        /// <summary>Screen position in pixels, origin at the bottom left.</summary>
        public Vector2Control position { get; } = new Vector2Control();
        /// <summary>How far the pointer moved this frame.</summary>
        public Vector2Control delta { get; } = new Vector2Control();
        public ButtonControl press { get; } = new ButtonControl();

        /// <summary>Takes <c>pointer X Y</c> (move to), <c>press [X Y]</c> and <c>release</c>.</summary>
        internal bool Take(string line)
        {
            var p = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
            if (p[0] != "pointer" && p[0] != "press" && p[0] != "release") return false;
            if (p.Length >= 3)
                _target = new Vector2(float.Parse(p[1], CultureInfo.InvariantCulture), float.Parse(p[2], CultureInfo.InvariantCulture));
            if (p[0] != "pointer") _pressed = p[0] == "press";
            return true;
        }

        internal void Step()
        {
            delta.Value = _target - position.Value;
            position.Value = _target;
            press.Step(_pressed);
        }
    }

    public static partial class InputSystem
    {
#pragma warning disable CA2255 // the input devices are part of the engine, installed when its assembly loads
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void InstallPointer()
        {
            EngineLoop.InputHandlers.Add(Pointer.current.Take);
            EngineLoop.BeforeFrame += Pointer.current.Step;
        }
    }
}
