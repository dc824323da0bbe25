/*
 * Forwards the carrier's OnCarried events to a callback given at construction, subscribing on
 * enable and unsubscribing on disable.
 */
using System;
using Atomic.Elements;
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class CarrierBehaviour : IGameEntityBehaviour, IGameEntityInit, IGameEntityEnable, IGameEntityDisable
    {
        private ICarrier _carrier;
        private readonly Action<bool> _onCarried;

        public CarrierBehaviour(Action<bool> onCarried)
        {
            _onCarried = onCarried;
        }
        
        public void Init(IGameEntity entity)
        {
            // Init must run before Enable, and the carrier element must already be on the entity;
            // otherwise Enable has no carrier to subscribe to.
            _carrier = GameEntityElementsAPI.GetCarrier(entity);
        }
        
        public void Enable(IGameEntity entity)
        {
            _carrier.OnCarried += OnCarried;
        }

        public void Disable(IGameEntity entity)
        {
            _carrier.OnCarried -= OnCarried;
        }

        private void OnCarried(bool isCarried)
        {
            _onCarried?.Invoke(isCarried);
        }
    }
}
