// Stand-in for the Unity engine's AnimationCurve and Keyframe: a curve through keys, Hermite-interpolated.
using System;

namespace UnityEngine
{
    // One key of a curve: its time, value and the slopes coming in and going out.
    [Serializable]
    public struct Keyframe
    {
        internal float time;
        internal float value;
        internal float inTangent;
        internal float outTangent;

        internal Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }

        internal Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    // The field holding the keys is named "keys" so that data loaders can fill it by name.
    [Serializable]
    public class AnimationCurve
    {
        internal Keyframe[] keys;

        internal AnimationCurve()
        {
            keys = new Keyframe[0];
        }

        internal AnimationCurve(params Keyframe[] keys)
        {
            SetKeys(keys);
        }

        internal void SetKeys(Keyframe[] newKeys)
        {
            Keyframe[] copy = newKeys == null ? new Keyframe[0] : (Keyframe[])newKeys.Clone();
            Array.Sort(copy, (a, b) => a.time.CompareTo(b.time));
            keys = copy;
        }

        internal static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(
                new Keyframe(timeStart, valueStart, 0f, slope),
                new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        // The curve's value at time: cubic Hermite between the two keys around it (using the first one's out
        // tangent and the second one's in tangent), the end key's value outside the keys, 0 with no keys.
        internal float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0)
            {
                return 0f;
            }
            Keyframe[] k = keys;
            if (k.Length == 1 || time <= k[0].time)
            {
                return k[0].value;
            }
            int last = k.Length - 1;
            if (time >= k[last].time)
            {
                return k[last].value;
            }
            int i = 0;
            while (i < last - 1 && time >= k[i + 1].time)
            {
                i++;
            }
            return Segment(k[i], k[i + 1], time);
        }

        private static float Segment(Keyframe from, Keyframe to, float time)
        {
            float dt = to.time - from.time;
            if (dt <= 0f)
            {
                return to.value;
            }
            // An infinite tangent marks a stepped (constant) segment.
            if (float.IsInfinity(from.outTangent) || float.IsInfinity(to.inTangent))
            {
                return from.value;
            }
            float s = (time - from.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * from.value + h10 * dt * from.outTangent + h01 * to.value + h11 * dt * to.inTangent;
        }
    }
}
