/*
 * Drives interaction with a selected target, advanced through Interact with a time step.
 */
using AtomicEntities.GameEntity.Core;
using System;

namespace AtomicEntities.GameEntity.Elements
{
    public interface IInteractSelected
    {
        event Action<IGameEntity> OnInteracted;
        bool CanInteract { get; }
        void Interact(float deltaTime);
    }
}
