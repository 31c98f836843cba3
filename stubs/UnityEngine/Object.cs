// Stand-in for the Unity engine's Object: names, Unity's null semantics, Instantiate (deep clone), Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal string objectName = "";
        internal bool IsDestroyed;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return objectName;
        }

        internal virtual void SetName(string value)
        {
            objectName = value;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        internal static bool IsNull(Object o)
        {
            return (object)o == null || o.IsDestroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        // Engine classes copy internal state that a clone must not share (children, a material instance).
        internal virtual void OnClonedFrom(Object original, Func<Object, Object> remap)
        {
        }

        internal Object ShallowCopy()
        {
            Object copy = (Object)MemberwiseClone();
            copy.IsDestroyed = false;
            return copy;
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, false, default(Vector3), default(Quaternion));
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, true, position, rotation);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
            {
                return;
            }
            EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj))
            {
                return;
            }
            EngineLoop.DestroyNow(obj);
        }

        /// <summary>
        /// Flags the object's GameObject wherever it sits in the hierarchy; Unity keeps only root
        /// objects, or components on them, across loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if ((object)go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (!IsNull(go))
            {
                go.keepOnLoad = true;
            }
        }

        // Every component of type T on a live, active scene object, in creation order.
        internal static List<T> FindLive<T>() where T : Component
        {
            List<T> result = new List<T>();
            foreach (GameObject go in EngineLoop.Objects)
            {
                if (go.IsDestroyed || go.IsAsset || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    if (c is T && !c.IsDestroyed)
                    {
                        result.Add((T)c);
                    }
                }
            }
            return result;
        }
    }

    // Deep clone for Instantiate: hierarchy, components, and references remapped into the clone.
    internal static class Cloner
    {
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly MethodInfo memberwiseClone =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            Func<Object, Object> remap = o =>
            {
                object c;
                return (object)o != null && map.TryGetValue(o, out c) ? (Object)c : o;
            };

            GameObject source = original as GameObject;
            if ((object)source == null && original is Component)
            {
                source = ((Component)original).gameObject;
            }
            if ((object)source == null)
            {
                Object copy = original.ShallowCopy();
                copy.objectName = original.name + "(Clone)";
                map[original] = copy;
                CopyFields(copy, map);
                copy.OnClonedFrom(original, remap);
                if (copy is ScriptableObject)
                {
                    EngineLoop.SendMessage(copy, "OnEnable");
                }
                return copy;
            }

            List<KeyValuePair<Object, Object>> pairs = new List<KeyValuePair<Object, Object>>();
            GameObject root = CloneTree(source, map, pairs);
            root.objectName = source.name + "(Clone)";
            Transform rt = root.transform;
            rt.localPositionValue = placed ? position : source.transform.position;
            rt.localRotationValue = placed ? rotation : source.transform.rotation;
            rt.localScaleValue = source.transform.localScale;

            foreach (KeyValuePair<Object, Object> pair in pairs)
            {
                if (!(pair.Value is Transform))
                {
                    CopyFields(pair.Value, map);
                }
            }
            foreach (KeyValuePair<Object, Object> pair in pairs)
            {
                pair.Value.OnClonedFrom(pair.Key, remap);
            }
            EngineLoop.Refresh(root);
            if (original is Component)
            {
                return (Object)map[original];
            }
            return root;
        }

        private static GameObject CloneTree(GameObject src, Dictionary<object, object> map,
            List<KeyValuePair<Object, Object>> pairs)
        {
            GameObject go = new GameObject(src.name, false);
            go.activeSelfFlag = src.activeSelfFlag;
            map[src] = go;
            Transform st = src.transform;
            Transform ct = go.transform;
            map[st] = ct;
            ct.localPositionValue = st.localPositionValue;
            ct.localRotationValue = st.localRotationValue;
            ct.localScaleValue = st.localScaleValue;
            pairs.Add(new KeyValuePair<Object, Object>(src, go));
            pairs.Add(new KeyValuePair<Object, Object>(st, ct));
            foreach (Component c in src.components)
            {
                if (c is Transform || c.IsDestroyed)
                {
                    continue;
                }
                // The memberwise copy carries every field value into the clone, private and
                // NonSerialized ones included; Unity builds the clone by serialization, so fields
                // it does not serialize start at their defaults or initializers there.
                Component copy = (Component)c.ShallowCopy();
                copy.owner = go;
                MonoBehaviour mb = copy as MonoBehaviour;
                if ((object)mb != null)
                {
                    mb.awoken = false;
                    mb.started = false;
                    mb.enabledNow = false;
                }
                go.components.Add(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Object, Object>(c, copy));
            }
            foreach (Transform child in st.children)
            {
                GameObject cc = CloneTree(child.gameObject, map, pairs);
                cc.transform.parentValue = ct;
                ct.children.Add(cc.transform);
            }
            return go;
        }

        // Fields declared outside the engine assembly: references remapped, arrays/lists/serializable data copied.
        internal static void CopyFields(object target, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in FieldsOf(target.GetType()))
            {
                object value = f.GetValue(target);
                object copy = CopyValue(value, map);
                if (!ReferenceEquals(value, copy))
                {
                    f.SetValue(target, copy);
                }
            }
        }

        private static FieldInfo[] FieldsOf(Type type)
        {
            FieldInfo[] fields;
            if (fieldCache.TryGetValue(type, out fields))
            {
                return fields;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public |
                    BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum && f.FieldType != typeof(string))
                    {
                        list.Add(f);
                    }
                }
            }
            fields = list.ToArray();
            fieldCache[type] = fields;
            return fields;
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null)
            {
                return null;
            }
            object mapped;
            if (value is Object)
            {
                return map.TryGetValue(value, out mapped) ? mapped : value;
            }
            if (value is Delegate)
            {
                // Unity does not serialize delegates: a clone starts with none.
                return null;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal)
            {
                return value;
            }
            if (!t.IsValueType && map.TryGetValue(value, out mapped))
            {
                return mapped;
            }
            if (t.IsArray)
            {
                Array source = (Array)value;
                // Arrays of more than one dimension are shared unchanged with the original; Unity
                // does not serialize them.
                if (source.Rank != 1)
                {
                    return value;
                }
                Array array = Array.CreateInstance(t.GetElementType(), source.Length);
                map[value] = array;
                for (int i = 0; i < source.Length; i++)
                {
                    array.SetValue(CopyValue(source.GetValue(i), map), i);
                }
                return array;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                map[value] = list;
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, map));
                }
                return list;
            }
            // Types from the engine or core library, Dictionary for one, are shared by reference
            // with the original here; Unity does not serialize dictionaries, so its clone does not
            // get the original's.
            if (t.Assembly == typeof(Object).Assembly || t.Assembly == typeof(object).Assembly)
            {
                return value;
            }
            if (t.IsValueType)
            {
                object box = RuntimeHelpers.GetObjectValue(value);
                CopyFields(box, map);
                return box;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = memberwiseClone.Invoke(value, null);
                map[value] = copy;
                CopyFields(copy, map);
                return copy;
            }
            // A class without [Serializable] keeps the same instance in clone and original here;
            // Unity does not serialize such fields.
            return value;
        }
    }
}
