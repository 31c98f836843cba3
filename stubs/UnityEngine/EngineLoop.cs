// Stand-in for the Unity engine's player loop: object registry, life-cycle messages, coroutines, deferred destroy, scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class EngineLoop
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Coroutine> Routines = new List<Coroutine>();
        internal static readonly List<AsyncOperation> PendingLoads = new List<AsyncOperation>();
        internal static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
        internal static readonly List<Exception> Errors = new List<Exception>();
        internal static bool RethrowErrors;
        internal static double Now;
        internal static int Frame;
        internal static float DeltaTime;

        private static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        private static readonly Dictionary<string, int> errorCounts = new Dictionary<string, int>();

        // ---- messages ----

        // A method by name and parameter count, any visibility, on the class or a base outside the engine.
        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            string key = type.AssemblyQualifiedName + "|" + name + "|" + parameterCount;
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public |
                    BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameterCount)
                    {
                        found = m;
                        break;
                    }
                }
            }
            methodCache[key] = found;
            return found;
        }

        internal static object SendMessage(Object target, string name)
        {
            MethodInfo m = FindMethod(target.GetType(), name, 0);
            return m == null ? null : Invoke(target, m, null);
        }

        internal static object Invoke(object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                ReportError(e, target.GetType().Name + "." + method.Name);
                // With RethrowErrors set, the exception also goes on to the caller, which Unity
                // never does: there a script exception is only logged.
                if (RethrowErrors)
                {
                    throw;
                }
                return null;
            }
        }

        // As Unity does: an exception in a script is logged and the frame goes on.
        internal static void ReportError(Exception e, string where)
        {
            if (Errors.Count < 1000)
            {
                Errors.Add(e);
            }
            string key = where + ": " + e.GetType().Name + ": " + e.Message;
            int count;
            errorCounts.TryGetValue(key, out count);
            errorCounts[key] = count + 1;
            // Each distinct place, exception type and message is printed at most three times,
            // while Unity logs every occurrence.
            if (count < 3)
            {
                Console.Error.WriteLine("Exception in " + where + ": " + e);
            }
        }

        // ---- life cycle ----

        // Brings every behaviour of the subtree in line with its object's state: Awake, OnEnable, OnDisable.
        internal static void Refresh(GameObject go)
        {
            if (Object.IsNull(go))
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb != null)
                {
                    RefreshBehaviour(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Refresh(child.owner);
            }
        }

        internal static void RefreshBehaviour(MonoBehaviour mb)
        {
            if (mb.IsDestroyed || (object)mb.owner == null || mb.owner.destroying)
            {
                return;
            }
            GameObject go = mb.owner;
            if (go.IsLiveActive)
            {
                if (!mb.awoken)
                {
                    mb.awoken = true;
                    SendMessage(mb, "Awake");
                }
                if (!mb.IsDestroyed && go.IsLiveActive)
                {
                    if (mb.enabledFlag && !mb.enabledNow)
                    {
                        mb.enabledNow = true;
                        SendMessage(mb, "OnEnable");
                    }
                    else if (!mb.enabledFlag && mb.enabledNow)
                    {
                        mb.enabledNow = false;
                        SendMessage(mb, "OnDisable");
                    }
                    return;
                }
            }
            if (mb.enabledNow)
            {
                mb.enabledNow = false;
                SendMessage(mb, "OnDisable");
            }
            if (!go.IsLiveActive)
            {
                StopCoroutines(mb, null);
            }
        }

        private static List<MonoBehaviour> RunningBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in Objects.ToArray())
            {
                if (go.IsDestroyed)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if ((object)mb != null && mb.enabledNow && !mb.IsDestroyed)
                    {
                        list.Add(mb);
                    }
                }
            }
            return list;
        }

        private static void RunStarts()
        {
            for (int pass = 0; pass < 50; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in RunningBehaviours())
                {
                    if (mb.started || !mb.enabledNow || mb.IsDestroyed)
                    {
                        continue;
                    }
                    any = true;
                    mb.started = true;
                    IEnumerator routine = SendMessage(mb, "Start") as IEnumerator;
                    if (routine != null)
                    {
                        StartCoroutine(mb, routine, "Start");
                    }
                }
                if (!any)
                {
                    break;
                }
            }
        }

        private static void RunMessage(string name)
        {
            foreach (MonoBehaviour mb in RunningBehaviours())
            {
                if (mb.started && mb.enabledNow && !mb.IsDestroyed)
                {
                    SendMessage(mb, name);
                }
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                return null;
            }
            if (mb.IsDestroyed || (object)mb.owner == null || !mb.owner.IsLiveActive)
            {
                Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive.");
                return null;
            }
            Coroutine c = new Coroutine();
            c.owner = mb;
            c.routine = routine;
            c.methodName = methodName;
            Routines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour mb, string methodName)
        {
            foreach (Coroutine c in Routines.ToArray())
            {
                if ((object)c.owner == (object)mb && (methodName == null || c.methodName == methodName))
                {
                    Stop(c);
                }
            }
        }

        private static void Stop(Coroutine c)
        {
            if (c.done)
            {
                return;
            }
            c.done = true;
            Routines.Remove(c);
            if (c.nestedChild != null)
            {
                Stop(c.nestedChild);
            }
        }

        // Runs a routine up to its next yield and records what it waits for.
        private static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                bool more;
                try
                {
                    more = c.routine.MoveNext();
                }
                catch (Exception e)
                {
                    ReportError(e, "coroutine of " + c.owner.GetType().Name);
                    Finish(c);
                    if (RethrowErrors)
                    {
                        throw;
                    }
                    return;
                }
                if (c.done)
                {
                    return;
                }
                if (!more)
                {
                    Finish(c);
                    return;
                }
                object y = c.routine.Current;
                c.yieldFrame = Frame;
                c.waitingFor = y;
                c.nestedChild = null;
                WaitForSeconds wait = y as WaitForSeconds;
                if (wait != null)
                {
                    c.resumeAt = Now + wait.seconds;
                }
                else if (y is IEnumerator)
                {
                    Coroutine child = new Coroutine();
                    child.owner = c.owner;
                    child.routine = (IEnumerator)y;
                    child.waiter = c;
                    c.waitingFor = child;
                    c.nestedChild = child;
                    Routines.Add(child);
                    child.starting = true;
                    Advance(child);
                    child.starting = false;
                    if (child.done && c.waitingFor == child)
                    {
                        c.waitingFor = null;
                    }
                }
                else if (y is Coroutine)
                {
                    Coroutine other = (Coroutine)y;
                    if (other.done)
                    {
                        c.waitingFor = null;
                    }
                    else
                    {
                        other.waiter = c;
                    }
                }
                return;
            }
        }

        private static void Finish(Coroutine c)
        {
            if (c.done)
            {
                return;
            }
            c.done = true;
            Routines.Remove(c);
            Coroutine w = c.waiter;
            if (w != null && !w.done && w.waitingFor == c && !c.starting)
            {
                Advance(w);
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in Routines.ToArray())
            {
                if (c.done)
                {
                    continue;
                }
                MonoBehaviour mb = c.owner;
                if (mb.IsDestroyed || !mb.owner.IsLiveActive)
                {
                    Stop(c);
                    continue;
                }
                object w = c.waitingFor;
                if (endOfFrame || w is WaitForEndOfFrame)
                {
                    if (endOfFrame && w is WaitForEndOfFrame)
                    {
                        Advance(c);
                    }
                    continue;
                }
                if (c.yieldFrame >= Frame)
                {
                    continue;
                }
                Coroutine other = w as Coroutine;
                AsyncOperation op = w as AsyncOperation;
                if ((object)other != null)
                {
                    if (other.done)
                    {
                        Advance(c);
                    }
                }
                else if (w is WaitForSeconds)
                {
                    if (Now + 1e-5 >= c.resumeAt)
                    {
                        Advance(c);
                    }
                }
                else if (op != null)
                {
                    if (op.isDone)
                    {
                        Advance(c);
                    }
                }
                else
                {
                    Advance(c);
                }
            }
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<Object, double>(obj, Now + Math.Max(0f, delay)));
        }

        private static void ProcessDestroys()
        {
            for (int pass = 0; pass < 50; pass++)
            {
                List<Object> due = new List<Object>();
                for (int i = 0; i < pendingDestroy.Count; i++)
                {
                    if (pendingDestroy[i].Value <= Now + 1e-6)
                    {
                        due.Add(pendingDestroy[i].Key);
                        pendingDestroy.RemoveAt(i);
                        i--;
                    }
                }
                if (due.Count == 0)
                {
                    break;
                }
                foreach (Object o in due)
                {
                    DestroyNow(o);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            GameObject go = obj as GameObject;
            if ((object)go != null)
            {
                DestroyGameObject(go);
                return;
            }
            if (obj is Transform)
            {
                Console.Error.WriteLine("Can't destroy Transform component of '" + obj.name + "'. Destroy the GameObject instead.");
                return;
            }
            Component c = obj as Component;
            if ((object)c != null)
            {
                DestroyComponent(c);
                return;
            }
            obj.IsDestroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.destroying)
            {
                return;
            }
            List<GameObject> all = new List<GameObject>();
            CollectTree(go, all);
            foreach (GameObject g in all)
            {
                g.destroying = true;
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if ((object)mb != null && mb.enabledNow)
                    {
                        mb.enabledNow = false;
                        SendMessage(mb, "OnDisable");
                    }
                }
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if ((object)mb != null && mb.awoken && !mb.IsDestroyed)
                    {
                        SendMessage(mb, "OnDestroy");
                    }
                }
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if ((object)mb != null)
                    {
                        StopCoroutines(mb, null);
                    }
                    c.IsDestroyed = true;
                }
                g.IsDestroyed = true;
            }
            Transform parent = go.transform.parentValue;
            if ((object)parent != null)
            {
                parent.children.Remove(go.transform);
                go.transform.parentValue = null;
            }
            Objects.RemoveAll(g => g.IsDestroyed);
        }

        private static void CollectTree(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform.children.ToArray())
            {
                CollectTree(child.owner, all);
            }
        }

        private static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb != null)
            {
                if (mb.enabledNow)
                {
                    mb.enabledNow = false;
                    SendMessage(mb, "OnDisable");
                }
                if (mb.awoken && !mb.IsDestroyed)
                {
                    SendMessage(mb, "OnDestroy");
                }
                StopCoroutines(mb, null);
            }
            c.IsDestroyed = true;
            if ((object)c.owner != null)
            {
                c.owner.components.Remove(c);
            }
        }

        // ---- scenes ----

        internal static void LoadScene(string name, bool additive)
        {
            if (!additive)
            {
                foreach (GameObject go in Objects.ToArray())
                {
                    if (!go.IsDestroyed && (object)go.transform.parentValue == null && !go.IsAsset && !go.keepOnLoad)
                    {
                        DestroyNow(go);
                    }
                }
            }
            Application.loadedLevelNameValue = name;
            Action builder;
            // With no builder under the name, a non-additive load has already destroyed the old
            // scene and the level name is set anyway, with nothing built and no error; Unity
            // reports an error for a scene it cannot load.
            if (Scenes.TryGetValue(name, out builder) && builder != null)
            {
                try
                {
                    builder();
                }
                catch (Exception e)
                {
                    ReportError(e, "scene builder '" + name + "'");
                    if (RethrowErrors)
                    {
                        throw;
                    }
                }
            }
        }

        private static void ProcessLoads()
        {
            while (PendingLoads.Count > 0)
            {
                AsyncOperation op = PendingLoads[0];
                if (!op.allowActivation)
                {
                    op.progressValue = 0.9f;
                    break;
                }
                // A load whose activation is allowed completes in one go at the start of the next
                // Step, its progress going from 0 straight to 1, rather than rising across frames
                // as Unity reports it.
                PendingLoads.RemoveAt(0);
                LoadScene(op.sceneName, op.additive);
                op.progressValue = 1f;
                op.doneFlag = true;
            }
        }

        // ---- the frame ----

        internal static void Step(float dt)
        {
            Frame++;
            // Time moves only by the dt the host passes, not by measured wall-clock time as in
            // Unity.
            Now += dt;
            DeltaTime = dt;
            ProcessLoads();
            // A frame runs only Start, Update, coroutines and LateUpdate; there is no FixedUpdate,
            // physics or OnGUI pass as in Unity.
            RunStarts();
            RunMessage("Update");
            RunCoroutines(false);
            RunMessage("LateUpdate");
            RunCoroutines(true);
            ProcessDestroys();
            Input.EndFrame();
        }

        internal static void Reset()
        {
            foreach (GameObject go in Objects.ToArray())
            {
                if (!go.IsDestroyed && (object)go.transform.parentValue == null)
                {
                    DestroyNow(go);
                }
            }
            foreach (GameObject go in Objects)
            {
                go.IsDestroyed = true;
            }
            Objects.Clear();
            Routines.Clear();
            pendingDestroy.Clear();
            PendingLoads.Clear();
            Scenes.Clear();
            Errors.Clear();
            errorCounts.Clear();
            Now = 0;
            Frame = 0;
            DeltaTime = 0f;
        }
    }
}
