// Stand-in for the Input System's Keyboard and Mouse: key and button states, mouse delta and scroll, fed from the host's input lines once a frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Only these keys exist here, numbered from zero; Unity's Key enum has many more and begins
    /// with None.
    /// </summary>
    public enum Key { Space, Enter, Escape, Tab, LeftShift, LeftCtrl, LeftAlt, W, A, S, D, E, Q, F, R }

    public partial class Keyboard
    {
        public static Keyboard current { get; } = new Keyboard();

        private readonly Dictionary<Key, ButtonControl> _keys = new Dictionary<Key, ButtonControl>();
        private readonly HashSet<Key> _down = new HashSet<Key>();

        /// <summary>
        /// A control exists only after its first lookup, which is why Take looks a key up before
        /// marking it; Unity's keyboard holds a KeyControl for every key from the start.
        /// </summary>
        public ButtonControl this[Key key] => _keys.TryGetValue(key, out var control) ? control : _keys[key] = new ButtonControl();

        /// <summary>Takes <c>key NAME down</c> and <c>key NAME up</c>.</summary>
        internal bool Take(string line)
        {
            var p = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (p.Length != 3 || p[0] != "key" || !Enum.TryParse(p[1], true, out Key key)) return false;
            _ = this[key];
            if (p[2] == "down") _down.Add(key); else _down.Remove(key);
            return true;
        }

        internal void Step()
        {
            foreach (var pair in _keys) pair.Value.Step(_down.Contains(pair.Key));
        }
    }

    public partial class Mouse
    {
        public static Mouse current { get; } = new Mouse();

        private Vector2 _move;
        private float _scroll;
        private bool _left, _right;

        /// <summary>How far the mouse moved this frame, in pixels.</summary>
        public Vector2Control delta { get; } = new Vector2Control();
        public Vector2Control scroll { get; } = new Vector2Control();
        public ButtonControl leftButton { get; } = new ButtonControl();
        public ButtonControl rightButton { get; } = new ButtonControl();

        /// <summary>Takes <c>mouse DX DY</c> (one frame's motion), <c>mouse left|right down|up</c> and <c>scroll Y</c>.</summary>
        internal bool Take(string line)
        {
            var p = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (p.Length == 2 && p[0] == "scroll")
                _scroll += float.Parse(p[1], CultureInfo.InvariantCulture);
            else if (p.Length == 3 && p[0] == "mouse" && (p[1] == "left" || p[1] == "right"))
            {
                if (p[1] == "left") _left = p[2] == "down"; else _right = p[2] == "down";
            }
            else if (p.Length == 3 && p[0] == "mouse")
                _move += new Vector2(float.Parse(p[1], CultureInfo.InvariantCulture), float.Parse(p[2], CultureInfo.InvariantCulture));
            else
                return false;
            return true;
        }

        internal void Step()
        {
            delta.Value = _move;
            scroll.Value = new Vector2(0f, _scroll);
            _move = Vector2.zero;
            _scroll = 0f;
            leftButton.Step(_left);
            rightButton.Step(_right);
        }
    }

    public static partial class InputSystem
    {
#pragma warning disable CA2255 // the input devices are part of the engine, installed when its assembly loads
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void InstallKeyboardAndMouse()
        {
            EngineLoop.InputHandlers.Add(Keyboard.current.Take);
            EngineLoop.InputHandlers.Add(Mouse.current.Take);
            EngineLoop.BeforeFrame += Keyboard.current.Step;
            EngineLoop.BeforeFrame += Mouse.current.Step;
        }
    }
}
