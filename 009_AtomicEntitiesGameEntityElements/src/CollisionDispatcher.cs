/*
 * Listens for collisions reported by the entity's collision dispatcher. It deactivates the
 * carryable transfer of any struck entity that has game tags, the damageable tag and a transfer,
 * and ignores everything else. Init must fetch the dispatcher before Enable subscribes.
 */
using System;
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;
using Solbetor.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    [Serializable]
    public sealed class CollisionDispatcher : ICollisionDispatcher
    {
        private YuCoCollisionDispatcher _dispatcher;
        
        public void Init(IGameEntity entity)
        {
            _dispatcher = entity.GetCollisionDispatcher();
        }

        public void Enable(IGameEntity entity)
        {
            _dispatcher.OnEnter += OnEnter;
        }

        public void Disable(IGameEntity entity)
        {
            _dispatcher.OnEnter -= OnEnter;
        }

        private void OnEnter(Collision coll)
        {
            // Only colliders whose GameObject carries an IGameEntity component count.
            if (!coll.gameObject.TryGetComponent<IGameEntity>(out var other))
                return;
            if (!other.HasGameTags())
                return;
            if (!other.HasDamageableTag())
                return;     
            if (!other.HasCarryableTransfer())
                return;
            // Targeted entity
            other.GetCarryableTransfer().Deactivate();
        }
    }
}
