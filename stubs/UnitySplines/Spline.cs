// Stand-in for Unity Splines' Spline, BezierKnot, BezierCurve, CurveUtility and SplineUtility: cubic Bezier evaluation, arc lengths and up vectors.
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

namespace UnityEngine.Splines
{
    public enum TangentMode { Broken = 4 }

    /// <summary>A knot: position, in/out tangents in the knot's own frame, and that frame's rotation.</summary>
    [Serializable]
    public struct BezierKnot : IEquatable<BezierKnot>
    {
        public float3 Position;
        public float3 TangentIn;
        public float3 TangentOut;
        public quaternion Rotation;

        public BezierKnot(float3 position, float3 tangentIn, float3 tangentOut, quaternion rotation)
        {
            Position = position; TangentIn = tangentIn; TangentOut = tangentOut; Rotation = rotation;
        }

        public bool Equals(BezierKnot other) => Position.Equals(other.Position) && TangentIn.Equals(other.TangentIn)
            && TangentOut.Equals(other.TangentOut) && Rotation.Equals(other.Rotation);
        public override bool Equals(object obj) => obj is BezierKnot other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(Position, TangentIn, TangentOut, Rotation);
    }

    [Serializable]
    public struct BezierCurve
    {
        public float3 P0, P1, P2, P3;

        public BezierCurve(float3 p0, float3 p1, float3 p2, float3 p3) { P0 = p0; P1 = p1; P2 = p2; P3 = p3; }

        /// <summary>The curve from knot a to knot b, with their tangents taken out of the knots' frames.</summary>
        internal BezierCurve(BezierKnot a, BezierKnot b)
            : this(a.Position, a.Position + math.rotate(a.Rotation, a.TangentOut), b.Position + math.rotate(b.Rotation, b.TangentIn), b.Position) { }
    }

    public static class CurveUtility
    {
        internal const int LengthResolution = 30;
        private const int UpResolution = 32;

        public static float3 EvaluatePosition(BezierCurve curve, float t)
        {
            float c = 1f - t;
            return c * c * c * curve.P0 + 3f * c * c * t * curve.P1 + 3f * c * t * t * curve.P2 + t * t * t * curve.P3;
        }

        public static float3 EvaluateTangent(BezierCurve curve, float t)
        {
            float c = 1f - t;
            return 3f * c * c * (curve.P1 - curve.P0) + 6f * c * t * (curve.P2 - curve.P1) + 3f * t * t * (curve.P3 - curve.P2);
        }

        /// <summary>
        /// Up at t: the start up carried along the curve by a rotation-minimising frame, turned about the
        /// tangent by the share t of the angle still missing at the end to reach endUp.
        /// </summary>
        internal static float3 EvaluateUpVector(BezierCurve curve, float t, float3 startUp, float3 endUp)
        {
            float3 up = Transport(curve, 0f, t, startUp);
            float3 atEnd = Transport(curve, t, 1f, up);
            float angle = Vector3.SignedAngle(atEnd, endUp, Direction(curve, 1f));
            return Quaternion.AngleAxis(angle * t, Direction(curve, t)) * (Vector3)up;
        }

        /// <summary>Double-reflection transport of an up vector from one parameter to another.</summary>
        private static float3 Transport(BezierCurve curve, float from, float to, float3 up)
        {
            int steps = Mathf.Max(1, Mathf.CeilToInt(UpResolution * (to - from)));
            float3 position = EvaluatePosition(curve, from), tangent = Direction(curve, from);
            up = Vector3.ProjectOnPlane(up, tangent);
            for (int i = 1; i <= steps; i++)
            {
                float t = Mathf.Lerp(from, to, (float)i / steps);
                float3 nextPosition = EvaluatePosition(curve, t), nextTangent = Direction(curve, t);
                float3 v1 = nextPosition - position;
                float c1 = math.dot(v1, v1);
                if (c1 > 1e-12f)
                {
                    up -= 2f / c1 * math.dot(v1, up) * v1;
                    tangent -= 2f / c1 * math.dot(v1, tangent) * v1;
                }
                float3 v2 = nextTangent - tangent;
                float c2 = math.dot(v2, v2);
                if (c2 > 1e-12f) up -= 2f / c2 * math.dot(v2, up) * v2;
                position = nextPosition; tangent = nextTangent;
            }
            return ((Vector3)Vector3.ProjectOnPlane(up, tangent)).normalized;
        }

        /// <summary>The unit tangent; a zero-length handle falls back to the chord.</summary>
        private static float3 Direction(BezierCurve curve, float t)
        {
            float3 tangent = EvaluateTangent(curve, t);
            if (math.lengthsq(tangent) < 1e-12f) tangent = curve.P3 - curve.P0;
            return math.lengthsq(tangent) < 1e-12f ? new float3(0f, 0f, 1f) : math.normalize(tangent);
        }
    }

