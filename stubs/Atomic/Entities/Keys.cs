// Stand-in for Atomic.Entities' keys: a name gives one int id, shared by value keys and tags.
using System;
using System.Collections.Generic;

namespace Atomic.Entities
{
    public static class EntityNames
    {
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        private static readonly List<string> s_Names = new List<string> { string.Empty };

        public static int NameToId(string name)
        {
            if (s_Ids.TryGetValue(name, out var id)) return id;
            s_Ids[name] = id = s_Names.Count;
            s_Names.Add(name);
            return id;
        }

        public static string IdToName(int id) => id > 0 && id < s_Names.Count ? s_Names[id] : id.ToString();
    }

    public sealed class ValueKey<TEntity, TValue> where TEntity : IEntity
    {
        public readonly int Id;
        public ValueKey(string name) => Id = EntityNames.NameToId(name);
    }

    public sealed class TagKey<TEntity> where TEntity : IEntity
    {
        public readonly int Id;
        public TagKey(string name) => Id = EntityNames.NameToId(name);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class EntityExtensionsAPIAttribute : Attribute
    {
    }
}
