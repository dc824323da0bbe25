using System;
using UnityEngine;

namespace Modules.UtilityAI
{
    /// <summary>Maps a consideration's value to its score.</summary>
    public interface ICurve
    {
        double Evaluate(double value);
    }

    /// <summary>The score is the value.</summary>
    public sealed class LinearCurve : ICurve
    {
        public static LinearCurve Default { get; } = new();

        public double Evaluate(double value) => value;
    }

    /// <summary>The score is read from an animation curve at the value.</summary>
    [Serializable]
    public sealed class CustomCurve : ICurve
    {
        [SerializeField] private AnimationCurve _curve;

        public CustomCurve(AnimationCurve curve)
        {
            _curve = curve;
        }

        public double Evaluate(double value) => _curve.Evaluate((float)value);
    }
}
