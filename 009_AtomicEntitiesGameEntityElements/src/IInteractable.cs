/*
 * Contract for something an entity can interact with by press or hold; hold progress and the
 * begin, progress and end events serve hold mode, and Interact returns a success flag.
 */
using AtomicEntities.GameEntity.Core;
using System;

namespace AtomicEntities.GameEntity.Elements
{
    public interface IInteractable
    {
        float HoldProgress { get; }
        InteractionMode Mode { get; }

        event Action<IGameEntity> OnInteracted;
        event Action OnHoldBegin;
        event Action<float> OnHoldProgress;
        event Action OnHoldEnd;

        bool Interact(IGameEntity interactor);
        void RegisterSettings(IInteractionSettings settings);
    }
}
