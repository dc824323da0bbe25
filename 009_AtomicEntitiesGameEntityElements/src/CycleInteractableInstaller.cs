/*
 * On each completed interaction, steps a stored index through the target array with
 * ExtIncreaseCycle. It then forwards the interactor to the selected target's interactable, if that
 * target has one; _targets must be non-empty for the index to be valid.
 */
using AtomicEntities.GameEntity.Core;
using UnityEngine;
using Solbetor.Core;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class CycleInteractableInstaller : OnInteractedBaseInstaller
    {
        [SerializeField] private SceneGameEntity[] _targets;
        [SerializeField] private int _index;

        protected override void OnInteracted(IGameEntity interactor)
        {
            _index.ExtIncreaseCycle(_targets.Length);
            var target = _targets[_index];
            if (target.HasInteractable())
            {
                target.GetInteractable().Interact(interactor);
            }
        }
    }
}
