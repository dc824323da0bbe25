/*
 * Gives the entity the serialized Interactable as its interactable, which other installers fetch
 * with GetInteractable, and also adds it as a behaviour.
 */
using AtomicEntities.GameEntity.Core;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class InteractableInstaller : SceneGameEntityInstaller
    {
        [UnityEngine.SerializeField] private Interactable _interactable;

        public override void Install(IGameEntity entity)
        {
            entity.AddInteractable(_interactable);
            entity.AddBehaviour(_interactable);
        }
    }
}
