using UnityEngine;

namespace Solbetor.QuickOutline
{
    /// <summary>
    /// Outlines its object; the outline itself is drawn by the renderer (nothing is drawn here).
    /// </summary>
    public sealed class YuQuOutline : MonoBehaviour
    {
        public void EnableOutline()
        {
        }

        public void DisableOutline()
        {
        }
    }
}
