/*
 * Spawns the player context from the serialized prefab at the first spawn point and stores the
 * instance on the game context under the PlayerContext key.
 */
#region

using AtomicEntities.GameContext.Core;
using AtomicEntities.PlayerContext.Core;
using UnityEngine;
using Solbetor.Core;

#endregion

namespace AtomicEntities.GameContext.Elements
{
    /// <summary>
    /// SpawnPlayerContext 인스톨러
    /// </summary>
    public sealed class SpawnPlayerContextInstaller : SceneGameContextInstaller
    {
        #region Fields

        [SerializeField] private ScenePlayerContext _prefabPlayerContext;

        #endregion


        #region SceneGameContextInstaller Overrides

        public override void Install(IGameContext context)
        {
            var spawnPoints = YuCoSingletonBase<YuCoSpawnPoints>.Instance;
            // Always uses the first spawn point, so at least one must exist; the prefab is
            // instantiated with the JustFromTransform mode.
            var playerContext = YuCoDi.Instantiate(
                    this._prefabPlayerContext,
                    spawnPoints.SpawnPoints[0],
                    YuCoInstantiateMode.JustFromTransform
                );

            // Stored through the extension API's AddValue path, so other code can read it back
            // with GetPlayerContext.
            context.AddPlayerContext(playerContext);
        }

        #endregion
    }
}
