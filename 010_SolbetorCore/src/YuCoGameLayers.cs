namespace Solbetor.Core
{
    /// <summary>
    /// The game's physics layers.
    /// </summary>
    public static class YuCoGameLayers
    {
        private const int DefaultLayer = 0;

        public static int GetDefaultLayer()
        {
            return DefaultLayer;
        }
    }
}
