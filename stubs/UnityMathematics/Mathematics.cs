// Stand-in for Unity.Mathematics: the vector, quaternion and math members the project calls, computed for real.
#pragma warning disable CS8981 // the library's own lower-case type names
using System;
using UnityEngine;

namespace Unity.Mathematics
{
    [Serializable]
    public struct float3 : IEquatable<float3>
    {
        public float x, y, z;

        public float3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static float3 operator +(float3 a, float3 b) => new float3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static float3 operator -(float3 a, float3 b) => new float3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static float3 operator -(float3 a) => new float3(-a.x, -a.y, -a.z);
        public static float3 operator *(float3 a, float b) => new float3(a.x * b, a.y * b, a.z * b);
        public static float3 operator *(float a, float3 b) => b * a;
        public static float3 operator /(float3 a, float b) => new float3(a.x / b, a.y / b, a.z / b);

        public static implicit operator Vector3(float3 v) => new Vector3(v.x, v.y, v.z);
        public static implicit operator float3(Vector3 v) => new float3(v.x, v.y, v.z);

        public bool Equals(float3 other) => x == other.x && y == other.y && z == other.z;
        public override bool Equals(object other) => other is float3 v && Equals(v);
        /// <summary>
        /// HashCode.Combine is seeded per process, so these hashes change from run to run, whereas
        /// Unity.Mathematics hashes the bits with a fixed function.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x, y, z);
    }

    [Serializable]
    public struct float4 : IEquatable<float4>
    {
        public float x, y, z, w;

        public float4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public bool Equals(float4 other) => x == other.x && y == other.y && z == other.z && w == other.w;
        public override bool Equals(object other) => other is float4 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);
    }

    public struct bool3 { public bool x, y, z; }
    public struct bool4 { public bool x, y, z, w; }

    [Serializable]
    public struct quaternion : IEquatable<quaternion>
    {
        public float4 value;

        public quaternion(float x, float y, float z, float w) { value = new float4(x, y, z, w); }

        /// <summary>
        /// Only this direction exists here; Unity.Mathematics also converts a quaternion back to a
        /// Quaternion implicitly.
        /// </summary>
        public static implicit operator quaternion(Quaternion q) => new quaternion(q.x, q.y, q.z, q.w);

        public bool Equals(quaternion other) => value.Equals(other.value);
        public override bool Equals(object other) => other is quaternion q && Equals(q);
        public override int GetHashCode() => value.GetHashCode();
    }

    public static class math
    {
        public static float dot(float3 a, float3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static float3 cross(float3 a, float3 b) => new float3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static float lengthsq(float3 v) => dot(v, v);
        public static float lengthsq(float4 v) => v.x * v.x + v.y * v.y + v.z * v.z + v.w * v.w;
        public static float length(float3 v) => MathF.Sqrt(lengthsq(v));
        public static float3 normalize(float3 v) => v / length(v);
        public static float3 lerp(float3 a, float3 b, float t) => a + (b - a) * t;

        public static bool3 isfinite(float3 v) => new bool3 { x = float.IsFinite(v.x), y = float.IsFinite(v.y), z = float.IsFinite(v.z) };
        public static bool4 isfinite(float4 v) => new bool4 { x = float.IsFinite(v.x), y = float.IsFinite(v.y), z = float.IsFinite(v.z), w = float.IsFinite(v.w) };
        public static bool all(bool3 v) => v.x && v.y && v.z;
        public static bool all(bool4 v) => v.x && v.y && v.z && v.w;

        /// <summary>The inverse of any non-zero quaternion: its conjugate over its squared length.</summary>
        public static quaternion inverse(quaternion q)
        {
            float4 v = q.value;
            float s = 1f / lengthsq(v);
            return new quaternion(-v.x * s, -v.y * s, -v.z * s, v.w * s);
        }

        /// <summary>Rotates v by the unit quaternion q.</summary>
        public static float3 rotate(quaternion q, float3 v)
        {
            float3 u = new float3(q.value.x, q.value.y, q.value.z);
            float3 t = 2f * cross(u, v);
            return v + q.value.w * t + cross(u, t);
        }
    }
}
