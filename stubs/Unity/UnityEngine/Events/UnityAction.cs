// Stand-in for Unity's UnityAction<T0> (UnityEngine.Events); not the engine.
namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);
}
