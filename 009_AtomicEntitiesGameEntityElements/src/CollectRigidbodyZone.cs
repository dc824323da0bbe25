/*
 * A collectable zone on a physics body, where the collider's trigger flag doubles as the
 * collect-enabled state. Enabling collection stops the body and makes it kinematic before turning
 * the collider into a trigger; disabling reverses this, so the body falls and collides again.
 * Interact succeeds only while collection is enabled, notifies listeners, then deactivates the
 * GameObject.
 */
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    [RequireComponent(typeof(Rigidbody))]
    public sealed class CollectRigidbodyZone : BaseInteractableZone, ICollectZone
    {
        public GameObject GameObject => gameObject;

        public Rigidbody Rigidbody => _rigidbody;

        protected override void Reset()
        {
            base.Reset();
            if (!_rigidbody)
            {
                _rigidbody = GetComponent<Rigidbody>();
            }
        }

        protected override void OnValidate()
        {
            base.OnValidate();
            if (!_rigidbody)
            {
                _rigidbody = GetComponent<Rigidbody>();
            }
        }

        public bool CollectEnabled
        {
            get => Collider.isTrigger;
            set => UpdateColliderEnabled(value);
        }

        private void UpdateColliderEnabled(bool value)
        {
            // Returns early when the state already matches, so repeated sets do not zero the
            // body's velocities again.
            if (Collider.isTrigger == value) return;

            if (value)
            {
                // Velocities are cleared while the body is still non-kinematic, before it is
                // frozen.
                _rigidbody.linearVelocity = Vector3.zero;
                _rigidbody.angularVelocity = Vector3.zero;
                _rigidbody.isKinematic = true;
                Collider.isTrigger = true;
            }
            else
            {
                Collider.isTrigger = false;
                _rigidbody.isKinematic = false;
            }
        }

        public override bool Interact(IGameEntity interactor)
        {
            if (!CollectEnabled) return false;

            // Listeners run before deactivation, while the object is still active.
            InvokeInteracted(interactor);
            gameObject.SetActive(false);
            return true;
        }

        [SerializeField] private Rigidbody _rigidbody;
    }
}
