// Stand-in for Atomic.Entities' MonoEntity and MonoEntityInstaller: a component that is an entity, installed by the installers on its object and living with it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Atomic.Entities
{
    public interface IEntityInstaller
    {
        void Install(IEntity entity);
        void Uninstall(IEntity entity);
    }

    public abstract class MonoEntityInstaller<E> : MonoBehaviour, IEntityInstaller where E : IEntity
    {
        public abstract void Install(E entity);
        public virtual void Uninstall(E entity) { }

        void IEntityInstaller.Install(IEntity entity) => Install((E)entity);
        void IEntityInstaller.Uninstall(IEntity entity) => Uninstall((E)entity);
    }

    public class MonoEntity : MonoEntity<IEntity>
    {
    }

    /// <summary>
    /// Installs on Awake, inits and enables with the object, ticks from the frame loop and disposes
    /// when destroyed; each step can also be called directly and runs once.
    /// </summary>
    public abstract class MonoEntity<E> : MonoBehaviour, IEntity where E : class, IEntity
    {
        private readonly Dictionary<int, object> _values = new Dictionary<int, object>();
        private readonly HashSet<int> _tags = new HashSet<int>();
        private readonly List<object> _behaviours = new List<object>();
        private readonly List<Action> _onInit = new List<Action>();
        private readonly List<Action> _onEnable = new List<Action>();
        private readonly List<Action> _onDisable = new List<Action>();
        private readonly List<Action<float>> _onFixedTick = new List<Action<float>>();
        private bool _installed;
        private bool _initialized;
        private bool _enabled;
        /// <summary>Off when the owner drives the entity's ticks itself.</summary>
        [SerializeField] private bool _useUnityLifecycle = true;

        private E Self => this as E;

        public string Name => name;
        public int InstanceID => GetInstanceID();
        public bool Enabled => _enabled;

        public T GetValue<T>(int key) =>
            _values.TryGetValue(key, out var value) ? (T)value : throw new KeyNotFoundException($"{Name} has no value '{EntityNames.IdToName(key)}'");

        public bool TryGetValue<T>(int key, out T value)
        {
            if (_values.TryGetValue(key, out var v) && v is T t)
            {
                value = t;
                return true;
            }
            value = default;
            return false;
        }

        public void AddValue<T>(int key, T value)
        {
            if (!_values.TryAdd(key, value))
                throw new ArgumentException($"{Name} already has value '{EntityNames.IdToName(key)}'");
        }

        public void SetValue<T>(int key, T value) => _values[key] = value;
        public bool HasValue(int key) => _values.ContainsKey(key);
        public bool DelValue(int key) => _values.Remove(key);

        public bool HasTag(int key) => _tags.Contains(key);
        public bool AddTag(int key) => _tags.Add(key);
        public bool DelTag(int key) => _tags.Remove(key);

        /// <summary>A behaviour added to a running entity catches up: Init, then Enable.</summary>
        public void AddBehaviour(object behaviour)
        {
            _behaviours.Add(behaviour);
            if (_initialized && behaviour is IEntityInit<E> init) init.Init(Self);
            if (_enabled && behaviour is IEntityEnable<E> enable) enable.Enable(Self);
        }

        public bool DelBehaviour(object behaviour)
        {
            if (!_behaviours.Remove(behaviour)) return false;
            if (_enabled && behaviour is IEntityDisable<E> disable) disable.Disable(Self);
            if (_initialized && behaviour is IEntityDispose<E> dispose) dispose.Dispose(Self);
            return true;
        }

        public bool DelBehaviour<T>() => _behaviours.OfType<T>().FirstOrDefault() is object b && DelBehaviour(b);
        public bool HasBehaviour<T>() => _behaviours.OfType<T>().Any();
        public T GetBehaviour<T>() => _behaviours.OfType<T>().FirstOrDefault();

        public void WhenInit(Action action) => _onInit.Add(action);
        public void WhenEnable(Action action) => _onEnable.Add(action);
        public void WhenDisable(Action action) => _onDisable.Add(action);
        public void WhenFixedTick(Action<float> action) => _onFixedTick.Add(action);

        public void Install()
        {
            if (_installed) return;
            _installed = true;
            foreach (var installer in GetComponents<IEntityInstaller>())
                installer.Install(this);
        }

        public void Uninstall()
        {
            if (!_installed) return;
            Dispose();
            foreach (var installer in GetComponents<IEntityInstaller>())
                installer.Uninstall(this);
            _installed = false;
            _values.Clear();
            _tags.Clear();
            _behaviours.Clear();
            _onInit.Clear();
            _onEnable.Clear();
            _onDisable.Clear();
            _onFixedTick.Clear();
        }

        public void Init()
        {
            if (_initialized) return;
            Install();
            _initialized = true;
            foreach (var b in _behaviours.ToArray())
                if (b is IEntityInit<E> init) init.Init(Self);
            foreach (var a in _onInit.ToArray()) a();
        }

        public void Enable()
        {
            if (_enabled) return;
            Init();
            _enabled = true;
            foreach (var b in _behaviours.ToArray())
                if (b is IEntityEnable<E> enable) enable.Enable(Self);
            foreach (var a in _onEnable.ToArray()) a();
        }

        public void Disable()
        {
            if (!_enabled) return;
            _enabled = false;
            foreach (var b in _behaviours.ToArray())
                if (b is IEntityDisable<E> disable) disable.Disable(Self);
            foreach (var a in _onDisable.ToArray()) a();
        }

        public void Dispose()
        {
            if (!_initialized) return;
            Disable();
            _initialized = false;
            foreach (var b in _behaviours.ToArray())
                if (b is IEntityDispose<E> dispose) dispose.Dispose(Self);
        }

        public void Tick(float deltaTime)
        {
            if (!_enabled) return;
            foreach (var b in _behaviours.ToArray())
                if (b is IEntityTick<E> tick) tick.Tick(Self, deltaTime);
        }

        public void FixedTick(float deltaTime)
        {
            if (!_enabled) return;
            foreach (var b in _behaviours.ToArray())
                if (b is IEntityFixedTick<E> tick) tick.FixedTick(Self, deltaTime);
            foreach (var a in _onFixedTick.ToArray()) a(deltaTime);
        }

        public void LateTick(float deltaTime)
        {
            if (!_enabled) return;
            foreach (var b in _behaviours.ToArray())
                if (b is IEntityLateTick<E> tick) tick.LateTick(Self, deltaTime);
        }

        public void DrawGizmos()
        {
            foreach (var b in _behaviours.ToArray())
                if (b is IEntityGizmos<E> gizmos) gizmos.DrawGizmos(Self);
        }

        protected virtual void Awake() => Init();
        protected virtual void OnEnable() => Enable();
        protected virtual void OnDisable() => Disable();
        protected virtual void OnDestroy() => Dispose();
        protected virtual void Update() { if (_useUnityLifecycle) Tick(Time.deltaTime); }
        protected virtual void FixedUpdate() { if (_useUnityLifecycle) FixedTick(Time.deltaTime); }
        protected virtual void LateUpdate() { if (_useUnityLifecycle) LateTick(Time.deltaTime); }
        protected virtual void OnDrawGizmos() => DrawGizmos();
    }
}
