/*
 * Exposes an assigned zone as an IInteractable on another object: mode and hold progress are read
 * from the target zone, Interact is passed through, and the zone's OnInteracted is re-raised from
 * this proxy while the proxy is enabled. Only OnInteracted is relayed; the hold events here are
 * never raised and registered settings are discarded.
 */
using AtomicEntities.GameEntity.Core;
using System;
using UnityEngine;
using Solbetor.Core;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class InteractableZoneProxy : YuCoMonoBehaviour, IInteractable
    {
        public float HoldProgress => _interactableZone.HoldProgress;

        public InteractionMode Mode => _interactableZone.Mode;

        public event Action<IGameEntity> OnInteracted;
        public event Action OnHoldBegin;
        public event Action<float> OnHoldProgress;
        public event Action OnHoldEnd;

        private void OnEnable()
        {
            _interactableZone.OnInteracted += InvokeInteracted;
        }

        private void OnDisable()
        {
            _interactableZone.OnInteracted -= InvokeInteracted;
        }

        private void InvokeInteracted(IGameEntity interactor)
        {
            OnInteracted?.Invoke(interactor);
        }

        public bool Interact(IGameEntity interactor)
        {
            // Interact is forwarded even when the proxy is disabled; only the event relay depends
            // on enable state.
            return _interactableZone.Interact(interactor);
        }

        public void RegisterSettings(IInteractionSettings settings)
        {
        }

        [SerializeField] private BaseInteractableZone _interactableZone;
    }
}
