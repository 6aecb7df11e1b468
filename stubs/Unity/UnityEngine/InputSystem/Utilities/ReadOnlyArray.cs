// Stand-in for Unity's Input System ReadOnlyArray<TValue> (UnityEngine.InputSystem.Utilities); not the engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.InputSystem.Utilities
{
    public struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        private readonly TValue[] items;

        public ReadOnlyArray(TValue[] array)
        {
            items = array;
        }

        private TValue[] Items => items ?? Array.Empty<TValue>();

        public int Count => Items.Length;

        public TValue this[int index] => Items[index];

        public IEnumerator<TValue> GetEnumerator() => ((IEnumerable<TValue>)Items).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
