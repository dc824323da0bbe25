/*
 * A toggleable whose state changes have no visible effect.
 */
namespace AtomicEntities.GameEntity.Elements
{
    public sealed class EmptyToggleable : Toggleable
    {
         protected override void OnToggle(bool value)
        {
        }
    }
}
