// Stands in for Unity's engine API (UnityEngine): Object (lifetime, Instantiate, Destroy, Find) and inspector attributes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objName;

        public string name
        {
            get => this is Component c && c.gameObject != null ? c.gameObject.name : objName;
            set { if (this is Component c && c.gameObject != null) c.gameObject.name = value; else objName = value; }
        }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && IsNull(this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static void Destroy(Object obj) => EngineHost.DestroyLater(obj);
        public static void DestroyImmediate(Object obj) => EngineHost.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            // as Unity: only a root object is kept (with its children)
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.keep = true;
        }

        public static T Instantiate<T>(T original) where T : Object => EngineHost.Clone(original, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => EngineHost.Clone(original, position, rotation);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Live(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Live(typeof(T)).Cast<T>().ToArray();

        static IEnumerable<Object> Live(Type type)
        {
            foreach (var go in EngineHost.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c)) yield return c;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// The header text is dropped in this stub, unlike Unity, whose HeaderAttribute keeps it in a
    /// readonly header field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    /// <summary>
    /// The tooltip text is dropped here, unlike Unity's TooltipAttribute, which keeps it in a
    /// readonly tooltip field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;
        public RequireComponent(Type t) { type = t; }
    }
}
