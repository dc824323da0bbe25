/*
 * A collectable zone without a rigidbody: the collider's trigger flag is the collect-enabled
 * state, and Interact, when collection is enabled, notifies listeners and deactivates the
 * GameObject.
 */
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class CollectZone : BaseInteractableZone, ICollectZone
    {
        public GameObject GameObject => gameObject;

        public bool CollectEnabled
        {
            get => Collider.isTrigger;
            set => UpdateColliderEnabled(value);
        }

        private void UpdateColliderEnabled(bool value)
        {
            // Unlike the rigidbody variant, this writes the flag without checking the current
            // value.
            Collider.isTrigger = value;
        }

        public override bool Interact(IGameEntity interactor)
        {
            if (!CollectEnabled) return false;

            InvokeInteracted(interactor);
            gameObject.SetActive(false);
            return true;
        }
    }
}
