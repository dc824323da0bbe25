// Stand-in for the Input System's UI input module (UnityEngine.InputSystem.UI): clicks reach the UI as host input lines instead.
namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : Behaviour { }
}
