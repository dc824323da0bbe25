// Stand-in for Atomic.Elements' values: constants, variables and reactive variables that tell their subscribers of changes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Atomic.Elements
{
    public interface IValue<out T>
    {
        T Value { get; }
        T Invoke();
    }

    public interface IVariable<T> : IValue<T>
    {
        new T Value { get; set; }
    }

    public interface IReactiveValue<T> : IValue<T>
    {
        void Subscribe(Action<T> action);
        void Unsubscribe(Action<T> action);
    }

    public interface IReactiveVariable<T> : IVariable<T>, IReactiveValue<T>
    {
    }

    [Serializable]
    public class Const<T> : IValue<T>
    {
        [SerializeField] private T _value;

        public Const() { }
        public Const(T value) => _value = value;

        public T Value => _value;
        public T Invoke() => _value;

        public static implicit operator Const<T>(T value) => new Const<T>(value);
        public static implicit operator T(Const<T> value) => value._value;
    }

    [Serializable]
    public class Variable<T> : IVariable<T>
    {
        [SerializeField] private T _value;

        public Variable() { }
        public Variable(T value) => _value = value;

        public T Value { get => _value; set => _value = value; }
        public T Invoke() => _value;
    }

    [Serializable]
    public class ReactiveVariable<T> : IReactiveVariable<T>
    {
        [SerializeField] private T _value;
        private event Action<T> _onChanged;

        public ReactiveVariable() { }
        public ReactiveVariable(T value) => _value = value;

        /// <summary>Setting a different value tells the subscribers.</summary>
        public T Value
        {
            get => _value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value)) return;
                _value = value;
                _onChanged?.Invoke(value);
            }
        }

        public T Invoke() => _value;
        public void Subscribe(Action<T> action) => _onChanged += action;
        public void Unsubscribe(Action<T> action) => _onChanged -= action;

        public static implicit operator ReactiveVariable<T>(T value) => new ReactiveVariable<T>(value);
        public override string ToString() => _value?.ToString() ?? "null";
    }

    [Serializable]
    public class ReactiveBool : ReactiveVariable<bool>
    {
        public ReactiveBool() { }
        public ReactiveBool(bool value) : base(value) { }

        public static implicit operator ReactiveBool(bool value) => new ReactiveBool(value);
    }
}
