// Stand-in for UnityEngine.GameObject: components, activation (Awake/OnEnable/OnDisable), tags, layers and scenes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        private static readonly List<GameObject> s_All = new List<GameObject>();
        private readonly List<Component> m_Components = new List<Component>();
        private bool m_ActiveSelf = true;
        private bool m_ActiveInHierarchy;
        internal Scene m_Scene;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Array.Empty<Type>()) { }
        public GameObject(string name, params Type[] components) : this(name, components, activate: true) { }

        internal GameObject(string name, Type[] components, bool activate)
        {
            this.name = name;
            var transformType = components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            transform = (Transform)AddComponentSilently(transformType);
            s_All.Add(this);
            m_Scene = SceneManager.GetActiveScene();
            foreach (var t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponentSilently(t);
            if (activate) RefreshActivation();
        }

        public Transform transform { get; }
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => m_ActiveInHierarchy;
        /// <summary>
        /// Any int is accepted as a layer here, unlike Unity, which accepts only layers 0 to 31 and
        /// reports an error otherwise.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which rejects tags that are not
        /// defined in the project's tag list; likewise CompareTag does a plain string comparison,
        /// where Unity reports an error for an undefined tag.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public Scene scene => transform.root.gameObject.m_Scene;

        internal IReadOnlyList<Component> Components => m_Components;

        internal static IEnumerable<GameObject> AllInScenes() => s_All.Where(g => g && g.scene.isLoaded).ToArray();
        internal static IEnumerable<GameObject> All() => s_All.ToArray();

        public bool CompareTag(string value) => tag == value;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            RefreshActivation();
        }

        internal void SetActiveSilently(bool value) => m_ActiveSelf = value;

        private bool ShouldBeActive()
        {
            if (!m_ActiveSelf || m_Destroyed) return false;
            var parent = transform.parent;
            if (parent != null) return parent.gameObject.m_ActiveInHierarchy;
            return m_Scene.isLoaded && !m_Scene.IsBuilding;
        }

        /// <summary>Brings activeInHierarchy in line with activeSelf, the parents and the scene, waking or sleeping components as Unity does.</summary>
        internal void RefreshActivation()
        {
            var active = ShouldBeActive();
            if (active == m_ActiveInHierarchy)
            {
                if (active) foreach (var child in Children()) child.RefreshActivation();
                return;
            }
            m_ActiveInHierarchy = active;
            if (active)
            {
                foreach (var c in m_Components.ToArray())
                    if (c is Behaviour b && !c.m_Destroyed) b.OnHierarchyActivated();
            }
            else
            {
                foreach (var c in m_Components.ToArray())
                    if (c is Behaviour b && !c.m_Destroyed) b.OnHierarchyDeactivated();
            }
            foreach (var child in Children()) child.RefreshActivation();
        }

        private IEnumerable<GameObject> Children()
        {
            var t = transform;
            var list = new List<GameObject>(t.childCount);
            for (var i = 0; i < t.childCount; i++) list.Add(t.GetChild(i).gameObject);
            return list;
        }

        internal void MoveToScene(Scene target)
        {
            if (transform.parent != null) transform.SetParent(null, true);
            m_Scene = target;
            RefreshActivation();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = AddComponentSilently(type);
            foreach (var required in RequireComponent.Of(type))
                if (GetComponent(required) == null) AddComponent(required);
            if (c is Behaviour b && m_ActiveInHierarchy) b.OnHierarchyActivated();
            return c;
        }

        internal Component AddComponentSilently(Type type)
        {
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
                throw new ArgumentException($"Cannot add component of type {type.Name}");
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            m_Components.Add(c);
            return c;
        }

        internal void RemoveComponent(Component c) => m_Components.Remove(c);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => m_Components.FirstOrDefault(c => !c.m_Destroyed && type.IsInstanceOfType(c));

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() => m_Components.Where(c => !c.m_Destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            result.AddRange(go.GetComponents<T>());
            foreach (var child in go.Children()) Collect(child, includeInactive, result);
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        /// <summary>
        /// Matches the whole name only, unlike Unity, which treats a name containing '/' as a path
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => AllInScenes().FirstOrDefault(g => g.activeInHierarchy && g.name == name);

        internal override void OnDestroyObject()
        {
            foreach (var child in Children()) DestroyNow(child);
            if (m_ActiveInHierarchy)
            {
                m_ActiveInHierarchy = false;
                foreach (var c in m_Components.ToArray())
                    if (c is Behaviour b && !c.m_Destroyed) b.OnHierarchyDeactivated();
            }
            foreach (var c in m_Components.ToArray())
                if (!(c is Transform)) DestroyNow(c);
            if (transform.parent != null) transform.SetParentRaw(null);
            transform.m_Destroyed = true;
            s_All.Remove(this);
        }
    }
}
