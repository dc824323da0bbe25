using UnityEngine;
using UnityEngine.Splines;

namespace Modules.Splines
{
    public sealed partial class BeldeVioSplineSimulationPath
    {
        /// <summary>
        /// Gives every sample its forward from the curve tangent and a twist-free up: the spline's
        /// own up at the start, carried from sample to sample by the turn of the forward. On a
        /// closed path the angle still missing at the end is spread over the loop by distance, so
        /// the last frame meets the first.
        /// </summary>
        private void BuildFrames()
        {
            Vector3 previousForward = Vector3.zero, up = Vector3.zero;
            for (int i = 0; i < samples.Count; i++)
            {
                Sample sample = samples[i];
                Vector3 forward = StableTangent(curves[sample.Curve], sample.T);
                if (!Usable(forward))
                {
                    forward = i > 0 ? previousForward : (Vector3)CurveUtility.EvaluatePosition(curves[sample.Curve], 1f) - sample.Position;
                }
                forward.Normalize();
                up = i == 0
                    ? matrix.MultiplyVector(source.GetCurveUpVector(sample.Curve, sample.T))
                    : Quaternion.FromToRotation(previousForward, forward) * up;
                up = Vector3.ProjectOnPlane(up, forward);
                up = Usable(up) ? up.normalized : Perpendicular(forward);
                sample.Forward = forward;
                sample.Rotation = Quaternion.LookRotation(forward, up);
                samples[i] = sample;
                previousForward = forward;
            }

            if (!source.Closed) return;
            Sample first = samples[0], last = samples[samples.Count - 1];
            Vector3 firstUp = Quaternion.FromToRotation(first.Forward, last.Forward) * (first.Rotation * Vector3.up);
            float missing = Vector3.SignedAngle(last.Rotation * Vector3.up, firstUp, last.Forward);
            for (int i = 1; i < samples.Count; i++)
            {
                Sample sample = samples[i];
                sample.Rotation = Quaternion.AngleAxis(missing * sample.Distance / Length, sample.Forward) * sample.Rotation;
                samples[i] = sample;
            }
        }

        /// <summary>
        /// The spline's own frame at a world distance: forward along the curve tangent, up from the
        /// spline's up vector made perpendicular to it.
        /// </summary>
        internal void EvaluateSplineFrame(float distance, out Vector3 position, out Quaternion rotation)
        {
            EvaluateBase(distance, out position, out Quaternion baseRotation, out int curve, out float t);
            Vector3 forward = baseRotation * Vector3.forward;
            Vector3 up = Vector3.ProjectOnPlane(matrix.MultiplyVector(source.GetCurveUpVector(curve, t)), forward);
            rotation = Usable(up) ? Quaternion.LookRotation(forward, up.normalized) : baseRotation;
        }
    }
}
