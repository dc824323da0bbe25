/*
 * Lets an entity pick up, drop and throw one ICarryable at a time, driven by player intents. Each
 * frame UpdateIntent either drops the item on interact, or moves the throw force toward its
 * maximum while aim is held and back toward its minimum otherwise. ActionExecute throws along the
 * angled forward direction with the current force when primary attack is pressed. Charge events
 * keep listeners such as the trajectory preview in step, and teardown releases the item and resets
 * the charge.
 */
using System;
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    [Serializable]
    public sealed class Carrier : ICarrier, IPlayerIntentCandidate, IGameEntityBehaviour,
        IGameEntityInit, IGameEntityEnable, IGameEntityDisable, IGameEntityDispose
    {
        [SerializeField]
        private int _actionPriority;

        [SerializeField]
        private float _throwForceMin = 2f;

        [SerializeField]
        private float _throwForceMax = 4f;

        /// <summary>
        /// Elevation above the root's forward axis in degrees, kept below 90 so the cosine in the
        /// throw math stays positive.
        /// </summary>
        [SerializeField]
        [Range(0f, 89f)]
        private float _throwAngle = 30f;

        /// <summary>
        /// Seconds for a full charge from minimum to maximum force; winding back down uses the
        /// discharge duration.
        /// </summary>
        [SerializeField]
        [Min(0.01f)]
        private float _throwChargeDuration = 1.5f;

        [SerializeField]
        [Min(0.01f)]
        private float _throwDischargeDuration = 1.5f;

        [SerializeField]
        private Transform _root;

        [SerializeField]
        private Transform _holdPoint;

        /// <summary>
        /// Kept between the smaller and the larger of the two force limits, so swapped limits still
        /// work.
        /// </summary>
        private float _currentForce;

        public ICarryable CarriedItem { get; private set; }

        public bool IsCarried => CarriedItem != null;

        public bool IsThrowCharging { get; private set; }

        public event Action<bool> OnCarried;
        public event Action<bool> OnThrowChargingChanged;
        public event Action<float> OnThrowCharging;

        public Transform Root => _root;

        public Transform HoldPoint => _holdPoint;

        public float ThrowAngle => _throwAngle;

        public float CurrentThrowForce => _currentForce;
        /// <summary>
        /// Charge as 0..1 of the force range; for example, limits 2 and 4 with a force of 3 give
        /// 0.5.
        /// </summary>
        public float ThrowChargeNormalized => Mathf.InverseLerp(
            Mathf.Min(_throwForceMin, _throwForceMax), Mathf.Max(_throwForceMin, _throwForceMax), CurrentThrowForce);

        public int ActionPriority => _actionPriority;

        public void Init(IGameEntity entity)
        {
        }

        public void Enable(IGameEntity entity)
        {
        }

        public void Disable(IGameEntity entity)
        {
            // TryRelease succeeds when nothing is held or a concrete Carryable lets go; any other
            // ICarryable cannot be released here, which triggers the warning.
            if (!TryRelease())
            {
                Debug.LogWarning("Carrier could not release a custom ICarryable during teardown.");
            }

            ResetThrowCharging();
        }

        public void Dispose(IGameEntity entity)
        {
            Disable(entity);
        }

        public void Pickup(ICarryable item)
        {
            if (IsCarried || item == null || item.IsCarried || !item.CanUse)
            {
                return;
            }

            if (_holdPoint == null)
            {
                Debug.LogWarning("Carrier: HoldPoint is not assigned.");
                return;
            }

            item.Pickup(_holdPoint);

            // The item may refuse the pickup, so the item's own IsCarried decides whether this
            // carrier takes ownership.
            if (!item.IsCarried)
            {
                return;
            }

            CarriedItem = item;
            // Only the concrete Carryable is bound back to this carrier; other ICarryable types
            // are tracked on this side alone.
            if (item is Carryable reference)
            {
                reference.BindCarrier(this);
            }

            ResetThrowCharging();
            OnCarried?.Invoke(true);
        }

        public void Drop()
        {
            if (!IsCarried || !CarriedItem.CanUse) return;

            ICarryable carried = CarriedItem;
            carried.Drop();

            // Carrier state is cleared only when the item reports that it is no longer carried;
            // Throw follows the same rule.
            if (!carried.IsCarried)
            {
                OnItemReleased(carried);
            }
        }

        public void Throw(Vector3 direction, float force)
        {
            if (!IsCarried || !CarriedItem.CanUse) return;

            ICarryable carried = CarriedItem;
            carried.Throw(direction, force);

            if (!carried.IsCarried)
            {
                OnItemReleased(carried);
            }
        }

        public bool TryRelease()
        {
            ICarryable carried = CarriedItem;
            return carried == null || carried is Carryable reference && reference.ReleaseFromCarrier(this);
        }

        internal void OnItemReleased(ICarryable item)
        {
            // A release for any item other than the one held is ignored, so a stale notification
            // cannot clear the current item.
            if (!ReferenceEquals(CarriedItem, item))
            {
                return;
            }

            CarriedItem = null;
            ResetThrowCharging();
            OnCarried?.Invoke(false);
        }

        public Vector3 GetThrowDirection()
        {
            if (_root == null)
                return Vector3.zero;

            // For example, at 30° the direction is forward·0.866 + up·0.5 before normalizing; a
            // missing root yields the zero vector.
            float angleInRadians = _throwAngle * Mathf.Deg2Rad;

            Vector3 forward = _root.forward * Mathf.Cos(angleInRadians);
            Vector3 up = _root.up * Mathf.Sin(angleInRadians);

            return (forward + up).normalized;
        }

        public void ThrowForward(float force)
        {
            if (_root == null) return;

            Throw(GetThrowDirection(), force);
        }

        public void UpdateIntent(in PlayerIntent intent, float deltaTime)
        {
            if (!IsCarried || !CarriedItem.CanUse)
            {
                ResetThrowCharging();
                return;
            }

            // Interact takes priority over charging: the item is dropped and the force is not
            // updated this frame.
            if (intent.Input.InteractDown)
            {
                Drop();
                return;
            }
            
            bool isCharging = intent.Input.IsAimCameraHold;
            SetThrowCharging(isCharging);

            float min = Mathf.Min(_throwForceMin, _throwForceMax);
            float max = Mathf.Max(_throwForceMin, _throwForceMax);
            float duration = isCharging ? _throwChargeDuration : _throwDischargeDuration;
            float target = isCharging ? max : min;
            // The rate covers the whole range in the chosen duration. For example, limits 2 and 4
            // over 1.5 s give 1.33 per second, so holding aim for 0.3 s raises the force from 2 to
            // 2.4; releasing aim winds it back down at the discharge rate.
            float rate = ((max - min) / Mathf.Max(0.01f, duration));

            // The force is clamped into range before stepping, and a negative deltaTime counts as
            // zero.
            _currentForce = Mathf.MoveTowards(
                Mathf.Clamp(_currentForce, min, max),
                target,
                rate * Mathf.Max(0f, deltaTime));
            OnThrowCharging?.Invoke(ThrowChargeNormalized);
        }

        public bool CanActionHandle(in PlayerIntent intent, float deltaTime)
        {
            // The action is claimed while a usable item is held and aim is held or primary attack
            // is pressed; the throw itself happens only on primary attack.
            return IsCarried && CarriedItem.CanUse
                             && (intent.Input.IsAimCameraHold || intent.Input.PrimaryAttackDown);
        }

        public void ActionExecute(in PlayerIntent intent, float deltaTime)
        {
            if (!IsCarried || !CarriedItem.CanUse) return;

            if (intent.Input.PrimaryAttackDown)
            {
                ThrowForward(CurrentThrowForce);
            }
        }

        void IPlayerIntentCandidate.UpdateIntent(in PlayerIntent intent, float deltaTime) =>
            UpdateIntent(in intent, deltaTime);

        bool IPlayerIntentCandidate.CanActionHandle(in PlayerIntent intent, float deltaTime) =>
            CanActionHandle(in intent, deltaTime);

        void IPlayerIntentCandidate.ActionExecute(in PlayerIntent intent, float deltaTime) =>
            ActionExecute(in intent, deltaTime);

        private void SetThrowCharging(bool charging)
        {
            if (IsThrowCharging == charging)
            {
                return;
            }

            IsThrowCharging = charging;
            OnThrowChargingChanged?.Invoke(charging);
        }

        private void ResetThrowCharging()
        {
            float minimumForce = Mathf.Min(_throwForceMin, _throwForceMax);
            // OnThrowCharging(0) is raised only when the force or the charging state actually
            // changes.
            bool forceChanged = !Mathf.Approximately(_currentForce, minimumForce);
            bool chargingChanged = IsThrowCharging;

            _currentForce = minimumForce;
            SetThrowCharging(false);

            if (forceChanged || chargingChanged)
            {
                OnThrowCharging?.Invoke(0f);
            }
        }

        /// <summary>
        /// Computes the force that lets the held Carryable's rigidbody reach targetPosition when
        /// launched at _throwAngle. Returns false when references are missing, mass is not
        /// positive, gravity does not point down, the target is out of reach at this angle, or the
        /// result is NaN or infinite.
        /// </summary>
        public bool TryCalculateThrowForce(Vector3 targetPosition, out float force)
        {
            force = 0f;

            // Проверяем наличие необходимых ссылок
            if (_holdPoint == null || !IsCarried)
            {
                return false;
            }

            if (CarriedItem is not Carryable carryable)
            {
                return false;
            }

            var rb = carryable.Rigidbody;
            if (rb == null || rb.mass <= 0f)
            {
                return false;
            }

            // --- Физические константы ---
            var startPos = rb.position;
            var diff = targetPosition - startPos;
            float distanceXZ = new Vector2(diff.x, diff.z).magnitude;
            float distanceY = diff.y;

            float angleRad = _throwAngle * Mathf.Deg2Rad;
            float gravity = -Physics.gravity.y;
            if (gravity <= 0f)
            {
                return false;
            }

            float cosTheta = Mathf.Cos(angleRad);
            float tanTheta = Mathf.Tan(angleRad);
            
            // Знаменатель: 2 * cosTheta^2 * (d * tanTheta - h)
            float denominator = 2f * cosTheta * cosTheta * (distanceXZ * tanTheta - distanceY);

            // Если знаменатель <= 0, то цель выше максимальной достижимой высоты траектории
            if (denominator <= 0f)
            {
                return false;
            }

            // V0 = sqrt( (distanceXZ^2 * gravity) / (2 * cos(theta)^2 * (distanceXZ * tan(theta) - distanceY)) )
            float v0Squared = gravity * distanceXZ * distanceXZ / denominator;

            // Итоговая сила с учетом массы: force = V0 * rb.mass
            float velocity = Mathf.Sqrt(v0Squared);
            // This is the same scale the trajectory preview undoes when it divides force by mass.
            force = velocity * rb.mass;

            return float.IsFinite(force);
        }
    }
}
