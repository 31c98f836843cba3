// Stand-in for the plugin iTween: move, rotate and punch tweens run by a component on the target; CRSpline.
using System;
using System.Collections;
using System.Collections.Generic;
using PluginStandIns;
using UnityEngine;

// Each tween is one iTween component added to the target GameObject; its Update advances it with
// Time.deltaTime, so it stops with the object and pauses while the object is inactive. Start values
// are read on the first Update after the delay. At the end the exact target is set, the component is
// destroyed and "oncomplete" is sent with SendMessage.
public class iTween : MonoBehaviour
{
    /// <summary>
    /// Only eight ease types exist in this stub. The plugin's EaseType has many more, such as
    /// easeInQuad, easeOutBack, spring and punch. Here, a name outside these eight falls back to
    /// easeOutExpo in EaseFunction.
    /// </summary>
    public enum EaseType
    {
        linear,
        easeInSine,
        easeOutSine,
        easeInExpo,
        // iTween's default ease.
        easeOutExpo,
        easeInBounce,
        easeOutBounce,
        easeOutElastic
    }

    // Catmull-Rom curve: the first and last points only shape the ends; t = 0..1 runs from the second
    // point to the second-last.
    public class CRSpline
    {
        private readonly Vector3[] pts;

        public CRSpline(params Vector3[] pts)
        {
            Vector3[] given = pts ?? new Vector3[0];
            // The plugin's CRSpline copies the points as given and needs at least four. This stub
            // pads shorter lists by repeating the end points, and an empty list makes Interp
            // return Vector3.zero.
            if (given.Length > 0 && given.Length < 4)
            {
                // Too few points for a section: repeat the end points as the control points.
                List<Vector3> padded = new List<Vector3>();
                padded.Add(given[0]);
                padded.AddRange(given);
                while (padded.Count < 4)
                {
                    padded.Add(given[given.Length - 1]);
                }
                given = padded.ToArray();
            }
            this.pts = (Vector3[])given.Clone();
        }

        public Vector3 Interp(float t)
        {
            if (pts.Length == 0)
            {
                return Vector3.zero;
            }
            int sections = pts.Length - 3;
            // The clamp of t to 0..1 belongs to this stub; the plugin's Interp uses t as given.
            t = Math.Min(1f, Math.Max(0f, t));
            int section = Math.Min((int)Math.Floor(t * sections), sections - 1);
            float u = t * sections - section;
            Vector3 a = pts[section];
            Vector3 b = pts[section + 1];
            Vector3 c = pts[section + 2];
            Vector3 d = pts[section + 3];
            // Hermite form: the tangent at each inner point is half the chord of its neighbours.
            Vector3 tangentB = (c - a) * 0.5f;
            Vector3 tangentC = (d - b) * 0.5f;
            float u2 = u * u;
            float u3 = u2 * u;
            float hb = 2f * u3 - 3f * u2 + 1f;
            float htb = u3 - 2f * u2 + u;
            float hc = -2f * u3 + 3f * u2;
            float htc = u3 - u2;
            return b * hb + tangentB * htb + c * hc + tangentC * htc;
        }
    }

    internal enum Kind
    {
        Move,
        Rotate,
        PunchScale,
        PunchRotation
    }

    private static readonly List<iTween> running = new List<iTween>();

    private Kind kind;
    private Hashtable args;
    private float time = 1f;
    private float delayLeft;
    private Func<float, float> ease = Easing.OutExpo;
    private bool isLocal;
    private bool begun;
    private bool done;
    private float elapsed;
    private Vector3 startValue;
    private Vector3 endValue;
    private Vector3 punchAmount;
    private bool hasRest;
    private Vector3 restScale;
    private Quaternion restRotation;

    internal iTween()
    {
    }

    public static Hashtable Hash(params object[] args)
    {
        if (args == null || args.Length % 2 != 0)
        {
            Debug.LogError("iTween: Hash needs an even number of arguments (name, value pairs)");
            return null;
        }
        Hashtable table = new Hashtable(args.Length / 2);
        for (int i = 0; i < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    // Keys: "position" (Vector3 or Transform), "x", "y", "z", "islocal", "time", "delay", "easetype",
    // "oncomplete", "oncompletetarget", "oncompleteparams".
    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Move);
    }

