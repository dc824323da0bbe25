namespace Solbetor.ExtInput
{
    public static class YuInInput
    {
        /// <summary>The local player's input, shared by everything that reads it.</summary>
        public static YuInPlayerInput PlayerDefault { get; } = new YuInPlayerInput();
    }

    /// <summary>
    /// Builds a snapshot from chosen values; everything not set reads as released.
    /// </summary>
    public sealed class YuInInputSnapshotBuilder
    {
        public bool InteractDown { get; set; }

        public YuInPlayerInput.InputSnapshot Build() => new YuInPlayerInput.InputSnapshot { InteractDown = InteractDown };
    }
}
