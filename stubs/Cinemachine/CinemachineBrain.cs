// Stand-in for Unity.Cinemachine's CinemachineBrain: a plain component marking the camera the virtual cameras drive.
using UnityEngine;

namespace Unity.Cinemachine
{
    public partial class CinemachineBrain : MonoBehaviour
    {
    }
}
