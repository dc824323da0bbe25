/*
 * A reactive holder for the current GOAP plan. PlanningBehaviour assigns a new list each time it
 * plans or clears, instead of editing the old list.
 */
using System.Collections.Generic;
using Atomic.Elements;
using Modules.GOAP;
using IAction = Modules.GOAP.IAction;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class GoapActionListVariable : ReactiveVariable<List<IAction>>, IGoapActionListVariable
    {
    }
}
