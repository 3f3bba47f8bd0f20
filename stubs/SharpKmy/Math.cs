// Stand-in for SharpKmyMath, the maker's native math library: real math on plain structs with lower-case members.
using System;

namespace SharpKmyMath
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x + b.x, a.y + b.y);
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ")";
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero
        {
            get { return new Vector3(0, 0, 0); }
        }

        public static Vector3 one
        {
            get { return new Vector3(1, 1, 1); }
        }

        public float length()
        {
            return (float)Math.Sqrt(x * x + y * y + z * z);
        }

        public static Vector3 normalize(Vector3 v)
        {
            float len = v.length();
            return len > 0 ? v / len : v;
        }

        public static Vector3 cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float f)
        {
            return new Vector3(a.x * f, a.y * f, a.z * f);
        }

        public static Vector3 operator /(Vector3 a, float f)
        {
            return new Vector3(a.x / f, a.y / f, a.z / f);
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ", " + z + ")";
        }
    }

    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public Vector3 getXYZ()
        {
            return new Vector3(x, y, z);
        }
    }

    public struct Rectangle
    {
        public int x;
        public int y;
        public int width;
        public int height;

        public Rectangle(int x, int y, int width, int height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    // mIJ is column I, row J of a column-vector matrix (= XNA M(I+1)(J+1)); a * b applies b first, so parent * local and m * v.
    public struct Matrix4
    {
        public float m00, m01, m02, m03;
        public float m10, m11, m12, m13;
        public float m20, m21, m22, m23;
        public float m30, m31, m32, m33;

        public static Matrix4 identity()
        {
            return scale(1, 1, 1);
        }

        public static Matrix4 scale(float x, float y, float z)
        {
            return new Matrix4 { m00 = x, m11 = y, m22 = z, m33 = 1 };
        }

        public static Matrix4 translate(float x, float y, float z)
        {
            var m = identity();
            m.m30 = x;
            m.m31 = y;
            m.m32 = z;
            return m;
        }

        public static Matrix4 rotateX(float rad)
        {
            float c = (float)Math.Cos(rad), s = (float)Math.Sin(rad);
            return new Matrix4 { m00 = 1, m11 = c, m12 = s, m21 = -s, m22 = c, m33 = 1 };
        }

        public static Matrix4 rotateY(float rad)
        {
            float c = (float)Math.Cos(rad), s = (float)Math.Sin(rad);
            return new Matrix4 { m00 = c, m02 = -s, m11 = 1, m20 = s, m22 = c, m33 = 1 };
        }

        public static Matrix4 rotateZ(float rad)
        {
            float c = (float)Math.Cos(rad), s = (float)Math.Sin(rad);
            return new Matrix4 { m00 = c, m01 = s, m10 = -s, m11 = c, m22 = 1, m33 = 1 };
        }

        public static Matrix4 lookat(Vector3 eye, Vector3 target, Vector3 up)
        {
            var z = Vector3.normalize(eye - target);
            var x = Vector3.normalize(Vector3.cross(up, z));
            var y = Vector3.cross(z, x);
            return new Matrix4
            {
                m00 = x.x, m01 = x.y, m02 = x.z,
                m10 = y.x, m11 = y.y, m12 = y.z,
                m20 = z.x, m21 = z.y, m22 = z.z,
                m30 = eye.x, m31 = eye.y, m32 = eye.z, m33 = 1
            };
        }

        public static Matrix4 perspectiveFOV(float fovy, float aspect, float near, float far)
        {
            float f = 1 / (float)Math.Tan(fovy / 2);
            return new Matrix4
            {
                m00 = f / aspect,
                m11 = f,
                m22 = (far + near) / (near - far),
                m23 = -1,
                m32 = 2 * far * near / (near - far)
            };
        }

        public Vector3 translation()
        {
            return new Vector3(m30, m31, m32);
        }

        // [I, J] holds mIJ.
        private float[,] toArray()
        {
            return new float[,]
            {
                { m00, m01, m02, m03 }, { m10, m11, m12, m13 }, { m20, m21, m22, m23 }, { m30, m31, m32, m33 }
            };
        }

        private static Matrix4 fromArray(float[,] a)
        {
            return new Matrix4
            {
                m00 = a[0, 0], m01 = a[0, 1], m02 = a[0, 2], m03 = a[0, 3],
                m10 = a[1, 0], m11 = a[1, 1], m12 = a[1, 2], m13 = a[1, 3],
                m20 = a[2, 0], m21 = a[2, 1], m22 = a[2, 2], m23 = a[2, 3],
                m30 = a[3, 0], m31 = a[3, 1], m32 = a[3, 2], m33 = a[3, 3]
            };
        }

        public static Matrix4 operator *(Matrix4 a, Matrix4 b)
        {
            float[,] x = a.toArray(), y = b.toArray(), r = new float[4, 4];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    for (int k = 0; k < 4; k++)
                    {
                        r[i, j] += x[k, j] * y[i, k];
                    }
                }
            }
            return fromArray(r);
        }

        public static Vector4 operator *(Matrix4 m, Vector4 v)
        {
            return new Vector4(
                m.m00 * v.x + m.m10 * v.y + m.m20 * v.z + m.m30 * v.w,
                m.m01 * v.x + m.m11 * v.y + m.m21 * v.z + m.m31 * v.w,
                m.m02 * v.x + m.m12 * v.y + m.m22 * v.z + m.m32 * v.w,
                m.m03 * v.x + m.m13 * v.y + m.m23 * v.z + m.m33 * v.w);
        }

        public static Vector4 operator *(Matrix4 m, Vector3 v)
        {
            return m * new Vector4(v.x, v.y, v.z, 1);
        }

        // Gauss-Jordan with partial pivoting; a singular matrix gives identity.
        public static Matrix4 inverse(Matrix4 m)
        {
            var a = m.toArray();
            var r = identity().toArray();
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int i = c + 1; i < 4; i++)
                {
                    if (Math.Abs(a[i, c]) > Math.Abs(a[p, c]))
                    {
                        p = i;
                    }
                }
                if (Math.Abs(a[p, c]) < 1e-12f)
                {
                    return identity();
                }
                for (int j = 0; j < 4; j++)
                {
                    float t = a[c, j]; a[c, j] = a[p, j]; a[p, j] = t;
                    t = r[c, j]; r[c, j] = r[p, j]; r[p, j] = t;
                }
                float d = a[c, c];
                for (int j = 0; j < 4; j++)
                {
                    a[c, j] /= d;
                    r[c, j] /= d;
                }
                for (int i = 0; i < 4; i++)
                {
                    if (i == c)
                    {
                        continue;
                    }
                    float f = a[i, c];
                    for (int j = 0; j < 4; j++)
                    {
                        a[i, j] -= f * a[c, j];
                        r[i, j] -= f * r[c, j];
                    }
                }
            }
            return fromArray(r);
        }
    }
}
