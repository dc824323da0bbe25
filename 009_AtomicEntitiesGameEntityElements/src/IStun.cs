/*
 * A stun flag with a setter and a condition expression.
 */
namespace AtomicEntities.GameEntity.Elements
{
    public interface IStun : ICondition
    {
        bool IsStunned { get; }
        void SetStun(bool value);
    }
}
