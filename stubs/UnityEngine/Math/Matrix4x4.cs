// Stand-in for UnityEngine's Matrix4x4 (engine math, computed for real; column-major like Unity).
using System;

namespace UnityEngine
{
    [Serializable]
    public partial struct Matrix4x4
    {
        // Field names are m<row><column>, declared in column-major order as in Unity.
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

        public Matrix4x4(Vector4 column0, Vector4 column1, Vector4 column2, Vector4 column3)
        {
            m00 = column0.x; m01 = column1.x; m02 = column2.x; m03 = column3.x;
            m10 = column0.y; m11 = column1.y; m12 = column2.y; m13 = column3.y;
            m20 = column0.z; m21 = column1.z; m22 = column2.z; m23 = column3.z;
            m30 = column0.w; m31 = column1.w; m32 = column2.w; m33 = column3.w;
        }

        public static Matrix4x4 zero => new Matrix4x4(Vector4.zero, Vector4.zero, Vector4.zero, Vector4.zero);
        public static Matrix4x4 identity => new Matrix4x4(new Vector4(1f, 0f, 0f, 0f), new Vector4(0f, 1f, 0f, 0f),
                                                          new Vector4(0f, 0f, 1f, 0f), new Vector4(0f, 0f, 0f, 1f));

        /// <summary>Transforms a position by the affine (3x4) part only.</summary>
        public Vector3 MultiplyPoint3x4(Vector3 point)
        {
            Vector3 res;
            res.x = m00 * point.x + m01 * point.y + m02 * point.z + m03;
            res.y = m10 * point.x + m11 * point.y + m12 * point.z + m13;
            res.z = m20 * point.x + m21 * point.y + m22 * point.z + m23;
            return res;
        }

        /// <summary>Transforms a direction (no translation).</summary>
        public Vector3 MultiplyVector(Vector3 vector)
        {
            Vector3 res;
            res.x = m00 * vector.x + m01 * vector.y + m02 * vector.z;
            res.y = m10 * vector.x + m11 * vector.y + m12 * vector.z;
            res.z = m20 * vector.x + m21 * vector.y + m22 * vector.z;
            return res;
        }

        public float determinant
        {
            get
            {
                float s0 = m00 * m11 - m10 * m01;
                float s1 = m00 * m12 - m10 * m02;
                float s2 = m00 * m13 - m10 * m03;
                float s3 = m01 * m12 - m11 * m02;
                float s4 = m01 * m13 - m11 * m03;
                float s5 = m02 * m13 - m12 * m03;
                float c5 = m22 * m33 - m32 * m23;
                float c4 = m21 * m33 - m31 * m23;
                float c3 = m21 * m32 - m31 * m22;
                float c2 = m20 * m33 - m30 * m23;
                float c1 = m20 * m32 - m30 * m22;
                float c0 = m20 * m31 - m30 * m21;
                return s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0;
            }
        }

        /// <summary>General 4x4 inverse; returns the zero matrix when singular (as Unity does).</summary>
        public Matrix4x4 inverse
        {
            get
            {
                // Computed in double for accuracy.
                double a00 = m00, a01 = m01, a02 = m02, a03 = m03;
                double a10 = m10, a11 = m11, a12 = m12, a13 = m13;
                double a20 = m20, a21 = m21, a22 = m22, a23 = m23;
                double a30 = m30, a31 = m31, a32 = m32, a33 = m33;

                double s0 = a00 * a11 - a10 * a01;
                double s1 = a00 * a12 - a10 * a02;
                double s2 = a00 * a13 - a10 * a03;
                double s3 = a01 * a12 - a11 * a02;
                double s4 = a01 * a13 - a11 * a03;
                double s5 = a02 * a13 - a12 * a03;
                double c5 = a22 * a33 - a32 * a23;
                double c4 = a21 * a33 - a31 * a23;
                double c3 = a21 * a32 - a31 * a22;
                double c2 = a20 * a33 - a30 * a23;
                double c1 = a20 * a32 - a30 * a22;
                double c0 = a20 * a31 - a30 * a21;

                double det = s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0;
                if (det == 0.0 || double.IsNaN(det) || double.IsInfinity(det)) return zero;
                double inv = 1.0 / det;

                Matrix4x4 r;
                r.m00 = (float)((a11 * c5 - a12 * c4 + a13 * c3) * inv);
                r.m01 = (float)((-a01 * c5 + a02 * c4 - a03 * c3) * inv);
                r.m02 = (float)((a31 * s5 - a32 * s4 + a33 * s3) * inv);
                r.m03 = (float)((-a21 * s5 + a22 * s4 - a23 * s3) * inv);

                r.m10 = (float)((-a10 * c5 + a12 * c2 - a13 * c1) * inv);
                r.m11 = (float)((a00 * c5 - a02 * c2 + a03 * c1) * inv);
                r.m12 = (float)((-a30 * s5 + a32 * s2 - a33 * s1) * inv);
                r.m13 = (float)((a20 * s5 - a22 * s2 + a23 * s1) * inv);

                r.m20 = (float)((a10 * c4 - a11 * c2 + a13 * c0) * inv);
                r.m21 = (float)((-a00 * c4 + a01 * c2 - a03 * c0) * inv);
                r.m22 = (float)((a30 * s4 - a31 * s2 + a33 * s0) * inv);
                r.m23 = (float)((-a20 * s4 + a21 * s2 - a23 * s0) * inv);

                r.m30 = (float)((-a10 * c3 + a11 * c1 - a12 * c0) * inv);
                r.m31 = (float)((a00 * c3 - a01 * c1 + a02 * c0) * inv);
                r.m32 = (float)((-a30 * s3 + a31 * s1 - a32 * s0) * inv);
                r.m33 = (float)((a20 * s3 - a21 * s1 + a22 * s0) * inv);
                return r;
            }
        }
    }
}
