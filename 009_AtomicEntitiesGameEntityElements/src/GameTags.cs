/*
 * Turns the inspector list of tag names into entity tags, skipping a null array and blank names.
 */
using System;
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    [Serializable]
    public sealed class GameTags : IGameTags
    {
        [SerializeField] private string[] _tags = Array.Empty<string>();

        public void Install(IGameEntity entity)
        {
            if (_tags == null)
                return;
            foreach (var tagName in _tags)
            {
                if (string.IsNullOrWhiteSpace(tagName))
                    continue;
                // Each name becomes a tag key, and only its id is stored on the entity.
                var tag = new TagKey<IGameEntity>(tagName);
                entity.AddTag(tag.Id);
            }
        }
    }
}
