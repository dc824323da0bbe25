/*
 * Registers one serialized InteractSelected three ways on the entity: as a candidate in its player
 * intent resolver, as its InteractSelected component and as a behaviour.
 */
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class InteractSelectedInstaller : SceneGameEntityInstaller
    {
        [SerializeField] private InteractSelected _interactSelected;

        public override void Install(IGameEntity entity)
        {
            entity.GetPlayerIntentResolver().Add(_interactSelected);
            entity.AddInteractSelected(_interactSelected);
            entity.AddBehaviour(_interactSelected);
        }
    }
}