    [Serializable]
    public class Spline : IEnumerable<BezierKnot>
    {
        [SerializeField] private List<BezierKnot> m_Knots;
        [SerializeField] private bool m_Closed;
        [NonSerialized] private float[][] m_Lengths;

        public Spline() { m_Knots = new List<BezierKnot>(); }
        public Spline(int knotCapacity, bool closed) { m_Knots = new List<BezierKnot>(knotCapacity); m_Closed = closed; }
        public Spline(Spline spline) { m_Knots = new List<BezierKnot>(spline.m_Knots); m_Closed = spline.m_Closed; }

        public int Count => m_Knots.Count;
        public bool Closed { get => m_Closed; set { m_Closed = value; m_Lengths = null; } }
        public BezierKnot this[int index] => m_Knots[index];

        /// <summary>Adds a knot; broken tangents are kept as given.</summary>
        public void Add(BezierKnot knot, TangentMode mode)
        {
            // The mode is not stored per knot, unlike Unity's Spline, which keeps it as the knot's
            // tangent mode.
            m_Knots.Add(knot);
            m_Lengths = null;
        }

        private int CurveCount => Count < 2 ? 0 : Closed ? Count : Count - 1;

        public BezierCurve GetCurve(int index) => new BezierCurve(m_Knots[index], m_Knots[(index + 1) % Count]);

        public float3 GetCurveUpVector(int index, float t)
        {
            float3 up = new float3(0f, 1f, 0f);
            return CurveUtility.EvaluateUpVector(GetCurve(index), t,
                math.rotate(m_Knots[index].Rotation, up), math.rotate(m_Knots[(index + 1) % Count].Rotation, up));
        }

        public float GetLength()
        {
            float length = 0f;
            for (int i = 0; i < CurveCount; i++) length += Lengths(i)[CurveUtility.LengthResolution];
            return length;
        }

        public BezierKnot[] ToArray() => m_Knots.ToArray();
        public IEnumerator<BezierKnot> GetEnumerator() => m_Knots.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>Cumulative chord lengths of a curve at evenly spaced parameters, cached until the spline changes.</summary>
        private float[] Lengths(int curveIndex)
        {
            m_Lengths ??= new float[CurveCount][];
            if (m_Lengths[curveIndex] != null) return m_Lengths[curveIndex];
            BezierCurve curve = GetCurve(curveIndex);
            var lengths = new float[CurveUtility.LengthResolution + 1];
            Vector3 previous = curve.P0;
            for (int i = 1; i < lengths.Length; i++)
            {
                Vector3 point = CurveUtility.EvaluatePosition(curve, (float)i / CurveUtility.LengthResolution);
                lengths[i] = lengths[i - 1] + Vector3.Distance(previous, point);
                previous = point;
            }
            return m_Lengths[curveIndex] = lengths;
        }

        /// <summary>Maps a normalized spline position, by arc length, to a curve and its parameter.</summary>
        internal int SplineToCurveT(float t, out float curveT)
        {
            t = Closed ? t - Mathf.Floor(t) : Mathf.Clamp01(t);
            float distance = t * GetLength();
            int last = CurveCount - 1;
            for (int i = 0; i <= last; i++)
            {
                float[] lengths = Lengths(i);
                float curveLength = lengths[lengths.Length - 1];
                if (distance > curveLength && i < last) { distance -= curveLength; continue; }
                int segment = 1;
                while (segment < lengths.Length - 1 && lengths[segment] < distance) segment++;
                float span = lengths[segment] - lengths[segment - 1];
                float blend = span > 0f ? Mathf.Clamp01((distance - lengths[segment - 1]) / span) : 0f;
                curveT = (segment - 1 + blend) / CurveUtility.LengthResolution;
                return i;
            }
            curveT = 0f;
            return 0;
        }
    }

    public static class SplineUtility
    {
        public static float3 EvaluatePosition(Spline spline, float t)
        {
            int curve = spline.SplineToCurveT(t, out float curveT);
            return CurveUtility.EvaluatePosition(spline.GetCurve(curve), curveT);
        }

        public static float3 EvaluateTangent(Spline spline, float t)
        {
            int curve = spline.SplineToCurveT(t, out float curveT);
            return CurveUtility.EvaluateTangent(spline.GetCurve(curve), curveT);
        }

        public static float3 EvaluateUpVector(Spline spline, float t)
        {
            int curve = spline.SplineToCurveT(t, out float curveT);
            return spline.GetCurveUpVector(curve, curveT);
        }
    }
}