    // Keys: "rotation" (Euler angles as a Vector3, or a Transform), "x", "y", "z", "islocal", and the
    // timing and callback keys of MoveTo. Each angle turns the short way round.
    public static void RotateTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Rotate);
    }

    public static void PunchScale(GameObject target, Vector3 amount, float time)
    {
        PunchScale(target, Hash("amount", amount, "time", time));
    }

    // Keys: "amount" (Vector3) or "x", "y", "z", "time", "delay" and the callback keys. The scale
    // swings around its start by a shrinking wave and ends back at the start.
    public static void PunchScale(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.PunchScale);
    }

    // The local rotation swings around its start by amount (Euler degrees) and ends back at it.
    public static void PunchRotation(GameObject target, Vector3 amount, float time)
    {
        Launch(target, Hash("amount", amount, "time", time), Kind.PunchRotation);
    }

    private static void Launch(GameObject target, Hashtable rawArgs, Kind kind)
    {
        if (target == null)
        {
            Debug.LogError("iTween: the target GameObject is null or destroyed");
            return;
        }
        Hashtable args = Clean(rawArgs);
        running.RemoveAll(t => t == null || t.done);
        bool hasRest = false;
        Vector3 restScale = Vector3.one;
        Quaternion restRotation = Quaternion.identity;
        foreach (iTween older in running.ToArray())
        {
            if (older.gameObject != target || older.kind != kind)
            {
                continue;
            }
            if (SameArgs(older.args, args))
            {
                // The same tween is already running on this object: iTween keeps that one.
                return;
            }
            if (older.hasRest)
            {
                // A punch cut short leaves the object mid-swing; the new one swings around the
                // same rest pose.
                hasRest = true;
                restScale = older.restScale;
                restRotation = older.restRotation;
            }
            older.Stop();
        }
        iTween tween = target.AddComponent<iTween>();
        tween.Configure(kind, args);
        if (hasRest)
        {
            tween.hasRest = true;
            tween.restScale = restScale;
            tween.restRotation = restRotation;
        }
        running.Add(tween);
    }

    private static Hashtable Clean(Hashtable raw)
    {
        Hashtable args = new Hashtable();
        if (raw == null)
        {
            return args;
        }
        foreach (DictionaryEntry entry in raw)
        {
            object key = entry.Key is string ? ((string)entry.Key).ToLowerInvariant() : entry.Key;
            args[key] = entry.Value;
        }
        return args;
    }

    private static bool SameArgs(Hashtable a, Hashtable b)
    {
        if (a.Count != b.Count)
        {
            return false;
        }
        foreach (DictionaryEntry entry in a)
        {
            if (!b.ContainsKey(entry.Key) || !Equals(entry.Value, b[entry.Key]))
            {
                return false;
            }
        }
        return true;
    }

    private void Configure(Kind kind, Hashtable args)
    {
        this.kind = kind;
        this.args = args;
        float number;
        if (TryNumber(args, "time", out number))
        {
            time = Math.Max(0f, number);
        }
        if (TryNumber(args, "delay", out number))
        {
            delayLeft = Math.Max(0f, number);
        }
        if (args["islocal"] is bool)
        {
            isLocal = (bool)args["islocal"];
        }
        // Only time, delay, islocal and easetype are read here. The plugin also honours keys such
        // as speed, looptype, ignoretimescale, onstart and onupdate, which this stub ignores.
        ease = EaseFunction(args["easetype"]);
    }

    private void Update()
    {
        if (done)
        {
            return;
        }
        float dt = Time.deltaTime;
        if (delayLeft > 0f)
        {
            delayLeft -= dt;
            if (delayLeft > 0f)
            {
                return;
            }
            dt = -delayLeft;
            delayLeft = 0f;
        }
        if (!begun)
        {
            Begin();
            begun = true;
        }
        elapsed += dt;
        if (elapsed >= time)
        {
            Finish();
            return;
        }
        Apply(elapsed / time);
    }

    private void OnDestroy()
    {
        done = true;
        running.Remove(this);
    }

    private void Stop()
    {
        done = true;
        running.Remove(this);
        Destroy(this);
    }

    private void Begin()
    {
        Transform t = transform;
        switch (kind)
        {
            case Kind.Move:
                startValue = isLocal ? t.localPosition : t.position;
                endValue = startValue;
                if (args["position"] is Vector3)
                {
                    endValue = (Vector3)args["position"];
                }
                else if (args["position"] is Transform)
                {
                    Transform goal = (Transform)args["position"];
                    endValue = isLocal ? goal.localPosition : goal.position;
                }
                ApplyAxes(ref endValue);
                break;
            case Kind.Rotate:
                startValue = (isLocal ? t.localRotation : t.rotation).eulerAngles;
                endValue = startValue;
                if (args["rotation"] is Vector3)
                {
                    endValue = (Vector3)args["rotation"];
                }
                else if (args["rotation"] is Transform)
                {
                    Transform goal = (Transform)args["rotation"];
                    endValue = (isLocal ? goal.localRotation : goal.rotation).eulerAngles;
                }
                ApplyAxes(ref endValue);
                endValue = new Vector3(
                    startValue.x + Easing.DeltaAngle(startValue.x, endValue.x),
                    startValue.y + Easing.DeltaAngle(startValue.y, endValue.y),
                    startValue.z + Easing.DeltaAngle(startValue.z, endValue.z));
                break;
            default:
                if (!hasRest)
                {
                    hasRest = true;
                    restScale = t.localScale;
                    restRotation = t.localRotation;
                }
                punchAmount = Vector3.zero;
                if (args["amount"] is Vector3)
                {
                    punchAmount = (Vector3)args["amount"];
                }
                ApplyAxes(ref punchAmount);
                break;
        }
    }

    private void ApplyAxes(ref Vector3 value)
    {
        float number;
        if (TryNumber(args, "x", out number))
        {
            value.x = number;
        }
        if (TryNumber(args, "y", out number))
        {
            value.y = number;
        }
        if (TryNumber(args, "z", out number))
        {
            value.z = number;
        }
    }

    private void Apply(float fraction)
    {
        Transform t = transform;
        switch (kind)
        {
            case Kind.Move:
            {
                Vector3 value = Lerp(startValue, endValue, ease(fraction));
                if (isLocal)
                {
                    t.localPosition = value;
                }
                else
                {
                    t.position = value;
                }
                break;
            }
            case Kind.Rotate:
            {
                Quaternion value = Quaternion.Euler(Lerp(startValue, endValue, ease(fraction)));
                if (isLocal)
                {
                    t.localRotation = value;
                }
                else
                {
                    t.rotation = value;
                }
                break;
            }
            case Kind.PunchScale:
                t.localScale = restScale + punchAmount * Punch(fraction);
                break;
            default:
                t.localRotation = restRotation * Quaternion.Euler(punchAmount * Punch(fraction));
                break;
        }
    }

    private void Finish()
    {
        Transform t = transform;
        switch (kind)
        {
            case Kind.Move:
                if (isLocal)
                {
                    t.localPosition = endValue;
                }
                else
                {
                    t.position = endValue;
                }
                break;
            case Kind.Rotate:
                if (isLocal)
                {
                    t.localRotation = Quaternion.Euler(endValue);
                }
                else
                {
                    t.rotation = Quaternion.Euler(endValue);
                }
                break;
            case Kind.PunchScale:
                t.localScale = restScale;
                break;
            default:
                t.localRotation = restRotation;
                break;
        }
        Stop();
        string message = args["oncomplete"] as string;
        if (!string.IsNullOrEmpty(message))
        {
            GameObject receiver = args["oncompletetarget"] as GameObject;
            if (receiver == null)
            {
                receiver = gameObject;
            }
            if (args.ContainsKey("oncompleteparams"))
            {
                // The message is sent without SendMessageOptions.DontRequireReceiver, so Unity
                // logs an error when the receiver has no such method. The plugin sends its
                // callbacks with DontRequireReceiver.
                receiver.SendMessage(message, args["oncompleteparams"]);
            }
            else
            {
                receiver.SendMessage(message);
            }
        }
    }

    // A wave that starts at 0, first swings to about +0.9 and shrinks to 0 at the end.
    private static float Punch(float fraction)
    {
        // The plugin's punch curve is an exponentially decaying sine with a short period. This
        // sine with linear decay makes a different swing, though both start and end at zero.
        return (float)Math.Sin(2.0 * Math.PI * 2.5 * fraction) * (1f - fraction);
    }

    private static Vector3 Lerp(Vector3 a, Vector3 b, float p)
    {
        return new Vector3(a.x + (b.x - a.x) * p, a.y + (b.y - a.y) * p, a.z + (b.z - a.z) * p);
    }

    private static bool TryNumber(Hashtable args, string key, out float number)
    {
        object value = args[key];
        if (value is float || value is int || value is double || value is long)
        {
            number = Convert.ToSingle(value);
            return true;
        }
        number = 0f;
        return false;
    }

    private static Func<float, float> EaseFunction(object value)
    {
        EaseType easeType = EaseType.easeOutExpo;
        if (value is EaseType)
        {
            easeType = (EaseType)value;
        }
        else if (value is string)
        {
            EaseType parsed;
            if (Enum.TryParse((string)value, true, out parsed))
            {
                easeType = parsed;
            }
        }
        switch (easeType)
        {
            case EaseType.linear: return Easing.Linear;
            case EaseType.easeInSine: return Easing.InSine;
            case EaseType.easeOutSine: return Easing.OutSine;
            case EaseType.easeInExpo: return Easing.InExpo;
            case EaseType.easeInBounce: return Easing.InBounce;
            case EaseType.easeOutBounce: return Easing.OutBounce;
            case EaseType.easeOutElastic: return Easing.OutElastic;
            default: return Easing.OutExpo;
        }
    }
}
