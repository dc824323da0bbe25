/*
 * Anything that reacts to a click through a single Click call.
 */
namespace AtomicEntities.GameEntity.Elements
{
    public interface IClickable
    {
        void Click();
    }
}
