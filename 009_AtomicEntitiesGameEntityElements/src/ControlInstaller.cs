/*
 * Registers the serialized Control on the entity; no behaviour is added, since Control has no
 * lifecycle methods.
 */
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class ControlInstaller : SceneGameEntityInstaller
    {
        [SerializeField] private Control _control;

        public override void Install(IGameEntity entity)
        {
            entity.AddControl(_control);
        }
    }
}
