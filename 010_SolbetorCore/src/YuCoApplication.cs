using UnityEngine.SceneManagement;

namespace Solbetor.Core
{
    /// <summary>
    /// The running application's definition and the scene check that decides whether it starts.
    /// </summary>
    public static class YuCoApplication
    {
        public static YuCoApplicationDefinition Current { get; internal set; }

        public static bool IsSceneMatch(string prefix)
        {
            var name = SceneManager.GetActiveScene().name;
            return name != null && name.StartsWith(prefix);
        }
    }
}
