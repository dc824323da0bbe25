// Stand-in for Unity Splines' SplineContainer: a component holding one spline in its transform's space.
namespace UnityEngine.Splines
{
    public class SplineContainer : MonoBehaviour
    {
        [SerializeField] private Spline m_Spline = new Spline();

        public Spline Spline { get => m_Spline; set => m_Spline = value; }
    }
}
