// Stand-in for the Unity engine's AudioSource and AudioClip: nothing is heard, the playing state is kept.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal float lengthValue;

        internal AudioClip()
        {
        }

        internal AudioClip(string clipName, float length)
        {
            name = clipName;
            lengthValue = length;
        }

        // Seconds; 0 for a blank placeholder clip (its real length is unknown).
        public float length
        {
            get { return lengthValue; }
        }
    }

    public sealed class AudioSource : Behaviour
    {
        private AudioClip clipValue;
        private bool playing;
        private float startTime;
        private float volumeValue = 1f;
        private float pitchValue = 1f;
        private bool loopValue;
        private bool playOnAwakeValue = true;

        internal AudioSource()
        {
        }

        public AudioClip clip
        {
            get { return clipValue; }
            set { clipValue = value; }
        }

        public bool loop
        {
            get { return loopValue; }
            set { loopValue = value; }
        }

        public float volume
        {
            get { return volumeValue; }
            set { volumeValue = Math.Clamp(value, 0f, 1f); }
        }

        public float pitch
        {
            get { return pitchValue; }
            set { pitchValue = value; }
        }

        public bool playOnAwake
        {
            get { return playOnAwakeValue; }
            set { playOnAwakeValue = value; }
        }

        // True from Play until Stop; a non-looping clip of known length also ends once it has played
        // through (its length divided by the pitch).
        public bool isPlaying
        {
            get
            {
                if (!playing || clipValue == null)
                {
                    return false;
                }
                if (loopValue || clipValue.length <= 0f)
                {
                    return true;
                }
                float speed = Math.Abs(pitchValue);
                if (speed < 1e-6f)
                {
                    return true;
                }
                return Time.time - startTime < clipValue.length / speed;
            }
        }

        public void Play()
        {
            if (clipValue == null)
            {
                return;
            }
            playing = true;
            startTime = Time.time;
        }

        public void Stop()
        {
            playing = false;
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            PlayClipAtPoint(clip, position, 1f);
        }

        // A one-shot sound at a point: nothing is heard and no state remains.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
        }
    }
}
