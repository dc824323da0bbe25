using UnityEngine;

namespace Solbetor.Core
{
    /// <summary>
    /// The base of the project's components.
    /// </summary>
    public class YuCoMonoBehaviour : MonoBehaviour
    {
    }
}
