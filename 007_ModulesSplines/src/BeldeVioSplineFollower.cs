/*
 * Moves a pose around a spline at a speed that varies along its length, and reports each frame's
 * world position and rotation through a UnityEvent instead of moving a transform itself. Start
 * resolves the container and caches its spline and length. Update then advances a normalized
 * offset, samples per-position speed and tilt data, and builds the rotation from the tangent and a
 * tilted up vector. OnValidate keeps the authored data valid in the editor: speeds between zero
 * and the maximum, and tilt vectors nonzero.
 */
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Splines;
using UnityEngine.Splines.Interpolators;

namespace Modules.Splines
{
    /// <summary>
    /// Serializable so listeners can be wired in the Inspector; the arguments are world position
    /// and world rotation.
    /// </summary>
    [System.Serializable]
    public sealed class YuSplinePoseEvent : UnityEvent<Vector3, Quaternion>
    {
    }

    public sealed class BeldeVioSplineFollower : MonoBehaviour
    {
        [SerializeField] private YuSplinePoseEvent m_OnPoseUpdated = new YuSplinePoseEvent();
        [SerializeField, Min(0)] private float m_MaxSpeed = 40;
        /// <summary>
        /// Speed in world units per second, keyed along the spline; DefaultValue applies when there
        /// are no points.
        /// </summary>
        [SerializeField] private SplineData<float> m_Speed = new SplineData<float> { DefaultValue = 10 };
        /// <summary>
        /// Tilt is an up direction in the local frame built from the spline's tangent and up
        /// vector, so (0, 1, 0) means no tilt.
        /// </summary>
        [SerializeField] private SplineData<float3> m_Tilt = new SplineData<float3> { DefaultValue = new float3(0, 1, 0) };
        [SerializeField] private SplineContainer m_Container;

        /// <summary>
        /// Normalized position along the spline, kept in [0, 1) by Mathf.Repeat.
        /// </summary>
        private float m_Offset;
        /// <summary>
        /// Starts at zero, so the first Update does not advance; the speed sampled at the end of
        /// each Update drives the next frame's step.
        /// </summary>
        private float m_CurrentSpeed = 0;
        private float m_SplineLength = 0;
        private Spline m_Spline;

        public Color DebugTiltColor { get; } = Color.blue;
        public Color DebugSpeedColor { get; } = Color.red;
        public SplineContainer Container => m_Container;
        public YuSplinePoseEvent OnPoseUpdated => m_OnPoseUpdated;
        public float MaxSpeed => m_MaxSpeed;
        public SplineData<float> Speed => m_Speed;
        public SplineData<float3> Tilt => m_Tilt;

        /// <summary>
        /// Falls back to a SplineContainer on the same GameObject when none is assigned; called
        /// from both Reset and Start.
        /// </summary>
        public void Initialize()
        {
            if (m_Container == null)
            {
                TryGetComponent(out m_Container);
            }
        }

        public float EvaluateSpeed(float normalizedPosition)
        {
            // With no keyed points the default is returned without reading m_Spline, which is null
            // before Start.
            if (m_Speed.Count == 0)
            {
                return m_Speed.DefaultValue;
            }
            // Keys are read as normalized positions and blended linearly between neighbours.
            return m_Speed.Evaluate(m_Spline, normalizedPosition, PathIndexUnit.Normalized, new LerpFloat());
        }

        public float3 EvaluateTilt(float normalizedPosition)
        {
            if (m_Tilt.Count == 0)
            {
                return m_Tilt.DefaultValue;
            }
            return m_Tilt.Evaluate(m_Spline, normalizedPosition, PathIndexUnit.Normalized, new LerpFloat3());
        }

        private void Reset()
        {
            Initialize();
        }

        private void Start()
        {
            Initialize();

            // Without a container m_Spline stays null, and Update returns early every frame.
            if (m_Container == null)
            {
                return;
            }
            
            m_Spline = m_Container.Spline;
            m_SplineLength = m_Spline.GetLength();
        }

        private void Update()
        {
            if (m_Spline == null || m_SplineLength <= 0f)
            {
                return;
            }

            // Converts distance travelled into a fraction of the length: speed 10, deltaTime 0.02
            // and length 100 give 0.002.
            float offsetDelta = m_CurrentSpeed * Time.deltaTime / m_SplineLength;
            m_Offset = Mathf.Repeat(m_Offset + offsetDelta, 1f);

            m_CurrentSpeed = EvaluateSpeed(m_Offset);

            float3 position = SplineUtility.EvaluatePosition(m_Spline, m_Offset);
            float3 tangent = SplineUtility.EvaluateTangent(m_Spline, m_Offset);

            // Skips the frame, keeping the last reported pose, when the tangent is non-finite or
            // near zero, because LookRotation needs a nonzero forward.
            if (!math.all(math.isfinite(tangent)) || math.lengthsq(tangent) <= 1e-10f)
            {
                return;
            }

            tangent = math.normalize(tangent);
            float3 up = SplineUtility.EvaluateUpVector(m_Spline, m_Offset);
            // Rotates the locally authored tilt into spline space, where it becomes the up vector
            // for the final rotation.
            Vector3 rotatedTilt = Quaternion.LookRotation(tangent, up) * EvaluateTilt(m_Offset);

            // Both directions are converted to world space through the container transform before
            // the world rotation is built.
            Vector3 splineSpaceDirection = m_Container.transform.TransformDirection(tangent);
            Vector3 splineSpaceUpDirection = m_Container.transform.TransformDirection(rotatedTilt);
            if (splineSpaceDirection.sqrMagnitude == 0 || splineSpaceUpDirection.sqrMagnitude == 0)
            {
                return;
            }

            Vector3 worldPosition = m_Container.transform.TransformPoint(position);
            Quaternion worldRotation = Quaternion.LookRotation(splineSpaceDirection, splineSpaceUpDirection);
            m_OnPoseUpdated?.Invoke(worldPosition, worldRotation);
        }

        private void OnValidate()
        {
            if (m_Speed == null)
            {
                m_Speed = new SplineData<float>
                {
                    DefaultValue = 10f
                };
            }

            if (m_Tilt == null)
            {
                m_Tilt = new SplineData<float3>
                {
                    DefaultValue = new float3(0f, 1f, 0f)
                };
            }

            if (m_OnPoseUpdated == null)
            {
                m_OnPoseUpdated = new YuSplinePoseEvent();
            }
            
            // The maximum is made nonnegative first so the clamps below have a valid upper bound.
            m_MaxSpeed = Mathf.Max(0f, m_MaxSpeed);
            m_Speed.DefaultValue = Mathf.Clamp(m_Speed.DefaultValue, 0f, m_MaxSpeed);
            // A zero tilt vector cannot serve as an up direction, so it becomes straight up;
            // zero-length keyed tilts below then fall back to this corrected default.
            if (math.lengthsq(m_Tilt.DefaultValue) == 0f) m_Tilt.DefaultValue = new float3(0f, 1f, 0f);
            for (var i = 0; i < m_Speed.Count; i++)
            {
                // Each point is read, clamped and assigned back through the indexer so the change
                // is stored in the data.
                var point = m_Speed[i];
                point.Value = Mathf.Clamp(point.Value, 0f, m_MaxSpeed);
                m_Speed[i] = point;
            }

            for (var i = 0; i < m_Tilt.Count; i++)
            {
                var point = m_Tilt[i];
                if (math.lengthsq(point.Value) == 0f) point.Value = m_Tilt.DefaultValue;
                m_Tilt[i] = point;
            }
        }
    }
}
