/*
 * Resolves a collider to a game entity, either directly from a component or through a view
 * component that exposes one.
 */
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public static class GameEntityUseCase
    {
        public static bool TryGameEntity(this Collider collider, out IGameEntity gameEntity)
        {
            var isEntity = collider.TryGetComponent(out gameEntity);
            if (isEntity == false)
            {
                // The view is checked only when the collider's object has no IGameEntity
                // component.
                if (collider.TryGetComponent(out IGameEntityView gameEntityView))
                {
                    gameEntity = gameEntityView.Entity;
                    isEntity = true;
                }
            }

            return isEntity;
        }
    }
}
