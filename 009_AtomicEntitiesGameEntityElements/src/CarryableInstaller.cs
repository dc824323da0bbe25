/*
 * Registers the serialized Carryable on the entity, both as its carryable element and as one of
 * its behaviours.
 */
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class CarryableInstaller : SceneGameEntityInstaller
    {
        [SerializeField] private Carryable _carryable;

        public override void Install(IGameEntity entity)
        {            
            entity.AddCarryable(_carryable);
            entity.AddBehaviour(_carryable);
        }
    }
}
