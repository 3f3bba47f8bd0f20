// Stand-in for Microsoft.Xna.Framework (no package serves it for net48): only the members the engine calls, with real math.
using System;

namespace Microsoft.Xna.Framework
{
    // Row vectors as in XNA: Mij is row i, column j; the translation sits in M41..M43; A * B applies A first.
    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public Vector3 Translation
        {
            get
            {
                return new Vector3(M41, M42, M43);
            }
            set
            {
                M41 = value.X;
                M42 = value.Y;
                M43 = value.Z;
            }
        }

        // Not in stock XNA: the engine reads the rotation part of a matrix as a quaternion
        // (scale and translation left out).
        public Quaternion Rotation
        {
            get
            {
                // Each basis row is divided by its length first, so a uniform scale of 2 gives the
                // same quaternion as no scale; a row of zero length is left as it is.
                Matrix m = this;
                NormalizeRow(ref m.M11, ref m.M12, ref m.M13);
                NormalizeRow(ref m.M21, ref m.M22, ref m.M23);
                NormalizeRow(ref m.M31, ref m.M32, ref m.M33);
                return Quaternion.CreateFromRotationMatrix(m);
            }
        }

        private static void NormalizeRow(ref float x, ref float y, ref float z)
        {
            float length = (float)Math.Sqrt(x * x + y * y + z * z);
            if (length == 0f)
            {
                return;
            }
            x /= length;
            y /= length;
            z /= length;
        }

        public static Matrix CreateRotationZ(float radians)
        {
            float c = (float)Math.Cos(radians);
            float s = (float)Math.Sin(radians);
            Matrix m = new Matrix();
            m.M11 = c;
            m.M12 = s;
            m.M21 = -s;
            m.M22 = c;
            m.M33 = 1f;
            m.M44 = 1f;
            return m;
        }

        public static Matrix CreateFromAxisAngle(Vector3 axis, float angle)
        {
            float x = axis.X;
            float y = axis.Y;
            float z = axis.Z;
            float s = (float)Math.Sin(angle);
            float c = (float)Math.Cos(angle);
            float xx = x * x;
            float yy = y * y;
            float zz = z * z;
            float xy = x * y;
            float xz = x * z;
            float yz = y * z;
            Matrix m = new Matrix();
            m.M11 = xx + c * (1f - xx);
            m.M12 = xy - c * xy + s * z;
            m.M13 = xz - c * xz - s * y;
            m.M21 = xy - c * xy - s * z;
            m.M22 = yy + c * (1f - yy);
            m.M23 = yz - c * yz + s * x;
            m.M31 = xz - c * xz + s * y;
            m.M32 = yz - c * yz - s * x;
            m.M33 = zz + c * (1f - zz);
            m.M44 = 1f;
            return m;
        }

        public static Matrix CreateFromQuaternion(Quaternion q)
        {
            float xx = q.X * q.X;
            float yy = q.Y * q.Y;
            float zz = q.Z * q.Z;
            float xy = q.X * q.Y;
            float zw = q.Z * q.W;
            float zx = q.Z * q.X;
            float yw = q.Y * q.W;
            float yz = q.Y * q.Z;
            float xw = q.X * q.W;
            Matrix m = new Matrix();
            m.M11 = 1f - 2f * (yy + zz);
            m.M12 = 2f * (xy + zw);
            m.M13 = 2f * (zx - yw);
            m.M21 = 2f * (xy - zw);
            m.M22 = 1f - 2f * (zz + xx);
            m.M23 = 2f * (yz + xw);
            m.M31 = 2f * (zx + yw);
            m.M32 = 2f * (yz - xw);
            m.M33 = 1f - 2f * (yy + xx);
            m.M44 = 1f;
            return m;
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            Matrix m;
            m.M11 = a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41;
            m.M12 = a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42;
            m.M13 = a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43;
            m.M14 = a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44;
            m.M21 = a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41;
            m.M22 = a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42;
            m.M23 = a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43;
            m.M24 = a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44;
            m.M31 = a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41;
            m.M32 = a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42;
            m.M33 = a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43;
            m.M34 = a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44;
            m.M41 = a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41;
            m.M42 = a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42;
            m.M43 = a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43;
            m.M44 = a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44;
            return m;
        }
    }
}
