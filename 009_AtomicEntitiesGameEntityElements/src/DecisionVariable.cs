/*
 * A serializable reactive AiTask that holds the current decision under the IDecisionVariable
 * interface.
 */
using Atomic.Elements;

namespace AtomicEntities.GameEntity.Elements
{
    [System.Serializable]
    public class DecisionVariable : ReactiveVariable<AiTask>, IDecisionVariable
    {
    }
}
