namespace Modules.BehaviourTree
{
    /// <summary>
    /// The behaviour-tree nodes an entity runs.
    /// </summary>
    public partial interface IBehaviourNodeCollection
    {
        void Clear();
        void Add(IBehaviourNode node);
    }
}
