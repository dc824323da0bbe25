/*
 * Abstract MonoBehaviour base that lets each concrete clickable define its own Click reaction.
 */
using AtomicEntities.GameEntity.Core;
using Solbetor.Core;

namespace AtomicEntities.GameEntity.Elements
{
    public abstract class Clickable : YuCoMonoBehaviour,
        IClickable
    {
        public abstract void Click();
    }
}
