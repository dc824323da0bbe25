// Stand-in for Atomic.Elements' requests, commands, expressions and functions.
using System;
using System.Collections.Generic;

namespace Atomic.Elements
{
    public interface IRequest
    {
        void Invoke();
        bool Consume();
    }

    public interface IRequest<T>
    {
        void Invoke(T arg);
        bool Consume(out T arg);
    }

    /// <summary>A flag raised by Invoke and taken down by the first Consume.</summary>
    public class Request : IRequest
    {
        private bool _required;

        public void Invoke() => _required = true;

        public bool Consume()
        {
            if (!_required) return false;
            _required = false;
            return true;
        }
    }

    /// <summary>The last value asked for, until consumed.</summary>
    public class Request<T> : IRequest<T>
    {
        private bool _required;
        private T _arg;

        public void Invoke(T arg)
        {
            _arg = arg;
            _required = true;
        }

        public bool Consume(out T arg)
        {
            arg = _arg;
            if (!_required) return false;
            _required = false;
            return true;
        }
    }

    public interface ICommand<T>
    {
        void Invoke(T arg);
        ICommand<T> AddAction(Action<T> action);
        void RemoveAction(Action<T> action);
        void AddCondition(Func<T, bool> condition);
        void RemoveCondition(Func<T, bool> condition);
    }

    public interface ICommand<T1, T2>
    {
        void Invoke(T1 arg1, T2 arg2);
    }

    /// <summary>Runs its actions when every condition holds.</summary>
    public class Command<T> : ICommand<T>
    {
        private readonly List<Action<T>> _actions = new List<Action<T>>();
        private readonly List<Func<T, bool>> _conditions = new List<Func<T, bool>>();

        public void Invoke(T arg)
        {
            foreach (var c in _conditions.ToArray())
                if (!c(arg)) return;
            foreach (var a in _actions.ToArray()) a(arg);
        }

        public ICommand<T> AddAction(Action<T> action)
        {
            _actions.Add(action);
            return this;
        }

        public void RemoveAction(Action<T> action) => _actions.Remove(action);
        public void AddCondition(Func<T, bool> condition) => _conditions.Add(condition);
        public void RemoveCondition(Func<T, bool> condition) => _conditions.Remove(condition);
    }

    public class Command<T1, T2> : ICommand<T1, T2>
    {
        private readonly List<Action<T1, T2>> _actions = new List<Action<T1, T2>>();

        public void Invoke(T1 arg1, T2 arg2)
        {
            foreach (var a in _actions.ToArray()) a(arg1, arg2);
        }

        public Command<T1, T2> AddAction(Action<T1, T2> action)
        {
            _actions.Add(action);
            return this;
        }
    }

    public interface IExpression<T>
    {
        T Invoke();
        void Add(Func<T> member);
        void Remove(Func<T> member);
        void Add(IExpression<T> member);
    }

    /// <summary>True when every member is true; true when empty.</summary>
    public class AndExpression : IExpression<bool>
    {
        private readonly List<Func<bool>> _members;

        public AndExpression() => _members = new List<Func<bool>>();
        public AndExpression(int capacity) => _members = new List<Func<bool>>(capacity);

        public bool Invoke()
        {
            foreach (var m in _members.ToArray())
                if (!m()) return false;
            return true;
        }

        public void Add(Func<bool> member) => _members.Add(member);
        public void Remove(Func<bool> member) => _members.Remove(member);
        public void Add(IExpression<bool> member) => _members.Add(member.Invoke);
    }

    public interface IFunction<T, R>
    {
        R Invoke(T arg);
    }

    public class InlineFunction<T, R> : IFunction<T, R>
    {
        private readonly Func<T, R> _func;

        public InlineFunction(Func<T, R> func) => _func = func;
        public R Invoke(T arg) => _func(arg);
    }
}
