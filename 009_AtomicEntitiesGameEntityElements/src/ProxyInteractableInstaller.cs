/*
 * Fans each completed interaction out to every proxy target that has an interactable, in array
 * order, passing along the original interactor and ignoring whether each target accepts it.
 */
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class ProxyInteractableInstaller : OnInteractedBaseInstaller
    {
        [SerializeField] private SceneGameEntity[] _proxyTargets;

        protected override void OnInteracted(IGameEntity interactor)
        {
            foreach (var target in _proxyTargets)
            {
                if (target.HasInteractable())
                {
                    target.GetInteractable().Interact(interactor);
                }
            }
        }
    }
}
