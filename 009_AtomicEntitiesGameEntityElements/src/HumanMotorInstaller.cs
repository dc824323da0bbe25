/*
 * Exposes the human animator's motor behaviour as the entity's motor and installs the animator.
 * Once the entity initialises, it adds the entity's stun condition to that motor if a stun element
 * exists.
 */
using Atomic.Elements;
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;
using Solbetor.Kinematic.Engine;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{     
    public sealed class HumanMotorInstaller : SceneGameEntityInstaller
    {
        [SerializeField] private YuKiHumanAnimator _humanAnimator;
        
        public override void Install(IGameEntity entity)
        {
            entity.AddHumanMotor(_humanAnimator.HumanAnimatorBehaviour.HumanMotorBehaviour);
            _humanAnimator.Install();            
            entity.WhenInit(() =>
            {
                if (entity.HasStun())
                    _humanAnimator.HumanAnimatorBehaviour.HumanMotorBehaviour.Condition.Add(entity.GetStun().Condition);
            });
        }
    }
}
