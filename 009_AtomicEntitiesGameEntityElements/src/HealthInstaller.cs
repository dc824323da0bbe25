/*
 * Registers the serialized Health on the entity as its health element; no behaviour is added,
 * since Health has no lifecycle methods.
 */
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{    
    public sealed class HealthInstaller : SceneGameEntityInstaller
    {                
        [SerializeField] private Health _health;
        
        public override void Install(IGameEntity entity)
        {
            entity.AddHealth(_health);
        }
    }
}
