/*
 * Single-member enum whose only value, Head, is zero and therefore the default.
 */
namespace AtomicEntities.GameEntity.Elements
{
    public enum VisualHolderPoint
    {
        Head
    }
}
