// Stand-in for Unity Splines' SplineData<T>, DataPoint<T>, PathIndexUnit and the LerpFloat/LerpFloat3 interpolators.
using System;
using System.Collections.Generic;
using Unity.Mathematics;

namespace UnityEngine.Splines
{
    public enum PathIndexUnit { Normalized = 1 }

    public interface IInterpolator<T>
    {
        T Interpolate(T from, T to, float t);
    }

    [Serializable]
    public struct DataPoint<TDataType>
    {
        [SerializeField] private float m_Index;
        [SerializeField] private TDataType m_Value;

        public DataPoint(float index, TDataType value) { m_Index = index; m_Value = value; }

        public float Index => m_Index;
        public TDataType Value { get => m_Value; set => m_Value = value; }
    }

    /// <summary>Values keyed along a spline, in one index unit, interpolated between their keys.</summary>
    [Serializable]
    public class SplineData<T>
    {
        [SerializeField] private T m_DefaultValue;
        [SerializeField] private List<DataPoint<T>> m_DataPoints = new List<DataPoint<T>>();

        public T DefaultValue { get => m_DefaultValue; set => m_DefaultValue = value; }
        public int Count => m_DataPoints.Count;

        public DataPoint<T> this[int index]
        {
            get => m_DataPoints[index];
            set => m_DataPoints[index] = value;
        }

        /// <summary>Adds a key, kept in index order.</summary>
        public void Add(float t, T data)
        {
            int index = 0;
            while (index < m_DataPoints.Count && m_DataPoints[index].Index <= t) index++;
            m_DataPoints.Insert(index, new DataPoint<T>(t, data));
        }

        /// <summary>
        /// The value at normalized t (the one unit callers use): between the keys around it, or on a
        /// closed spline across the seam from the last key to the first.
        /// </summary>
        public T Evaluate<TInterpolator>(Spline spline, float t, PathIndexUnit indexUnit, TInterpolator interpolator)
            where TInterpolator : IInterpolator<T>
        {
            if (Count == 0) return m_DefaultValue;
            DataPoint<T> first = m_DataPoints[0], last = m_DataPoints[Count - 1];
            if (t < first.Index || t >= last.Index)
            {
                if (!spline.Closed || Count == 1) return t < first.Index ? first.Value : last.Value;
                float span = first.Index + 1f - last.Index;
                float offset = t >= last.Index ? t - last.Index : t + 1f - last.Index;
                return interpolator.Interpolate(last.Value, first.Value, span > 0f ? offset / span : 0f);
            }
            int next = 1;
            while (m_DataPoints[next].Index <= t) next++;
            DataPoint<T> a = m_DataPoints[next - 1], b = m_DataPoints[next];
            return interpolator.Interpolate(a.Value, b.Value, (t - a.Index) / (b.Index - a.Index));
        }
    }
}

namespace UnityEngine.Splines.Interpolators
{
    public struct LerpFloat : IInterpolator<float>
    {
        public float Interpolate(float from, float to, float t) => Mathf.Lerp(from, to, t);
    }

    public struct LerpFloat3 : IInterpolator<float3>
    {
        public float3 Interpolate(float3 from, float3 to, float t) => math.lerp(from, to, t);
    }
}
