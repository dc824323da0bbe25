/*
 * Gives the entity the serialized Mountable as its Mountable component and as a behaviour.
 */
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class MountableInstaller : SceneGameEntityInstaller
    {
        [SerializeField] private Mountable _mountable;
        
        public override void Install(IGameEntity entity)
        {
            entity.AddMountable(_mountable);
            entity.AddBehaviour(_mountable);
        }
    }
}
