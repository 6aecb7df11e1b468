// Stand-in for Unity's UnityEvent<T0> (UnityEngine.Events); not the engine.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>Listeners called in the order they were added. A clone made by Instantiate starts without any.</summary>
    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}
