using System;

namespace Solbetor.Core
{
    /// <summary>
    /// A point that shows or hides a visual, and tells when it does.
    /// </summary>
    public interface IYuCoVisualHolder
    {
        event Action<bool> OnShown;
        bool IsShownHolder { get; }
        void ShowHolder();
        void HideHolder();
    }
}
