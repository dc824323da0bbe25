/*
 * Who drives an entity; AI is the zero default, not None.
 */
namespace AtomicEntities.GameEntity.Elements
{
    public enum ControlSource
    {
        AI,
        Player,
        None
    }
}
