// Stand-in for the Unity engine's MonoBehaviour, ScriptableObject, coroutines, yield instructions and AsyncOperation.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool enabledNow;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineLoop.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartNamed(methodName, null, false);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            return StartNamed(methodName, value, true);
        }

        private Coroutine StartNamed(string methodName, object value, bool hasValue)
        {
            MethodInfo m = hasValue ? EngineLoop.FindMethod(GetType(), methodName, 1) : null;
            if (m == null)
            {
                m = EngineLoop.FindMethod(GetType(), methodName, 0);
                hasValue = false;
            }
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Console.Error.WriteLine("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name);
                return null;
            }
            IEnumerator routine = EngineLoop.Invoke(this, m, hasValue ? new object[] { value } : null) as IEnumerator;
            return routine == null ? null : EngineLoop.StartCoroutine(this, routine, methodName);
        }

        /// <summary>
        /// Only the string overload exists here; Unity can also stop a coroutine by its IEnumerator
        /// or Coroutine.
        /// </summary>
        public void StopCoroutine(string methodName)
        {
            EngineLoop.StopCoroutines(this, methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Internal and taking only a Type here, unlike Unity's public CreateInstance and its
        /// generic form; it sends OnEnable but no Awake, which Unity calls first.
        /// </summary>
        internal static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.objectName = "";
            EngineLoop.SendMessage(so, "OnEnable");
            return so;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
        public WaitForEndOfFrame()
        {
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal bool starting;
        internal object waitingFor;
        internal int yieldFrame;
        internal double resumeAt;
        internal Coroutine waiter;
        internal Coroutine nestedChild;

        internal Coroutine()
        {
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool doneFlag;
        internal float progressValue;
        internal bool allowActivation = true;
        internal string sceneName;
        internal bool additive;

        internal AsyncOperation()
        {
        }

        public bool isDone
        {
            get { return doneFlag; }
        }

        public float progress
        {
            get { return progressValue; }
        }

        public bool allowSceneActivation
        {
            get { return allowActivation; }
            set { allowActivation = value; }
        }
    }
}
