/*
 * Adds a per-interaction cooldown to a zone: each InvokeInteracted restarts the timer at
 * _cooldown, Update counts it down and clamps it at zero, and IsIdle is true only at zero or
 * below. With _onceInteract set, the object deactivates right after notifying listeners.
 */
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public abstract class CooldownInteractableZone : BaseInteractableZone
    {
        public override bool IsIdle => _tickTimer <= 0;

        private void Update()
        {
            if (_tickTimer < 0)
                return;

            _tickTimer -= Time.deltaTime;

            if (_tickTimer <= 0)
                _tickTimer = 0;
        }

        protected override void InvokeInteracted(IGameEntity interactor)
        {
            base.InvokeInteracted(interactor);

            // The timer is set after listeners run, so IsIdle still reads true inside their
            // handlers.
            _tickTimer = _cooldown;

            if (_onceInteract)
                gameObject.SetActive(false);
        }

        [SerializeField] private float _cooldown = 1f;
        [SerializeField] private bool _onceInteract = false;

        private float _tickTimer;
    }
}
