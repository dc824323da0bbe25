using System;
using System.Collections.Generic;

namespace Solbetor.Core
{
    /// <summary>
    /// Services by the type they are registered as; a later registration of a type replaces the earlier.
    /// </summary>
    public sealed class YuCoServiceLocator
    {
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        public static YuCoServiceLocator Default { get; } = new YuCoServiceLocator();

        public void Register<T>(T service)
        {
            _services[typeof(T)] = service;
        }

        public T Get<T>()
        {
            return (T)Get(typeof(T));
        }

        internal object Get(Type type)
        {
            return _services.TryGetValue(type, out var service) ? service : null;
        }
    }
}
