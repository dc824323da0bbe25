using UnityEngine;
using UnityEngine.InputSystem;

namespace Solbetor.ExtInput
{
    /// <summary>
    /// An on-screen control: a screen area (pixels, origin at the bottom left) that a press of the
    /// pointer takes hold of; the hold lasts until the release, wherever the pointer goes.
    /// </summary>
    public abstract class YuInPointerWidget : MonoBehaviour
    {
        public Rect area;

        private int _frame = -1;

        protected bool IsHeld { get; private set; }
        /// <summary>True on the frame the hold begins.</summary>
        protected bool IsHeldFromThisFrame { get; private set; }

        private void Update() => Refresh();

        /// <summary>Reads the pointer once a frame, whichever script asks first.</summary>
        protected void Refresh()
        {
            if (_frame == Time.frameCount)
                return;

            _frame = Time.frameCount;
            var pointer = Pointer.current;
            IsHeldFromThisFrame = pointer.press.wasPressedThisFrame && area.Contains(pointer.position.ReadValue());
            IsHeld = pointer.press.wasPressedThisFrame ? IsHeldFromThisFrame : IsHeld && pointer.press.isPressed;
            OnPointerRead(pointer);
        }

        protected virtual void OnPointerRead(Pointer pointer)
        {
        }
    }
}
