/*
 * Records one mount or dismount as an immutable pair of the mountable and whether it ended
 * mounted; the constructor sets both and the getters only read them.
 */
namespace AtomicEntities.GameEntity.Elements
{
    /// <summary>
    /// One completed mount or dismount of a mountable.
    /// </summary>
    public interface IMountableProcess
    {
        IMountable Mountable { get; }
        bool IsMounted { get; }
    }

    public sealed class MountableProcess : IMountableProcess
    {
        public MountableProcess(IMountable mountable, bool isMounted)
        {
            Mountable = mountable;
            IsMounted = isMounted;
        }

        public IMountable Mountable { get; }
        public bool IsMounted { get; }
    }
}
