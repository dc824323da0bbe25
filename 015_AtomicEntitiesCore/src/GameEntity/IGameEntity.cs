using Atomic.Entities;

namespace AtomicEntities.GameEntity.Core
{
    /// <summary>
    /// An entity of the game world: a character, an item, an interactable.
    /// </summary>
    public interface IGameEntity : IEntity
    {
    }

    /// <summary>
    /// A component (a collider's object, a view) that points at the entity it belongs to.
    /// </summary>
    public interface IGameEntityView
    {
        IGameEntity Entity { get; }
    }

    public interface IGameEntityBehaviour : IEntityBehaviour { }
    public interface IGameEntityInit : IGameEntityBehaviour, IEntityInit<IGameEntity> { }
    public interface IGameEntityEnable : IGameEntityBehaviour, IEntityEnable<IGameEntity> { }
    public interface IGameEntityDisable : IGameEntityBehaviour, IEntityDisable<IGameEntity> { }
    public interface IGameEntityDispose : IGameEntityBehaviour, IEntityDispose<IGameEntity> { }
    public interface IGameEntityTick : IGameEntityBehaviour, IEntityTick<IGameEntity> { }
    public interface IGameEntityFixedTick : IGameEntityBehaviour, IEntityFixedTick<IGameEntity> { }
    public interface IGameEntityLateTick : IGameEntityBehaviour, IEntityLateTick<IGameEntity> { }
    public interface IGameEntityGizmos : IGameEntityBehaviour, IEntityGizmos<IGameEntity> { }
}
