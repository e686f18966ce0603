// Stand-in for the Unity engine's math types (UnityEngine): vectors, rotations, colours, Mathf and
// Random, with only the members and operators that the game's scripts use. Not Unity's code.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator *(float d, Vector2 a) => a * d;
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    }

    /// <summary>Keeps its Euler angles, each in 0..360.</summary>
    public struct Quaternion
    {
        Vector3 _euler;
        public Vector3 eulerAngles => _euler;
        public static Quaternion identity => default;

        public static Quaternion Euler(Vector3 euler) =>
            new Quaternion { _euler = new Vector3(Wrap(euler.x), Wrap(euler.y), Wrap(euler.z)) };

        static float Wrap(float angle) => (angle % 360 + 360) % 360;
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
        public static float InverseLerp(float a, float b, float v) => a == b ? 0 : Math.Clamp((v - a) / (b - a), 0, 1);

        static readonly int[] Shuffled = Enumerable.Range(0, 256).OrderBy(i => i * 7919 % 257).ToArray();
        static readonly int[] Permutation = Enumerable.Range(0, 512).Select(i => Shuffled[i & 255]).ToArray();

        /// <summary>Gradient (Perlin) noise, mapped to 0..1.</summary>
        public static float PerlinNoise(float x, float y)
        {
            int xi = (int)Math.Floor(x) & 255, yi = (int)Math.Floor(y) & 255;
            float xf = x - (float)Math.Floor(x), yf = y - (float)Math.Floor(y), u = Fade(xf), v = Fade(yf);
            int[] p = Permutation;
            float bottom = Lerp(Grad(p[p[xi] + yi], xf, yf), Grad(p[p[xi + 1] + yi], xf - 1, yf), u);
            float top = Lerp(Grad(p[p[xi] + yi + 1], xf, yf - 1), Grad(p[p[xi + 1] + yi + 1], xf - 1, yf - 1), u);
            return Math.Clamp((Lerp(bottom, top, v) + 1) / 2, 0, 1);
        }

        static float Fade(float t) => t * t * t * (t * (t * 6 - 15) + 10);
        static float Grad(int hash, float x, float y) => ((hash & 1) == 0 ? x : -x) + ((hash & 2) == 0 ? y : -y);
    }

    public static class Random
    {
        static readonly System.Random Source = new System.Random();

        /// <summary>Ints: max excluded.</summary>
        public static int Range(int min, int max) => max <= min ? min : Source.Next(min, max);
        public static float Range(float min, float max) => min + (float)Source.NextDouble() * (max - min);
    }
}
