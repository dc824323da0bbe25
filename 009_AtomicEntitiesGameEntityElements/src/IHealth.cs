/*
 * Integer health contract: current and max values, damage and restore, direct setting, a god-mode
 * flag and alive, dead and full checks. OnHealthChanged passes two integers, and ICondition adds a
 * condition expression.
 */
using System;

namespace AtomicEntities.GameEntity.Elements
{
    public interface IHealth : ICondition
    {
        event Action<int, int> OnHealthChanged;
        event Action OnAlive;
        event Action OnDeath;
        event Action OnDamageTaken;
        bool IsAlive { get; }
        bool IsDead { get; }
        bool IsNotFull { get; }
        bool IsFull { get; }
        float Progress { get; }
        void Restore(int heal);
        void TakeDamage(int damage);
        int Current { get; }
        int Max { get; }
        void SetHealth(int current);
        bool IsGodMode { get; set; }
    }
}
