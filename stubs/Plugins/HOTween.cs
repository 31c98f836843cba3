// Stand-in for the plugin HOTween (Holoville): property tweens driven by the engine's frames.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using PluginStandIns;
using UnityEngine;

namespace Holoville.HOTween
{
    /// <summary>
    /// This stub's EaseType has only these sixteen members; HOTween's own enum also has others,
    /// such as EaseInQuad, EaseOutQuad and EaseInOutQuad.
    /// </summary>
    public enum EaseType
    {
        Linear,
        EaseInSine,
        EaseOutSine,
        EaseInOutSine,
        EaseInCubic,
        EaseOutCubic,
        EaseInExpo,
        EaseOutExpo,
        EaseInCirc,
        EaseOutCirc,
        EaseInBack,
        EaseOutBack,
        EaseInOutBack,
        EaseOutElastic,
        EaseOutBounce,
        EaseInOutBounce
    }

    /// <summary>
    /// LoopType here has only YoyoInverse, while HOTween's own enum also has Restart, Yoyo and
    /// Incremental.
    /// </summary>
    public enum LoopType
    {
        // Every odd loop goes back from the end to the start, with the ease played forward.
        YoyoInverse
    }

    public static class HOTween
    {
        public static void Init()
        {
            TweenDriver.Ensure();
        }

        // Tweens the target's named members from their current values (read when the tween starts,
        // after its delay) to the values given in the parms.
        public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
        {
            return Launch(p_target, p_duration, p_parms, false);
        }

        // Tweens the target's named members from the values given in the parms back to their
        // current values; the target is set to the given values at once.
        public static Tweener From(object p_target, float p_duration, TweenParms p_parms)
        {
            return Launch(p_target, p_duration, p_parms, true);
        }

        private static Tweener Launch(object target, float duration, TweenParms parms, bool isFrom)
        {
            Tweener tweener = new Tweener(target, duration, parms ?? new TweenParms(), isFrom);
            TweenDriver.Add(tweener);
            return tweener;
        }
    }

    /// <summary>
    /// This stub's TweenParms offers only Prop, Ease, Delay, Loops and OnComplete, while HOTween's
    /// own class has more setters, such as OnStart and OnUpdate.
    /// </summary>
    public class TweenParms
    {
        internal readonly List<PropSpec> props = new List<PropSpec>();
        // HOTween's default ease is an out-quad.
        internal Func<float, float> ease = Easing.OutQuad;
        internal float delay;
        internal int loops = 1;
        internal LoopType? loopType;
        internal TweenDelegate.TweenCallback onComplete;
        internal TweenDelegate.TweenCallbackWParms onCompleteWParms;
        internal object[] onCompleteParms;

        public TweenParms()
        {
        }

        public TweenParms Prop(string p_propName, object p_endVal)
        {
            return Prop(p_propName, p_endVal, false);
        }

        public TweenParms Prop(string p_propName, object p_endVal, bool p_isRelative)
        {
            props.Add(new PropSpec(p_propName, p_endVal, p_isRelative));
            return this;
        }

        public TweenParms Ease(EaseType p_easeType)
        {
            ease = EaseFunction(p_easeType);
            return this;
        }

        // The curve maps the normalised time to the normalised progress.
        public TweenParms Ease(AnimationCurve p_easeAnimCurve)
        {
            if (p_easeAnimCurve == null)
            {
                ease = Easing.Linear;
            }
            else
            {
                ease = t => p_easeAnimCurve.Evaluate(t);
            }
            return this;
        }

        public TweenParms Delay(float p_delay)
        {
            delay = p_delay;
            return this;
        }

        // p_loops is the total number of plays (a negative number loops for ever).
        public TweenParms Loops(int p_loops, LoopType p_loopType)
        {
            loops = p_loops;
            loopType = p_loopType;
            return this;
        }

        public TweenParms OnComplete(TweenDelegate.TweenCallback p_function)
        {
            onComplete = p_function;
            onCompleteWParms = null;
            onCompleteParms = null;
            return this;
        }

        public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms p_function, params object[] p_funcParms)
        {
            onCompleteWParms = p_function;
            onCompleteParms = p_funcParms;
            onComplete = null;
            return this;
        }

