/*
 * Base for press-only interactable zones: derived classes implement Interact and call
 * InvokeInteracted to notify OnInteracted listeners. Hold progress is fixed at zero, the mode is
 * always Press, and the hold events are never raised here. When the collider field is empty, both
 * Reset and OnValidate fill it from this object.
 */
using Solbetor.Core;
using System;
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public abstract class BaseInteractableZone : YuCoMonoBehaviour,
        IInteractable
    {
        public abstract bool Interact(IGameEntity interactor);

        public Collider Collider => _collider;

        public float HoldProgress => 0f;

        public InteractionMode Mode => InteractionMode.Press;

        public event Action<IGameEntity> OnInteracted;
        public event Action OnHoldBegin;
        public event Action<float> OnHoldProgress;
        public event Action OnHoldEnd;

        /// <summary>
        /// Idle by default; cooldown subclasses override this.
        /// </summary>
        public virtual bool IsIdle => true;

        /// <summary>
        /// Settings are accepted but have no effect, since mode and hold behaviour are fixed.
        /// </summary>
        public void RegisterSettings(IInteractionSettings settings)
        {
        }

        protected virtual void Reset()
        {
            if(!_collider)
            {
                _collider = GetComponent<Collider>();
            }
        }

        protected virtual void OnValidate()
        {
            if (!_collider)
            {
                _collider = GetComponent<Collider>();
            }
        }

        /// <summary>
        /// Does nothing when there are no subscribers.
        /// </summary>
        protected virtual void InvokeInteracted(IGameEntity interactor)
        {
            OnInteracted?.Invoke(interactor);
        }

        [SerializeField] private Collider _collider;
    }
}
