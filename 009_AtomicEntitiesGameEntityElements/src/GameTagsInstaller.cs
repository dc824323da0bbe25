/*
 * Adds the configured tags to the entity at install time, then registers GameTags as an element
 * and a behaviour, so checks such as HasGameTags succeed.
 */
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class GameTagsInstaller : SceneGameEntityInstaller
    {
        [SerializeField] private GameTags _gameTags;

        public override void Install(IGameEntity entity)
        {
            _gameTags.Install(entity);
            entity.AddGameTags(_gameTags);
            entity.AddBehaviour(_gameTags);
        }
    }
}
