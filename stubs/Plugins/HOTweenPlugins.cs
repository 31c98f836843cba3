// Stand-in for the plugin HOTween (Holoville): the value plugins that tween one member of a target.
using System;
using System.Reflection;
using Holoville.HOTween.Core;
using PluginStandIns;
using UnityEngine;

namespace Holoville.HOTween.Plugins
{
    internal enum ValueKind
    {
        Float,
        Int,
        Vector2,
        Vector3,
        Color,
        Quaternion
    }

    // One tweened member. Values are kept as float components: a Quaternion as its Euler angles, so
    // that a Vector3 end value can turn more than half a circle.
    internal sealed class PropertyTween
    {
        private readonly object target;
        private readonly PropertyInfo property;
        private readonly FieldInfo field;
        private readonly ValueKind kind;
        private float[] from;
        private float[] to;

        private PropertyTween(object target, PropertyInfo property, FieldInfo field, ValueKind kind)
        {
            this.target = target;
            this.property = property;
            this.field = field;
            this.kind = kind;
        }

        // Finds the member and computes the start and end values from the current value; null (and a
        // log line) when the member or the value cannot be tweened.
        internal static PropertyTween Create(object target, PropSpec spec, bool isFrom)
        {
            PropertyInfo property = null;
            FieldInfo field = null;
            Type memberType = null;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type type = target.GetType(); type != null && memberType == null; type = type.BaseType)
            {
                PropertyInfo p = type.GetProperty(spec.name, flags);
                if (p != null && p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                {
                    property = p;
                    memberType = p.PropertyType;
                    break;
                }
                FieldInfo f = type.GetField(spec.name, flags);
                if (f != null && !f.IsInitOnly)
                {
                    field = f;
                    memberType = f.FieldType;
                }
            }
            if (memberType == null)
            {
                Debug.LogWarning("HOTween: " + target.GetType().Name + " has no writable member \"" + spec.name + "\"");
                return null;
            }
            ValueKind kind;
            if (!TryGetKind(memberType, out kind))
            {
                Debug.LogWarning("HOTween: the member \"" + spec.name + "\" of type " + memberType.Name + " cannot be tweened");
                return null;
            }
            PropertyTween tween = new PropertyTween(target, property, field, kind);
            float[] current = tween.Read();
            float[] given = ToComponents(kind, spec.value, current, spec.relative);
            if (given == null)
            {
                Debug.LogWarning("HOTween: the value " + spec.value + " does not fit the member \"" + spec.name + "\"");
                return null;
            }
            float[] other = given;
            if (spec.relative)
            {
                other = new float[current.Length];
                for (int i = 0; i < current.Length; i++)
                {
                    other[i] = current[i] + given[i];
                }
            }
            if (isFrom)
            {
                tween.from = other;
                tween.to = current;
            }
            else
            {
                tween.from = current;
                tween.to = other;
            }
            if (kind == ValueKind.Quaternion && spec.value is Quaternion && !spec.relative)
            {
                // A rotation given as a Quaternion goes the short way round.
                for (int i = 0; i < 3; i++)
                {
                    tween.to[i] = tween.from[i] + Easing.DeltaAngle(tween.from[i], tween.to[i]);
                }
            }
            return tween;
        }

        internal void Apply(float progress)
        {
            float[] value = new float[from.Length];
            for (int i = 0; i < value.Length; i++)
            {
                value[i] = from[i] + (to[i] - from[i]) * progress;
            }
            object boxed = FromComponents(kind, value);
            if (property != null)
            {
                property.SetValue(target, boxed);
            }
            else
            {
                field.SetValue(target, boxed);
            }
        }

        private float[] Read()
        {
            object value = property != null ? property.GetValue(target) : field.GetValue(target);
            return ToComponents(kind, value, null, false);
        }

        /// <summary>
        /// This stub tweens only float, double, int, Vector2, Vector3, Color and Quaternion
        /// members. Any other member type, such as string, Rect or Vector4, gives a warning and no
        /// tween. HOTween itself has plugins for those types.
        /// </summary>
        private static bool TryGetKind(Type type, out ValueKind kind)
        {
            if (type == typeof(float) || type == typeof(double))
            {
                kind = ValueKind.Float;
            }
            else if (type == typeof(int))
            {
                kind = ValueKind.Int;
            }
            else if (type == typeof(Vector2))
            {
                kind = ValueKind.Vector2;
            }
            else if (type == typeof(Vector3))
            {
                kind = ValueKind.Vector3;
            }
            else if (type == typeof(Color))
            {
                kind = ValueKind.Color;
            }
            else if (type == typeof(Quaternion))
            {
                kind = ValueKind.Quaternion;
            }
            else
            {
                kind = ValueKind.Float;
                return false;
            }
            return true;
        }

        // The components of value for a member of the given kind. Components the value lacks (z of a
        // Vector2 given for a Vector3) are the current ones, or 0 for a relative value.
        private static float[] ToComponents(ValueKind kind, object value, float[] current, bool relative)
        {
            switch (kind)
            {
                case ValueKind.Float:
                case ValueKind.Int:
                    if (value is float || value is int || value is double || value is long)
                    {
                        return new[] { Convert.ToSingle(value) };
                    }
                    return null;
                case ValueKind.Vector2:
                    if (value is Vector2)
                    {
                        Vector2 v2 = (Vector2)value;
                        return new[] { v2.x, v2.y };
                    }
                    if (value is Vector3)
                    {
                        Vector3 v3 = (Vector3)value;
                        return new[] { v3.x, v3.y };
                    }
                    return null;
                case ValueKind.Vector3:
                    if (value is Vector3)
                    {
                        Vector3 v3 = (Vector3)value;
                        return new[] { v3.x, v3.y, v3.z };
                    }
                    if (value is Vector2)
                    {
                        Vector2 v2 = (Vector2)value;
                        float z = relative || current == null ? 0f : current[2];
                        return new[] { v2.x, v2.y, z };
                    }
                    return null;
                case ValueKind.Color:
                    if (value is Color)
                    {
                        Color c = (Color)value;
                        return new[] { c.r, c.g, c.b, c.a };
                    }
                    return null;
                case ValueKind.Quaternion:
                    if (value is Quaternion)
                    {
                        Vector3 e = ((Quaternion)value).eulerAngles;
                        return new[] { e.x, e.y, e.z };
                    }
                    if (value is Vector3)
                    {
                        Vector3 e = (Vector3)value;
                        return new[] { e.x, e.y, e.z };
                    }
                    return null;
                default:
                    return null;
            }
        }

        private object FromComponents(ValueKind kind, float[] c)
        {
            switch (kind)
            {
                case ValueKind.Float:
                    if ((property != null ? property.PropertyType : field.FieldType) == typeof(double))
                    {
                        return (double)c[0];
                    }
                    return c[0];
                case ValueKind.Int:
                    return (int)Math.Round(c[0]);
                case ValueKind.Vector2:
                    return new Vector2(c[0], c[1]);
                case ValueKind.Vector3:
                    return new Vector3(c[0], c[1], c[2]);
                case ValueKind.Color:
                    return new Color(c[0], c[1], c[2], c[3]);
                default:
                    return Quaternion.Euler(new Vector3(c[0], c[1], c[2]));
            }
        }
    }
}
