/*
 * Instantiates the player prefabs through YuCoDi as children of the given parent. The game entity
 * is placed at the parent's position and rotation, has TryInstallIfParentNotActiveInHierarchy
 * called with the parent, and has its object tagged Player, a tag Unity requires to exist in the
 * project's tag list.
 */
using UnityEngine;
using Solbetor.Core;
using AtomicEntities.GameEntity.Core;
using AtomicEntities.GameEntity.Elements;
using Solbetor.ExtCamera;

namespace AtomicEntities.PlayerContext.Elements
{
    public static class SpawnUseCase
    {
        public static IGameEntity SpawnGameEntity(SceneGameEntity prefabGameEntity, Transform parent)
        {
            SceneGameEntity gameEntity = YuCoDi.Instantiate(prefabGameEntity, parent.position, parent.rotation, parent, YuCoInstantiateMode.PARENT);
            gameEntity.TryInstallIfParentNotActiveInHierarchy(parent);
            gameEntity.GetTransform().gameObject.tag = "Player";
            return gameEntity;
        }

        public static YuCaCameraManager SpawnCameraManager(YuCaCameraManager prefabCameraManager, Transform parent)
        {
            return YuCoDi.Instantiate(prefabCameraManager, parent, YuCoInstantiateMode.PARENT);
        }
    }
}
