/*
 * Holds the currently selected entity, if any, plus a condition.
 */
using AtomicEntities.GameEntity.Core;

namespace AtomicEntities.GameEntity.Elements
{
    public interface ISelect : ICondition
    {
        bool HasSelected { get; }
        IGameEntity Selected { get; }
    }
}
