/*
 * On each completed interaction, forwards the interactor to one target picked by index from
 * _targets.Length.ExtRandom(), if that target has an interactable; _targets must be non-empty for
 * the index to be valid.
 */
using AtomicEntities.GameEntity.Core;
using UnityEngine;
using Solbetor.Core;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class RandomInteractableInstaller : OnInteractedBaseInstaller
    {
        [SerializeField] private SceneGameEntity[] _targets;

        protected override void OnInteracted(IGameEntity interactor)
        {
            var target = _targets[_targets.Length.ExtRandom()];
            if (target.HasInteractable())
            {
                target.GetInteractable().Interact(interactor);
            }
        }
    }
}
