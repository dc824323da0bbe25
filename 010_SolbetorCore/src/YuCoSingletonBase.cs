using UnityEngine;

namespace Solbetor.Core
{
    /// <summary>
    /// A component with one instance: the one in the loaded scenes, or else a new one on its own
    /// object that survives scene loads.
    /// </summary>
    public abstract class YuCoSingletonBase<T> : YuCoMonoBehaviour where T : YuCoSingletonBase<T>
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance) return _instance;
                _instance = FindFirstObjectByType<T>();
                if (_instance) return _instance;

                var go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<T>();
                return _instance;
            }
        }
    }
}
