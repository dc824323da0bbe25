/*
 * Behaviour-tree node that picks up the carryable bound as the AI target. It walks into range,
 * waits until that same item is selected, then calls the selected-interaction up to three times,
 * 0.5 s apart, and succeeds once the carrier holds that exact item. Retry counters are tied to one
 * item object and are cleared on success or when the item changes.
 */
using Atomic.Elements;
using Atomic.Entities;
using Modules.BehaviourTree;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    // Uses interaction only while an already-bound PickupAction is being executed.
    public sealed class PickupCarryableNode : BehaviourNode
    {
        private readonly AtomicEntities.GameEntity.Core.IGameEntity _entity;
        private AtomicEntities.GameEntity.Core.IGameEntity _target;
        private const int MaxAttempts = 3;
        private const float RetryInterval = 0.5f;

        private ICarryable _attemptedItem;
        private int _attempts;
        private float _retryRemaining;

        public PickupCarryableNode(AtomicEntities.GameEntity.Core.IGameEntity entity)
        {
            _entity = entity;
        }

        protected override void OnEnable()
        {
            // The target is snapshotted on enable, so later changes to the AI target are detected
            // by the check against this snapshot.
            _target = _entity.GetAiCarryableTarget().Value;
        }

        protected override BehaviourResult OnUpdate(float deltaTime)
        {
            // The Object test uses Unity's overloaded equality, which catches a destroyed target
            // whose C# reference is still non-null.
            if (_entity.GetAiAttackState().IsRecovering ||
                _entity.GetAiDecision().Value != AiTask.Carryable ||
                _target == null || (_target is Object targetObject && targetObject == null) ||
                _target.HasCarryable() == false ||
                _entity.HasCarrier() == false)
            {
                return BehaviourResult.Failure;
            }

            var carryable = _target.GetCarryable();
            var carrier = _entity.GetCarrier();

            if (carrier.IsCarried && ReferenceEquals(carrier.CarriedItem, carryable))
            {
                _attemptedItem = null;
                _attempts = 0;
                _retryRemaining = 0f;
                return BehaviourResult.Success;
            }

            // A different item restarts the attempt count and retry delay.
            if (ReferenceEquals(_attemptedItem, carryable) == false)
            {
                _attemptedItem = carryable;
                _attempts = 0;
                _retryRemaining = 0f;
            }

            // The counters are not cleared in OnDisable, so running again on the same item
            // continues its attempt count.
            _retryRemaining = Mathf.Max(0f, _retryRemaining - deltaTime);
            // This fails if the carrier already holds something else, the item is carried by
            // someone, the entity lacks selection or interaction, or the current AI target no
            // longer points to the same carryable.
            if (carrier.IsCarried || carryable.IsCarried ||
                _entity.HasSelect() == false || _entity.HasInteractSelected() == false ||
                _entity.GetAiCarryableTarget().Value == null ||
                _entity.GetAiCarryableTarget().Value.HasCarryable() == false ||
                ReferenceEquals(_entity.GetAiCarryableTarget().Value.GetCarryable(), carryable) == false)
            {
                return BehaviourResult.Failure;
            }

            var reached = MoveUseCase.AiMoveRequestToTarget(
                in _entity, in _target, _entity.GetAiCarryableStoppingDistance().Value, out var inRange);
            if (reached == false)
                return BehaviourResult.Failure;
            if (inRange == false)
                return BehaviourResult.Running;

            // After three attempts on this item the node fails right away, without trying again.
            if (_attempts >= MaxAttempts)
                return BehaviourResult.Failure;

            var selected = _entity.GetSelect().Selected;
            // Until the selection lands on this item, the node turns toward it and waits without
            // spending an attempt.
            if (selected == null ||
                (selected is Object selectedObject && selectedObject == null) ||
                selected.HasCarryable() == false ||
                ReferenceEquals(selected.GetCarryable(), carryable) == false)
            {
                var aimDistance = VectorUseCase.DistanceVector(in _entity, in _target);
                aimDistance.y = 0f;
                _entity.GetAiRotateRequest().Invoke(aimDistance.normalized);
                return BehaviourResult.Running;
            }

            var interaction = _entity.GetInteractSelected();
            // A retry delay still counting down makes the node wait. For example, at 0.02 s steps,
            // 25 updates pass between attempts.
            if (carryable.CanUse == false || interaction.CanInteract == false || _retryRemaining > 0f)
                return BehaviourResult.Running;

            // The attempt is counted and the delay armed before interacting, so a pickup that does
            // not take still uses one of the three tries.
            _attempts++;
            _retryRemaining = RetryInterval;
            interaction.Interact(deltaTime);
            if (carrier.IsCarried && ReferenceEquals(carrier.CarriedItem, carryable))
            {
                _attemptedItem = null;
                _attempts = 0;
                _retryRemaining = 0f;
                return BehaviourResult.Success;
            }

            return _attempts >= MaxAttempts
                ? BehaviourResult.Failure
                : BehaviourResult.Running;
        }

        /// <summary>
        /// Dropping the target and zeroing both requests leaves no leftover movement when the node
        /// stops running.
        /// </summary>
        protected override void OnDisable()
        {
            _target = null;
            _entity.GetAiMoveRequest().Invoke(Vector3.zero);
            _entity.GetAiRotateRequest().Invoke(Vector3.zero);
        }
    }
}
