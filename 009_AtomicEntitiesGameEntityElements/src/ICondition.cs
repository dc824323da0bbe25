/*
 * Exposes a boolean expression that other code can evaluate as a condition.
 */
using Atomic.Elements;

namespace AtomicEntities.GameEntity.Elements
{
    public interface ICondition
    {
        IExpression<bool> Condition { get; }
    }
}
