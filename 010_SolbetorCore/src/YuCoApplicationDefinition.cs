/*
 * Holds one service per registered type for a derived application, which may override the
 * initialization; by default the initialization completes at once.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;

namespace Solbetor.Core
{
    /// <summary>
    /// An application's services by type, and its initialization.
    /// </summary>
    public abstract class YuCoApplicationDefinition
    {
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        protected void Register<T>(T service)
        {
            // Keyed by T, not the runtime type. A second registration of T replaces the first.
            _services[typeof(T)] = service;
        }

        public T Get<T>()
        {
            return _services.TryGetValue(typeof(T), out var service) ? (T)service : default;
        }

        public virtual UniTask InitializeAsync()
        {
            return UniTask.CompletedTask;
        }
    }
}
