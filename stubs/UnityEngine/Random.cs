// Stand-in for the Unity engine's Random: a shared pseudo-random generator.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_Generator = new System.Random();

        // A float in [0, 1], both ends included.
        internal static float value
        {
            get { return (float)(s_Generator.Next(0, 16777217) / 16777216.0); }
        }

        // A float between min and max, both included.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // An int from min (included) to max (excluded). With max < min: from max (excluded) to min (included);
        // with max == min: min.
        public static int Range(int min, int max)
        {
            if (max > min)
            {
                return min + (int)(s_Generator.NextInt64((long)max - min));
            }
            if (max < min)
            {
                return min - (int)(s_Generator.NextInt64((long)min - max));
            }
            return min;
        }
    }
}
