// Stand-in for UnityEngine's Random (engine math, computed for real, backed by System.Random).
using System;

namespace UnityEngine
{
    public static partial class Random
    {
        private static System.Random s_Rng = new System.Random();

        /// <summary>Random float in [0, 1] (inclusive).</summary>
        public static float value => (float)(s_Rng.Next(0, 16777217) / 16777216.0);

        /// <summary>Random float in [minInclusive, maxInclusive].</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = value;
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        /// <summary>Random int in [minInclusive, maxExclusive). Returns min when the range is empty.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive > minInclusive) return s_Rng.Next(minInclusive, maxExclusive);
            if (maxExclusive < minInclusive) return s_Rng.Next(maxExclusive + 1, minInclusive + 1); // Unity swaps, max still exclusive
            return minInclusive;
        }
    }
}
