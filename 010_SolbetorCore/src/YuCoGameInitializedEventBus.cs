using System;

namespace Solbetor.Core
{
    /// <summary>
    /// Announces that the game has been initialized: its context is installed and the boot began.
    /// </summary>
    public static class YuCoGameInitializedEventBus
    {
        public static event Action OnEvent;

        public static void Publish()
        {
            OnEvent?.Invoke();
        }
    }
}
