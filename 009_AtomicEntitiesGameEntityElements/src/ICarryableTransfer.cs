/*
 * Contract for a point that interacting entities insert carried items into or extract them from,
 * switched on and off through Activate and Deactivate. CanExtract and CanInsert are settable
 * predicates, and it also supplies interaction settings.
 */
using System;
using AtomicEntities.GameEntity.Core;

namespace AtomicEntities.GameEntity.Elements
{
    public interface ICarryableTransfer : IInteractionSettings, IGameEntityInit, IGameEntityEnable, IGameEntityDisable
    {
        bool IsActive { get; }

        event Action<bool> OnActiveChanged;
        event Action OnActivated;
        event Action OnDeactivated;
        event Action<IGameEntity> OnExtracted;
        event Action<IGameEntity> OnInserted;
        
        Func<IGameEntity, bool> CanExtract { get; set; }
        Func<IGameEntity, bool> CanInsert { get; set; }

        void Activate();
        void Deactivate();
        bool Extract(IGameEntity interactor);
        bool Insert(IGameEntity interactor);
    }
}
