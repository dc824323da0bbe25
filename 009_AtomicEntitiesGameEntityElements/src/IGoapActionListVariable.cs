using System.Collections.Generic;
using Atomic.Elements;
using IAction = Modules.GOAP.IAction;

namespace AtomicEntities.GameEntity.Elements
{
    /// <summary>
    /// The actions of the current GOAP plan.
    /// </summary>
    public interface IGoapActionListVariable : IReactiveVariable<List<IAction>>
    {
    }
}
