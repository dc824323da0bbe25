/*
 * Drives running-dust and landing particle effects from the entity's human motor events. Handlers
 * attach when the entity enables and detach when it disables; an entity without a motor gets
 * neither.
 */
using Atomic.Elements;
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;
using Solbetor.Kinematic.Engine;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{     
    public sealed class HumanMotorPoofViewInstaller : SceneGameEntityInstaller
    {
        [SerializeField] private ParticleSystem _running;
        [SerializeField] private ParticleSystem _landed;
        
        public override void Install(IGameEntity entity)
        {
            entity.WhenEnable(() =>
            {
                if (!entity.HasHumanMotor())
                    return;
                entity.GetHumanMotor().OnLanded += OnLanded;
                entity.GetHumanMotor().OnGroundMoving += OnGroundMoving;                
                // Starts with the running effect stopped until the motor reports ground movement.
                OnGroundMoving(false);
            });
            entity.WhenDisable(() =>
            {
                if (!entity.HasHumanMotor())
                    return;
                entity.GetHumanMotor().OnLanded -= OnLanded;
                entity.GetHumanMotor().OnGroundMoving -= OnGroundMoving;
            });
        }

        private void OnGroundMoving(bool moving)
        {
            // Unity's null check lets either particle system be left unassigned.
            if (!_running)
                return;
            // Play(true) and Stop(true) include child particle systems.
            if (moving)
                _running.Play(true);
            else
                _running.Stop(true);
        }

        private void OnLanded()
        {
            if (!_landed)
                return;
            // Stopping first restarts the landing burst even if the previous one is still playing.
            _landed.Stop(true);
            _landed.Play(true);
        }
    }
}
