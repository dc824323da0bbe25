using UnityEngine;

namespace Solbetor.Core
{
    /// <summary>
    /// The application's cursor: a hidden cursor is locked to the game view, a visible one is free.
    /// </summary>
    public sealed class YuCoCursor : YuCoSingletonBase<YuCoCursor>
    {
        public bool Visible
        {
            get => Cursor.visible;
            set
            {
                Cursor.visible = value;
                Cursor.lockState = value ? CursorLockMode.None : CursorLockMode.Locked;
            }
        }
    }
}
