using Atomic.Elements;

namespace AtomicEntities.GameEntity.Elements
{
    /// <summary>
    /// The task the AI decided on.
    /// </summary>
    public interface IDecisionVariable : IReactiveVariable<AiTask>
    {
    }
}
