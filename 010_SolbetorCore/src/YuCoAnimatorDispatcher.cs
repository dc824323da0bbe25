namespace Solbetor.Core
{
    /// <summary>
    /// Marks the object whose animator the entity's views drive; entities hold it as their animator dispatcher slot.
    /// </summary>
    public class YuCoAnimatorDispatcher : YuCoMonoBehaviour
    {
    }
}
