/*
 * Installs the AI blackboard on a game entity: the serialized reactive role, two stopping
 * distances, fresh move and rotate requests, the movement behaviour and the attack state. The
 * attack state is one object that is registered both as a readable element and as a behaviour, so
 * the instance that GOAP code queries is the same one that gets ticked.
 */
using System;

using Atomic.Elements;
using AtomicEntities.GameEntity.Core;

namespace AtomicEntities.GameEntity.Elements
{

    [Serializable]
    public sealed class AiBlackboardInstaller
    {
        public void Install(IGameEntity entity)
        {
            GameEntityElementsAPI.AddAiRole(entity, _role);
            // Each float is wrapped in a Const when Install runs, so editing the serialized field
            // afterwards does not change the value stored on the entity.
            GameEntityElementsAPI.AddAiStoppingDistance(entity, new Const<float>(_stoppingDistance));
            GameEntityElementsAPI.AddAiCarryableStoppingDistance(entity, new Const<float>(_carryableStoppingDistance));
            GameEntityElementsAPI.AddAiMoveRequest(entity, new Request<UnityEngine.Vector3>());
            GameEntityElementsAPI.AddAiRotateRequest(entity, new Request<UnityEngine.Vector3>());

            entity.AddBehaviour(_movement);

            // The element is registered before the behaviour is added; GoapConsts reads
            // IsRecovering from this same instance.
            GameEntityElementsAPI.AddAiAttackState(entity, _attack);
            entity.AddBehaviour(_attack);
        }

        [UnityEngine.SerializeField]
        private ReactiveVariable<AiRole> _role;
        [UnityEngine.SerializeField]
        private float _stoppingDistance = .25f;
        [UnityEngine.SerializeField]
        private float _carryableStoppingDistance = 1f;
        [UnityEngine.SerializeField]
        private AiMovementBehaviour _movement;
        [UnityEngine.SerializeField]
        private AiAttackState _attack = new();
    }

}
