using UnityEngine;

namespace Solbetor.ExtInput
{
    public static class YuInInputHelper
    {
        /// <summary>True on a mobile platform, where the input is the touch screen.</summary>
        public static bool IsMobileTouchable()
        {
            return Application.isMobilePlatform;
        }
    }
}
