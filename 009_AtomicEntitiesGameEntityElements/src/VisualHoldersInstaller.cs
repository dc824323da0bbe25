/*
 * Registers the serialized VisualHolders on the entity and also adds it as an entity behaviour, so
 * the entity can drive its enable, disable and tick calls.
 */
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class VisualHoldersInstaller : SceneGameEntityInstaller
    {
        public override void Install(IGameEntity entity)
        {
            GameEntityElementsAPI.AddVisualHolders(entity, _visualHolders);
            entity.AddBehaviour(_visualHolders);
        }

        [SerializeField] private VisualHolders _visualHolders;
    }
}
