namespace Modules.GOAP
{
    /// <summary>
    /// A step of a plan: usable while its condition holds and its preconditions are met in the
    /// state, it sets its effects at its cost.
    /// </summary>
    public partial interface IAction
    {
        string Name { get; }
        LocalState Preconditions { get; }
        LocalState Effects { get; }
        bool IsAvailable();
        float GetCost();
    }
}
