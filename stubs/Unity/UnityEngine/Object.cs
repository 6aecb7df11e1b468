// Stand-in for Unity's Object (UnityEngine); not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>Base of everything the engine owns. As in Unity, a destroyed object compares equal to null.</summary>
    public class Object
    {
        private string objectName = "";

        /// <summary>Set once destroyed (from then on it equals null); dying while OnDisable/OnDestroy are sent.</summary>
        internal bool destroyed, dying;

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        /// <summary>Destroys at once: a GameObject with its children and components, or one component.</summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                gameObject.DestroyTree();
            }
            else if (obj is Component component && !IsNull(component))
            {
                component.gameObject.DestroyComponent(component);
            }
            else if (!(obj is null))
            {
                obj.destroyed = true;
            }
        }

        /// <summary>
        /// Clones a GameObject (for a component: its GameObject, returning the clone's matching component) with its
        /// children and components, under parent. Fields pointing into the source hierarchy are pointed at the clone;
        /// lists and arrays are copied. Then Awake/OnEnable are sent to the clone if it is active.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null)
            {
                Object copy = original.ShallowCopy();
                RemapFields(copy, map);
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            GameObject clone = new GameObject(source, map);
            foreach (Object copy in new List<Object>(map.Values))
            {
                if (copy is Component)
                {
                    RemapFields(copy, map);
                }
            }
            clone.name = source.name + "(Clone)";
            clone.transform.Attach(parent, false);
            clone.RefreshTree();
            return (T)map[original];
        }

        internal Object ShallowCopy() => (Object)MemberwiseClone();

        private static void RemapFields(Object copy, Dictionary<Object, Object> map)
        {
            const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type type = copy.GetType(); type != typeof(Object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(Flags))
                {
                    object value = field.GetValue(copy);
                    object remapped = Remap(value, map);
                    if (!ReferenceEquals(value, remapped))
                    {
                        field.SetValue(copy, remapped);
                    }
                }
            }
        }

        /// <summary>An object of the source hierarchy becomes its clone; lists and arrays are copied with remapped
        /// elements; a UnityEvent is new and empty (Unity does not copy runtime listeners). Anything else is kept.</summary>
        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            Type type = value?.GetType();
            if (value is Object obj)
            {
                return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
            }
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length && !type.GetElementType().IsValueType; i++)
                {
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                }
                return copy;
            }
            if (type == null || !type.IsGenericType)
            {
                return value;
            }
            if (type.GetGenericTypeDefinition() == typeof(UnityEvent<>))
            {
                return Activator.CreateInstance(type);
            }
            if (type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            return value;
        }

        internal static bool IsNull(Object obj) => obj is null || obj.destroyed;

        public static bool operator ==(Object x, Object y) => IsNull(x) || IsNull(y) ? IsNull(x) && IsNull(y) : ReferenceEquals(x, y);

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        public override string ToString() => name + " (" + GetType().FullName + ")";
    }
}
