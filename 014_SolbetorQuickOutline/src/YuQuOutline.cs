using UnityEngine;

namespace Solbetor.QuickOutline
{
    /// <summary>
    /// Marks its object as outlined; the outline itself is drawn by the renderer (nothing is drawn here).
    /// </summary>
    public sealed class YuQuOutline : MonoBehaviour
    {
        public bool IsOutlined { get; private set; }

        public void EnableOutline()
        {
            IsOutlined = true;
        }

        public void DisableOutline()
        {
            IsOutlined = false;
        }
    }
}
