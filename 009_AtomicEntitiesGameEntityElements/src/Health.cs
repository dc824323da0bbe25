/*
 * Holds integer health up to Max and raises events for changes, damage, death and revival. Restore
 * and TakeDamage pass through a condition expression that starts with a god-mode check, while
 * Setup and SetHealth bypass it. Other code can add terms to Condition to block healing and
 * damage.
 */
using System;
using Atomic.Elements;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    [Serializable]
    public sealed class Health : IHealth, ICondition
    {
        public event Action<int, int> OnHealthChanged;
        public event Action OnDamageTaken;
        public event Action OnDeath;
        public event Action OnAlive;
        
        [field: SerializeField] public int Current { get; private set; } = 5;
        [field: SerializeField] public int Max { get; private set; } = 10;
        
        public bool IsDead => Current <= 0;
        public bool IsAlive => Current > 0;
        public bool IsNotFull => Current < Max;
        public bool IsFull => !IsNotFull;
        /// <summary>
        /// Float division, so 3 of 10 gives 0.3 rather than 0.
        /// </summary>
        public float Progress => (float) Current / Max;

        public bool IsGodMode { get; set; }        
        public IExpression<bool> Condition { get; private set; } = new AndExpression();

        public Health() => Condition.Add(() => !IsGodMode);

        /// <summary>
        /// Sets the values without events; current is capped at Max but not at 0.
        /// </summary>
        public void Setup(int max, int current)
        {
            Max = max;
            Current = Math.Min(Max, current);
        }

        public void SetHealth(int current)
        {
            var oldValue = Current;
            Current = Math.Min(Max, current);
            if (oldValue == Current) return;
            OnHealthChanged?.Invoke(oldValue, Current);
            // SetHealth never raises OnDeath or OnDamageTaken, even when it lowers health.
            if (oldValue <= 0 && Current > 0) OnAlive?.Invoke();            
        }

        public void Restore(int heal = 1)
        {
            if (!Condition.Invoke()) return;
            if (heal <= 0) return;
            var oldValue = Current;
            Current = Math.Min(Max, Current + heal);
            if (oldValue == Current) return;
            OnHealthChanged?.Invoke(oldValue, Current);
            if (oldValue <= 0 && Current > 0) OnAlive?.Invoke();
        }

        public void TakeDamage(int damage = 1)
        {
            if (!Condition.Invoke()) return;
            // A dead entity ignores further damage, so OnDeath fires once per life.
            if (damage <= 0 || IsDead) return;
            var oldValue = Current;
            // Clamped at 0: 3 health taking 5 damage gives 0 and raises OnDeath, while taking 1
            // gives 2 and raises OnDamageTaken.
            Current = Math.Max(0, Current - damage);
            OnHealthChanged?.Invoke(oldValue, Current);
            if (oldValue > 0 && Current <= 0) OnDeath?.Invoke();
            else OnDamageTaken?.Invoke();
        }        
    }
}
