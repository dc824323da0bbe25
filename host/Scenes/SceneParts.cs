// The pieces scene builders put entities together from: an entity's object with its transform installer, children, and installers with their serialized fields.
using System;
using System.Linq;
using AtomicEntities.GameEntity.Core;
using AtomicEntities.GameEntity.Elements;
using UnityEngine;

namespace Host
{
    public static class SceneParts
    {
        public static GameObject Entity(string name, Vector3 position) => Entity(new GameObject(name), position);

        public static GameObject Entity(GameObject go, Vector3 position)
        {
            go.transform.position = position;
            go.AddComponent<TransformInstaller>().Set("_transform", go.transform).Set("_elements", new TransformElementsInstaller());
            return go;
        }

        public static Transform Child(GameObject parent, string name, Vector3 local)
        {
            var child = new GameObject(name).transform;
            child.SetParent(parent.transform, false);
            child.localPosition = local;
            return child;
        }

        /// <summary>Adds installers in order, each with its serialized fields set (a name, a value, and on), then the entity.</summary>
        public static void Installers(GameObject go, params (Type type, object[] fields)[] installers)
        {
            foreach (var (type, fields) in installers)
            {
                var installer = go.AddComponent(type);
                for (var i = 0; fields != null && i < fields.Length; i += 2) installer.Set((string)fields[i], fields[i + 1]);
            }
            go.AddComponent<SceneGameEntity>();
        }

        /// <summary>Adds installers in order, each with its one serialized field set, then the entity.</summary>
        public static void Installers(GameObject go, params (Type type, string field, object value)[] installers) =>
            Installers(go, installers.Select(i => (i.type, i.field == null ? null : new object[] { i.field, i.value })).ToArray());
    }
}
