using AtomicEntities.GameEntity.Core;

namespace AtomicEntities.GameEntity.Elements
{
    /// <summary>
    /// Reacts to the collisions of the entity while it is enabled.
    /// </summary>
    public interface ICollisionDispatcher : IGameEntityInit, IGameEntityEnable, IGameEntityDisable
    {
    }
}
