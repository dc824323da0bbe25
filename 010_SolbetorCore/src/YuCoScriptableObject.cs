using UnityEngine;

namespace Solbetor.Core
{
    /// <summary>
    /// The base of the project's assets.
    /// </summary>
    public class YuCoScriptableObject : ScriptableObject
    {
    }
}
