/*
 * Registers the scene-assigned transform dispatcher component on the game entity, so other
 * elements of that entity can fetch it.
 */
using AtomicEntities.GameEntity.Core;
using Solbetor.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{    
    public sealed class TransformDispatcherInstaller : SceneGameEntityInstaller
    {                
        [SerializeField] private YuCoTransformDispatcher _transformDispatcher;
        
        public override void Install(IGameEntity entity)
        {
            entity.AddTransformDispatcher(_transformDispatcher);
        }
    }
}
