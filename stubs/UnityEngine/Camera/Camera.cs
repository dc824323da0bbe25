// Stand-in for UnityEngine.Camera: a component that renders nothing; Camera.main is the first enabled camera tagged "MainCamera".
using System.Linq;

namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        public static Camera main => FindObjectsByType<Camera>(FindObjectsSortMode.InstanceID).FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));
    }
}
