/*
 * Finds the debug level placed in a loaded scene and checks its setup before callers use it. Get
 * looks only at the scene's root objects, runs the one-time validation on the first match and
 * returns it. SpawnPoint then gives indexed access to the configured transforms and throws instead
 * of returning null.
 */
using System;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Solbetor.GNO.DebugRuntime
{
    public sealed class DebugLevel : MonoBehaviour
    {
        [SerializeField] private Transform[] spawnPoints;
        [SerializeField] private Camera mainCamera;
        private bool _initialized;
        public Camera MainCamera => mainCamera;

        /// <summary>
        /// Throws both when the scene is not loaded and when no root object carries the component.
        /// A component on a child object is never found.
        /// </summary>
        internal static DebugLevel Get(string levelName)
        {
            var level = SceneManager.GetSceneByName(levelName);
            if (level.isLoaded)
            {
                foreach (var candidateObject in level.GetRootGameObjects())
                {
                    if (candidateObject.TryGetComponent(out DebugLevel debugLevel))
                    {
                        debugLevel.Initialize();
                        return debugLevel;
                    }
                }
            }
            throw new InvalidOperationException($"Debug level is missing: {levelName}");
        }

        private void Initialize()
        {
            // Validation runs once per instance, so later Get calls skip it. A failed check leaves
            // the flag unset, so the next Get validates again.
            if (_initialized)
            {
                return;
            }
            if (mainCamera == null || !mainCamera.CompareTag("MainCamera")
                || !mainCamera.TryGetComponent(out CinemachineBrain _))
            {
                throw new InvalidOperationException(
                    $"Debug level '{name}' requires a Main Camera with {nameof(CinemachineBrain)}.");
            }
            if (spawnPoints == null || spawnPoints.Length == 0)
            {
                throw new InvalidOperationException(
                    $"Debug level '{name}' has no spawn points.");
            }
            _initialized = true;
        }

        /// <summary>
        /// With three configured points, index 3 or -1 throws, and so does an entry left empty in
        /// the inspector.
        /// </summary>
        internal Transform SpawnPoint(int index)
        {
            if (index < 0 || index >= spawnPoints.Length || spawnPoints[index] == null)
            {
                throw new InvalidOperationException(
                    $"Debug spawn point {index} is missing in '{name}'.");
            }
            return spawnPoints[index];
        }
    }
}
