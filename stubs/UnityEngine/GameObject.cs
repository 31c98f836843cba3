// Stand-in for the Unity engine's GameObject: components, activation, Find by name or path, SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's GameObject. Each instance registers itself in EngineLoop.Objects when
    /// constructed and holds its own Transform as the first entry of its component list. It answers
    /// component lookups and passes activation changes to EngineLoop.Refresh. Find searches the
    /// registered objects by name or path, and SendMessage calls methods on its MonoBehaviours
    /// through reflection.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool assetFlag;
        internal bool keepOnLoad;
        internal bool destroying;
        private readonly Transform ownTransform;

        public GameObject()
            : this("New Game Object", false)
        {
        }

        public GameObject(string name)
            : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components)
            : this(name, false)
        {
            if (components != null)
            {
                foreach (Type t in components)
                {
                    AddComponent(t);
                }
            }
        }

        internal GameObject(string name, bool asset)
        {
            objectName = name ?? "";
            assetFlag = asset;
            ownTransform = new Transform();
            ownTransform.owner = this;
            components.Add(ownTransform);
            EngineLoop.Objects.Add(this);
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return ownTransform; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = ownTransform; (object)t != null; t = t.parentValue)
                {
                    if (!t.owner.activeSelfFlag)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        // A prefab: made by the host as one, or by Resources; so are its children.
        internal bool IsAsset
        {
            get { return ownTransform.root.owner.assetFlag; }
        }

        internal bool IsLiveActive
        {
            get { return !IsDestroyed && !IsAsset && activeInHierarchy; }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value || IsDestroyed)
            {
                return;
            }
            activeSelfFlag = value;
            EngineLoop.Refresh(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// This overload is internal here, while Unity's AddComponent(Type) is public.
        /// </summary>
        internal Component AddComponent(Type type)
        {
            if (IsDestroyed || type == null)
            {
                return null;
            }
            if (type == typeof(Transform))
            {
                return ownTransform;
            }
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Console.Error.WriteLine("AddComponent: cannot add " + type.FullName);
                return null;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            c.OnAdded();
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb != null)
            {
                EngineLoop.RefreshBehaviour(mb);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T && !c.IsDestroyed)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.IsDestroyed)
                {
                    return c;
                }
            }
            return null;
        }

        // As Unity's default: only objects active in the hierarchy are searched.
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy)
            {
                return default(T);
            }
            return FirstInChildren<T>(this);
        }

        private static T FirstInChildren<T>(GameObject go)
        {
            T found = go.GetComponent<T>();
            if (found != null)
            {
                return found;
            }
            foreach (Transform child in go.transform.children)
            {
                if (child.owner.activeSelfFlag)
                {
                    found = FirstInChildren<T>(child.owner);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> result = new List<T>();
            if (activeInHierarchy)
            {
                CollectInChildren(this, result);
            }
            return result.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, List<T> result)
        {
            foreach (Component c in go.components)
            {
                if (c is T && !c.IsDestroyed)
                {
                    result.Add((T)(object)c);
                }
            }
            foreach (Transform child in go.transform.children)
            {
                if (child.owner.activeSelfFlag)
                {
                    CollectInChildren(child.owner, result);
                }
            }
        }

        public Collider collider
        {
            get { return GetComponent<Collider>(); }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public Rigidbody rigidbody
        {
            get { return GetComponent<Rigidbody>(); }
        }

        public Animation animation
        {
            get { return GetComponent<Animation>(); }
        }

        public ParticleSystem particleSystem
        {
            get { return GetComponent<ParticleSystem>(); }
        }

        // Calls the named method (no argument, or one) on every MonoBehaviour of this object.
        internal void SendMessage(string methodName)
        {
            SendMessage(methodName, null, false);
        }

        internal void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, true);
        }

        /// <summary>
        /// When no behaviour has the named method, this stub does nothing and logs nothing, unlike
        /// Unity, whose default options require a receiver and log an error.
        /// </summary>
        private void SendMessage(string methodName, object value, bool hasValue)
        {
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb == null || mb.IsDestroyed)
                {
                    continue;
                }
                MethodInfo m = hasValue ? EngineLoop.FindMethod(mb.GetType(), methodName, 1) : null;
                if (m != null)
                {
                    EngineLoop.Invoke(mb, m, new object[] { value });
                    continue;
                }
                m = EngineLoop.FindMethod(mb.GetType(), methodName, 0);
                if (m != null)
                {
                    EngineLoop.Invoke(mb, m, null);
                }
            }
        }

        // By name, or by a path "a/b/c" (the last names of the hierarchy; a leading '/' means from a root).
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            bool fromRoot = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in EngineLoop.Objects)
            {
                if (go.IsLiveActive && MatchesPath(go.transform, parts, fromRoot))
                {
                    return go;
                }
            }
            return null;
        }

        private static bool MatchesPath(Transform t, string[] parts, bool fromRoot)
        {
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if ((object)t == null || t.owner.objectName != parts[i])
                {
                    return false;
                }
                t = t.parentValue;
            }
            return !fromRoot || (object)t == null;
        }
    }
}
