// Replacement for HOTween (tween engine): the plugins that tween one property or field of the target, found by name, by its type.
using System;
using System.Reflection;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

namespace Holoville.HOTween.Plugins.Core
{
    public abstract class ABSTweenPlugin
    {
        private object m_target;
        private PropertyInfo m_property;
        private FieldInfo m_field;
        protected object m_endValue;
        protected bool m_isRelative;

        /// <summary>A plugin for the named property or field of the target (public or not), or null with a warning as HOTween
        /// gives when the member is missing or of a type it cannot tween.</summary>
        internal static ABSTweenPlugin Create(object target, string name, object endValue, bool isRelative)
        {
            PropertyInfo property = null;
            FieldInfo field = null;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = target == null ? null : target.GetType(); t != null && property == null && field == null; t = t.BaseType)
            {
                property = t.GetProperty(name, flags);
                if (property != null && (!property.CanRead || !property.CanWrite)) property = null;
                field = property == null ? t.GetField(name, flags) : null;
            }
            Type type = property != null ? property.PropertyType : field != null ? field.FieldType : null;
            ABSTweenPlugin plugin =
                type == typeof(float) || type == typeof(int) ? new PlugFloat() :
                type == typeof(Vector2) ? new PlugVector2() :
                type == typeof(Vector3) ? new PlugVector3() :
                type == typeof(Color) ? new PlugColor() :
                type == typeof(Quaternion) ? (ABSTweenPlugin)new PlugQuaternion() : null;
            if (plugin == null)
            {
                Debug.Log("HOTween: " + (target == null ? "null" : target.GetType().Name) + "." + name
                    + (type == null ? " does not exist" : " is a " + type.Name + ", which cannot be tweened") + ": skipped");
                return null;
            }
            plugin.m_target = target;
            plugin.m_property = property;
            plugin.m_field = field;
            plugin.m_endValue = endValue;
            plugin.m_isRelative = isRelative;
            return plugin;
        }

        protected Type ValueType { get { return m_property != null ? m_property.PropertyType : m_field.FieldType; } }

        protected object GetValue() { return m_property != null ? m_property.GetValue(m_target, null) : m_field.GetValue(m_target); }

        protected void SetValue(object value)
        {
            if (m_property != null) m_property.SetValue(m_target, value, null);
            else m_field.SetValue(m_target, value);
        }

        /// <summary>Reads the start value and works out the change to the end value.</summary>
        internal abstract void Startup();

        /// <summary>Sets the member for an eased fraction (0 start, 1 end; may overshoot).</summary>
        internal abstract void Apply(float t);
    }
}

namespace Holoville.HOTween.Plugins
{
    /// <summary>float members, and int members (rounded); an int or double end value is converted.</summary>
    public class PlugFloat : ABSTweenPlugin
    {
        private float m_start, m_change;

        internal override void Startup()
        {
            m_start = Convert.ToSingle(GetValue());
            float end = Convert.ToSingle(m_endValue);
            m_change = m_isRelative ? end : end - m_start;
        }

        internal override void Apply(float t)
        {
            float value = m_start + m_change * t;
            if (ValueType == typeof(int)) SetValue((int)Math.Round(value));
            else SetValue(value);
        }
    }

    public class PlugVector2 : ABSTweenPlugin
    {
        private Vector2 m_start, m_change;

        internal override void Startup()
        {
            m_start = (Vector2)GetValue();
            Vector2 end = m_endValue is Vector3 ? (Vector2)(Vector3)m_endValue : (Vector2)m_endValue;
            m_change = m_isRelative ? end : end - m_start;
        }

        internal override void Apply(float t) { SetValue(m_start + m_change * t); }
    }

    public class PlugVector3 : ABSTweenPlugin
    {
        private Vector3 m_start, m_change;

        internal override void Startup()
        {
            m_start = (Vector3)GetValue();
            Vector3 end = m_endValue is Vector2 ? (Vector3)(Vector2)m_endValue : (Vector3)m_endValue;
            m_change = m_isRelative ? end : end - m_start;
        }

        internal override void Apply(float t) { SetValue(m_start + m_change * t); }
    }

    public class PlugColor : ABSTweenPlugin
    {
        private Color m_start, m_change;

        internal override void Startup()
        {
            m_start = (Color)GetValue();
            Color end = m_endValue is Color32 ? (Color)(Color32)m_endValue : (Color)m_endValue;
            m_change = m_isRelative ? end : end - m_start;
        }

        internal override void Apply(float t) { SetValue(m_start + m_change * t); }
    }

    /// <summary>Quaternion members, tweened by Euler angles as HOTween does: the end value is Euler angles (a Vector3) or a
    /// Quaternion; an absolute end takes the shorter way round on each axis, a relative one adds its angles.</summary>
    public class PlugQuaternion : ABSTweenPlugin
    {
        private Vector3 m_start, m_change;

        internal override void Startup()
        {
            m_start = ((Quaternion)GetValue()).eulerAngles;
            Vector3 end = m_endValue is Quaternion ? ((Quaternion)m_endValue).eulerAngles : (Vector3)m_endValue;
            if (m_isRelative)
            {
                m_change = end;
                return;
            }
            Vector3 change = end - m_start;
            m_change = new Vector3(Shortest(change.x), Shortest(change.y), Shortest(change.z));
        }

        private static float Shortest(float angle)
        {
            angle %= 360f;
            if (angle > 180f) angle -= 360f;
            else if (angle < -180f) angle += 360f;
            return angle;
        }

        internal override void Apply(float t) { SetValue(Quaternion.Euler(m_start + m_change * t)); }
    }
}
