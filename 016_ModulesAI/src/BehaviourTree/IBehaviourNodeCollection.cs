namespace Modules.BehaviourTree
{
    /// <summary>
    /// The behaviour-tree nodes an entity runs. Declared here so the entity slot that holds them
    /// compiles; the AI part gives it its members.
    /// </summary>
    public partial interface IBehaviourNodeCollection
    {
    }
}
