// Stand-in helper for Unity's script messages (UnityEngine); not the engine.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Finds and calls message methods (Awake, Update, animation events, ...) by name, public or private.</summary>
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>Calls target's parameterless method called name, if it has one.</summary>
        public static void Send(Component target, string name) => Call(Find(target.GetType(), name, Type.EmptyTypes), target, null);

        /// <summary>As Unity's SendMessage: calls name(string) or name() on every component; false if none has it.</summary>
        public static bool SendToAll(GameObject gameObject, string name, string argument)
        {
            bool received = false;
            foreach (Component component in gameObject.GetComponents<Component>())
            {
                MethodInfo withString = Find(component.GetType(), name, new[] { typeof(string) });
                received |= withString != null
                    ? Call(withString, component, new object[] { argument })
                    : Call(Find(component.GetType(), name, Type.EmptyTypes), component, null);
            }
            return received;
        }

        private static MethodInfo Find(Type type, string name, Type[] parameters)
        {
            const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var key = (type, name, parameters.Length);
            if (!cache.TryGetValue(key, out MethodInfo found))
            {
                for (Type level = type; level != null && found == null; level = level.BaseType)
                {
                    found = level.GetMethod(name, Flags, null, parameters, null);
                }
                cache[key] = found;
            }
            return found;
        }

        private static bool Call(MethodInfo method, Component target, object[] arguments)
        {
            if (method == null || target.destroyed)
            {
                return false;
            }
            method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, arguments, null);
            return true;
        }
    }
}
