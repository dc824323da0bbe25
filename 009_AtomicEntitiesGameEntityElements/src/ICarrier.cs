/*
 * Contract for an entity that holds one ICarryable through CarriedItem and can pick it up, drop it
 * or throw it, with throw-charge state exposed through properties and events.
 * TryCalculateThrowForce reports through its bool whether a force toward the target position was
 * found.
 */
using System;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public interface ICarrier
    {
        event Action<bool> OnThrowChargingChanged;
        event Action<float> OnThrowCharging;
        event Action<bool> OnCarried;
        
        ICarryable CarriedItem { get; }
        bool IsCarried { get; }
        bool IsThrowCharging { get; }
        float CurrentThrowForce { get; }
        float ThrowChargeNormalized { get; }

        void Pickup(ICarryable item);
        void Drop();
        void Throw(Vector3 direction, float force);
        bool TryCalculateThrowForce(Vector3 targetPosition, out float force);
    }
}