        internal static Func<float, float> EaseFunction(EaseType easeType)
        {
            switch (easeType)
            {
                case EaseType.Linear: return Easing.Linear;
                case EaseType.EaseInSine: return Easing.InSine;
                case EaseType.EaseOutSine: return Easing.OutSine;
                case EaseType.EaseInOutSine: return Easing.InOutSine;
                case EaseType.EaseInCubic: return Easing.InCubic;
                case EaseType.EaseOutCubic: return Easing.OutCubic;
                case EaseType.EaseInExpo: return Easing.InExpo;
                case EaseType.EaseOutExpo: return Easing.OutExpo;
                case EaseType.EaseInCirc: return Easing.InCirc;
                case EaseType.EaseOutCirc: return Easing.OutCirc;
                case EaseType.EaseInBack: return Easing.InBack;
                case EaseType.EaseOutBack: return Easing.OutBack;
                case EaseType.EaseInOutBack: return Easing.InOutBack;
                case EaseType.EaseOutElastic: return Easing.OutElastic;
                case EaseType.EaseOutBounce: return Easing.OutBounce;
                case EaseType.EaseInOutBounce: return Easing.InOutBounce;
                default: return Easing.OutQuad;
            }
        }
    }

    public class TweenEvent
    {
        private readonly object[] _parms;

        internal TweenEvent(Tweener tween, object[] parms)
        {
            this.tween = tween;
            _parms = parms;
        }

        internal Tweener tween { get; }

        public object[] parms
        {
            get { return _parms; }
        }
    }

    public class Tweener
    {
        private readonly object target;
        private readonly float duration;
        private readonly TweenParms parms;
        private readonly bool isFrom;
        private readonly List<PropertyTween> props = new List<PropertyTween>();
        private float delayLeft;
        private float elapsed;
        private bool started;
        private bool paused;
        private bool killed;
        private bool complete;

        internal Tweener(object target, float duration, TweenParms parms, bool isFrom)
        {
            this.target = target;
            this.duration = Math.Max(0f, duration);
            this.parms = parms;
            this.isFrom = isFrom;
            delayLeft = parms.delay;
            if (isFrom)
            {
                // A From tween puts the target at its start values straight away.
                Startup();
                ApplyAt(0f);
            }
        }

        public bool isComplete
        {
            get { return complete; }
        }

        // Tweens play as soon as they are made; Play resumes one that is not playing.
        public void Play()
        {
            if (!killed && !complete)
            {
                paused = false;
            }
        }

        public void Kill()
        {
            if (!killed)
            {
                killed = true;
                TweenDriver.Remove(this);
            }
        }

        // Advances by dt seconds; true when the tween has just finished.
        internal bool Advance(float dt)
        {
            if (killed || complete)
            {
                return false;
            }
            UnityEngine.Object unityTarget = target as UnityEngine.Object;
            if (!ReferenceEquals(unityTarget, null) && unityTarget == null)
            {
                Kill();
                return false;
            }
            if (paused)
            {
                return false;
            }
            if (delayLeft > 0f)
            {
                delayLeft -= dt;
                if (delayLeft > 0f)
                {
                    return false;
                }
                dt = -delayLeft;
                delayLeft = 0f;
            }
            if (!started)
            {
                Startup();
            }
            elapsed += dt;
            if (parms.loops >= 0)
            {
                float total = duration * Math.Max(1, parms.loops);
                // The same slack as the engine's WaitForSeconds, so that a tween and a wait of the
                // same length started in one frame end in the same frame (a float sum of frame
                // times falls just short of the total).
                if (elapsed + 1e-5f >= total)
                {
                    elapsed = total;
                    ApplyAt(total);
                    complete = true;
                    return true;
                }
            }
            ApplyAt(elapsed);
            return false;
        }

        internal void FireComplete()
        {
            if (parms.onComplete != null)
            {
                parms.onComplete();
            }
            else if (parms.onCompleteWParms != null)
            {
                parms.onCompleteWParms(new TweenEvent(this, parms.onCompleteParms ?? new object[0]));
            }
        }

        private void Startup()
        {
            if (started)
            {
                return;
            }
            started = true;
            if (target == null)
            {
                return;
            }
            foreach (PropSpec spec in parms.props)
            {
                PropertyTween prop = PropertyTween.Create(target, spec, isFrom);
                if (prop != null)
                {
                    props.Add(prop);
                }
            }
        }

        private void ApplyAt(float time)
        {
            float progress;
            if (duration <= 0f)
            {
                progress = parms.ease(1f);
            }
            else
            {
                int loopIndex = (int)Math.Floor(time / duration);
                int lastLoop = parms.loops > 0 ? parms.loops - 1 : int.MaxValue;
                if (loopIndex > lastLoop)
                {
                    loopIndex = lastLoop;
                }
                float fraction = (time - loopIndex * duration) / duration;
                fraction = Math.Min(1f, Math.Max(0f, fraction));
                bool goingBack = parms.loopType == LoopType.YoyoInverse && loopIndex % 2 == 1;
                progress = goingBack ? 1f - parms.ease(fraction) : parms.ease(fraction);
            }
            foreach (PropertyTween prop in props)
            {
                prop.Apply(progress);
            }
        }
    }
}

namespace Holoville.HOTween.Core
{
    public static class TweenDelegate
    {
        public delegate void TweenCallback();

        public delegate void TweenCallbackWParms(TweenEvent p_callbackData);
    }

    // The hidden object whose Update advances every tween by the frame's deltaTime. Made on the
    // first tween and made again if the engine has destroyed it (the host resets the engine).
    internal sealed class TweenDriver : MonoBehaviour
    {
        private static TweenDriver instance;
        private static readonly List<Tweener> tweens = new List<Tweener>();

        internal static void Ensure()
        {
            if (instance == null)
            {
                if (!ReferenceEquals(instance, null))
                {
                    // The engine was reset: the tweens of the old world go with it.
                    tweens.Clear();
                }
                GameObject host = new GameObject("HOTween");
                DontDestroyOnLoad(host);
                instance = host.AddComponent<TweenDriver>();
            }
        }

        internal static void Add(Tweener tweener)
        {
            Ensure();
            tweens.Add(tweener);
        }

        internal static void Remove(Tweener tweener)
        {
            tweens.Remove(tweener);
        }

        private void Update()
        {
            if (instance != this)
            {
                return;
            }
            float dt = Time.deltaTime;
            Tweener[] current = tweens.ToArray();
            foreach (Tweener tweener in current)
            {
                if (tweener.Advance(dt))
                {
                    tweens.Remove(tweener);
                    tweener.FireComplete();
                }
            }
        }
    }

    internal sealed class PropSpec
    {
        internal readonly string name;
        internal readonly object value;
        internal readonly bool relative;

        internal PropSpec(string name, object value, bool relative)
        {
            this.name = name;
            this.value = value;
            this.relative = relative;
        }
    }
}
