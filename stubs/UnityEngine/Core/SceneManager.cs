// Stand-in for UnityEngine.SceneManagement: scenes are built by code that the host registers by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        private readonly SceneData m_Data;
        internal Scene(SceneData data) => m_Data = data;

        public string name => m_Data?.Name;
        public int handle => m_Data?.Handle ?? 0;
        public bool isLoaded => m_Data != null && m_Data.Loaded;
        internal bool IsBuilding => m_Data != null && m_Data.Building;
        internal SceneData Data => m_Data;

        public GameObject[] GetRootGameObjects()
        {
            var data = m_Data;
            return data == null
                ? Array.Empty<GameObject>()
                : GameObject.All().Where(g => g.transform.parent == null && g.m_Scene.Data == data).ToArray();
        }

        public bool Equals(Scene other) => m_Data == other.m_Data;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => handle;
        public static bool operator ==(Scene a, Scene b) => a.Equals(b);
        public static bool operator !=(Scene a, Scene b) => !a.Equals(b);
    }

    internal sealed class SceneData
    {
        private static int s_NextHandle;
        public readonly int Handle = ++s_NextHandle;
        public string Name;
        public bool Loaded;
        public bool Building;
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        private static SceneData s_Active = new SceneData { Name = "Untitled", Loaded = true };
        internal static readonly Scene DontDestroyOnLoadScene = new Scene(new SceneData { Name = "DontDestroyOnLoad", Loaded = true });
        internal static readonly Scene PrefabScene = new Scene(new SceneData { Name = "Prefabs" });

        /// <summary>Stand-in hook: the host registers, for each scene name, the code that creates its objects.</summary>
        public static void RegisterScene(string sceneName, Action build) => s_Builders[sceneName] = build;
        public static bool HasScene(string sceneName) => sceneName != null && s_Builders.ContainsKey(sceneName);

        /// <summary>Stand-in hook: called with the new scene after its objects exist and before any is woken.</summary>
        public static event Action<Scene> sceneBuilt;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene(s_Active);

        public static Scene GetSceneByName(string name) =>
            s_Active.Name == name ? new Scene(s_Active) : default;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        /// <summary>
        /// Loads synchronously and always replaces the active scene, since mode is only passed on
        /// to sceneLoaded, unlike Unity, which finishes the load in the next frame and keeps the
        /// current scene in Additive mode.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!s_Builders.TryGetValue(sceneName, out var build))
                throw new ArgumentException($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
            var old = s_Active;
            foreach (var root in new Scene(old).GetRootGameObjects()) Object.DestroyNow(root);
            old.Loaded = false;
            var data = new SceneData { Name = sceneName, Loaded = true, Building = true };
            s_Active = data;
            build();
            var scene = new Scene(data);
            sceneBuilt?.Invoke(scene);
            data.Building = false;
            foreach (var root in scene.GetRootGameObjects()) root.RefreshActivation();
            sceneLoaded?.Invoke(scene, mode);
        }

        /// <summary>Loads at the end of the current frame, as an asynchronous load finishes in Unity.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!HasScene(sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            EngineLoop.AtEndOfFrame(() =>
            {
                LoadScene(sceneName, mode);
                op.Complete();
            });
            return op;
        }
    }
}
