/*
 * Registers the serialized CarryableTransfer on the entity as its transfer element and as a
 * behaviour, so collision handling can find and deactivate it.
 */
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class CarryableTransferInstaller : SceneGameEntityInstaller
    {
        [SerializeField] private CarryableTransfer _carryableTransfer;

        public override void Install(IGameEntity entity)
        {
            entity.AddCarryableTransfer(_carryableTransfer);
            entity.AddBehaviour(_carryableTransfer);
        }
    }
}
