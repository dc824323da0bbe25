/*
 * Gives the entity the serialized InteractZone both as its InteractZone component and as a
 * behaviour.
 */
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class InteractZoneInstaller : SceneGameEntityInstaller
    {
        [SerializeField] private InteractZone _interactZone;

        public override void Install(IGameEntity entity)
        {
            entity.AddInteractZone(_interactZone);
            entity.AddBehaviour(_interactZone);
        }
    }
}
