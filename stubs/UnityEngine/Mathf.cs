// Stand-in for the Unity engine's Mathf: float maths helpers.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Rad2Deg = 57.29578f;
        internal const float Deg2Rad = (float)(Math.PI / 180.0);
        internal const float Infinity = float.PositiveInfinity;
        internal const float NegativeInfinity = float.NegativeInfinity;
        internal const float Epsilon = float.Epsilon;

        public static float Abs(float f)
        {
            return Math.Abs(f);
        }

        public static int Abs(int value)
        {
            return Math.Abs(value);
        }

        // True when a and b differ by less than a millionth of the larger of them (or by a tiny absolute amount near 0).
        public static bool Approximately(float a, float b)
        {
            float tolerance = Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f);
            return Math.Abs(b - a) < tolerance;
        }

        public static float Sin(float f)
        {
            return (float)Math.Sin(f);
        }

        public static float Cos(float f)
        {
            return (float)Math.Cos(f);
        }

        public static float Tan(float f)
        {
            return (float)Math.Tan(f);
        }

        public static float Atan(float f)
        {
            return (float)Math.Atan(f);
        }

        internal static float Atan2(float y, float x)
        {
            return (float)Math.Atan2(y, x);
        }

        internal static float Asin(float f)
        {
            return (float)Math.Asin(f);
        }

        internal static float Acos(float f)
        {
            return (float)Math.Acos(f);
        }

        public static float Sqrt(float f)
        {
            return (float)Math.Sqrt(f);
        }

        public static float Pow(float f, float p)
        {
            return (float)Math.Pow(f, p);
        }

        internal static float Exp(float power)
        {
            return (float)Math.Exp(power);
        }

        internal static float Log(float f)
        {
            return (float)Math.Log(f);
        }

        public static float Min(float a, float b)
        {
            return a < b ? a : b;
        }

        public static int Min(int a, int b)
        {
            return a < b ? a : b;
        }

        public static float Max(float a, float b)
        {
            return a > b ? a : b;
        }

        internal static int Max(int a, int b)
        {
            return a > b ? a : b;
        }

        public static float Clamp(float value, float min, float max)
        {
            if (value < min)
            {
                return min;
            }
            if (value > max)
            {
                return max;
            }
            return value;
        }

        internal static int Clamp(int value, int min, int max)
        {
            if (value < min)
            {
                return min;
            }
            if (value > max)
            {
                return max;
            }
            return value;
        }

        internal static float Clamp01(float value)
        {
            return Clamp(value, 0f, 1f);
        }

        public static int FloorToInt(float f)
        {
            return (int)Math.Floor(f);
        }

        internal static float Floor(float f)
        {
            return (float)Math.Floor(f);
        }

        internal static float Ceil(float f)
        {
            return (float)Math.Ceiling(f);
        }

        internal static int CeilToInt(float f)
        {
            return (int)Math.Ceiling(f);
        }

        // Unity rounds halves to the even neighbour.
        internal static float Round(float f)
        {
            return (float)Math.Round(f, MidpointRounding.ToEven);
        }

        internal static int RoundToInt(float f)
        {
            return (int)Math.Round(f, MidpointRounding.ToEven);
        }

        internal static float Sign(float f)
        {
            return f >= 0f ? 1f : -1f;
        }

        public static float Lerp(float from, float to, float t)
        {
            return from + (to - from) * Clamp01(t);
        }

        internal static float LerpUnclamped(float from, float to, float t)
        {
            return from + (to - from) * t;
        }

        internal static float InverseLerp(float from, float to, float value)
        {
            if (from == to)
            {
                return 0f;
            }
            return Clamp01((value - from) / (to - from));
        }

        public static float MoveTowards(float current, float target, float maxDelta)
        {
            if (Math.Abs(target - current) <= maxDelta)
            {
                return target;
            }
            return current + Sign(target - current) * maxDelta;
        }

        internal static float Repeat(float t, float length)
        {
            return Clamp(t - (float)Math.Floor(t / length) * length, 0f, length);
        }

        internal static float PingPong(float t, float length)
        {
            t = Repeat(t, length * 2f);
            return length - Math.Abs(t - length);
        }

        internal static float DeltaAngle(float current, float target)
        {
            float delta = Repeat(target - current, 360f);
            if (delta > 180f)
            {
                delta -= 360f;
            }
            return delta;
        }

        internal static float LerpAngle(float from, float to, float t)
        {
            return from + DeltaAngle(from, to) * Clamp01(t);
        }

        internal static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t);
            t = t * t * (3f - 2f * t);
            return from + (to - from) * t;
        }
    }
}
