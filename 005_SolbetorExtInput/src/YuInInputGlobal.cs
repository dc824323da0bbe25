using Solbetor.Core;

namespace Solbetor.ExtInput
{
    /// <summary>
    /// The application-wide input object, created once when the application initializes.
    /// </summary>
    public sealed class YuInInputGlobal : YuCoSingletonBase<YuInInputGlobal>
    {
    }
}
