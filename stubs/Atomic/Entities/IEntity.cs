// Stand-in for Atomic.Entities' entity contract: values and tags by key id, behaviours and their lifecycle.
using System;

namespace Atomic.Entities
{
    public interface IEnableSource
    {
        bool Enabled { get; }
    }

    public interface IEntity : IEnableSource
    {
        string Name { get; }
        int InstanceID { get; }

        T GetValue<T>(int key);
        bool TryGetValue<T>(int key, out T value);
        void AddValue<T>(int key, T value);
        void SetValue<T>(int key, T value);
        bool HasValue(int key);
        bool DelValue(int key);

        bool HasTag(int key);
        bool AddTag(int key);
        bool DelTag(int key);

        void AddBehaviour(object behaviour);
        bool DelBehaviour(object behaviour);
        bool DelBehaviour<T>();
        bool HasBehaviour<T>();
        T GetBehaviour<T>();

        void WhenInit(Action action);
        void WhenEnable(Action action);
        void WhenDisable(Action action);
        void WhenFixedTick(Action<float> action);
    }

    public interface IEntityBehaviour { }
    public interface IEntityInit<in E> : IEntityBehaviour { void Init(E entity); }
    public interface IEntityEnable<in E> : IEntityBehaviour { void Enable(E entity); }
    public interface IEntityDisable<in E> : IEntityBehaviour { void Disable(E entity); }
    public interface IEntityDispose<in E> : IEntityBehaviour { void Dispose(E entity); }
    public interface IEntityTick<in E> : IEntityBehaviour { void Tick(E entity, float deltaTime); }
    public interface IEntityFixedTick<in E> : IEntityBehaviour { void FixedTick(E entity, float deltaTime); }
    public interface IEntityLateTick<in E> : IEntityBehaviour { void LateTick(E entity, float deltaTime); }
    public interface IEntityGizmos<in E> : IEntityBehaviour { void DrawGizmos(E entity); }

    /// <summary>The value members taking the key object itself.</summary>
    public static class EntityKeyExtensions
    {
        public static T GetValue<E, T>(this E entity, ValueKey<E, T> key) where E : IEntity => entity.GetValue<T>(key.Id);
        public static bool TryGetValue<E, T>(this E entity, ValueKey<E, T> key, out T value) where E : IEntity => entity.TryGetValue(key.Id, out value);
        public static void AddValue<E, T>(this E entity, ValueKey<E, T> key, T value) where E : IEntity => entity.AddValue(key.Id, value);
        public static void SetValue<E, T>(this E entity, ValueKey<E, T> key, T value) where E : IEntity => entity.SetValue(key.Id, value);
        public static bool HasValue<E, T>(this E entity, ValueKey<E, T> key) where E : IEntity => entity.HasValue(key.Id);
        public static bool DelValue<E, T>(this E entity, ValueKey<E, T> key) where E : IEntity => entity.DelValue(key.Id);
    }
}
