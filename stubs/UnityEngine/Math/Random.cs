// Stand-in for UnityEngine's Random (engine math, computed for real, backed by System.Random).
using System;

namespace UnityEngine
{
    public static partial class Random
    {
        private static System.Random s_Rng = new System.Random();

        public static void InitState(int seed) { s_Rng = new System.Random(seed); }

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

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 dir = onUnitSphere;
                float r = (float)Math.Cbrt(value);
                return dir * r;
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float phi = Range(0f, 2f * Mathf.PI);
                float rxy = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
                return new Vector3(rxy * (float)Math.Cos(phi), rxy * (float)Math.Sin(phi), z);
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float r = (float)Math.Sqrt(value);
                float phi = Range(0f, 2f * Mathf.PI);
                return new Vector2(r * (float)Math.Cos(phi), r * (float)Math.Sin(phi));
            }
        }

        public static Quaternion rotation
        {
            get
            {
                // Uniform random rotation (Shoemake).
                float u1 = value, u2 = value * 2f * Mathf.PI, u3 = value * 2f * Mathf.PI;
                float s1 = (float)Math.Sqrt(1f - u1), s2 = (float)Math.Sqrt(u1);
                return new Quaternion(s1 * (float)Math.Sin(u2), s1 * (float)Math.Cos(u2), s2 * (float)Math.Sin(u3), s2 * (float)Math.Cos(u3));
            }
        }
    }
}
