/*
 * Registers the game context being installed with the default service locator, so the context
 * itself can be resolved as a service.
 */
#region

using AtomicEntities.GameContext.Core;
using Solbetor.Core;

#endregion

namespace AtomicEntities.GameContext.Elements
{
    /// <summary>
    /// DI GameContext 인스톨러
    /// </summary>
    public sealed class DiGameContextInstaller : SceneGameContextInstaller
    {
        #region SceneGameContextInstaller Overrides

        public override void Install(IGameContext context)
        {
            YuCoServiceLocator.Default.Register(context);
        }

        #endregion
    }
}
