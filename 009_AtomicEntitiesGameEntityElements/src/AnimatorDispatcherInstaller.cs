/*
 * Registers the scene-assigned animator dispatcher component on the game entity, so other elements
 * of that entity can look it up.
 */
using AtomicEntities.GameEntity.Core;
using Solbetor.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{    
    public sealed class AnimatorDispatcherInstaller : SceneGameEntityInstaller
    {                
        [SerializeField] private YuCoAnimatorDispatcher _animatorDispatcher;
        
        public override void Install(IGameEntity entity)
        {
            entity.AddAnimatorDispatcher(_animatorDispatcher);
        }
    }
}
