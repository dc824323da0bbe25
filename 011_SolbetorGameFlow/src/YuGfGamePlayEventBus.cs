using System;

namespace Solbetor.GameFlow
{
    /// <summary>
    /// The event of a new play state, published to every subscribed listener.
    /// </summary>
    public sealed class YuGfGamePlayEventBus
    {
        internal static event Action<YuGfGamePlayEventBus> Published;

        public YuGfGamePlayState NewPlayState { get; private set; }

        internal static void Publish(YuGfGamePlayState newPlayState)
        {
            Published?.Invoke(new YuGfGamePlayEventBus { NewPlayState = newPlayState });
        }
    }

    /// <summary>
    /// Raises OnEvent for each play-state event published while subscribed.
    /// </summary>
    public sealed class YuGfGamePlayEventBusListener
    {
        public event Action<YuGfGamePlayEventBus> OnEvent;

        public void Subscribe()
        {
            YuGfGamePlayEventBus.Published += Raise;
        }

        public void Unsubscribe()
        {
            YuGfGamePlayEventBus.Published -= Raise;
        }

        private void Raise(YuGfGamePlayEventBus e)
        {
            OnEvent?.Invoke(e);
        }
    }
}
