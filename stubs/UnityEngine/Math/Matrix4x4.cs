// Stand-in for the Unity engine's Matrix4x4 (UnityEngine): column-major 4x4 transform matrix.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    [Serializable]
    public struct Matrix4x4
    {
        // mRC: row R, column C.
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

        public static Matrix4x4 identity
        {
            get
            {
                Matrix4x4 m = default;
                m.m00 = m.m11 = m.m22 = m.m33 = 1f;
                return m;
            }
        }

        public static Matrix4x4 zero => default;

        // Column-major index: row + column * 4 (the fields are declared in that order).
        public float this[int index]
        {
            get { return Unsafe.Add(ref m00, CheckIndex(index)); }
            set { Unsafe.Add(ref m00, CheckIndex(index)) = value; }
        }

        static int CheckIndex(int index) => (uint)index < 16u ? index : throw new IndexOutOfRangeException("Invalid matrix index!");

        public float this[int row, int column]
        {
            get { return this[row + column * 4]; }
            set { this[row + column * 4] = value; }
        }


        public void SetColumn(int index, Vector4 column)
        {
            this[0, index] = column.x;
            this[1, index] = column.y;
            this[2, index] = column.z;
            this[3, index] = column.w;
        }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Matrix4x4 m = identity;
            Vector3 c0 = q * new Vector3(s.x, 0f, 0f);
            Vector3 c1 = q * new Vector3(0f, s.y, 0f);
            Vector3 c2 = q * new Vector3(0f, 0f, s.z);
            m.SetColumn(0, new Vector4(c0.x, c0.y, c0.z, 0f));
            m.SetColumn(1, new Vector4(c1.x, c1.y, c1.z, 0f));
            m.SetColumn(2, new Vector4(c2.x, c2.y, c2.z, 0f));
            m.SetColumn(3, new Vector4(pos.x, pos.y, pos.z, 1f));
            return m;
        }

        // Gauss-Jordan elimination with partial pivoting; the zero matrix when singular.
        public Matrix4x4 inverse
        {
            get
            {
                Matrix4x4 a = this, inv = identity;
                for (int c = 0; c < 4; c++)
                {
                    int p = c;
                    for (int r = c + 1; r < 4; r++)
                    {
                        if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
                    }
                    if (Math.Abs(a[p, c]) < 1e-30f)
                    {
                        return zero;
                    }
                    for (int k = 0; k < 4; k++)
                    {
                        (a[c, k], a[p, k]) = (a[p, k], a[c, k]);
                        (inv[c, k], inv[p, k]) = (inv[p, k], inv[c, k]);
                    }
                    float d = a[c, c];
                    for (int k = 0; k < 4; k++)
                    {
                        a[c, k] /= d;
                        inv[c, k] /= d;
                    }
                    for (int r = 0; r < 4; r++)
                    {
                        float f = a[r, c];
                        if (r == c || f == 0f) continue;
                        for (int k = 0; k < 4; k++)
                        {
                            a[r, k] -= f * a[c, k];
                            inv[r, k] -= f * inv[c, k];
                        }
                    }
                }
                return inv;
            }
        }

        public Vector3 MultiplyPoint3x4(Vector3 p)
        {
            return new Vector3(
                m00 * p.x + m01 * p.y + m02 * p.z + m03,
                m10 * p.x + m11 * p.y + m12 * p.z + m13,
                m20 * p.x + m21 * p.y + m22 * p.z + m23);
        }

        public Vector3 MultiplyVector(Vector3 v)
        {
            return new Vector3(
                m00 * v.x + m01 * v.y + m02 * v.z,
                m10 * v.x + m11 * v.y + m12 * v.z,
                m20 * v.x + m21 * v.y + m22 * v.z);
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            Matrix4x4 m = default;
            for (int r = 0; r < 4; r++)
            {
                for (int c = 0; c < 4; c++)
                {
                    m[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
                }
            }
            return m;
        }
    }
}
