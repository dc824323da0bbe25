/*
 * Builds keyboard-and-mouse input actions in code and groups them as a Player set and a UI set,
 * enabling one set and disabling the other on each switch. The constructor switches to Player, so
 * a new instance reads movement keys at once. Properties read the actions live, while
 * GetInputSnapshot copies one frame's values into a struct that callers pass along.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace Solbetor.ExtInput
{
    /// <summary>
    /// The player's input actions in two maps: Player (move, look, zoom, aim, interact, attack,
    /// sprint, walk, jump, pause) and UI (click, point); one map is enabled at a time.
    /// </summary>
    public partial class YuInPlayerInput
    {
        /// <summary>
        /// Holds the pointer actions; SwitchMap enables them only while the Player set is disabled.
        /// </summary>
        public sealed class UIActions
        {
            public InputAction Click { get; } = new InputAction("Click", InputActionType.Button, "<Pointer>/press");
            public InputAction Point { get; } = new InputAction("Point", InputActionType.Value, "<Pointer>/position");
        }

        /// <summary>
        /// Key builds a Button bound to "&lt;Keyboard&gt;/" plus the name, so Key("w") binds
        /// "&lt;Keyboard&gt;/w" and is also named "w".
        /// </summary>
        private readonly InputAction _up = Key("w"), _left = Key("a"), _down = Key("s"), _right = Key("d");
        private readonly InputAction _interact = Key("e"), _sprint = Key("leftShift"), _walk = Key("leftAlt"), _jump = Key("space"), _pause = Key("escape");
        private readonly InputAction _look = new InputAction("Look", InputActionType.Value, "<Mouse>/delta");
        private readonly InputAction _zoom = new InputAction("Zoom", InputActionType.Value, "<Mouse>/scroll");
        private readonly InputAction _aim = new InputAction("Aim", InputActionType.Button, "<Mouse>/rightButton");
        private readonly InputAction _attack = new InputAction("Attack", InputActionType.Button, "<Mouse>/leftButton");
        /// <summary>
        /// SwitchMap enables or disables exactly the actions in this array, so a Player action
        /// missing from it is left untouched by every switch.
        /// </summary>
        private readonly InputAction[] _player;

        public YuInPlayerInput()
        {
            // Built here rather than at the field because a field initializer cannot read other
            // instance fields.
            _player = new[] { _up, _left, _down, _right, _interact, _sprint, _walk, _jump, _pause, _look, _zoom, _aim, _attack };
            SwitchMapToPlayer();
        }

        /// <summary>
        /// Property initializers run before the constructor body, so UI already exists when the
        /// constructor's switch disables its actions.
        /// </summary>
        public UIActions UI { get; } = new UIActions();
        /// <summary>
        /// The Player actions always switch together, so _jump being enabled stands for the whole
        /// Player set.
        /// </summary>
        public bool IsPlayerInputEnabled => _jump.enabled;
        /// <summary>
        /// Opposite keys cancel out; W and D together give (1, 1), clamped to length 1, about
        /// (0.71, 0.71).
        /// </summary>
        public Vector2 MoveVector => Vector2.ClampMagnitude(new Vector2(
            _right.ReadValue<float>() - _left.ReadValue<float>(), _up.ReadValue<float>() - _down.ReadValue<float>()), 1f);
        public Vector2 LookVector => _look.ReadValue<Vector2>();
        /// <summary>
        /// Only the vertical scroll is used; horizontal scroll is dropped.
        /// </summary>
        public float ZoomAxis => _zoom.ReadValue<Vector2>().y;
        public bool IsAimCameraHold => _aim.IsPressed();
        public bool IsPauseDown => _pause.WasPressedThisFrame();

        public void SwitchMapToPlayer() => SwitchMap(true);
        public void SwitchMapToUI() => SwitchMap(false);

        /// <summary>
        /// The "Down" fields are true only in the frame of the press, so take one snapshot per
        /// frame and pass it along rather than reading again.
        /// </summary>
        public InputSnapshot GetInputSnapshot() => new InputSnapshot
        {
            MoveVector = MoveVector,
            LookVector = LookVector,
            ZoomAxis = ZoomAxis,
            IsAimCameraHold = IsAimCameraHold,
            InteractDown = _interact.WasPressedThisFrame(),
            InteractHold = _interact.IsPressed(),
            PrimaryAttackDown = _attack.WasPressedThisFrame(),
            SprintHold = _sprint.IsPressed(),
            WalkHold = _walk.IsPressed(),
            JumpDown = _jump.WasPressedThisFrame(),
        };

        private void SwitchMap(bool player)
        {
            foreach (var action in _player)
                Switch(action, player);
            Switch(UI.Click, !player);
            Switch(UI.Point, !player);
        }

        private static void Switch(InputAction action, bool enable)
        {
            if (enable)
                action.Enable();
            else
                action.Disable();
        }

        private static InputAction Key(string key) => new InputAction(key, InputActionType.Button, "<Keyboard>/" + key);

        /// <summary>
        /// The player's input of one frame, read once and passed along by value.
        /// </summary>
        public struct InputSnapshot
        {
            public Vector2 MoveVector { get; set; }
            public Vector2 LookVector { get; set; }
            public float ZoomAxis { get; set; }
            public bool IsAimCameraHold { get; set; }
            /// <summary>
            /// Both come from _interact: InteractDown only in the frame the key goes down,
            /// InteractHold for as long as it stays pressed.
            /// </summary>
            public bool InteractDown { get; set; }
            public bool InteractHold { get; set; }
            public bool PrimaryAttackDown { get; set; }
            public bool SprintHold { get; set; }
            public bool WalkHold { get; set; }
            public bool JumpDown { get; set; }
        }
    }
}
