/*
 * Registers one serialized Select both as the entity's Select value and as a behaviour, so the
 * same instance receives Init, Tick, Dispose and gizmo calls.
 */
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class SelectInstaller : SceneGameEntityInstaller
    {
        [SerializeField] private Select _select;
        
        public override void Install(IGameEntity entity)
        {
            entity.AddSelect(_select);
            entity.AddBehaviour(_select);
        }
    }
}
