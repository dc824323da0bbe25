/*
 * Base for installers that react when the entity's interactable completes an interaction. The
 * interactable is captured once during Install, so it must already be on the entity by then. The
 * handler is attached on enable and detached on disable.
 */
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;

namespace AtomicEntities.GameEntity.Elements
{
    public abstract class OnInteractedBaseInstaller : SceneGameEntityInstaller
    {
        private IInteractable _interactable;

        public override void Install(IGameEntity entity)
        {
            _interactable = entity.GetInteractable();
            entity.WhenEnable(() =>
            {
                _interactable.OnInteracted += OnInteracted;
            });
            
            entity.WhenDisable(() =>
            {
                _interactable.OnInteracted -= OnInteracted;
            });
        }

        protected abstract void OnInteracted(IGameEntity interactor);
    }
}
