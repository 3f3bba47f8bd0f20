// Stand-in for Microsoft.Xna.Framework (no package serves it for net48): only the members the engine calls, with real math.
using System;

namespace Microsoft.Xna.Framework
{
    public struct Quaternion
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Quaternion(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public static Quaternion CreateFromRotationMatrix(Matrix m)
        {
            Quaternion q;
            float trace = m.M11 + m.M22 + m.M33;
            if (trace > 0f)
            {
                float root = (float)Math.Sqrt(trace + 1f);
                q.W = root * 0.5f;
                root = 0.5f / root;
                q.X = (m.M23 - m.M32) * root;
                q.Y = (m.M31 - m.M13) * root;
                q.Z = (m.M12 - m.M21) * root;
            }
            else if (m.M11 >= m.M22 && m.M11 >= m.M33)
            {
                float root = (float)Math.Sqrt(1f + m.M11 - m.M22 - m.M33);
                float half = 0.5f / root;
                q.X = 0.5f * root;
                q.Y = (m.M12 + m.M21) * half;
                q.Z = (m.M13 + m.M31) * half;
                q.W = (m.M23 - m.M32) * half;
            }
            else if (m.M22 > m.M33)
            {
                float root = (float)Math.Sqrt(1f + m.M22 - m.M11 - m.M33);
                float half = 0.5f / root;
                q.X = (m.M21 + m.M12) * half;
                q.Y = 0.5f * root;
                q.Z = (m.M32 + m.M23) * half;
                q.W = (m.M31 - m.M13) * half;
            }
            else
            {
                float root = (float)Math.Sqrt(1f + m.M33 - m.M11 - m.M22);
                float half = 0.5f / root;
                q.X = (m.M31 + m.M13) * half;
                q.Y = (m.M32 + m.M23) * half;
                q.Z = 0.5f * root;
                q.W = (m.M12 - m.M21) * half;
            }
            return q;
        }

        public static Quaternion operator +(Quaternion a, Quaternion b)
        {
            return new Quaternion(a.X + b.X, a.Y + b.Y, a.Z + b.Z, a.W + b.W);
        }

        public static Quaternion operator -(Quaternion a, Quaternion b)
        {
            return new Quaternion(a.X - b.X, a.Y - b.Y, a.Z - b.Z, a.W - b.W);
        }

        public static Quaternion operator *(Quaternion q, float s)
        {
            return new Quaternion(q.X * s, q.Y * s, q.Z * s, q.W * s);
        }
    }
}
