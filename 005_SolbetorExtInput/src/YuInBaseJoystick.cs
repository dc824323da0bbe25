using UnityEngine;
using UnityEngine.InputSystem;

namespace Solbetor.ExtInput
{
    /// <summary>An on-screen stick: while held, the pointer's offset from the area's centre, one at the area's edge.</summary>
    public class YuInBaseJoystick : YuInPointerWidget
    {
        public Vector2 Direction
        {
            get
            {
                Refresh();
                if (!IsHeld)
                    return Vector2.zero;

                var radius = Mathf.Min(area.width, area.height) * 0.5f;
                return Vector2.ClampMagnitude((Pointer.current.position.ReadValue() - area.center) / radius, 1f);
            }
        }
    }
}
