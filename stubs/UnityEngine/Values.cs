// Stands in for Unity: the vector, rotation and number types that the scripts use, in two dimensions.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }

        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        public void Normalize()
        {
            float m = magnitude;
            this = m > 1e-5f ? this * (1 / m) : default;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        /// <summary>
        /// Unity's Vector3 prints all three components, but this stub leaves z out, so any vector
        /// prints like (1.00, 2.00) whatever its z.
        /// </summary>
        public override string ToString() => $"({x:0.00}, {y:0.00})";
    }

    // Only the turn about z, the one a 2D scene makes, in degrees.
    public struct Quaternion
    {
        float angle;

        public static Quaternion identity => default;

        public static Quaternion Euler(float x, float y, float z) => new() { angle = z };
        public static Quaternion Inverse(Quaternion q) => Euler(0, 0, -q.angle);
        public static Quaternion operator *(Quaternion a, Quaternion b) => Euler(0, 0, a.angle + b.angle);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            float r = q.angle * MathF.PI / 180, c = MathF.Cos(r), s = MathF.Sin(r);
            return new(c * v.x - s * v.y, s * v.x + c * v.y, v.z);
        }
    }

    public static class Random
    {
        // Seeded the same on every level, so that an input script replays the same way.
        internal static System.Random rng = new(1);

        public static int Range(int min, int max) => rng.Next(min, max);
    }

    public static class Mathf
    {
        public static float Max(float a, float b) => Math.Max(a, b);
    }
}
