namespace Solbetor.ExtInput
{
    /// <summary>An on-screen button that is pressed from the press on it to the release.</summary>
    public class YuInTouchHoldButton : YuInPointerWidget
    {
        public bool IsPressed
        {
            get
            {
                Refresh();
                return IsHeld;
            }
        }
    }
}
