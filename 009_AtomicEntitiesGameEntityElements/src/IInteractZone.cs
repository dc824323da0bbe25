using AtomicEntities.GameEntity.Core;

namespace AtomicEntities.GameEntity.Elements
{
    /// <summary>
    /// Interacts, at intervals, with every interactable inside the entity's capsule.
    /// </summary>
    public interface IInteractZone : IGameEntityInit, IGameEntityTick
    {
    }
}
