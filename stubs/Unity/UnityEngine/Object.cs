// Stand-in for Unity's Object (UnityEngine): a plain replacement so the project's scripts run outside the engine; not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything the engine owns. As in Unity, a destroyed object compares equal to null.
    /// </summary>
    public class Object
    {
        private string objectName = "";

        /// <summary>Set once the object is destroyed; from then on it equals null.</summary>
        internal bool destroyed;

        /// <summary>Set while the object is being destroyed, so that no further message reaches it.</summary>
        internal bool dying;

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        /// <summary>Destroys at once: a GameObject with its children and components, or one component.</summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj))
            {
                return;
            }
            if (obj is GameObject gameObject)
            {
                gameObject.DestroyTree();
            }
            else if (obj is Component component)
            {
                component.gameObject.DestroyComponent(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        /// <summary>
        /// Clones a GameObject (or the GameObject of a component, returning the clone's matching component) with its
        /// children and components. References into the source hierarchy are pointed at the clone's counterparts.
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
                copy.destroyed = false;
                RemapFields(copy, map);
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            GameObject clone = new GameObject(source, map);
            foreach (Object copy in map.Values)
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

        internal Object ShallowCopy()
        {
            return (Object)MemberwiseClone();
        }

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

        /// <summary>
        /// An engine object of the source hierarchy becomes its clone; lists and arrays are copied (elements remapped);
        /// events start without runtime listeners, as Unity's do. Anything else is kept.
        /// </summary>
        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object obj:
                    return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
                case UnityEventBase unityEvent:
                    return Activator.CreateInstance(unityEvent.GetType());
                case Array array:
                    var arrayCopy = (Array)array.Clone();
                    if (!array.GetType().GetElementType().IsValueType)
                    {
                        for (int i = 0; i < arrayCopy.Length; i++)
                        {
                            arrayCopy.SetValue(Remap(arrayCopy.GetValue(i), map), i);
                        }
                    }
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        listCopy.Add(Remap(item, map));
                    }
                    return listCopy;
                default:
                    return value;
            }
        }

        internal static bool IsNull(Object obj)
        {
            return obj is null || obj.destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        /// <summary>True while the object exists (not null and not destroyed).</summary>
        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }
    }
}
