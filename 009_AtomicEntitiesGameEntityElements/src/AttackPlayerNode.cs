/*
 * Behaviour-tree node that carries out the attack-player action: it turns toward the enemy, closes
 * to attack radius, holds aim for a set time, then throws the carried item in an arc. Aim and
 * recovery timing are kept in the entity's AiAttackState, so the node and that state's FixedTick
 * both read and reset the same values. The node reports Success only after a throw has emptied the
 * carrier and recovery has ended.
 */
using Atomic.Elements;
using Modules.BehaviourTree;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class AttackPlayerNode : BehaviourNode
    {
        private readonly AtomicEntities.GameEntity.Core.IGameEntity _entity;
        private readonly AiAttackState _state;

        public AttackPlayerNode(AtomicEntities.GameEntity.Core.IGameEntity entity)
        {
            _entity = entity;
            _state = entity.GetAiAttackState();
        }

        protected override BehaviourResult OnUpdate(float deltaTime)
        {
            // Fails as soon as the AI is off or the decision has moved to another task.
            if (_entity.GetAiEnabled().Value == false || _entity.GetAiDecision().Value != AiTask.AttackPlayer)
            {
                _state.ResetAim();
                AiAttackState.StopRequests(_entity);
                return BehaviourResult.Failure;
            }

            var enemyTarget = _entity.GetAiEnemyTarget().Value;
            var hasEnemyTarget = AiAttackUseCases.IsEnemyTarget(enemyTarget);
            var carrier = _entity.HasCarrier() ? _entity.GetCarrier() : null;
            var item = carrier?.CarriedItem;
            // Keeps the aim timer tied to this exact target and item. A change of either restarts
            // the hold.
            _state.TrackAim(hasEnemyTarget ? enemyTarget : null, item);

            var targetDelta = hasEnemyTarget
                ? VectorUseCase.DistanceVector(in _entity, in enemyTarget)
                : Vector3.zero;
            targetDelta.y = 0f;

            // Rotation toward the horizontal target direction is requested every update. Without a
            // target, the delta is zero and so is the request.
            _entity.GetAiRotateRequest().Invoke(targetDelta.normalized);
            _entity.GetAiMoveRequest().Invoke(Vector3.zero);

            // During recovery the node keeps running and still faces the target.
            if (_state.IsRecovering)
                return BehaviourResult.Running;

            if (carrier == null)
                return BehaviourResult.Failure;
            // An empty carrier is Success only after a throw: once recovery ends, an empty carrier
            // with HasThrown set completes the action.
            if (carrier.IsCarried == false)
                return _state.HasThrown ? BehaviourResult.Success : BehaviourResult.Failure;
            if (hasEnemyTarget == false)
            {
                _state.ResetAim();
                return BehaviourResult.Running;
            }

            // This move request comes after the zero move above, so it is the later request in
            // this update.
            if (targetDelta.sqrMagnitude > _state.AttackRadius * _state.AttackRadius)
            {
                _state.ResetAim();
                _entity.GetAiMoveRequest().Invoke(targetDelta.normalized);
                return BehaviourResult.Running;
            }

            var forward = _entity.GetTransform().forward;
            forward.y = 0f;
            // The node waits here while the rotation request turns the entity toward the target.
            if (Vector3.Angle(forward, targetDelta) > _state.AimTolerance)
            {
                _state.ResetAim();
                return BehaviourResult.Running;
            }

            // The hold builds up across updates: with a 0.5 s hold and 0.02 s steps, the throw
            // comes on the 25th aimed update.
            _state.HoldAim(deltaTime);
            if (_state.AimHeld < _state.AimHoldDuration)
                return BehaviourResult.Running;

            if (item == null || item.CanUse == false)
                return BehaviourResult.Running;

            const float deg2Rad = Mathf.Deg2Rad;
            // The node also needs the concrete Carrier for its ThrowAngle, a rigidbody on the
            // item, and a finite positive force toward the target. Otherwise it waits rather than
            // fails.
            if (carrier is not Carrier concreteCarrier ||
                item.Rigidbody == null ||
                carrier.TryCalculateThrowForce(enemyTarget.GetTransform().position, out var force) == false ||
                float.IsFinite(force) == false ||
                force <= 0f)
            {
                return BehaviourResult.Running;
            }

            var throwAngle = concreteCarrier.ThrowAngle;
            // The angle must be in [0, 90), because 90 degrees or more would give no forward
            // component to the arc.
            if (float.IsFinite(throwAngle) == false || throwAngle < 0f || throwAngle >= 90f)
                return BehaviourResult.Failure;

            var targetPosition = enemyTarget.GetTransform().position;
            // The direction is measured from the item's rigidbody, not from the entity.
            var toTarget = targetPosition - item.Rigidbody.position;
            toTarget.y = 0f;
            if (toTarget.sqrMagnitude <= 0f)
                return BehaviourResult.Running;

            var angle = throwAngle * deg2Rad;
            // The horizontal part is a unit vector, so the direction has length 1. At 45 degrees
            // it is about 0.707 forward and 0.707 up.
            var direction = toTarget.normalized * Mathf.Cos(angle) + Vector3.up * Mathf.Sin(angle);
            carrier.Throw(direction, force);
            // Recovery starts only if the carrier actually let go of the item.
            if (carrier.IsCarried == false)
                _state.BeginRecovery();
            return BehaviourResult.Running;
        }

        protected override void OnAbort()
        {
            AiAttackState.StopRequests(_entity);
        }
    }
}
