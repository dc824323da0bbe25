namespace Solbetor.Kinematic.Engine
{
    /// <summary>
    /// The human character motor. Declared here so the entity slots that hold it compile; the
    /// character motor part gives it its members.
    /// </summary>
    public partial class YuKiHumanMotorBehaviour
    {
    }

    /// <summary>
    /// What the motor calls on its owner each update; its members come with the character motor part.
    /// </summary>
    public partial interface IYuKiHumanMotorUpdate
    {
    }
}
