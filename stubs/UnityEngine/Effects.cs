// Stand-in for the Unity engine's ParticleSystem, Animation, AnimationClip, AnimationState and Rigidbody: they keep their state and simulate or play nothing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        /// <summary>
        /// Internal fields here; Unity's ParticleSystem offers isPlaying, isPaused and time as
        /// public properties, so code outside this assembly cannot read them.
        /// </summary>
        internal bool isPlaying;
        internal bool isPaused;
        /// <summary>
        /// Set only by Play and Simulate and never advanced by the frame loop, whereas Unity's time
        /// grows as the system plays.
        /// </summary>
        internal float time;
        internal bool loopValue = true;
        internal bool emissionEnabled = true;

        internal ParticleSystem()
        {
        }

        public bool loop
        {
            get { return loopValue; }
            set { loopValue = value; }
        }

        public bool enableEmission
        {
            get { return emissionEnabled; }
            set { emissionEnabled = value; }
        }

        // Like Unity, Play and Stop also act on the particle systems of the children.
        public void Play()
        {
            foreach (ParticleSystem ps in WithChildren(true))
            {
                if (!ps.isPaused)
                {
                    ps.time = 0f;
                }
                ps.isPlaying = true;
                ps.isPaused = false;
            }
        }

        public void Stop()
        {
            foreach (ParticleSystem ps in WithChildren(true))
            {
                ps.isPlaying = false;
                ps.isPaused = false;
            }
        }

        // Fast-forwards the system by t seconds from the start and leaves it paused, as Unity does.
        public void Simulate(float t, bool withChildren = true)
        {
            foreach (ParticleSystem ps in WithChildren(withChildren))
            {
                ps.time = Math.Max(0f, t);
                ps.isPlaying = false;
                ps.isPaused = true;
            }
        }

        private IEnumerable<ParticleSystem> WithChildren(bool withChildren)
        {
            if (!withChildren)
            {
                return new[] { this };
            }
            List<ParticleSystem> all = new List<ParticleSystem> { this };
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
            {
                if (!all.Contains(ps))
                {
                    all.Add(ps);
                }
            }
            return all;
        }
    }

    public sealed class AnimationClip : Object
    {
        internal float lengthValue;
        internal bool looping;

        internal AnimationClip()
        {
        }

        internal AnimationClip(string clipName, float length, bool looping = false)
        {
            name = clipName;
            lengthValue = length;
            this.looping = looping;
        }

        public float length
        {
            get { return lengthValue; }
        }
    }

    public sealed class AnimationState
    {
        private string stateName;
        internal AnimationClip clip;
        internal bool playing;
        internal float startTime;

        internal AnimationState(string name, AnimationClip clip)
        {
            stateName = name;
            this.clip = clip;
        }

        public string name
        {
            get { return stateName; }
            set { stateName = value; }
        }

        // A clip of known length that does not loop ends by itself; a missing clip or one of unknown
        // length (a blank placeholder) plays until stopped.
        internal bool IsPlayingAt(float now)
        {
            if (!playing)
            {
                return false;
            }
            if (clip == null || clip.looping || clip.length <= 0f)
            {
                return true;
            }
            return now - startTime < clip.length;
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        internal List<AnimationState> states = new List<AnimationState>();
        internal AnimationClip clip;

        // Play() with no clip at all still counts as playing (the animation is art the stand-in lacks).
        internal AnimationState blankState;

        internal Animation()
        {
        }

        internal void AddClip(AnimationClip newClip, string newName)
        {
            AnimationState existing = FindState(newName);
            if (existing != null)
            {
                existing.clip = newClip;
            }
            else
            {
                states.Add(new AnimationState(newName, newClip));
            }
            if (clip == null)
            {
                clip = newClip;
            }
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState s = FindState(name);
            return s != null ? s.clip : null;
        }

        public bool isPlaying
        {
            get
            {
                float now = Time.time;
                if (blankState != null && blankState.IsPlayingAt(now))
                {
                    return true;
                }
                foreach (AnimationState s in states)
                {
                    if (s.IsPlayingAt(now))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        // Plays the default clip; without one, the first clip; without any clip, a blank state.
        public bool Play()
        {
            AnimationState target = null;
            if (clip != null)
            {
                foreach (AnimationState s in states)
                {
                    if (s.clip == clip)
                    {
                        target = s;
                        break;
                    }
                }
            }
            if (target == null && states.Count > 0)
            {
                target = states[0];
            }
            if (target == null)
            {
                if (blankState == null)
                {
                    blankState = new AnimationState("", null);
                }
                target = blankState;
            }
            StartOnly(target);
            // Always true here, even with no clip at all; Unity's Play returns false when there is
            // no clip to play.
            return true;
        }

        /// <summary>
        /// Internal here, though public in Unity, so code outside this assembly can start a named
        /// clip only through CrossFade.
        /// </summary>
        internal bool Play(string animation)
        {
            AnimationState target = FindState(animation);
            if (target == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            StartOnly(target);
            return true;
        }

        // No blending here: the named clip starts and the others stop.
        public void CrossFade(string animation)
        {
            Play(animation);
        }

        /// <summary>
        /// Only clears the playing flags; Unity's Stop also rewinds each state to its start.
        /// </summary>
        public void Stop()
        {
            foreach (AnimationState s in states)
            {
                s.playing = false;
            }
            if (blankState != null)
            {
                blankState.playing = false;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return new List<AnimationState>(states).GetEnumerator();
        }

        private void StartOnly(AnimationState target)
        {
            Stop();
            target.playing = true;
            target.startTime = Time.time;
        }

        private AnimationState FindState(string stateName)
        {
            foreach (AnimationState s in states)
            {
                if (s.name == stateName)
                {
                    return s;
                }
            }
            return null;
        }

        internal override void OnClonedFrom(Object original, Func<Object, Object> remap)
        {
            base.OnClonedFrom(original, remap);
            List<AnimationState> copies = new List<AnimationState>();
            foreach (AnimationState s in states)
            {
                AnimationState c = new AnimationState(s.name, s.clip);
                c.playing = s.playing;
                c.startTime = s.startTime;
                copies.Add(c);
            }
            states = copies;
            if (blankState != null)
            {
                AnimationState b = new AnimationState("", null);
                b.playing = blankState.playing;
                b.startTime = blankState.startTime;
                blankState = b;
            }
        }
    }

    public sealed class Rigidbody : Component
    {
        private bool kinematic;

        internal Rigidbody()
        {
        }

        public bool isKinematic
        {
            get { return kinematic; }
            set { kinematic = value; }
        }
    }
}
