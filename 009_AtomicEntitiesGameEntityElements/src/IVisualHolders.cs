/*
 * Looks up a visual holder by its VisualHolderPoint key.
 */
using Solbetor.Core;

namespace AtomicEntities.GameEntity.Elements
{
    public interface IVisualHolders
    {
        IYuCoVisualHolder GetPoint(VisualHolderPoint point);
    }
}
