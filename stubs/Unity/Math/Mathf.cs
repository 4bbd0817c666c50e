// Stand-in for the game engine's Mathf and Random (UnityEngine); see README.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = MathF.PI;
        public const float Rad2Deg = 180f / MathF.PI;
        public const float Deg2Rad = MathF.PI / 180f;

        public static float Abs(float f) => MathF.Abs(f);
        public static float Min(float a, float b) => MathF.Min(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static float Max(float a, float b) => MathF.Max(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Sqrt(float f) => MathF.Sqrt(f);
        public static float Pow(float f, float p) => MathF.Pow(f, p);
        public static float Log(float f, float p) => MathF.Log(f, p);
        public static float Exp(float power) => MathF.Exp(power);
        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Round(float f) => MathF.Round(f, MidpointRounding.ToEven);
        public static float Ceil(float f) => MathF.Ceiling(f);
    }

    public static class Random
    {
        /// <summary>
        /// Unity's Random can be reseeded with InitState for a repeatable sequence; this generator
        /// is seeded once by System.Random and nothing here reseeds it.
        /// </summary>
        private static readonly System.Random Rng = new System.Random();

        /// <summary>Random integer in [min, max); min when max &lt;= min.</summary>
        public static int Range(int min, int max) => max <= min ? min : Rng.Next(min, max);

        /// <summary>Random float in [min, max].</summary>
    }
}
