using Atomic.Entities;
using UnityEngine;

namespace AtomicEntities.GameEntity.Core
{
    /// <summary>
    /// A game entity placed in a scene or a prefab: the SceneGameEntityInstallers on its object fill
    /// it on Awake, and it inits, enables, ticks and disposes with the object.
    /// </summary>
    [DisallowMultipleComponent]
    public class SceneGameEntity : MonoEntity<IGameEntity>, IGameEntity
    {
        /// <summary>
        /// An entity spawned under an inactive parent gets no Awake until the parent wakes; it is
        /// installed now so its values can be read and set meanwhile.
        /// </summary>
        public void TryInstallIfParentNotActiveInHierarchy(Transform parent)
        {
            if (parent != null && !parent.gameObject.activeInHierarchy)
                Install();
        }
    }
}
