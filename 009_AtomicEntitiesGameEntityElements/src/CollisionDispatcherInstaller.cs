/*
 * Registers the scene collision dispatcher on the entity and adds the CollisionDispatcher
 * behaviour, which looks that dispatcher up in its Init.
 */
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;
using Solbetor.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class CollisionDispatcherInstaller : SceneGameEntityInstaller
    {
        [SerializeField] private YuCoCollisionDispatcher _dispatcher;
        [SerializeField] private CollisionDispatcher _collision;

        public override void Install(IGameEntity entity)
        {
            entity.AddCollisionDispatcher(_dispatcher);
            entity.AddBehaviour(_collision);
        }
    }
}
