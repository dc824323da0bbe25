using System.Reflection;
using UnityEngine;

namespace Solbetor.Core
{
    public enum YuCoInstantiateMode
    {
        /// <summary>Placed under the given transform.</summary>
        PARENT,
        /// <summary>Placed where the caller says, at run time.</summary>
        Runtime,
        /// <summary>Placed at the given transform's position and rotation, with no parent.</summary>
        JustFromTransform
    }

    /// <summary>
    /// Instantiates prefabs and injects the registered services: every serialized field of the
    /// instance's components that is unset and whose type is registered in the default locator gets
    /// that service.
    /// </summary>
    public static class YuCoDi
    {
        public static T Instantiate<T>(T prefab, Transform at, YuCoInstantiateMode mode) where T : Object
        {
            var instance = mode == YuCoInstantiateMode.PARENT
                ? Object.Instantiate(prefab, at, false)
                : Object.Instantiate(prefab, at.position, at.rotation);
            return InjectInstantiated(instance, mode);
        }

        public static T Instantiate<T>(T prefab, Vector3 position, Quaternion rotation, Transform parent, YuCoInstantiateMode mode) where T : Object
        {
            return InjectInstantiated(Object.Instantiate(prefab, position, rotation, parent), mode);
        }

        public static T Instantiate<T>(T prefab, Vector3 position, Quaternion rotation) where T : Object
        {
            return InjectInstantiated(Object.Instantiate(prefab, position, rotation), YuCoInstantiateMode.Runtime);
        }

        public static T InjectInstantiated<T>(T instance, YuCoInstantiateMode mode) where T : Object
        {
            var go = instance as GameObject ?? (instance as Component)?.gameObject;
            foreach (var component in go.GetComponentsInChildren<MonoBehaviour>(true))
                for (var type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) continue;
                        var value = field.GetValue(component);
                        if (!(value == null || value is Object o && !o)) continue;
                        var service = YuCoServiceLocator.Default.Get(field.FieldType);
                        if (service != null) field.SetValue(component, service);
                    }
            return instance;
        }
    }
}
