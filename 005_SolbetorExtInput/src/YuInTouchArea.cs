using UnityEngine;
using UnityEngine.InputSystem;

namespace Solbetor.ExtInput
{
    /// <summary>A look area: while held, gives the pointer's drag of this frame.</summary>
    public class YuInTouchArea : YuInPointerWidget
    {
        private Vector2 _delta;

        public Vector2 Delta
        {
            get
            {
                Refresh();
                return _delta;
            }
        }

        /// <summary>Gives this frame's drag and leaves none for later reads in the same frame.</summary>
        public Vector2 ConsumeDelta()
        {
            var delta = Delta;
            _delta = Vector2.zero;
            return delta;
        }

        protected override void OnPointerRead(Pointer pointer)
        {
            _delta = IsHeld && !IsHeldFromThisFrame ? pointer.delta.ReadValue() : Vector2.zero;
        }
    }
}
