using System;

namespace Solbetor.GameFlow
{
    /// <summary>
    /// The event of a new play state, published to every subscribed listener.
    /// </summary>
    public sealed class YuGfGamePlayEventBus
    {
        private static event Action<YuGfGamePlayEventBus> Published;

        public YuGfGamePlayState NewPlayState { get; private set; }

        internal static void Publish(YuGfGamePlayState newPlayState)
        {
            Published?.Invoke(new YuGfGamePlayEventBus { NewPlayState = newPlayState });
        }

        internal static void Add(Action<YuGfGamePlayEventBus> handler) => Published += handler;
        internal static void Remove(Action<YuGfGamePlayEventBus> handler) => Published -= handler;
    }

    /// <summary>
    /// Raises OnEvent for each play-state event published while subscribed.
    /// </summary>
    public sealed class YuGfGamePlayEventBusListener
    {
        public event Action<YuGfGamePlayEventBus> OnEvent;

        public void Subscribe()
        {
            YuGfGamePlayEventBus.Add(Raise);
        }

        public void Unsubscribe()
        {
            YuGfGamePlayEventBus.Remove(Raise);
        }

        private void Raise(YuGfGamePlayEventBus e)
        {
            OnEvent?.Invoke(e);
        }
    }
}
