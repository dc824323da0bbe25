// Stand-in for UnityEngine.Object: Unity's null rules for destroyed objects, Destroy, Instantiate and FindObjectsByType.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FindObjectsInactive { Exclude, Include }
    public enum FindObjectsSortMode { None, InstanceID }

    public partial class Object
    {
        private static int s_NextInstanceId;
        private readonly int m_InstanceId = ++s_NextInstanceId;
        private string m_Name = string.Empty;
        internal bool m_Destroyed;

        public virtual string name { get => m_Name; set => m_Name = value ?? string.Empty; }
        public int GetInstanceID() => m_InstanceId;
        public override string ToString() => $"{name} ({GetType().Name})";
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !IsAlive(this);
        public override int GetHashCode() => m_InstanceId;

        private static bool IsAlive(Object o) => !ReferenceEquals(o, null) && !o.m_Destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(b, null)) return !IsAlive(a);
            if (ReferenceEquals(a, null)) return !IsAlive(b);
            return false;
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => IsAlive(o);

        /// <summary>Destroys at the end of the frame, as Unity does.</summary>
        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            EngineLoop.ScheduleDestroy(obj, Time.time + t);
        }

        public static void DestroyImmediate(Object obj) => DestroyNow(obj);

        internal static void DestroyNow(Object obj)
        {
            if (!IsAlive(obj)) return;
            obj.OnDestroyObject();
            obj.m_Destroyed = true;
        }

        internal virtual void OnDestroyObject() { }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            // A child object moves its whole root here, unlike Unity, which applies
            // DontDestroyOnLoad only to root objects and only warns for others.
            go.transform.root.gameObject.MoveToScene(SceneManagement.SceneManager.DontDestroyOnLoadScene);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copy = Instantiate(original, null, false);
            var t = (copy as GameObject)?.transform ?? (copy as Component)?.transform;
            t?.SetPositionAndRotation(position, rotation);
            return copy;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var copy = Instantiate(original, parent, false);
            var t = (copy as GameObject)?.transform ?? (copy as Component)?.transform;
            t?.SetPositionAndRotation(position, rotation);
            return copy;
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so) return (T)(Object)Cloner.CloneScriptable(so);
            var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null) throw new ArgumentException($"Cannot instantiate {original.GetType().Name}");
            var map = Cloner.CloneTree(sourceGo);
            var copyGo = (GameObject)map[sourceGo];
            copyGo.name = sourceGo.name + "(Clone)";
            if (parent != null) copyGo.transform.SetParent(parent, worldPositionStays);
            else copyGo.MoveToScene(SceneManagement.SceneManager.GetActiveScene());
            copyGo.RefreshActivation();
            return (T)map[original];
        }

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object =>
            FindObjectsByType<T>(FindObjectsInactive.Exclude, sortMode);

        /// <summary>
        /// sortMode is ignored here, so results come in scene-object order, unlike Unity, which
        /// sorts them by instance ID when InstanceID is given.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object
        {
            var result = new List<T>();
            foreach (var go in GameObject.AllInScenes())
            {
                if (findObjectsInactive == FindObjectsInactive.Exclude && !go.activeInHierarchy) continue;
                if (go is T g) result.Add(g);
                foreach (var c in go.Components)
                    if (c is T tc) result.Add(tc);
            }
            foreach (var so in ScriptableObject.Live.OfType<T>()) result.Add(so);
            return result.ToArray();
        }

        public static T FindFirstObjectByType<T>() where T : Object =>
            FindObjectsByType<T>(FindObjectsInactive.Exclude, FindObjectsSortMode.None).FirstOrDefault();
    }
}
