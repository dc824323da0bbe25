/*
 * An interactable that exposes its GameObject and a switchable collect-enabled flag.
 */
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public interface ICollectZone : IInteractable
    {
        GameObject GameObject { get; }
        bool CollectEnabled { get; set; }
    }
}
