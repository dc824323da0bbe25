/*
 * Contract for an item with a rigidbody that can be picked up to a hold transform, dropped or
 * thrown, and that follows the entity init, enable, disable and dispose lifecycle.
 */
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public interface ICarryable : IGameEntityInit, IGameEntityEnable, IGameEntityDisable, IGameEntityDispose
    {
        Rigidbody Rigidbody { get; }
        bool CanUse { get; }
        bool IsCarried { get; }
        void Pickup(Transform holdPoint);
        void Drop();
        void Throw(Vector3 direction, float force);
    }
}
