/*
 * A cooldown zone whose Interact refuses while cooling down; otherwise it notifies listeners and
 * restarts the cooldown.
 */
using AtomicEntities.GameEntity.Core;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class HealingZone : CooldownInteractableZone
    {
        public override bool Interact(IGameEntity interactor)
        {
            if (!IsIdle) return false;
            InvokeInteracted(interactor);
            return true;
        }
    }
}
