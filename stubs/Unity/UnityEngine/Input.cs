// Stand-in for Unity's legacy Input (UnityEngine); not the engine.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);

        /// <summary>Not Unity API: the host holds a key down (true) or releases it (false).</summary>
        public static void SetKey(KeyCode key, bool isHeld)
        {
            _ = isHeld ? held.Add(key) : held.Remove(key);
        }
    }
}
