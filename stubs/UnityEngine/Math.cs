/*
 * Stand-in for the Unity engine's math types (plain, no rendering): Vector2, Vector3, Quaternion,
 * Rect, Mathf and Random, with the members the project uses. Random draws other numbers on each
 * start, as on a phone; EngineLoop.Reset seeds it fixed, so tests repeat.
 */
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Plain structs with public fields and component-wise arithmetic; Quaternion.Euler builds one
    /// rotation per axis from the half-angle sine and cosine and multiplies them, Mathf wraps
    /// System.Math, and Random draws from one shared System.Random that ResetSeed replaces with a
    /// fixed-seed one.
    /// </summary>
    [Serializable]
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero
        {
            get { return new Vector2(0f, 0f); }
        }

        public static Vector2 operator -(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x - b.x, a.y - b.y);
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0f);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
        }
    }

    [Serializable]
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
            get { return new Vector3(0f, 0f, 0f); }
        }

        public static Vector3 right
        {
            get { return new Vector3(1f, 0f, 0f); }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
        }
    }

    [Serializable]
    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        private Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity
        {
            get { return new Quaternion(0f, 0f, 0f, 1f); }
        }

        /// <summary>Rotation by Euler angles in degrees: z first, then x, then y.</summary>
        public static Quaternion Euler(Vector3 euler)
        {
            Quaternion qx = axisAngle(1f, 0f, 0f, euler.x);
            Quaternion qy = axisAngle(0f, 1f, 0f, euler.y);
            Quaternion qz = axisAngle(0f, 0f, 1f, euler.z);
            return qy * qx * qz;
        }

        private static Quaternion axisAngle(float ax, float ay, float az, float degrees)
        {
            double half = degrees * Math.PI / 360.0;
            float s = (float)Math.Sin(half);
            return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(half));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
        }
    }

    /// <summary>Screen rectangle: only named by an editor drawing hook.</summary>
    [Serializable]
    public struct Rect
    {
    }

    public static class Mathf
    {
        public static float Clamp01(float value)
        {
            return value < 0f ? 0f : (value > 1f ? 1f : value);
        }

        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        public static float Log10(float f)
        {
            return (float)Math.Log10(f);
        }

        public static float Min(float a, float b)
        {
            return a < b ? a : b;
        }

        public static int Max(int a, int b)
        {
            return a > b ? a : b;
        }

        /// <summary>Rounds half to even, as Unity does.</summary>
        public static float Round(float f)
        {
            return (float)Math.Round(f);
        }
    }

    public static class Random
    {
        private const int Seed = 12345;
        private static System.Random generator = new System.Random();

        internal static void ResetSeed()
        {
            generator = new System.Random(Seed);
        }

        /// <summary>A number in [0, 1].</summary>
        public static float value
        {
            // NextDouble stays below 1, so unlike Unity, whose value can be exactly 1, this never
            // returns 1.
            get { return (float)generator.NextDouble(); }
        }

        /// <summary>A float in [min, max].</summary>
        public static float Range(float min, float max)
        {
            // For the same reason the result stays below max here (when max > min), while Unity's
            // float Range can return max.
            return min + (float)generator.NextDouble() * (max - min);
        }

        /// <summary>An int in [min, max) (max excluded), as in Unity.</summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : generator.Next(min, max);
        }
    }
}
