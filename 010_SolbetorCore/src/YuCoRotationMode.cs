namespace Solbetor.Core
{
    /// <summary>
    /// How a character turns: to where the camera looks, or to where it moves.
    /// </summary>
    public enum YuCoRotationMode
    {
        LookForward,
        LookUp
    }
}
