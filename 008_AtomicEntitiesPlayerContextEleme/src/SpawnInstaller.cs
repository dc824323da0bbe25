/*
 * Spawns the player's game entity and camera manager under this installer's transform and
 * registers both in the context, where InputBehaviour and the mount camera callback read them.
 * When the entity has a human motor, a MotorCameraBinding is added to the camera manager's object
 * and initialized with that motor.
 */
using UnityEngine;
using AtomicEntities.PlayerContext.Core;
using AtomicEntities.GameEntity.Core;
using AtomicEntities.GameEntity.Elements;
using Solbetor.ExtInput;
using Solbetor.ExtCamera;
using Solbetor.Kinematic.Engine;

namespace AtomicEntities.PlayerContext.Elements
{
    public sealed class SpawnInstaller : ScenePlayerContextInstaller
    {
        [SerializeField] private SceneGameEntity _prefabGameEntity;
        [SerializeField] private YuCaCameraManager _prefabCameraManager;

        public sealed override void Install(IPlayerContext context)
        {
            IGameEntity gameEntity = SpawnUseCase.SpawnGameEntity(_prefabGameEntity, transform);
            context.AddGameEntity(gameEntity);
            
            YuCaCameraManager cameraManager = SpawnUseCase.SpawnCameraManager(_prefabCameraManager, transform);
            context.AddCameraManager(cameraManager);

            if (gameEntity.HasHumanMotor())
            {
                cameraManager.gameObject.AddComponent<MotorCameraBinding>().Initialize(gameEntity.GetHumanMotor().Motor, cameraManager);
            }
        }
    }
}
