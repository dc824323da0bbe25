/*
 * Lets an entity be picked up, held at a hold point, dropped or thrown, and then returned to its
 * earlier parent. Interacting with the entity hands it to the interactor's carrier, and
 * BindCarrier and ReleaseFromCarrier tie the item to that carrier. Drop and Throw restore the
 * rigidbody at once and notify the carrier. Disable and Dispose instead defer the restore to a
 * later player-loop stage through UniTask.Post and block use until it runs. Each pickup or player
 * release starts a cooldown during which CanUse is false.
 */
using System;
using Atomic.Elements;
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    [Serializable]
    public sealed class Carryable : ICarryable
    {
        [SerializeField] private Rigidbody _rigidbody;
        [SerializeField] private bool _canUse = true;
        /// <summary>
        /// Seconds during which IsBlocked keeps CanUse false; with the default 0.5, a pickup at
        /// time 10 ignores drop or throw until 10.5.
        /// </summary>
        [SerializeField, Min(0)] private float _blockedTime = 0.5f;
        private Transform _originalParent;
        /// <summary>
        /// Saved at pickup; only the deferred lifecycle restore puts this value back, while Drop
        /// and Throw always leave the body non-kinematic.
        /// </summary>
        private bool _originalIsKinematic;
        private Carrier _carrier;
        private float _nextTime;
        /// <summary>
        /// True between a lifecycle release and its deferred restore; it keeps CanUse false, so the
        /// item cannot be picked up while still parented to the hold point.
        /// </summary>
        private bool _releasePending;
        private IInteractable _interactable;
        private ISelectable _selectable;
        public bool IsBlocked => Time.time < _nextTime;
        public Rigidbody Rigidbody => _rigidbody;
        public bool CanUse => _canUse && !IsBlocked && !_releasePending;
        public bool IsCarried { get; private set; }

        /// <summary>
        /// Added to the selectable's condition in Init, so the item cannot be selected while
        /// carried.
        /// </summary>
        private bool ConditionSelectableAllow() => !IsCarried;

        /// <summary>
        /// Must run before Enable, which subscribes to the interactable fetched here.
        /// </summary>
        public void Init(IGameEntity entity)
        {
            _interactable = entity.GetInteractable();
            _selectable = entity.GetSelectable();
            _selectable.Condition.Add(ConditionSelectableAllow);
        }

        public void Enable(IGameEntity entity)
        {
            _interactable.OnInteracted += OnInteracted;
        }

        public void Disable(IGameEntity entity)
        {
            _interactable.OnInteracted -= OnInteracted;
            // Disabling also releases a carried item, so it does not stay attached to the carrier.
            Dispose(entity);
        }

        public void Dispose(IGameEntity entity)
        {
            ReleaseForLifecycle()?.OnItemReleased(this);
        }

        /// <summary>
        /// The carrier is asked only when the item is usable, the interactor has a carrier, and
        /// that carrier reports it is not already carrying.
        /// </summary>
        private void OnInteracted(IGameEntity interactor)
        {
            if (!CanUse) return;
            if (!interactor.HasCarrier()) return;
            var carrier = interactor.GetCarrier();
            if (!carrier.IsCarried)
                carrier.Pickup(this);
        }

        public void Pickup(Transform holdPoint)
        {
            if (IsCarried) return;
            if (!CanUse) return;
            // Parent and kinematic state are saved before anything changes, so a later release can
            // restore them.
            _originalParent = _rigidbody.transform.parent;
            _originalIsKinematic = _rigidbody.isKinematic;
            IsCarried = true;
            _rigidbody.linearVelocity = Vector3.zero;
            _rigidbody.angularVelocity = Vector3.zero;
            // Zero velocity plus kinematic keeps physics from pulling the body away from the hold
            // point while it is parented there.
            _rigidbody.isKinematic = true;
            // worldPositionStays false, together with the zeroed local pose, snaps the item
            // exactly onto the hold point.
            _rigidbody.transform.SetParent(holdPoint, false);
            _rigidbody.transform.localPosition = Vector3.zero;
            _rigidbody.transform.localRotation = Quaternion.identity;
            // The selection trigger stays off while the item is held; Drop, Throw and the
            // lifecycle restore turn it back on.
            _selectable.TriggerEnabled = false;
            StartCooldown();
        }

        public void Drop()
        {
            if (!IsCarried) return;
            // Pickup starts a cooldown, so a drop right after a pickup is ignored until the
            // blocked time has passed.
            if (!CanUse) return;
            var carrier = Release();
            StartCooldown();
            // The carrier is told only after the carried state is cleared, so it already sees the
            // item as released.
            carrier?.OnItemReleased(this);
            _selectable.TriggerEnabled = true;
        }

        public void Throw(Vector3 direction, float force)
        {
            if (!IsCarried) return;
            if (!CanUse) return;
            var carrier = Release();
            // A direction shorter than 0.01 units skips the impulse, so the item just falls as in
            // a drop; negative force is clamped to 0.
            if (direction.sqrMagnitude >= 0.0001f)
                _rigidbody.AddForce(direction.normalized * Mathf.Max(0f, force), ForceMode.Impulse);
            StartCooldown();
            carrier?.OnItemReleased(this);
            _selectable.TriggerEnabled = true;
        }

        internal void BindCarrier(Carrier carrier) => _carrier = carrier;

        /// <summary>
        /// Only the carrier the item is bound to can force a release; any other carrier gets false
        /// and nothing changes.
        /// </summary>
        internal bool ReleaseFromCarrier(Carrier carrier)
        {
            if (_carrier != carrier) return false;
            ReleaseForLifecycle()?.OnItemReleased(this);
            return true;
        }

        private Carrier Release()
        {
            if (!IsCarried) return null;
            var carrier = _carrier;
            _carrier = null;
            IsCarried = false;
            if (_rigidbody != null)
            {
                // Keeps the world pose while reparenting, so the item stays where it was held;
                // with no saved parent it moves to the scene root.
                _rigidbody.transform.SetParent(_originalParent != null ? _originalParent : null, true);
                _rigidbody.isKinematic = false;
            }
            _originalParent = null;
            return carrier;
        }

        private Carrier ReleaseForLifecycle()
        {
            if (!IsCarried) return null;
            var carrier = _carrier;
            _carrier = null;
            IsCarried = false;
            if (_rigidbody != null)
            {
                _releasePending = true;
                // Reparenting runs at the next last post-late-update stage of the player loop, not
                // inside the disable or dispose call.
                UniTask.Post(RestoreAfterLifecycle, PlayerLoopTiming.LastPostLateUpdate);
                return carrier;
            }
            _originalParent = null;
            return carrier;
        }

        private void RestoreAfterLifecycle()
        {
            // Returns early when no lifecycle release is pending.
            if (!_releasePending) return;
            // Leaves the transform untouched if play mode has ended before the callback runs.
            if (_rigidbody != null && Application.isPlaying)
            {
                _rigidbody.transform.SetParent(_originalParent != null ? _originalParent : null, true);
                _rigidbody.isKinematic = _originalIsKinematic;
            }
            _selectable.TriggerEnabled = true;
            _originalParent = null;
            _releasePending = false;
        }

        /// <summary>
        /// Uses scaled game time, so the cooldown stretches with Time.timeScale and does not
        /// advance while it is 0.
        /// </summary>
        private void StartCooldown() => _nextTime = Time.time + _blockedTime;
    }
}
