using AtomicEntities.GameEntity.Core;

namespace AtomicEntities.GameEntity.Elements
{
    /// <summary>
    /// The tags an entity was given in the inspector.
    /// </summary>
    public interface IGameTags : IGameEntityBehaviour
    {
        void Install(IGameEntity entity);
    }
}
