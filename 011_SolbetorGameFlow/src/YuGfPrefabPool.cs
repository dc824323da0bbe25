using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Solbetor.Core;
using UnityEngine;

namespace Solbetor.GameFlow
{
    /// <summary>
    /// Keeps instances of prefabs for reuse: a rented instance is taken from the pool or made, and
    /// goes back inactive when returned.
    /// </summary>
    public class YuGfPrefabPool : YuCoSingletonBase<YuGfPrefabPool>
    {
        private readonly Dictionary<Component, Stack<Component>> _free = new Dictionary<Component, Stack<Component>>();

        public T PrefabRent<T>(T prefab, Vector3 position, Quaternion rotation) where T : Component
        {
            if (!_free.TryGetValue(prefab, out var free))
                _free[prefab] = free = new Stack<Component>();
            while (free.Count > 0)
            {
                var instance = (T)free.Pop();
                if (!instance) continue;
                instance.transform.SetPositionAndRotation(position, rotation);
                instance.gameObject.SetActive(true);
                return instance;
            }
            return Instantiate(prefab, position, rotation, transform);
        }

        public void PrefabReturn<T>(T prefab, T instance) where T : Component
        {
            if (!instance) return;
            instance.gameObject.SetActive(false);
            _free[prefab].Push(instance);
        }

        /// <summary>
        /// Rents an instance and returns it after the delay, unless the pool is destroyed first.
        /// </summary>
        public T PrefabRentAndReturnDelay<T>(T prefab, Vector3 position, Quaternion rotation, float delay) where T : Component
        {
            var instance = PrefabRent(prefab, position, rotation);
            ReturnDelayed(prefab, instance, delay).Forget();
            return instance;
        }

        private async UniTaskVoid ReturnDelayed<T>(T prefab, T instance, float delay) where T : Component
        {
            try
            {
                await UniTask.Delay(TimeSpan.FromSeconds(delay), cancellationToken: this.GetCancellationTokenOnDestroy());
            }
            catch (OperationCanceledException)
            {
                return;
            }
            PrefabReturn(prefab, instance);
        }
    }
}
