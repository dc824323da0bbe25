/*
 * Lists AI roles; Attacker shares Default's underlying value, so the two compare equal.
 */
namespace AtomicEntities.GameEntity.Elements
{
    public enum AiRole
    {
        None,
        Default,
        Attacker = Default,
    }
}
