/*
 * Scene installer that wires the AI parts onto one entity in a fixed order: the AI-enabled
 * behaviour, blackboard, the two target sensors, utility task selection, GOAP, actions and plan
 * sync. It also draws the sensors' radii as editor gizmos.
 */
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class AiInstaller : SceneGameEntityInstaller
    {
        [SerializeField]
        private AiEnabledBehaviour _aiEnabled;

        [SerializeField]
        private AiBlackboardInstaller _blackboard;

        [SerializeField]
        private AiEnemyTargetSensorInstaller _enemyTargetSensor;

        [SerializeField]
        private AiCarryableSensorInstaller _carryableSensor;
        
        [SerializeField]
        private AiUtilityInstaller _utility;

        [SerializeField]
        private AiGoapInstaller _goap;

        [SerializeField]
        private AiActionInstaller _action;

        [SerializeField]
        private AiPlanSyncInstaller _planSync;

        public override void Install(IGameEntity entity)
        {
            _aiEnabled.Install(entity);
            
            _blackboard.Install(entity);
            // Both sensors get this component's transform, which becomes their sphere centre when
            // none is assigned in the inspector.
            _enemyTargetSensor.Install(entity, transform);
            _carryableSensor.Install(entity, transform);

            // The utility installer reads the AI role from the entity during its own Install, so
            // the role must already be on the entity here.
            _utility.Install(entity);
            _goap.Install(entity);

            _action.Install(entity);
            _planSync.Install(entity);
        }
        
        private void OnDrawGizmos()
        {
            _enemyTargetSensor.OnDrawGizmos();
            _carryableSensor.OnDrawGizmos();
        }
    }
}
