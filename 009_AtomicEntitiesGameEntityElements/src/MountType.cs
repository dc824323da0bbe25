/*
 * Kinds of mounting; only Default exists, so it is also the zero value.
 */
namespace AtomicEntities.GameEntity.Elements
{
    public enum MountType
    {
        Default
    }
}
