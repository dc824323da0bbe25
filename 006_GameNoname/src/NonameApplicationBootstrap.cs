/*
 * Holds back a matching scene until the application is ready. Before the first scene loads, it
 * deactivates every active root object, runs the application bootstrap asynchronously, then
 * reactivates those roots.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Solbetor.Core;

namespace Game.Noname
{
    internal static class NonameApplicationBootstrap
    {
        private const string ScenePrefix = "Noname_";

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void InitializeBeforeFirstSceneLoad()
        {
            // Returns early unless YuCoApplication.IsSceneMatch accepts the prefix, and in that
            // case no root is touched.
            if (!YuCoApplication.IsSceneMatch(ScenePrefix)) return;
            Debug.Log("NonameApplicationBootstrap::Initialize()");
            
            var scene = SceneManager.GetActiveScene();
            var roots = scene.GetRootGameObjects();
            var activated = new List<GameObject>();

            foreach (var root in roots)
            {
                // Only roots that were active are recorded, so roots already inactive in the scene
                // stay inactive afterwards.
                if (root.activeSelf)
                {
                    activated.Add(root);
                    root.SetActive(false);
                }
            }

            // Started without awaiting because this load hook is synchronous.
            InitializeAsync(activeRoots: activated.ToArray()).Forget();
        }

        private static async UniTask InitializeAsync(GameObject[] activeRoots)
        {
            try
            {
                await YuCoApplicationBootstrap.InitializeAsync(ScenePrefix, () => new NonameApplication(ScenePrefix));
            }
            finally
            {
                // Runs in finally, so the roots come back even if initialization throws. The null
                // check skips roots destroyed in the meantime.
                foreach (var root in activeRoots)
                {
                    if (root != null)
                        root.SetActive(true);
                }
            }
        }
    }
}
