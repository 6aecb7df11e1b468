// Stand-in for Unity's Input System InputDeviceChange (UnityEngine.InputSystem); not the engine.
namespace UnityEngine.InputSystem
{
    public enum InputDeviceChange
    {
        Added,
        Removed,
    }
}
