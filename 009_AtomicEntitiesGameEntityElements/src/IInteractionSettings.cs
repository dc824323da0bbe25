/*
 * Interaction tuning values: mode, hold duration and repeat delay.
 */
namespace AtomicEntities.GameEntity.Elements
{
    public interface IInteractionSettings
    {
        InteractionMode Mode { get; }
        float HoldDuration { get; }
        float RepeatDelay { get; }
    }
}
