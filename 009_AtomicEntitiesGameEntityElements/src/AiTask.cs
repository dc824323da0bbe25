/*
 * Enumerates AI tasks; None has value zero and is the type's default.
 */
namespace AtomicEntities.GameEntity.Elements
{
    public enum AiTask
    {
        None,
        Carryable, 
        AttackPlayer
    }
}
