// Stand-in for the plugins HOTween and iTween: the Penner easing equations both of them use.
using System;

namespace PluginStandIns
{
    // Every function maps the normalised time t (0..1) to the normalised progress (0 at t = 0, 1 at
    // t = 1); Back and Elastic overshoot on the way.
    internal static class Easing
    {
        private const float HalfPi = (float)(Math.PI / 2.0);
        private const float Pi = (float)Math.PI;
        private const float BackOvershoot = 1.70158f;

        /// <summary>
        /// Only some of the Penner curves exist here. The missing ones are InQuad, InOutQuad, every
        /// quart and quint curve, InOutCubic, InOutExpo, InOutCirc, InElastic and InOutElastic.
        /// HOTween and iTween both offer all of them as ease types.
        /// </summary>
        internal static float Linear(float t)
        {
            return t;
        }

        internal static float InSine(float t)
        {
            return 1f - (float)Math.Cos(t * HalfPi);
        }

        internal static float OutSine(float t)
        {
            return (float)Math.Sin(t * HalfPi);
        }

        internal static float InOutSine(float t)
        {
            return 0.5f * (1f - (float)Math.Cos(t * Pi));
        }

        internal static float OutQuad(float t)
        {
            return t * (2f - t);
        }

        internal static float InCubic(float t)
        {
            return t * t * t;
        }

        internal static float OutCubic(float t)
        {
            float u = 1f - t;
            return 1f - u * u * u;
        }

        internal static float InExpo(float t)
        {
            if (t <= 0f)
            {
                return 0f;
            }
            return (float)Math.Pow(2.0, 10.0 * (t - 1f));
        }

        internal static float OutExpo(float t)
        {
            if (t >= 1f)
            {
                return 1f;
            }
            return 1f - (float)Math.Pow(2.0, -10.0 * t);
        }

        internal static float InCirc(float t)
        {
            return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
        }

        internal static float OutCirc(float t)
        {
            float u = t - 1f;
            return (float)Math.Sqrt(Math.Max(0f, 1f - u * u));
        }

        internal static float InBack(float t)
        {
            float s = BackOvershoot;
            return t * t * ((s + 1f) * t - s);
        }

        internal static float OutBack(float t)
        {
            float s = BackOvershoot;
            float u = t - 1f;
            return u * u * ((s + 1f) * u + s) + 1f;
        }

        internal static float InOutBack(float t)
        {
            float s = BackOvershoot * 1.525f;
            float u = t * 2f;
            if (u < 1f)
            {
                return 0.5f * (u * u * ((s + 1f) * u - s));
            }
            u -= 2f;
            return 0.5f * (u * u * ((s + 1f) * u + s) + 2f);
        }

        internal static float OutElastic(float t)
        {
            if (t <= 0f)
            {
                return 0f;
            }
            if (t >= 1f)
            {
                return 1f;
            }
            const float period = 0.3f;
            float shift = period / 4f;
            return (float)(Math.Pow(2.0, -10.0 * t) * Math.Sin((t - shift) * (2.0 * Math.PI) / period)) + 1f;
        }

        internal static float OutBounce(float t)
        {
            const float k = 7.5625f;
            const float w = 2.75f;
            if (t < 1f / w)
            {
                return k * t * t;
            }
            if (t < 2f / w)
            {
                t -= 1.5f / w;
                return k * t * t + 0.75f;
            }
            if (t < 2.5f / w)
            {
                t -= 2.25f / w;
                return k * t * t + 0.9375f;
            }
            t -= 2.625f / w;
            return k * t * t + 0.984375f;
        }

        internal static float InBounce(float t)
        {
            return 1f - OutBounce(1f - t);
        }

        internal static float InOutBounce(float t)
        {
            if (t < 0.5f)
            {
                return 0.5f * InBounce(t * 2f);
            }
            return 0.5f * OutBounce(t * 2f - 1f) + 0.5f;
        }

        // Shortest signed difference from angle a to angle b, in degrees (-180..180].
        internal static float DeltaAngle(float a, float b)
        {
            float d = (b - a) % 360f;
            if (d > 180f)
            {
                d -= 360f;
            }
            else if (d <= -180f)
            {
                d += 360f;
            }
            return d;
        }
    }
}
