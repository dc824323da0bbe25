/*
 * Scene installer that registers the serialized prefab pool with the default service locator; the
 * context argument goes unused.
 */
#region

using AtomicEntities.GameContext.Core;
using UnityEngine;
using Solbetor.Core;
using Solbetor.GameFlow;

#endregion

namespace AtomicEntities.GameContext.Elements
{
    /// <summary>
    /// DI PrefabPool 인스톨러
    /// </summary>
    public sealed class DiPrefabPoolInstaller : SceneGameContextInstaller
    {
        #region Fields

        /// <summary>
        /// Set in the inspector; Install registers whatever reference this field holds as is.
        /// </summary>
        [SerializeField] private YuGfPrefabPool _prefabPool;

        #endregion


        #region SceneGameContextInstaller Overrides

        public override void Install(IGameContext context)
        {
            YuCoServiceLocator.Default.Register(this._prefabPool);
        }

        #endregion
    }
}
