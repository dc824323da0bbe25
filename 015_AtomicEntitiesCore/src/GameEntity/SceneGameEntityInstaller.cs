using Atomic.Entities;

namespace AtomicEntities.GameEntity.Core
{
    /// <summary>
    /// Fills the SceneGameEntity on the same object with values and behaviours.
    /// </summary>
    public abstract class SceneGameEntityInstaller : MonoEntityInstaller<IGameEntity>
    {
        protected virtual void OnValidate()
        {
        }
    }
}
