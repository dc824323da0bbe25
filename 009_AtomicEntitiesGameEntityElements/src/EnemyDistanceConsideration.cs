/*
 * A utility consideration that scores the distance to the current enemy target. The distance is
 * divided by the enemy target radius and clamped to [0,1]. The base class curve then maps that
 * normalized value.
 */
using Modules.UtilityAI;
using AtomicEntities.GameEntity.Core;
using Atomic.Elements;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class EnemyDistanceConsideration : AbstractConsideration
    {
        private readonly IGameEntity _entity;
        private readonly IValue<IGameEntity> _enemy;
        private readonly IValue<float> _enemyTargetRadius;

        public EnemyDistanceConsideration(IGameEntity entity, ICurve curve) : base(curve)
        {
            _entity = entity;
            _enemy = GameEntityElementsAPI.GetAiEnemyTarget(entity);
            _enemyTargetRadius = GameEntityElementsAPI.GetAiEnemyTargetRadius(entity);
        }

        protected override bool TryGetValue(out double value)
        {
            var enemy = _enemy.Value;
            if (enemy == null)
            {
                // With no enemy, it reports failure and the -1 is only a placeholder for the out
                // parameter.
                value = -1;
                return false;
            }

            var distance = VectorUseCase.Distance(_entity, enemy);
            // For example, distance 3 with radius 6 gives 0.5, and distance 9 with radius 6 clamps
            // to 1.
            value = Mathf.Clamp01(distance / _enemyTargetRadius.Value);
            return true;
        }
    }
}
