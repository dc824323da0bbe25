/*
 * Three-value enum; Default is zero, so an unassigned SurfaceType reads as Default.
 */
namespace AtomicEntities.GameEntity.Elements
{
    public enum SurfaceType
    {
        Default,
        Floor,
        Lava,
    }
}
