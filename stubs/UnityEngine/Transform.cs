// Stand-in for the Unity engine's Transform: hierarchy and world/local position, rotation and scale; no rendering.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Models a scene-graph node: each Transform stores its local position, rotation and scale, a
    /// parent link and a list of children. World values are derived by walking up through the
    /// parents, with TransformPoint recursing and rotations multiplied in turn. Setting parent
    /// first records the world pose, then moves the node from one child list to another, then
    /// rewrites the local values so the world pose stays where it was. It refuses a new parent that
    /// lies beneath this node. Find walks a slash-separated path through live children by object
    /// name.
    /// </summary>
    public enum Space
    {
        World = 0,
        Self = 1
    }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 localPositionValue = Vector3.zero;
        internal Quaternion localRotationValue = Quaternion.identity;
        internal Vector3 localScaleValue = Vector3.one;
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get { return localPositionValue; }
            set { localPositionValue = value; }
        }

        public Quaternion localRotation
        {
            get { return localRotationValue; }
            set { localRotationValue = value; }
        }

        public Vector3 localScale
        {
            get { return localScaleValue; }
            set { localScaleValue = value; }
        }

        public Vector3 position
        {
            get { return (object)parentValue == null ? localPositionValue : parentValue.TransformPoint(localPositionValue); }
            set { localPositionValue = (object)parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return (object)parentValue == null ? localRotationValue : parentValue.rotation * localRotationValue; }
            set
            {
                localRotationValue = (object)parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value;
            }
        }

        /// <summary>
        /// Public in Unity, internal here; it multiplies the local scales up the parent chain
        /// component by component.
        /// </summary>
        internal Vector3 lossyScale
        {
            get
            {
                return (object)parentValue == null ? localScaleValue : Vector3.Scale(parentValue.lossyScale, localScaleValue);
            }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotationValue.eulerAngles; }
            set { localRotationValue = Quaternion.Euler(value); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = FromToRotation(Vector3.up, value); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Transform parent
        {
            get { return parentValue; }
            set
            {
                Transform p = IsNull(value) ? null : value;
                if ((object)p == (object)parentValue || IsDestroyed)
                {
                    return;
                }
                if ((object)p != null && p.IsChildOf(this))
                {
                    return;
                }
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                Vector3 worldScale = lossyScale;
                if ((object)parentValue != null)
                {
                    parentValue.children.Remove(this);
                }
                parentValue = p;
                if ((object)p != null)
                {
                    p.children.Add(this);
                }
                position = worldPosition;
                rotation = worldRotation;
                localScaleValue = (object)p == null ? worldScale : Divide(worldScale, p.lossyScale);
                EngineLoop.Refresh(owner);
            }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while ((object)t.parentValue != null)
                {
                    t = t.parentValue;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public int GetChildCount()
        {
            return children.Count;
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count)
            {
                throw new IndexOutOfRangeException("Transform child out of bounds");
            }
            return children[index];
        }

        public bool IsChildOf(Transform parent)
        {
            if (IsNull(parent))
            {
                return false;
            }
            for (Transform t = this; (object)t != null; t = t.parentValue)
            {
                if ((object)t == (object)parent)
                {
                    return true;
                }
            }
            return false;
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        // A child by name, or a path "a/b/c" of child names; inactive children count.
        public Transform Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (Transform c in t.children)
                {
                    if (!c.IsDestroyed && c.owner.objectName == part)
                    {
                        next = c;
                        break;
                    }
                }
                if ((object)next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }

        public Transform FindChild(string name)
        {
            return Find(name);
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = localPositionValue + localRotationValue * Vector3.Scale(localScaleValue, position);
            return (object)parentValue == null ? p : parentValue.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = (object)parentValue == null ? position : parentValue.InverseTransformPoint(position);
            return Divide(Quaternion.Inverse(localRotationValue) * (p - localPositionValue), localScaleValue);
        }

        internal Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public void Rotate(Vector3 eulerAngles)
        {
            localRotationValue = localRotationValue * Quaternion.Euler(eulerAngles);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle));
        }

        public void Translate(Vector3 translation)
        {
            Translate(translation, Space.Self);
        }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position = position + (relativeTo == Space.World ? translation : TransformDirection(translation));
        }

        public void Translate(float x, float y, float z)
        {
            Translate(new Vector3(x, y, z), Space.Self);
        }

        private static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }

        // The shortest rotation taking direction a to direction b.
        internal static Quaternion FromToRotation(Vector3 a, Vector3 b)
        {
            float la = (float)Math.Sqrt(a.x * a.x + a.y * a.y + a.z * a.z);
            float lb = (float)Math.Sqrt(b.x * b.x + b.y * b.y + b.z * b.z);
            if (la < 1e-6f || lb < 1e-6f)
            {
                return Quaternion.identity;
            }
            a = a / la;
            b = b / lb;
            float d = a.x * b.x + a.y * b.y + a.z * b.z;
            if (d > 0.999999f)
            {
                return Quaternion.identity;
            }
            if (d < -0.999999f)
            {
                Vector3 axis = Math.Abs(a.x) < 0.9f ? new Vector3(0f, a.z, -a.y) : new Vector3(-a.z, 0f, a.x);
                float l = (float)Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
                return new Quaternion(axis.x / l, axis.y / l, axis.z / l, 0f);
            }
            float s = (float)Math.Sqrt((1f + d) * 2f);
            return new Quaternion((a.y * b.z - a.z * b.y) / s, (a.z * b.x - a.x * b.z) / s, (a.x * b.y - a.y * b.x) / s, s * 0.5f);
        }
    }
}
