// A stand-in for Unity, written for this project: vectors, rotations, colours and maths. System.Numerics does the work.
using System;
using System.Globalization;
using Numerics = System.Numerics;

namespace UnityEngine
{
    /// <summary>
    /// Unity compares two Vector3 with == approximately; this stub defines no == at all, and the
    /// default struct Equals compares the three fields exactly.
    /// </summary>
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

        internal Vector3(Numerics.Vector3 v) : this(v.X, v.Y, v.Z)
        {
        }

        internal Numerics.Vector3 n => new Numerics.Vector3(x, y, z);

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 right => new Vector3(1f, 0f, 0f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        public static float Magnitude(Vector3 v)
        {
            return v.n.Length();
        }

        // "(x.x, y.y, z.z)", the form that terrain names are built from
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
    }

    public struct Quaternion
    {
        internal Numerics.Quaternion q;

        internal Quaternion(Numerics.Quaternion q)
        {
            this.q = q;
        }

        /// <summary>
        /// Internal here, while Unity's Quaternion.identity is public, so code outside the stubs
        /// gets no identity rotation from this struct.
        /// </summary>
        internal static Quaternion identity => new Quaternion(Numerics.Quaternion.Identity);

        // Degrees, turned about z, then x, then y
        public static Quaternion Euler(Vector3 euler)
        {
            return new Quaternion(Numerics.Quaternion.CreateFromAxisAngle(Numerics.Vector3.UnitY, euler.y * Mathf.Deg2Rad)
                * Numerics.Quaternion.CreateFromAxisAngle(Numerics.Vector3.UnitX, euler.x * Mathf.Deg2Rad)
                * Numerics.Quaternion.CreateFromAxisAngle(Numerics.Vector3.UnitZ, euler.z * Mathf.Deg2Rad));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.q * b.q);
        public static Vector3 operator *(Quaternion a, Vector3 v) => new Vector3(Numerics.Vector3.Transform(v.n, a.q));

        /// <summary>
        /// Unity offers this as the public static Quaternion.Inverse; here it is an internal
        /// instance method.
        /// </summary>
        internal Quaternion Inverse() => new Quaternion(Numerics.Quaternion.Inverse(q));

        // Read back from where the axes point, each angle within 0..360
        public Vector3 eulerAngles
        {
            get
            {
                Vector3 f = this * Vector3.forward;
                Vector3 r = this * Vector3.right;
                Vector3 u = this * Vector3.up;
                float x = MathF.Asin(Math.Clamp(-f.y, -1f, 1f));
                bool upright = MathF.Abs(MathF.Cos(x)) > 1e-5f;
                float y = upright ? MathF.Atan2(f.x, f.z) : MathF.Atan2(-r.z, r.x);
                float z = upright ? MathF.Atan2(r.y, u.y) : 0f;
                return new Vector3(Degrees(x), Degrees(y), Degrees(z));
            }
        }

        static float Degrees(float radians) => ((radians * Mathf.Rad2Deg) % 360f + 360f) % 360f;
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color yellow => new Color(1f, 1f, 0f, 1f);
        public static Color white => new Color(1f, 1f, 1f, 1f);

        public override string ToString()
        {
            // Unity prints each channel with three decimals, as RGBA(1.000, 0.000, 0.000, 1.000);
            // this stub prints plain floats, as RGBA(1, 0, 0, 1).
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0}, {1}, {2}, {3})", r, g, b, a);
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180f;
        public const float Rad2Deg = 180f / MathF.PI;

        // 1 for zero too
        public static float Sign(float f) => f >= 0f ? 1f : -1f;
        public static float Abs(float f) => MathF.Abs(f);
        public static float Exp(float power) => MathF.Exp(power);
        public static float Atan(float f) => MathF.Atan(f);
        public static int RoundToInt(float f) => (int)MathF.Round(f);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        // The upper bound left out
        public static int Range(int min, int max) => random.Next(min, max);

        // Within both bounds
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }
}
