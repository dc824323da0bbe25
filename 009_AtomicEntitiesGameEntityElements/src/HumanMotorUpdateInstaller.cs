/*
 * Registers the IYuKiHumanMotorUpdate component found on the assigned GameObject as the entity's
 * motor update source; GetComponent yields null if there is none.
 */
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;
using Solbetor.Kinematic.Engine;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{     
    public sealed class HumanMotorUpdateInstaller : SceneGameEntityInstaller
    {
        [SerializeField] private GameObject _motorUpdateSource;
        
        public override void Install(IGameEntity entity)
        {
            entity.AddHumanMotorUpdate(_motorUpdateSource.GetComponent<IYuKiHumanMotorUpdate>());            
        }
    }
}
