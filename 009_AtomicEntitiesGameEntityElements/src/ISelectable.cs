/*
 * Something a selector entity can select and unselect, with a switchable trigger and a condition.
 */
using AtomicEntities.GameEntity.Core;

namespace AtomicEntities.GameEntity.Elements
{
    public interface ISelectable : ICondition
    {
        bool TriggerEnabled { get; set; }
        void Select(IGameEntity selector);
        void Unselect(IGameEntity selector);
    }
}
