/*
 * A single boolean toggle state that can be read and written.
 */
namespace AtomicEntities.GameEntity.Elements
{
    public interface IToggleable
    {
        bool Toggle { get; set; }
    }
}
