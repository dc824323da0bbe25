namespace Solbetor.Core
{
    /// <summary>
    /// Marks the transform the entity's views follow; entities hold it as their transform dispatcher slot.
    /// </summary>
    public class YuCoTransformDispatcher : YuCoMonoBehaviour
    {
    }
}
