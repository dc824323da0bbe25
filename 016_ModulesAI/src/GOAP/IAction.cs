namespace Modules.GOAP
{
    /// <summary>
    /// A step of a plan. Declared here so the entity slots that hold plans compile; the AI part
    /// gives it its members.
    /// </summary>
    public partial interface IAction
    {
    }
}
