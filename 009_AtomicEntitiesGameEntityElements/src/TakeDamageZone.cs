/*
 * A cooldown zone whose Interact refuses while cooling down; otherwise it notifies listeners and
 * restarts the cooldown.
 */
using AtomicEntities.GameEntity.Core;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class TakeDamageZone : CooldownInteractableZone
    {
        public override bool Interact(IGameEntity interactor)
        {
            if(!IsIdle) return false;
            InvokeInteracted(interactor);
            return true;
        }
    }
}
