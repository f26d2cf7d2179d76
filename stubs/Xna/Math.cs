// Stand-in for the XNA Framework 3.1 (Microsoft.Xna.Framework): math value types, computed for real (row vectors, as XNA).
using System;

namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex { One, Two, Three, Four }

    public static class MathHelper
    {
        public static float ToRadians(float degrees) { return degrees * (float)(Math.PI / 180.0); }
        public static float ToDegrees(float radians) { return radians * (float)(180.0 / Math.PI); }
        public static float Lerp(float value1, float value2, float amount) { return value1 + (value2 - value1) * amount; }
    }

    public struct Point
    {
        public int X, Y;
        public Point(int x, int y) { X = x; Y = y; }
    }

    public struct Vector2
    {
        public float X, Y;
        public Vector2(float x, float y) { X = x; Y = y; }
        public Vector2(float value) { X = Y = value; }
        public static Vector2 Zero { get { return new Vector2(0, 0); } }
        public static Vector2 One { get { return new Vector2(1, 1); } }
        public static Vector2 UnitX { get { return new Vector2(1, 0); } }
        public static Vector2 UnitY { get { return new Vector2(0, 1); } }
        public float Length() { return (float)Math.Sqrt(X * X + Y * Y); }
        public void Normalize() { float l = Length(); X /= l; Y /= l; }
        public static Vector2 Add(Vector2 a, Vector2 b) { return a + b; }
        public static Vector2 Subtract(Vector2 a, Vector2 b) { return a - b; }
        public static Vector2 Multiply(Vector2 a, float s) { return a * s; }
        public static Vector2 Min(Vector2 a, Vector2 b) { return new Vector2(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y)); }
        public static Vector2 Max(Vector2 a, Vector2 b) { return new Vector2(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y)); }
        public static Vector2 Reflect(Vector2 vector, Vector2 normal) { return vector - 2f * (vector.X * normal.X + vector.Y * normal.Y) * normal; }
        public static Vector2 Transform(Vector2 p, Matrix m)
        {
            return new Vector2(p.X * m.M11 + p.Y * m.M21 + m.M41, p.X * m.M12 + p.Y * m.M22 + m.M42);
        }
        public static void Transform(ref Vector2 position, ref Matrix matrix, out Vector2 result) { result = Transform(position, matrix); }
        public static Vector2 TransformNormal(Vector2 n, Matrix m)
        {
            return new Vector2(n.X * m.M11 + n.Y * m.M21, n.X * m.M12 + n.Y * m.M22);
        }
        public static Vector2 CatmullRom(Vector2 v1, Vector2 v2, Vector2 v3, Vector2 v4, float amount)
        {
            return new Vector2(CR(v1.X, v2.X, v3.X, v4.X, amount), CR(v1.Y, v2.Y, v3.Y, v4.Y, amount));
        }
        static float CR(float a, float b, float c, float d, float t)
        {
            float t2 = t * t, t3 = t2 * t;
            return 0.5f * (2f * b + (c - a) * t + (2f * a - 5f * b + 4f * c - d) * t2 + (3f * b - a - 3f * c + d) * t3);
        }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
        public static Vector2 operator -(Vector2 a) { return new Vector2(-a.X, -a.Y); }
        public static Vector2 operator *(Vector2 a, Vector2 b) { return new Vector2(a.X * b.X, a.Y * b.Y); }
        public static Vector2 operator *(Vector2 a, float s) { return new Vector2(a.X * s, a.Y * s); }
        public static Vector2 operator *(float s, Vector2 a) { return new Vector2(a.X * s, a.Y * s); }
        public static Vector2 operator /(Vector2 a, Vector2 b) { return new Vector2(a.X / b.X, a.Y / b.Y); }
        public static Vector2 operator /(Vector2 a, float s) { return new Vector2(a.X / s, a.Y / s); }
        public static bool operator ==(Vector2 a, Vector2 b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is Vector2 && this == (Vector2)obj; }
        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode(); }
    }

    public struct Vector3
    {
        public float X, Y, Z;
        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
        public Vector3(Vector2 value, float z) { X = value.X; Y = value.Y; Z = z; }
    }

    public struct Vector4
    {
        public float X, Y, Z, W;
        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
        public static Vector4 UnitZ { get { return new Vector4(0, 0, 1, 0); } }
    }

    public struct Plane
    {
        public Vector3 Normal;
        public float D;
        public Plane(Vector4 value) { Normal = new Vector3(value.X, value.Y, value.Z); D = value.W; }
        /// <summary>
        /// Internal here, while XNA's Plane.Normalize is public, so code outside this assembly
        /// cannot call it; CreateReflection uses it on its own copy of the plane.
        /// </summary>
        internal void Normalize()
        {
            float l = (float)Math.Sqrt(Normal.X * Normal.X + Normal.Y * Normal.Y + Normal.Z * Normal.Z);
            Normal = new Vector3(Normal.X / l, Normal.Y / l, Normal.Z / l); D /= l;
        }
    }

    public struct Matrix
    {
        public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

        public Matrix(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
                      float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14; M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34; M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }

        public static Matrix CreateScale(float scale) { return new Matrix(scale, 0, 0, 0, 0, scale, 0, 0, 0, 0, scale, 0, 0, 0, 0, 1); }
        public static Matrix CreateTranslation(Vector3 p) { return new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, p.X, p.Y, p.Z, 1); }
        public static Matrix CreateRotationZ(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            return new Matrix(c, s, 0, 0, -s, c, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);
        }
        public static Matrix CreateReflection(Plane value)
        {
            value.Normalize();
            float x = value.Normal.X, y = value.Normal.Y, z = value.Normal.Z, d = value.D;
            float a = -2f * x, b = -2f * y, c = -2f * z;
            return new Matrix(a * x + 1, b * x, c * x, 0, a * y, b * y + 1, c * y, 0,
                              a * z, b * z, c * z + 1, 0, a * d, b * d, c * d, 1);
        }

        float[] ToArray() { return new[] { M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44 }; }
        static Matrix FromArray(float[] m)
        {
            return new Matrix(m[0], m[1], m[2], m[3], m[4], m[5], m[6], m[7], m[8], m[9], m[10], m[11], m[12], m[13], m[14], m[15]);
        }

        public static Matrix Invert(Matrix matrix)
        {
            // Gauss-Jordan elimination with partial pivoting; a singular matrix gives non-finite values, as in XNA.
            double[,] a = new double[4, 8];
            // The elimination runs in double and rounds to float only at the end, while XNA
            // computes the inverse in float, so results may differ from XNA's in the last bits.
            float[] m = matrix.ToArray();
            for (int r = 0; r < 4; r++) { for (int c = 0; c < 4; c++) a[r, c] = m[r * 4 + c]; a[r, r + 4] = 1; }
            for (int col = 0; col < 4; col++)
            {
                int p = col;
                for (int r = col + 1; r < 4; r++) if (Math.Abs(a[r, col]) > Math.Abs(a[p, col])) p = r;
                for (int c = 0; c < 8; c++) { double t = a[col, c]; a[col, c] = a[p, c]; a[p, c] = t; }
                double piv = a[col, col];
                for (int c = 0; c < 8; c++) a[col, c] /= piv;
                for (int r = 0; r < 4; r++)
                {
                    if (r == col) continue;
                    double f = a[r, col];
                    for (int c = 0; c < 8; c++) a[r, c] -= f * a[col, c];
                }
            }
            float[] o = new float[16];
            for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++) o[r * 4 + c] = (float)a[r, c + 4];
            return FromArray(o);
        }

        public static Matrix operator *(Matrix left, Matrix right)
        {
            float[] a = left.ToArray(), b = right.ToArray(), o = new float[16];
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    o[r * 4 + c] = a[r * 4] * b[c] + a[r * 4 + 1] * b[4 + c] + a[r * 4 + 2] * b[8 + c] + a[r * 4 + 3] * b[12 + c];
            return FromArray(o);
        }
    }

    public struct Rectangle
    {
        public int X, Y, Width, Height;
        public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
        public int Left { get { return X; } }
        public int Right { get { return X + Width; } }
        public int Top { get { return Y; } }
        public int Bottom { get { return Y + Height; } }
        public Point Center { get { return new Point(X + Width / 2, Y + Height / 2); } }
        public bool IsEmpty { get { return Width == 0 && Height == 0 && X == 0 && Y == 0; } }
        public void Offset(int offsetX, int offsetY) { X += offsetX; Y += offsetY; }
        public void Inflate(int horizontalAmount, int verticalAmount)
        {
            X -= horizontalAmount; Y -= verticalAmount; Width += horizontalAmount * 2; Height += verticalAmount * 2;
        }
        public bool Contains(Rectangle value) { return X <= value.X && value.Right <= Right && Y <= value.Y && value.Bottom <= Bottom; }
        public bool Intersects(Rectangle value) { return value.X < Right && X < value.Right && value.Y < Bottom && Y < value.Bottom; }
        public static Rectangle Intersect(Rectangle value1, Rectangle value2)
        {
            Rectangle r; Intersect(ref value1, ref value2, out r); return r;
        }
        public static void Intersect(ref Rectangle value1, ref Rectangle value2, out Rectangle result)
        {
            int l = Math.Max(value1.X, value2.X), t = Math.Max(value1.Y, value2.Y);
            int r = Math.Min(value1.Right, value2.Right), b = Math.Min(value1.Bottom, value2.Bottom);
            result = (r > l && b > t) ? new Rectangle(l, t, r - l, b - t) : new Rectangle();
        }
    }
}
